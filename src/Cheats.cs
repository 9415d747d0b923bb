/*
 * Toggles no-clip on the player. Enabling turns off every CharacterController, FirstPersonDrifter
 * and HeadBob in this object and its children and adds a NoClipFirstPersonController; disabling
 * turns them back on and destroys the stored controller.
 */
using UnityEngine;

public class Cheats : MonoBehaviour
{
    private bool isNoClip;
    NoClipFirstPersonController noClipFPcontroller;

    // Use this for initialization
    void Start()
    {
        isNoClip = false;

    }

    public void noClip(bool enable)
    {
        if (enable)
        {
            foreach (CharacterController cController in GetComponentsInChildren<CharacterController>())
            {
                cController.enabled = false;
            }

            
            foreach (FirstPersonDrifter drifter in GetComponentsInChildren<FirstPersonDrifter>())
            {
                drifter.enabled = false;
            }
            foreach (HeadBob bob in GetComponentsInChildren<HeadBob>())
            {
                bob.enabled = false;
            }
            // The added controller is kept in a field so that the disable branch destroys this
            // same instance.
            noClipFPcontroller = gameObject.AddComponent<NoClipFirstPersonController>();
        }
        else
        {
            foreach (CharacterController cController in GetComponentsInChildren<CharacterController>())
            {
                cController.enabled = true;
            }
            foreach (FirstPersonDrifter drifter in GetComponentsInChildren<FirstPersonDrifter>())
            {
                drifter.enabled = true;
            }
            foreach (HeadBob bob in GetComponentsInChildren<HeadBob>())
            {
                bob.enabled = true;
            }
            Destroy(noClipFPcontroller);
        }
        isNoClip = enable;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
