using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Alrato.Grid;

/// <summary>
/// The shadow's graph over the waypoints active in the scene. Two waypoints are linked when they
/// stand one grid cell apart or in the same room, so a path from room to room runs through the
/// corridor between them.
/// </summary>
public class PathGraph
{
    public List<Node<WayPoint>> NodeList { get; private set; }

    public PathGraph()
    {
        NodeList = new List<Node<WayPoint>>();
    }

    /// <summary>
    /// Yields first, so that a wander restarted at a path's end waits a frame, and the graph is
    /// built in the frame that uses it.
    /// </summary>
    public IEnumerator GenerateGraph()
    {
        yield return null;
        Grid grid = LevelGenerator.Instance.grid;
        List<Node<WayPoint>> nodes = new List<Node<WayPoint>>();
        foreach (WayPoint w in Object.FindObjectsOfType<WayPoint>())
        {
            nodes.Add(new Node<WayPoint>(w));
        }
        foreach (Node<WayPoint> a in nodes)
        {
            foreach (Node<WayPoint> b in nodes)
            {
                if (a == b)
                {
                    continue;
                }
                // One cell apart: the grid positions differ by 1 along a single axis.
                Vector3 d = grid.WorldPosToGridPos(a.Data.transform.position) - grid.WorldPosToGridPos(b.Data.transform.position);
                bool adjacent = Mathf.Abs(d.x) + Mathf.Abs(d.y) + Mathf.Abs(d.z) == 1;
                // Room waypoints are direct children of the room's root.
                Transform parent = a.Data.transform.parent;
                bool sameRoom = parent != null && parent == b.Data.transform.parent && parent.GetComponent<Room>() != null;
                if (adjacent || sameRoom)
                {
                    a.Neighbors.Add(b);
                }
            }
        }
        NodeList = nodes;
    }

    public Node<WayPoint> getNearestFrom(Vector3 position)
    {
        Node<WayPoint> ret = null;
        float best = Mathf.Infinity;
        foreach (Node<WayPoint> n in NodeList)
        {
            float d = Vector3.Distance(n.Data.transform.position, position);
            if (d < best)
            {
                best = d;
                ret = n;
            }
        }
        return ret;
    }

    public WayPoint getWayPointOpposite(Vector3 position)
    {
        WayPoint ret = null;
        float best = -1;
        foreach (Node<WayPoint> n in NodeList)
        {
            float d = Vector3.Distance(n.Data.transform.position, position);
            if (d > best)
            {
                best = d;
                ret = n.Data;
            }
        }
        return ret;
    }

    /// <summary>
    /// Breadth-first search along the links. Returns the waypoints from from to to, both included,
    /// or an empty list when to can't be reached.
    /// </summary>
    public List<WayPoint> FindPath(Node<WayPoint> from, Node<WayPoint> to)
    {
        Dictionary<Node<WayPoint>, Node<WayPoint>> cameFrom = new Dictionary<Node<WayPoint>, Node<WayPoint>>();
        Queue<Node<WayPoint>> open = new Queue<Node<WayPoint>>();
        cameFrom[from] = null;
        open.Enqueue(from);
        while (open.Count > 0 && !cameFrom.ContainsKey(to))
        {
            Node<WayPoint> n = open.Dequeue();
            foreach (Node<WayPoint> neighbor in n.Neighbors)
            {
                if (!cameFrom.ContainsKey(neighbor))
                {
                    cameFrom[neighbor] = n;
                    open.Enqueue(neighbor);
                }
            }
        }
        List<WayPoint> path = new List<WayPoint>();
        if (cameFrom.ContainsKey(to))
        {
            for (Node<WayPoint> n = to; n != null; n = cameFrom[n])
            {
                path.Insert(0, n.Data);
            }
        }
        return path;
    }
}
