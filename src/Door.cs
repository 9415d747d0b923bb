using UnityEngine;

/// <summary>
/// Marks a doorway of a room. It sits in an edge cell and faces out; a corridor may start there.
/// </summary>
public class Door : MonoBehaviour
{
}
