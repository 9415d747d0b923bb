// Stand-in for HeadBob, the camera bobbing of an outside first-person kit. The scripts only switch
// it on and off; with nothing drawn, it bobs nothing.
using UnityEngine;

public class HeadBob : MonoBehaviour
{
}
