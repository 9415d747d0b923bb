// Stand-in for FirstPersonDrifter, the walking controller of an outside first-person kit. It walks
// its object along its facing by the Horizontal and Vertical axes, at run speed while Run is held.
// There is no ground physics here: grounded stays true and noFall has no fall to stop.
using UnityEngine;

public class FirstPersonDrifter : MonoBehaviour
{
    public float walkSpeed = 6.0f;
    public float runSpeed = 10.0f;
    public bool grounded = true;
    public bool noFall;

    void Update()
    {
        float speed = Input.GetButton("Run") ? runSpeed : walkSpeed;
        transform.position = transform.position + (transform.forward * Input.GetAxis("Vertical") + transform.right * Input.GetAxis("Horizontal")) * speed * Time.deltaTime;
    }
}
