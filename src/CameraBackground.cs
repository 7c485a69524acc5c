/*
 * Places this object 200 units in front of the main camera after the camera controller is settled
 * on the battle-end camera and frozen.
 */
using UnityEngine;

public class CameraBackground : MonoBehaviour
{
	public EWCamera _battleEndCamera;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	/// <summary>
	/// The context menu lets this be run from the Unity editor.
	/// </summary>
	[ContextMenu("battle end camera")]
	public void PrepareBattleEndCamera()
	{
		CameraController.Instance.Defreeze();
		
		//set camera for battle end
		CameraController.Instance.PushCamera(_battleEndCamera);
		// Runs 100 steps of 0.3 seconds each, 30 simulated seconds in all, so the pushed camera
		// settles before the freeze.
		for(int i = 0; i<100; i++) 
		{
			CameraController.Instance.UpdateInternal(0.3f);
		}

		CameraController.Instance.Freeze();
		
		Camera camera = CameraController.Instance.MainCamera;
		Transform camTrans = camera.transform;	
		camTrans.localPosition = new Vector3(0.1f, 0f, 0f);
		camTrans.parent.localRotation = Quaternion.Euler(0f, 180f, 0f);
		
		float distance = 200;
		Vector3 camPos = camTrans.position;
		Vector3 camDir = camTrans.forward;
		Vector3 targetpos = camPos + camDir*distance;
		
		transform.position = targetpos;
	}
}
