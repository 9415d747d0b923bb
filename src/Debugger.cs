/*
 * Collects debug shapes (lines, direction vectors and points) that callers add through Instance,
 * and draws them as Unity gizmos. Each add appends to a list that OnDrawGizmos walks on every
 * gizmo redraw, so shapes stay visible until clear() empties the list.
 */
using UnityEngine;
using System.Collections.Generic;
using BooleanRTLib;

public class Debugger : MonoBehaviour {
    private static Debugger _instance = null;

    private long startTimeTick;
    private enum DebugItemType {
        line, vector, point
    }
    /// <summary>
    /// One struct covers all three kinds: point2 is a line's end or a vector's direction, and
    /// length is a vector's multiplier or a point's sphere radius.
    /// </summary>
    private struct DebugItem{
        public DebugItemType type;
        public Color color;
        public Vector3 point;
        public Vector3 point2;
        public float length;
    }
    private List<DebugItem> items;

    private Debugger() { 
        items = new List<DebugItem>();
        startTimeTick = System.DateTime.Now.Ticks;
    }

    public static Debugger Instance {
        get {
            // While no Debugger exists in the scene, each access searches again and returns null.
            if (_instance == null) {
                _instance = FindObjectOfType<Debugger>();
            }
            return _instance;
        }
    }

    private void OnDrawGizmos() {
        foreach (DebugItem item in items) {
            Gizmos.color = item.color;
            if (item.type==DebugItemType.line) {
                Gizmos.DrawLine(item.point, item.point2);
            } else if (item.type==DebugItemType.vector) {
                Gizmos.DrawSphere(item.point, 0.2f);
                // Direction is not normalized, so its magnitude also scales the line: point
                // (0,0,0), direction (0,2,0) and length 3 end at (0,6,0).
                Gizmos.DrawLine(item.point, item.point+item.point2*item.length);
            } else if (item.type==DebugItemType.point) {
                // Length is the sphere radius here, 1 unless AddPoint gets a size.
                Gizmos.DrawSphere(item.point, item.length);
            }
        }
    }

    public void clear() {
        items.Clear();
    }

    private void add(DebugItemType type, Color color, Vector3 point, Vector3 point2, float length) {
        DebugItem di = new DebugItem();
        di.type = type; di.color = color; di.point = point; di.point2 = point2; di.length = length;
        items.Add(di);
    }

    public void AddVector(Color color, Vector3 point, Vector3 direction) {
        add(DebugItemType.vector, color, point, direction, 1);
    }
    public void AddVector(Color color, Vector3 point, Vector3 direction, float length) {
        add(DebugItemType.vector, color, point, direction, length);
    }
    public void AddLine(Color color, Vector3 point, Vector3 point2) {
        add(DebugItemType.line, color, point, point2, 1);
    }
    public void AddPoint(Color color, Vector3 point) {
        add(DebugItemType.point, color, point, Vector3.zero, 1);
    }
    public void AddPoint(Color color, Vector3 point, float size) {
        add(DebugItemType.point, color, point, Vector3.zero, size);
    }

    private void Update()
    {

    }
}
