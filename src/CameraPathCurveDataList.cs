/*
 * Asset that holds the path curve entries CameraPathCurve loads and indexes by name.
 */
using UnityEngine;

public class CameraPathCurveDataList : ScriptableObject {
    public CameraPathCurveData[] _cameraPathData;
}
