// Stand-in for the VLB (Volumetric Light Beam) asset, not available here: the beam component keeps its colour.
using UnityEngine;

namespace VLB
{
    public class VolumetricLightBeam : MonoBehaviour
    {
        public Color color = Color.white;
    }
}
