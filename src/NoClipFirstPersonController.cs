using UnityEngine;

/// <summary>
/// Flies its object along its child camera's facing by the Horizontal and Vertical axes, through
/// everything.
/// </summary>
public class NoClipFirstPersonController : MonoBehaviour
{
    public float speed = 5f;

    void Update()
    {
        Transform cam = GetComponentInChildren<Camera>().transform;
        transform.position += (cam.forward * Input.GetAxis("Vertical") + cam.right * Input.GetAxis("Horizontal")) * speed * Time.deltaTime;
    }
}
