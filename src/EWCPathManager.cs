/*
 * Keeps a scene-wide list of CubicRNSpline components and answers whether a given spline is in it.
 * Each new spline gets its own fresh GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class EWCPathManager : MonoBehaviour 
{
    private static EWCPathManager _instance = null;
    public static EWCPathManager Instance { get { return _instance; } }
    public List<CubicRNSpline> _pathList;

    void Awake()
    {
        // Each Awake overwrites the static instance, so Instance is null until one has awoken and
        // then points at the last one.
        _instance = this;

        _pathList = new List<CubicRNSpline>();
    }

    //找到当前曲线是否有记录
    public bool HasPath(CubicRNSpline crp)
    {
        return _pathList.Contains(crp);
    }

    //记录路径
    public CubicRNSpline GetNewPath()
    {
        // The name uses the count before the add, so the first path is CPath0 and the next CPath1.
        GameObject pathObj = new GameObject("CPath"+_pathList.Count);
        CubicRNSpline pathTmp = (pathObj.AddComponent("CubicRNSpline")) as CubicRNSpline;
        _pathList.Add(pathTmp);
        return pathTmp;
    }
}
