/*
 * Groups a Merger's child objects into grid cells and draws the grid as gizmos.
 * GetAvailableObjects and GetAvailableObjects_NoPositions store the objects' minimum and maximum
 * extents in this instance. GetGridExtentsAndDivisions reads those stored extents, so gathering
 * must run before splitting, drawing or sizing the bounding box. It picks local or global extents
 * and either uses them as they are or snaps them to whole cells of a fixed size.
 * SplitIntoGrid_ByType then drops each object into a cell by its position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AdvancedMergerToolkit
{
    [System.Serializable]
    public class MergerGrid
    {
        /// <summary>
        /// Selects how divisions are found: None gives one cell, Divisions uses the count fields,
        /// and FixedSize derives counts from a cell length.
        /// </summary>
        public EGridType gridType;
        public bool gridUseGlobalParameters;

        public int gridDivisionsX = 1;
        public int gridDivisionsY = 1;
        public int gridDivisionsZ = 1;
        public bool gridUseLocalOrientation = true;

        public Vector3 gridWorldOffset = new Vector3(0f, 0f, 0f);
        public Vector3 gridWorldSize = new Vector3(1f, 1f, 1f);

        /// <summary>
        /// Written as out arguments during object gathering and read back when extents are
        /// computed.
        /// </summary>
        public Vector3 groupMinimumExtents_Global;
        public Vector3 groupMaximumExtents_Global;
        public Vector3 groupMinimumExtents_Local;
        public Vector3 groupMaximumExtents_Local;

        // ################################################################
        // Functions
        // ################################################################

        public bool IsValid(Merger merger, bool displayDialogue = true)
        {
            return true;
        }

        public List<GameObject> GetAvailableObjects_NoPositions(Merger merger)
        {
            List<Vector3> globalPositions;
            List<Vector3> localPositions;

            // The positions are discarded, but the extents are still written into this instance's
            // fields.
            return GameObjectFunctions.GetAllChildGameObjectsWithMeshesOrLodGroups(
                merger.raw,
                out globalPositions,
                out localPositions,
                out groupMinimumExtents_Global,
                out groupMaximumExtents_Global,
                out groupMinimumExtents_Local,
                out groupMaximumExtents_Local
            );
        }

        public List<GameObject> GetAvailableObjects(Merger merger,
    out List<Vector3> globalPositions, out List<Vector3> localPositions)
        {
            return GameObjectFunctions.GetAllChildGameObjectsWithMeshesOrLodGroups(merger.raw,
    out globalPositions, out localPositions,
    out groupMinimumExtents_Global, out groupMaximumExtents_Global,
    out groupMinimumExtents_Local, out groupMaximumExtents_Local);
        }

        public List<List<GameObject>> SplitIntoGrid_ByType(List<GameObject> objs,
            List<Vector3> globalPositions, List<Vector3> localPositions)
        {
            Vector3 min;
            Vector3 max;
            Vector3 divisions;

            GetGridExtentsAndDivisions(out min, out max, out divisions);

            // The positions must be in the same space as the extents chosen by
            // GetGridExtentsAndDivisions, so both follow gridUseLocalOrientation.
            List<Vector3> positions = gridUseLocalOrientation ? localPositions : globalPositions;

            return SplitIntoGrid(objs, positions, divisions, min, max);
        }

        public List<List<GameObject>> SplitIntoGrid(List<GameObject> objs,
            List<Vector3> positions, Vector3 divisions, Vector3 minExtents, Vector3 maxExtents)
        {
            // Fractional division counts are truncated and counts below one are raised to one, so
            // at least one cell always exists.
            int divX = Mathf.Max((int)divisions.x, 1);
            int divY = Mathf.Max((int)divisions.y, 1);
            int divZ = Mathf.Max((int)divisions.z, 1);

            // Create the 3D array of lists
            List<GameObject>[,,] grid = new List<GameObject>[divX, divY, divZ];
            for (int x = 0; x < divX; x++)
            {
                for (int y = 0; y < divY; y++)
                {
                    for (int z = 0; z < divZ; z++)
                    {
                        grid[x, y, z] = new List<GameObject>();
                    }
                }
            }

            // Padding the maximum keeps a position lying exactly on it inside the last cell: with
            // min 0, max 10 and 2 divisions, position 10 gives floor(20 / 10.01) = 1, whereas an
            // unpadded 10 would give index 2.
            maxExtents += new Vector3(0.01f, 0.01f, 0.01f);
            Vector3 offsetMax = maxExtents - minExtents;

            // objs and positions are parallel lists; positions[i] is the position of objs[i].
            int length = objs.Count;
            for (int i = 0; i < length; i++)
            {
                GameObject go = objs[i];
                Vector3 pos = positions[i];

                // Scales the offset from the minimum into a cell index: min 0, padded span 10.01
                // and 2 divisions put position 4 in cell 0 and 6 in cell 1.
                int indX = Mathf.FloorToInt((pos.x - minExtents.x) * divX / offsetMax.x);
                int indY = Mathf.FloorToInt((pos.y - minExtents.y) * divY / offsetMax.y);
                int indZ = Mathf.FloorToInt((pos.z - minExtents.z) * divZ / offsetMax.z);
                grid[indX, indY, indZ].Add(go);
            }

            // Now convert the grid into a List of notEmpty lists
            List<List<GameObject>> groupedObjects = new List<List<GameObject>>();

            // Cells are read in x, then y, then z order and empty ones are dropped, so an index in
            // the result does not map back to grid coordinates.
            for (int x = 0; x < divX; x++)
            {
                for (int y = 0; y < divY; y++)
                {
                    for (int z = 0; z < divZ; z++)
                    {
                        if (grid[x, y, z].Count > 0)
                        {
                            groupedObjects.Add(grid[x, y, z]);
                        }
                    }
                }
            }

            return groupedObjects;
        }

        public Vector3 GetGridDivisions(Vector3 offset, Vector3 length, Vector3 min, Vector3 max,
            out Vector3 newMin, out Vector3 newMax)
        {
            // Each cell length is raised to at least 1 on every axis.
            length.x = Mathf.Max(length.x, 1f);
            length.y = Mathf.Max(length.y, 1f);
            length.z = Mathf.Max(length.z, 1f);

            // The offset moves the grid origin below the minimum extent, and the count of cells
            // needed to reach the maximum is rounded up. Example: offset 0, length (2,2,2), min
            // (1,1,1), max (6,2,3) gives counts (3,1,1) and new max (7,3,3).
            newMin = min - offset;
            Vector3 offsetMax = max - newMin;

            offsetMax.x = Mathf.CeilToInt((offsetMax.x) / (length.x));
            offsetMax.y = Mathf.CeilToInt((offsetMax.y) / (length.y));
            offsetMax.z = Mathf.CeilToInt((offsetMax.z) / (length.z));

            // The returned maximum lies on whole cell boundaries, so it may reach beyond the
            // original maximum.
            newMax = newMin + Vector3.Scale(length, offsetMax);

            return offsetMax;
        }

        public void GetGridExtentsAndDivisions(out Vector3 minExtents, out Vector3 maxExtents, out Vector3 divisions)
        {
            minExtents = gridUseLocalOrientation ? groupMinimumExtents_Local : groupMinimumExtents_Global;
            maxExtents = gridUseLocalOrientation ? groupMaximumExtents_Local : groupMaximumExtents_Global;
            // With grid type None the whole extent is a single cell.
            divisions = new Vector3(1f, 1f, 1f);

            if (gridType == EGridType.Divisions)
            {
                divisions = new Vector3(gridDivisionsX, gridDivisionsY, gridDivisionsZ);
            }
            else if (gridType == EGridType.FixedSize)
            {
                Vector3 offset = gridUseGlobalParameters ? MergerGlobalOptions.Options.gridGlobalOffset : gridWorldOffset;
                Vector3 length = gridUseGlobalParameters ? MergerGlobalOptions.Options.gridGlobalLength : gridWorldSize;

                // In FixedSize mode the extents are replaced by the snapped ones returned through
                // the out arguments.
                divisions = GetGridDivisions(offset, length, minExtents, maxExtents, out minExtents, out maxExtents);
            }
        }

        public void DrawGridGizmos(Transform transf, bool forceDraw = false)
        {
            // Drawing happens only for a grid type other than None, when the global preview option
            // is on or the caller forces it.
            if ((gridType != EGridType.None) && (MergerGlobalOptions.Options.drawGridPreview || forceDraw))
            {
                Vector3 min;
                Vector3 max;
                Vector3 divisions;

                GetGridExtentsAndDivisions(out min, out max, out divisions);

                DrawGridDivisions(transf, min, max, divisions);
            }
        }

        public void DrawGridDivisions(Transform transf, Vector3 min, Vector3 max, Vector3 divisions)
        {
            DrawGridGizmoLineDelegate drawLine;

            // The line drawer is chosen once, outside the loops; local mode maps points through
            // the transform before drawing.
            if (gridUseLocalOrientation)
            {
                drawLine = DrawGridGizmoLine_Local;
            }
            else
            {
                drawLine = DrawGridGizmoLine_Global;
            }

            Vector3 length = max - min;

            // Three sets of lines, parallel to z, y and x, each with (count + 1) squared lines
            // over the two other axes; divisions (2,1,1) give 6 lines along z.
            for (int i = 0; i <= divisions.x; i++)
            {
                for (int j = 0; j <= divisions.y; j++)
                {
                    float x = length.x * i / divisions.x;
                    float y = length.y * j / divisions.y;
                    drawLine(transf, min + new Vector3(x, y, 0f), min + new Vector3(x, y, length.z));
                }
            }

            for (int i = 0; i <= divisions.x; i++)
            {
                for (int j = 0; j <= divisions.z; j++)
                {
                    float x = length.x * i / divisions.x;
                    float z = length.z * j / divisions.z;
                    drawLine(transf, min + new Vector3(x, 0f, z), min + new Vector3(x, length.y, z));
                }
            }

            for (int i = 0; i <= divisions.y; i++)
            {
                for (int j = 0; j <= divisions.z; j++)
                {
                    float y = length.y * i / divisions.y;
                    float z = length.z * j / divisions.z;
                    drawLine(transf, min + new Vector3(0f, y, z), min + new Vector3(length.x, y, z));
                }
            }
        }

        private delegate void DrawGridGizmoLineDelegate(Transform transf, Vector3 from, Vector3 to);

        private void DrawGridGizmoLine_Local(Transform transf, Vector3 from, Vector3 to)
        {
            // Gizmos draw in world space, so local grid points are first mapped through the
            // transform.
            Gizmos.DrawLine(transf.TransformPoint(from), transf.TransformPoint(to));
        }

        private void DrawGridGizmoLine_Global(Transform transf, Vector3 from, Vector3 to)
        {
            Gizmos.DrawLine(from, to);
        }
    }
}
