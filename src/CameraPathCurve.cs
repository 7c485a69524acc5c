/*
 * Plays named zoom paths by moving this transform along the line between the camera anchor and the
 * controller's last focus. Start loads the path data into a dictionary keyed by name.
 * PlayerPathCurve stops any running path and starts a coroutine with a timed zoom phase, optional
 * looping and circling, and a blend-out back to zero offset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class CameraPathCurveData {
	/// <summary>
	/// Dictionary key; duplicate names make Dictionary.Add throw in Start.
	/// </summary>
	public string _name;
    public AnimationCurve _zoomCurve;
    public float _timeLast;
    public AnimationCurve _blendOutCurve;
    public float _blendOutTime;
    public bool _circleMode;
    public AnimationCurve _circleCurve;
    public float _angleSpeedMax;
    public float _angleRotateTotal;
    public float _raduis;
    public Vector3 _zoomScale = Vector3.one;
    public float _blendInTime;

	public bool _beLoop;
	public LOOP_MOD _loopMod;

	public enum LOOP_MOD {
		clamp,
		pingpang
	}
}

public class CameraPathCurve : MonoBehaviour {
    Dictionary<string, CameraPathCurveData> _pathCurveDataDic;
    public CameraPathCurveData _currPathCurve;

	public Transform _cameraAnchor;
	
    public bool _enableCurve;

	protected CameraController _cameraController;
	
	// Use this for initialization
	void Start () {
		// The anchor must carry the CameraController whose FocusLastFrame the paths read.
		_cameraController = _cameraAnchor.GetComponent<CameraController>();
		_thisTransform = transform;

		_pathCurveDataDic = new Dictionary<string, CameraPathCurveData>();
		if( EWDataManager.Instance != null ) {
			var dataList = EWDataManager.Instance.LoadData( _curveDataPath ) as CameraPathCurveDataList;
			for(int i = 0; i < dataList._cameraPathData.Length; i++ )
			{
				_pathCurveDataDic.Add(dataList._cameraPathData[i]._name, dataList._cameraPathData[i]);
			}
		}
	}

    public string _curveDataPath;
	
	public void PlayerPathCurve(string pathCurveName)
	{
        if (_currPathCurve != null)
            StopCurve(_currPathCurve._name, true, true);

		// An unknown name leaves _currPathCurve null and starts nothing.
		if(_pathCurveDataDic.TryGetValue(pathCurveName, out _currPathCurve))
        {
			StartCoroutine(PlayCurve(_currPathCurve));
        }
	}
	
    /// <summary>
    /// An empty name matches whichever path is running. rightNow halts the coroutine and leaves the
    /// offset where it is; otherwise _forceStop ends a looping path before its blend-out.
    /// </summary>
    public void StopCurve(string pathCurveName, bool rightNow, bool haveNext = false)
	{
        if (_currPathCurve != null && (pathCurveName == _currPathCurve._name || pathCurveName == string.Empty))
        {
            if (rightNow)
            {
                StopAllCoroutines();
                _currPathCurve = null;
            }
            else
                _forceStop = true;
        }
	}

    IEnumerator PlayCurve(CameraPathCurveData cpcd) {
        float timeLastOrg = cpcd._timeLast;
        float blendInTimeOrg = cpcd._blendInTime;
        float blendOutTimeOrg = cpcd._blendOutTime;
		AnimationCurve zoomCurve = cpcd._zoomCurve;

        float timeLast = 0;
        float blendInTime = 0;
        float blendOutTime = 0;
		float angleRotateTotal = 0;
		_forceStop = false;
		// Non-looping paths run until their time is used up; looping paths run until _forceStop is
		// set.
		while( ( timeLast <= timeLastOrg || cpcd._beLoop ) && ( !_forceStop || !cpcd._beLoop ) ) {
            timeLast += Time.deltaTime;
            if (timeLast > timeLastOrg)
                timeLast = timeLastOrg;
                
            blendInTime += Time.deltaTime;
            Vector3 path = _cameraAnchor.position - _cameraController.FocusLastFrame;
            path.Scale(cpcd._zoomScale);
            // Example: with _timeLast 2, at 1 second the curve is read at 0.5; a factor of 1 gives
            // no offset, and 0 gives minus the full scaled anchor-to-focus vector.
            float factor = zoomCurve.Evaluate(timeLast / timeLastOrg);
			Vector3 finalPath = -path * (1f - factor);
			// During blend-in the offset moves from where it was toward the path point instead of
			// jumping.
			if( blendInTime < blendInTimeOrg ) {
				_thisTransform.localPosition = Vector3.Lerp( _thisTransform.localPosition, finalPath, blendInTime / blendInTimeOrg );
			} else {
				_thisTransform.localPosition = finalPath;
			}

			// pingpang restarts time and blend-in at the end; clamp loops hold the final curve
			// value.
			if( cpcd._beLoop && cpcd._loopMod == CameraPathCurveData.LOOP_MOD.pingpang && timeLast == timeLastOrg ) {
				timeLast = 0;
				blendInTime = 0;
			}

			// The angle grows by _angleSpeedMax per second up to _angleRotateTotal and turns the
			// position about the world Y axis through the focus.
			if (cpcd._circleMode)
            {
				float aam = cpcd._angleSpeedMax;
				float af = aam * Time.deltaTime;
				if( angleRotateTotal < cpcd._angleRotateTotal ) {
					angleRotateTotal += af;
					if( angleRotateTotal > cpcd._angleRotateTotal ) {
						angleRotateTotal = cpcd._angleRotateTotal;
					}
				}
				Vector3 vr2 = _thisTransform.position - _cameraController.FocusLastFrame;
				Quaternion qt;
				qt = Quaternion.Euler(0, angleRotateTotal, 0);
				_thisTransform.position = qt * vr2 + _cameraController.FocusLastFrame;
            }
            
			if (timeLast == timeLastOrg && !cpcd._beLoop)
            {
				break;
            }
            yield return null;
        }
		// The blend-out shrinks the current offset to zero by 1 minus the blend-out curve value.
		Vector3 startPos = _thisTransform.position - _cameraAnchor.position;
        while (blendOutTime < blendOutTimeOrg) {
        	blendOutTime += Time.deltaTime;
            float factor = cpcd._blendOutCurve.Evaluate(blendOutTime / blendOutTimeOrg);
        	float v = Mathf.Lerp(1, 0, factor);
        	_thisTransform.localPosition = startPos * v;
            yield return null;
        }
    	_thisTransform.localPosition = Vector3.zero;
        _currPathCurve = null;
    }
	
	Transform _thisTransform;
	public bool _forceStop;
}
