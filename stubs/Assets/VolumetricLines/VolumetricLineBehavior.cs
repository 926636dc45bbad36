// Stand-in for the VolumetricLines asset, not available here: the line component keeps its colour.
using UnityEngine;

namespace VolumetricLines
{
    public class VolumetricLineBehavior : MonoBehaviour
    {
        public Color LineColor { get; set; } = Color.white;
    }
}
