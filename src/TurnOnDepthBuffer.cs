/*
 * Makes the attached camera render a depth texture at startup.
 */
using UnityEngine;


public class TurnOnDepthBuffer : MonoBehaviour {

	void Start () {
		GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
	}

}
