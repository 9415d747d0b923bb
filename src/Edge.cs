/*
 * Serializable plain data: a segment from A to B, with a normal.
 */
using UnityEngine;

[System.Serializable]
public class Edge
{
    public Vector3 A;
    public Vector3 B;
    public Vector3 normal;
}
