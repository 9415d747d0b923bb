// Stand-in for BooleanRT, an outside run-time mesh boolean library. There is no geometry here:
// ExecuteNow gives obj1's MeshFilter a new mesh whose name records the cut of obj2.
using UnityEngine;

namespace BooleanRTLib
{
    public enum BooleanType { Subtraction }
}

public class BooleanRT : MonoBehaviour
{
    public Transform obj1;
    public Transform obj2;
    public BooleanRTLib.BooleanType type;
    public bool smoothTransition;

    public void ExecuteNow()
    {
        MeshFilter filter = obj1.GetComponent<MeshFilter>();
        Mesh cut = (Mesh)Instantiate(filter.sharedMesh);
        cut.name = filter.sharedMesh.name + " - " + type + " " + obj2.name + " at " + obj2.position;
        filter.sharedMesh = cut;
    }
}
