/*
 * Pushes its sibling EWCamera onto the camera stack when a collider enters, and saves or restores
 * its name and camera settings as a Hashtable.
 */
using UnityEngine;
using System;
using System.Collections;

public class CameraExternalTrigger : MonoBehaviour {
	EWCamera _camera;
	/// <summary>
	/// Looked up on first use and cached.
	/// </summary>
	EWCamera EWCam {
		get {
			if( _camera == null ) {
				_camera = gameObject.GetComponent<EWCamera>();
			}
			return _camera;
		}
	}

	/// <summary>
	/// Builds a child on the Trigger layer that sits at the parent's origin with identity rotation
	/// and unit scale.
	/// </summary>
	public static CameraExternalTrigger Create( GameObject parent ) {
		var gameObject = new GameObject("CameraExternalTrigger") {
			layer = LayerMask.NameToLayer("Trigger"),
			transform = {
			parent = parent.transform,
				localPosition = Vector3.zero,
				localRotation = Quaternion.identity,
				localScale = Vector3.one,
			}
		};
		return gameObject.AddComponent<CameraExternalTrigger>();
	}

	public Hashtable Export() {
		var table = new Hashtable();
		var cam = gameObject.GetComponent<EWCamera>();
		table.Add("name", gameObject.name );
		table.Add("cam", cam.Export() );
		return table;
	}

	public void Import( Hashtable table ) {
		gameObject.name = Convert.ToString( table["name"] );
		var camTable = table["cam"] as Hashtable;
		// The component type comes from the name stored under "type", and the component is added
		// when it is absent.
		var cam = gameObject.GetComponent( Convert.ToString( camTable["type"] ) ) as EWCamera;
		if( cam == null ) {
			cam = gameObject.AddComponent( Convert.ToString( camTable["type"] ) ) as EWCamera;
		}
		cam.Import( camTable );
	}

	/// <summary>
	/// CameraController's CAMERA_PUSH handler also remembers this camera for ResetToColliderCamera.
	/// </summary>
	public void OnTriggerEnter() {
		ManagerEventDispatcher.SendCommonMsg("CAMERA_PUSH", EWCam );
	}
}
