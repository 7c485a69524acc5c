using System.Collections;
using UnityEngine;

/// <summary>
/// A scripted story on the GameObject of a StoryTrigger. Play starts it and puts StoryManager in
/// story mode; while it plays, PlayEvent takes the story events that StoryManager forwards
/// (STORY_TIME_STOP with an event index). Export writes its type name under "type", by which
/// StoryTrigger.Import adds the component back.
/// </summary>
public class ForceStory : MonoBehaviour
{
    protected bool _playing = false;
    protected int _curEventIndex = -1;

    public virtual void Play()
    {
        _playing = true;
        _curEventIndex = -1;
        if (StoryManager.Instance != null)
        {
            StoryManager.Instance._inStoryMode = true;
        }
    }

    /// <summary>
    /// Events that arrive while the story is not playing are ignored.
    /// </summary>
    public virtual void PlayEvent(int index)
    {
        if (!_playing)
        {
            return;
        }
        _curEventIndex = index;
    }

    public virtual Hashtable Export()
    {
        Hashtable table = new Hashtable();
        table.Add("type", GetType().Name);
        return table;
    }

    public virtual void Import(Hashtable table)
    {
    }
}
