// The device catalogue (misystems) in the simulation, with no robot of its own: it lists the account's devices from the
// server (load) into the prefab library (RLD), and a device spawned from it comes from the server, its parts made from
// talsaromain's part prefabs (msubprefabs, the device editor's parts with a system as body). The scene holds the login
// statics of the stand-in's account, as a completed login leaves them.
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        static GameObject Catalogue(talsaromain main)
        {
            misystems c = Build.Object("Catalogue").AddComponent<misystems>();
            c.xyz = c.gameObject.AddComponent<xyz>();
            SignedIn(c.xyz);
            c.MM = main;
            main.msubprefabs = PartPrefabs(SystemBody);
            return null;
        }
    }
}
