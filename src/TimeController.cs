/*
 * Runs a temporary slow-motion effect on Time.timeScale, started by the "TIME_STOP" event with a
 * duration and an optional curve name. While it is active, Update counts unscaled seconds. It then
 * sets the time scale from the named curve at the progress fraction or, with no curve, lowers it a
 * little each frame. When the duration is reached the scale returns to 1 and "TIME_STOP_OVER" is
 * sent. The static _gamePaused flag freezes the effect, and the object survives scene loads.
 */
using System;
using UnityEngine;

public class TimeController : MonoBehaviour
{
    [Serializable]
    public class CurveData
    {
        public string _name;
        public AnimationCurve _curve;
    };

    bool _beginTimeEffect = false;
    float _timeCount = 0;
    float _timeCountMax = 0;

    public static bool _gamePaused = false;        
    public CurveData [] _curveDatas;
    AnimationCurve _curve;

	// Use this for initialization
    void Awake()
    {
        ManagerEventDispatcher.RegCommon("TIME_STOP", TimeStop);
        DontDestroyOnLoad(this);
    }

    object[] TimeStop(params object[] options)
    {
        _beginTimeEffect = true;
        _timeCount = 0;
        // options[0] must be a boxed float; unboxing an int throws InvalidCastException.
        _timeCountMax = (float)options[0];
        string name = (string)options[1];
        _curve = null;

        // A null or empty name, or one with no match, leaves no curve; with duplicate names the
        // last match wins.
        if((name!=null) && name.Length>0)
        {
            for(int i=0;i<_curveDatas.Length;i++)
            {
                if(name == _curveDatas[i]._name)
                {
                    _curve = _curveDatas[i]._curve;
                }
            }
        }
        return null;
    }
	void OnDestroy()
    {
        ManagerEventDispatcher.UnRegCommon("TIME_STOP", TimeStop);
    }
	// Update is called once per frame
	void Update ()
    {
        if(_gamePaused)
        {
            return;
        }
        if(_beginTimeEffect)
        {
            if(_timeCount < _timeCountMax)
            {                
                // Unscaled time keeps the effect's own clock running even at time scale 0.
                _timeCount += Time.unscaledDeltaTime;
                float percent = Time.timeScale;
                if(_curve==null)//fix time scale
                {
                    // Deltatime is scaled, so the drop shrinks as time slows: at scale 1 and 0.02
                    // s the scale becomes 0.92, and at 0 it stays 0 until the duration ends.
                    percent -= Time.deltaTime * 4;                     
                }
                else
                {
                    // Progress fraction, e.g. 1 s into a 2 s effect reads the curve at 0.5.
                    percent = _curve.Evaluate (_timeCount/_timeCountMax);
                }
				if(percent<0)
					percent = 0;
                Time.timeScale = percent;
                if(_timeCount >= _timeCountMax)
                {
                    _beginTimeEffect = false;
                    Time.timeScale = 1.0f;

                    ManagerEventDispatcher.SendCommonMsg("TIME_STOP_OVER", null);
                    
                }
            }            
        }
        
	}
}
