/*
 * Tests whether a collider's world-space bounding box overlaps a camera's view frustum.
 */
using UnityEngine;

public static class Extensions
{
	public static bool IsVisibleFrom(this Collider collider, Camera camera)
	{
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
		return GeometryUtility.TestPlanesAABB(planes, collider.bounds);
	}
}
