using UnityEngine;

/// <summary>
/// Marks a point of the shadow's waypoint graph.
/// </summary>
public class WayPoint : MonoBehaviour
{
}
