/*
 * Sets GUI.depth to -1001 on every OnGUI call; its other hooks are empty.
 */
using UnityEngine;

public class text : MonoBehaviour {

	void Start () {
	
	}
	
    void OnGUI()
    {
        GUI.depth = -1001;
        
    }

	void Update () {
	
	}
}
