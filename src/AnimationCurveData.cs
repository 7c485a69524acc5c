/*
 * Holds curves per animation and turns the keys of "Activity" curves into named events.
 * TranslateInnerCurveToEvent replaces _eventInfos with a new list and runs TranslateEvent on every
 * property curve of every animation. TranslateEvent appends an "_active" or "_deactive" event each
 * time the curve crosses the threshold of 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationCurveData : ScriptableObject
{
    public List<CurveInfo> _curveInfos = null;
    public List<EvnetInfo> _eventInfos = null;
    [System.Serializable]
    public class DetailsData
    {
        public string _propertyName;
        public AnimationCurve _curve; 
    }
    [System.Serializable]
    public class EvnetInfo
    {
        public string _eventName;
        public float _effectTime;
        public float _endTime;
        public int _paramInt;
        public float _paramFloat;
        public string _paramString;
    }
    [System.Serializable]
    public class CurveInfo
    {
        public string _animationName;
        public List<DetailsData> _curveData ;
    }

    public void TranslateInnerCurveToEvent()
    {
        _eventInfos = new List<EvnetInfo>();
        foreach (var curveInfo in  _curveInfos)
        {
            foreach (var detailsData in curveInfo._curveData)
            {
                TranslateEvent(detailsData, _eventInfos, curveInfo._animationName);
            }
        }
    }
    public void TranslateEvent(DetailsData detailsData, List<EvnetInfo> eventList,string animationName)
    {
        var keys = detailsData._curve.keys;
        // Curves whose property name lacks "Activity" produce no events.
        var pro = detailsData._propertyName.Contains("Activity");
        // number is odd while the curve counts as inactive and even while active, so events
        // strictly alternate. With key values 0, 1, 1, 0, 1 the first key is skipped, the second
        // gives "_active", the third is skipped, the fourth gives "_deactive" and the fifth gives
        // "_active" again.
        int number = 1;
        for (int i =0; i < keys.Length; i++)
        {
            if(pro)
            {
                EvnetInfo _event = new EvnetInfo();
                if( keys[i].value >= 1 && number%2 != 0 )
                {
                    _event._eventName = animationName + "__" + detailsData._propertyName + "_active";
                    number ++ ;
                }
                else if(keys[i].value < 1 && number % 2 == 0 )
                {
                        _event._eventName = animationName + "__" + detailsData._propertyName + "_deactive";
                        number ++ ;
                }
                else
                {
                    _event = null;
                }
                if(_event != null)
                {
                    eventList.Add(_event);
                }
            }
        }
        
    }
}
