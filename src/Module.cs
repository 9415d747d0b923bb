/*
 * Declares an abstract MonoBehaviour base with empty Start and Update hooks.
 */
using UnityEngine;
using Alrato.Grid;

public abstract class Module : MonoBehaviour {

 	void Start () {
	
	}

	void Update () {
	
	}

  }
