/*
 * Sizes and places a cube primitive to show one grid cell of the parent Merger's grid.
 * SetupBoundingBoxMeshRender must run before UpdateBoundingBox(Merger, bool), because the update
 * writes to boundingBox without a null check. The extents it reads are the ones the grid last
 * stored, so the merger's stats update must have refreshed them first.
 */
using UnityEngine;

namespace AdvancedMergerToolkit
{
    public class MergerBoundingBoxVisualizer : MonoBehaviour
    {
        public GameObject boundingBox;

        public void SetupBoundingBoxMeshRender()
        {
            if (boundingBox == null)
            {
                // The cube is created only once and starts inactive; showing it is left to other
                // code.
                boundingBox = GameObject.CreatePrimitive(PrimitiveType.Cube);
                boundingBox.name = "Bounding Box";
                TransformFunctions.SetCleanParent(boundingBox.transform, transform);
                boundingBox.SetActive(false);
            }
        }

        public void UpdateBoundingBox()
        {
            // Nothing happens when no Merger exists on this object or its parents.
            Merger merger = GetComponentInParent<Merger>();

            if (merger != null)
            {
                // Passing true refreshes the LOD stats before the grid extents are read.
                UpdateBoundingBox(merger, true);
            }
        }

        public void UpdateBoundingBox(Merger merger, bool callUpdateLodStats = false)
        {
            if (callUpdateLodStats)
            {
                merger.UpdateLODStats();
            }

            if (merger.mergerGrid != null)
            {
                Vector3 min;
                Vector3 max;
                Vector3 divisions;

                merger.mergerGrid.GetGridExtentsAndDivisions(out min, out max, out divisions);
                // Size of a single cell: for min (0,0,0), max (10,4,6) and divisions (5,2,3) the
                // cell is (2,2,2) and its centre is (1,1,1), so the box covers the cell at the
                // minimum corner.
                Vector3 length = max - min;
                length.x /= divisions.x;
                length.y /= divisions.y;
                length.z /= divisions.z;
                Vector3 middle = min + length / 2f;

                boundingBox.transform.localScale = length;

                // Local extents are applied relative to the box's parent, and global ones as world
                // coordinates, matching how the grid measured them.
                if (merger.mergerGrid.gridUseLocalOrientation)
                {
                    boundingBox.transform.localPosition = middle;
                    boundingBox.transform.localRotation = Quaternion.identity;
                }
                else
                {
                    boundingBox.transform.position = middle;
                    boundingBox.transform.rotation = Quaternion.identity;
                }
            }
        }
    }
}
