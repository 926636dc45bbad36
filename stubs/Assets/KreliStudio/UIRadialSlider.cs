// Stand-in for the KreliStudio radial slider asset, not available here: the slider component keeps its value.
using UnityEngine;

namespace KreliStudio
{
    public class UIRadialSlider : MonoBehaviour
    {
        public float Value { get; set; }
    }
}
