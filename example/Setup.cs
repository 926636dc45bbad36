// Scene 5 "setup", behind the licence check: the links to the pupils and groups screens, sharing a scene as a code and
// importing a shared one (setup).
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        static void SetupScene()
        {
            Transform canvas = Build.Canvas().transform;
            GameObject main = Build.Object("Main");
            setup s = main.AddComponent<setup>();
            s.xyz = main.AddComponent<xyz>();
            SignedIn(s.xyz);
            Build.Button("Home", canvas, "Retourne au menu principal", s.home);
            Build.Button("Users", canvas, "Configure les utilisateurs", s.setusers);
            Build.Button("Groups", canvas, "Configure les groupes d'utilisateurs", s.setgroups);
            Build.Button("ShareOut", canvas, "Partager", s.sharout);
            Build.Button("ShareIn", canvas, "Recevoir un partage", s.sharin);
        }
    }
}
