/*
 * Scene-wide singleton that plays stories announced through the common event dispatcher:
 * "STORY_START" plays the given ForceStory and keeps it as the current one, and "STORY_TIME_STOP"
 * passes an event index to that current story. Instance stays null until Awake runs, and both
 * handlers are removed in OnDestroy.
 */
using UnityEngine;

public class StoryManager : MonoBehaviour
{
    ForceStory _currentStory ;
    public bool _inStoryMode = false;
    public StoryManager()
    {

    }
    static StoryManager _instance = null;
    public static StoryManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public void RegisterStory(ForceStory fs)
    {
        
       
    }

    public void ResgisterActor(string storyBame,ActionController ac)
    {
       
    }
    void ResgisterActor(ActionController ac)
    {

    }
    void Awake()
    {
        _instance = this;
        ManagerEventDispatcher.RegCommon("STORY_START", OnEvent);
        ManagerEventDispatcher.RegCommon("STORY_TIME_STOP", OnCallEvent);
	}

    public object[] OnEvent(params object[] options)
    {
        // options[0] must be a ForceStory; the story is played before it replaces the current one.
        ForceStory fs = options[0] as ForceStory;
        fs.Play();
        _currentStory = fs;
        return null;
    }
    public object[] OnCallEvent(params object[] options)
    {
        // options[0] must be a boxed int; the index is dropped when no story has started yet.
        int index = (int)options[0];
        if(_currentStory!=null)
        {
            _currentStory.PlayEvent(index);
        }        
        return null;
    }
    void OnDestroy()
    {
        ManagerEventDispatcher.UnRegCommon("STORY_START", OnEvent);
        ManagerEventDispatcher.UnRegCommon("STORY_TIME_STOP", OnCallEvent);
    }
}
