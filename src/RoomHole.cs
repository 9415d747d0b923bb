/*
 * While the player collider is inside this trigger, collisions between it and every collider under
 * roomToIgnore are switched off and the player's drifter gets noFall; leaving switches both back.
 * The entering tag is compared with the player object's name, and player and roomToIgnore must be
 * set before either trigger fires.
 */
using UnityEngine;

public class RoomHole : MonoBehaviour {

    public RoomHole()
    {
	
	}

    void OnTriggerEnter(Collider c) {
        if (c.tag == player.name)
        {
            foreach (Collider collider in roomToIgnore.GetComponentsInChildren<Collider>())
            {
                Physics.IgnoreCollision(player, collider, true);
                player.GetComponent<FirstPersonDrifter>().noFall = true;
                Debug.Log("in");
            }


        }
    }

    void OnTriggerExit(Collider c)
    {
        if (c.tag == player.name)
        {
            foreach (Collider collider in roomToIgnore.GetComponentsInChildren<Collider>())
            {
                Physics.IgnoreCollision(player, collider, false);
                player.GetComponent<FirstPersonDrifter>().noFall = false;
                Debug.Log("out");
            }


        }
    }
	public Collider player { get; set; }
	
    public GameObject roomToIgnore { get; set; }
}
