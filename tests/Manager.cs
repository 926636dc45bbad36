using RLD;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class Manager
    {
        [Fact]
        public void S6_the_manager_runs_counts_and_shows_the_systems_and_tells_the_challenge_steps()
        {
            Run run = Simulation.Start("import manager\ntime.sleep(0.1)\nmanager.stopsystems(\"Robot\")\na = manager.startedsystems(\"Robot\")\n"
                + "manager.startsystems(\"Robot1\")\ntime.sleep(0.1)\n"
                + "print(a, manager.startedsystems(\"Robot\"), manager.startedsystems(\"\"))\n"
                + "manager.selectsystems(\"Robot\")\nmanager.hidesystems(\"Robot\")\nmanager.showsystems(\"Robot1\")\n"
                + "print(manager.numberofobjectscomeintocontact(\"Robot\", \"Target\"), manager.numberofobjectscomeintocontact(\"Robot2\", \"\"))\n"
                + "print(manager.systemproperty(0, \"Robot2\"), manager.systemproperty(2, \"Robot2\"))\ntime.sleep(0.2)\n"
                + "manager.setstepnumbers(2)\nmanager.endstep(2)\nmanager.endstep(1)\ntime.sleep(0.2)\nmanager.abort(\"trop tard\")\n", "manager");
            string shown = run.Do("click Canvas/Run", "frames 12", "show Robot1/Label", "show Robot2/Label");
            // both robots stopped (0 started), Robot1 started again (1), with the manager's own program (2); Robot1
            // stands in the zone Target; Robot2 at x 4, z 6 (0.4 m, 0.6 m)
            Assert.Equal("0 1 2\n1 0\n0.4000000059604645 0.6000000238418579\n", Simulation.Console());
            Assert.Equal(new[] { "Robot1", "Robot2" }, RTObjectSelection.Get.SelectedObjects.ConvertAll(o => o.name));
            // Shown by showsystems, Robot1's label is active at x -4; hidden by hidesystems,
            // Robot2's is not, at x 4.
            Assert.Contains("Label\n  active: True\n  position: (-4.0", shown);
            Assert.Contains("Label\n  active: False\n  position: (4.0", shown);
            run.Do("frames 10");
            // Ending step 2 and then step 1 completes all the steps setstepnumbers(2) set, so the
            // challenge ends.
            Assert.Equal("Niveau 2 terminé\nNiveau 1 terminé\nDéfi terminé !\n", Simulation.Console());
            run.Do("frames 10");
            // abort prints its text after "Perdu: ".
            Assert.EndsWith("Défi terminé !\nPerdu: trop tard\n", Simulation.Console());
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void S6_the_finishing_line_puts_its_cards_back_when_the_scene_is_reset()
        {
            Run run = Simulation.Start("import manager\n", "manager");
            run.Do("click Canvas/Run", "frames 1");
            Transform card = Run.Find("Finish/Card1").transform;
            // Moved and turned so the reset has something to undo.
            card.position = new Vector3(5, 0, 5);
            card.rotation = Quaternion.Euler(0, 0, 90);
            // stopping the scene resets every system (msystem.reset)
            run.Do("click Canvas/Stop", "frames 1");
            // The card's place and rotation before the run.
            Assert.Equal(new Vector3(-1, 0.5f, 8), card.position);
            Assert.Equal(Quaternion.identity, card.rotation);
        }
    }
}
