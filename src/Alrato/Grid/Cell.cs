using UnityEngine;

namespace Alrato.Grid
{
    /// <summary>
    /// One cell of the grid: its grid position, its world bounds and what fills it.
    /// </summary>
    public class Cell
    {
        public Vector3 gridPos;
        public Bounds bounds;
        // True until a room or a corridor fills the cell.
        public bool empty = true;
        public GameObject obj;
    }
}
