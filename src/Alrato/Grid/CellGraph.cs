using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Alrato.Grid
{
    /// <summary>
    /// Links every cell to its six neighbours and finds corridor paths through the empty ones.
    /// </summary>
    public class CellGraph
    {
        private Dictionary<Cell, Node<Cell>> nodes;

        public void GenerateGraph(Cell[,,] units)
        {
            nodes = new Dictionary<Cell, Node<Cell>>();
            foreach (Cell c in units)
            {
                nodes.Add(c, new Node<Cell>(c));
            }
            for (int x = 0; x < units.GetLength(0); x++)
            {
                for (int y = 0; y < units.GetLength(1); y++)
                {
                    for (int z = 0; z < units.GetLength(2); z++)
                    {
                        // Each cell links itself to its lower neighbour on each axis, both ways.
                        Node<Cell> n = nodes[units[x, y, z]];
                        if (x > 0) link(n, nodes[units[x - 1, y, z]]);
                        if (y > 0) link(n, nodes[units[x, y - 1, z]]);
                        if (z > 0) link(n, nodes[units[x, y, z - 1]]);
                    }
                }
            }
        }

        private void link(Node<Cell> a, Node<Cell> b)
        {
            a.Neighbors.Add(b);
            b.Neighbors.Add(a);
        }

        /// <summary>
        /// Breadth-first search through empty cells from second to penul, so the path is a
        /// shortest one. ret gets first, second, ..., penul, last, or stays empty when there is
        /// no path or when second or penul is filled.
        /// </summary>
        public IEnumerator FindPath(List<Cell> ret, Cell first, Cell last, Cell second, Cell penul)
        {
            if (!second.empty || !penul.empty)
            {
                yield break;
            }
            Node<Cell> start = nodes[second];
            Node<Cell> goal = nodes[penul];
            // Each reached node remembers the node it was reached from.
            Dictionary<Node<Cell>, Node<Cell>> cameFrom = new Dictionary<Node<Cell>, Node<Cell>>();
            Queue<Node<Cell>> open = new Queue<Node<Cell>>();
            cameFrom[start] = null;
            open.Enqueue(start);
            int steps = 0;
            while (open.Count > 0 && !cameFrom.ContainsKey(goal))
            {
                Node<Cell> n = open.Dequeue();
                foreach (Node<Cell> neighbor in n.Neighbors)
                {
                    if (neighbor.Data.empty && !cameFrom.ContainsKey(neighbor))
                    {
                        cameFrom[neighbor] = n;
                        open.Enqueue(neighbor);
                    }
                }
                // A long search is spread over frames.
                steps++;
                if (steps % 1000 == 0)
                {
                    yield return null;
                }
            }
            if (!cameFrom.ContainsKey(goal))
            {
                yield break;
            }
            List<Cell> path = new List<Cell>();
            for (Node<Cell> n = goal; n != null; n = cameFrom[n])
            {
                path.Insert(0, n.Data);
            }
            ret.Add(first);
            ret.AddRange(path);
            ret.Add(last);
        }
    }
}
