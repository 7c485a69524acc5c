using System;
using System.Collections;
using UnityEngine;

namespace LevelEditor
{
	/// <summary>
	/// Box trigger volume of a level that switches the camera. TriggerAnalyse builds one for each
	/// entry of the level's "TRCT" list. While the live local player is inside, the EWCamera on
	/// this object is pushed on the camera stack (it is also the camera ResetToColliderCamera goes
	/// back to); leaving the box pops it again. The table carries placement and box shape as in
	/// StoryTrigger, and the camera as in CameraExternalTrigger.
	/// </summary>
	public class CameraTrigger : MonoBehaviour
	{
		EWCamera _camera;

		EWCamera EWCam
		{
			get
			{
				if (_camera == null)
				{
					_camera = gameObject.GetComponent<EWCamera>();
				}
				return _camera;
			}
		}

		/// <summary>
		/// Creates a child at the parent's origin on the Trigger layer, with a trigger box. No
		/// EWCamera is added here; Import adds one.
		/// </summary>
		public static CameraTrigger Create(GameObject parent)
		{
			GameObject go = new GameObject("CameraTrigger");
			go.layer = LayerMask.NameToLayer("Trigger");
			go.transform.parent = parent.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
			return go.AddComponent<CameraTrigger>();
		}

		/// <summary>
		/// Position is world space; rotation and scale are local. An existing camera component of
		/// the saved type is reused.
		/// </summary>
		public void Import(Hashtable table)
		{
			gameObject.name = Convert.ToString(table["name"]);
			Transform trans = gameObject.transform;
			trans.localScale = EWCamera.ArrayListToVector3(table["scale"]);
			trans.localRotation = EWCamera.ArrayListToQuaternion(table["rot"]);
			trans.position = EWCamera.ArrayListToVector3(table["pos"]);

			BoxCollider box = gameObject.GetComponent<BoxCollider>();
			box.center = EWCamera.ArrayListToVector3(table["center"]);
			box.size = EWCamera.ArrayListToVector3(table["size"]);

			Hashtable camTable = table["cam"] as Hashtable;
			EWCamera cam = gameObject.GetComponent(Convert.ToString(camTable["type"])) as EWCamera;
			if (cam == null)
			{
				cam = gameObject.AddComponent(Convert.ToString(camTable["type"])) as EWCamera;
			}
			cam.Import(camTable);
			_camera = cam;
		}

		void OnTriggerEnter(Collider other)
		{
			if (IsLivePlayer(other))
			{
				ManagerEventDispatcher.SendCommonMsg("CAMERA_PUSH", EWCam);
			}
		}

		void OnTriggerExit(Collider other)
		{
			if (IsLivePlayer(other))
			{
				ManagerEventDispatcher.SendCommonMsg("CAMERA_POP", EWCam);
			}
		}

		static bool IsLivePlayer(Collider other)
		{
			ActionController ac = ActionControllerManager.Instance.GetACByCollider(other);
			return ac != null && ac.IsLocalPlayer && ac.IsAlive;
		}
	}
}
