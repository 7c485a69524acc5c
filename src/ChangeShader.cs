using UnityEngine;

/// <summary>
/// Holds no state, and its Update does no work.
/// </summary>
public class ChangeShader : MonoBehaviour {

	// Update is called once per frame
	void Update () {
	
	}
}
