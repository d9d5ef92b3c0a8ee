/*
 * Calls BuildMesh once when Unity starts this component.
 */
using UnityEngine;

public class TileMap : MonoBehaviour {

	void Start () {
        BuildMesh();
    }

	void Update () {
	
	}

	void BuildMesh() {
    }
}
