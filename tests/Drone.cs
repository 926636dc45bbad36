using System.Threading;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class Drone
    {
        [Fact]
        public void S5_python_moves_the_tello_set_points_and_the_flight_loop_carries_it_there()
        {
            // Each sleep gives the flight loop time to reach the last set point before the next
            // command.
            Run run = Simulation.Start("import tello\ntello.takeoff()\ntime.sleep(4)\ntello.up(50)\ntime.sleep(4)\n"
                + "tello.forward(100)\ntime.sleep(4)\ntello.turncw(90)\ntime.sleep(2)\ntello.land()\n", "tello");
            Transform t = Run.Find("Tello").transform;
            dronemanage d = t.GetComponent<dronemanage>();
            run.Do("click Canvas/Run", "frames 2");
            // dronemanage holds the drone still for 1 s of real time after the start
            Thread.Sleep(1000);
            // 1 unit is 10 cm; the altitude is counted from 0.3 (the drone on the floor)
            string shown = run.Do("frames 198", "show Tello/Panel/WhenRun/MissionPad");
            // After takeoff the requested level is 10.
            Assert.Equal((1, 10f), (d.fly_takeoff, d.requestedflylevel));
            Assert.InRange(t.position.y, 10.1f, 10.8f);
            Assert.Contains("text: \n", shown);
            run.Do("frames 200");
            // up(50) is 5 units, so the level goes from 10 to 15.
            Assert.Equal(15f, d.requestedflylevel);
            Assert.InRange(t.position.y, 15.1f, 15.9f);
            // 1 m ahead, over mission pad 1
            shown = run.Do("frames 200", "show Tello/Panel/WhenRun/MissionPad");
            // forward(100) is 10 units, ending at z 7 over pad 1.
            Assert.Equal(7f, d.gflyz, 3);
            Assert.InRange(t.position.z, 6.7f, 7.1f);
            Assert.Equal(1, d.mpd.mpdetected);
            Assert.Contains("text: 1\n", shown);
            run.Do("frames 100");
            // turncw(90) sets the requested rotation to 90.
            Assert.Equal(90f, d.requestedrotation, 3);
            Assert.InRange(t.eulerAngles.y, 88f, 92f);
            // After the turn the drone stays over x -3 and z 7, within 0.2.
            Assert.Equal((-3f, 7f), (t.position.x, t.position.z), (a, b) => Mathf.Abs(a.Item1 - b.Item1) < 0.2f && Mathf.Abs(a.Item2 - b.Item2) < 0.2f);
            run.Do("frames 200");
            // After land, fly_takeoff is back to 0 and the drone is near the floor.
            Assert.Equal(0, d.fly_takeoff);
            Assert.InRange(t.position.y, 0.2f, 2f);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void S5_a_tello_move_without_its_distance_is_refused_on_the_console()
        {
            Run run = Simulation.Start("import tello\ntello.up()\n", "tello");
            run.Do("click Canvas/Run", "frames 3");
            Assert.StartsWith(" TypeError: tello.up expect 1 argument at line 2", Simulation.Console());
        }
    }
}
