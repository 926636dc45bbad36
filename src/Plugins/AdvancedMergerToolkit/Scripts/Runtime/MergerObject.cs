/*
 * Attaches four serialized merge flags to a GameObject as a Unity component.
 */
using UnityEngine;

namespace AdvancedMergerToolkit
{
    public class MergerObject : MonoBehaviour
    {
        public bool excludeGameObjectFromMerger;
        public bool generateDuplicatedGameObject;
        public bool includeColliders;
        public bool dontIncludeAfterLastLod;

        /// <summary>
        /// Read-only views that return the fields unchanged.
        /// </summary>
        public bool IncludeColliders => includeColliders;
        public bool DontIncludeAfterLastLod => dontIncludeAfterLastLod;
    }
}
