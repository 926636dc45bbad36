// Stand-in for the Joystick Pack asset (global namespace), not available here.
// The on-screen stick keeps its axes, which the host sets as a user's drag would (-1..1).
using UnityEngine;

public class Joystick : MonoBehaviour
{
    public float Horizontal { get; set; }
    public float Vertical { get; }
}
