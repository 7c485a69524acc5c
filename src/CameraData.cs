/*
 * Asset that lists, for each camera ID, the asset paths to spawn for it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CameraData : ScriptableObject 
{
    [Serializable]	
	public class CameraDetails
	{
		public string _cameraID;
		public string[] _cameraAssetsPath;
    }
	public List<CameraDetails> _cameraDetails;
}
