// Stand-in for the namespaces the project's files import but use nothing from, not available here.
// SimpleHTTP, SFB, MiniJSON, UnityTest, AltSDK, UnityEngine.Profiling: a namespace exists only if it declares a type.
namespace SimpleHTTP { internal class Marker { } }
namespace SFB { internal class Marker { } }
namespace MiniJSON { internal class Marker { } }
namespace UnityTest { internal class Marker { } }
namespace AltSDK { internal class Marker { } }
namespace UnityEngine.Profiling { internal class Marker { } }
