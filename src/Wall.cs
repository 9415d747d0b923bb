/*
 * Empty component; HoleMaker and Room find wall objects through GetComponentInChildren<Wall>.
 */
using UnityEngine;

public class Wall : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
