/*
 * Shows one localized tip label at a given position with a timed fade. DisplayTips starts the
 * fade-in, and Update steps the state through FadeIn, Showing, FadeOut and Hide using real time.
 * The most recently woken instance is reachable through Instance until it is destroyed.
 */
using UnityEngine;

public class UITips : UINodeDelegate
{
    enum DisplayStates { Hide, FadeIn, Showing, FadeOut }

    static UITips _instance = null;

    static public UITips Instance
    {
        get
        {
            return _instance;
        }
    }

    private UILabel _tips = null;

    DisplayStates _displayState = DisplayStates.Hide;

    float _startTime = 0.0f;

    float _displayTime = 0.0f;

    void Awake()
    {
        _instance = this;
        _tips = transform.Find("tips_label").GetComponent<UILabel>();
        // Must run after _tips is looked up, because Reset writes its alpha.
        Reset();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // realtimeSinceStartup keeps the fade running even when Time.timeScale is zero or slowed.
        float time = Time.realtimeSinceStartup - _startTime;

        switch (_displayState)
        {

            case DisplayStates.FadeIn:
                _tips.alpha = Mathf.Clamp01(time);
                if (time > 1.0f)
                {
                    _displayState = DisplayStates.Showing;
                }
                break;

            case DisplayStates.Showing:
                // With the default of 3 seconds the tip fades in from 0 to 1, holds until 2, fades
                // out from 2 to 3, then hides.
                if (time > _displayTime - 1.0f)
                {
                    _displayState = DisplayStates.FadeOut;
                }
                break;

            case DisplayStates.FadeOut:
                _tips.alpha = Mathf.Clamp01(_displayTime - time);
                if ((_displayTime - time) < 0.0f)
                {
                    _displayState = DisplayStates.Hide;
                }
                break;
        }
    }

    void OnDestroy()
    {
        _instance = null;
    }

    public void Reset()
    {
        _tips.alpha = 0.0f;
        _displayState = DisplayStates.Hide;
    }

    public void DisplayTips(Vector2 pos, string ids, float time = 3f)
    {
        this.gameObject.SetActive(true);
        _tips.transform.localPosition = new Vector3(pos.x, pos.y, 0);
        _displayState = DisplayStates.FadeIn;

        _tips.alpha = 0.0f;

        _tips.text = Localization.instance.Get(ids);

        _displayTime = time;

        // Calling this again mid-display restarts the fade-in from zero alpha with the new text.
        _startTime = Time.realtimeSinceStartup;
    }
}
