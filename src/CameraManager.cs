/*
 * Singleton that spawns follow cameras by ID. SpawnCamera loads the camera data asset on first
 * use, looks up the paths for the ID, clones each prefab and starts its FollowTarget from far
 * above the target. SetCameraHeight adjusts the last spawned follower, so it needs an earlier
 * SpawnCamera call.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour {

    protected GameObject _gameObject;
    protected static CameraManager _instance;
    public static CameraManager Instance
    {
        get { return _instance; }
    }

    protected CameraData _cameraData;
    protected FollowTarget _followTarget;

	void Awake()
	{
        _gameObject = gameObject;
        // The latest instance to wake replaces any earlier one.
        _instance = this;
    }

    public void SpawnCamera(string sid, Transform target)
    {
        if (_cameraData == null)
        {
            _cameraData = EWDataManager.Instance.LoadData("Assets/Prefab/Camera/CameraData.asset") as CameraData;
        }

        string[] paths = GetPahtByID(sid);
        foreach (string path in paths)
        {
            GameObject go = AssetBundlesManager.Instance.LoadResClone(path) as GameObject;
            FollowTarget fp = go.GetComponent<FollowTarget>();
            fp.InitFromFar(target, 40f);
            _followTarget = fp;
        }
    }
    public void SetCameraHeight(float height)
    {
        _followTarget._HeightToTarget = height;
    }
    string[] GetPahtByID(string sid)
    {
        foreach (CameraData.CameraDetails cameraDetail in _cameraData._cameraDetails)
        {
            if (cameraDetail._cameraID == sid)
            {
                return cameraDetail._cameraAssetsPath;
            }
        }
        // Returns null when no entry matches the ID.
        return null;
    }
}
