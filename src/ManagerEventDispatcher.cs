/*
 * A static message hub. Callers register delegates under a string key or a UI message type, and
 * senders invoke every delegate registered for that key. Handlers for the same key are chained
 * into one multicast delegate, so they run in the order they were registered. State lives in two
 * static dictionaries shared by the whole process.
 */
using System.Collections.Generic;

public class ManagerEventDispatcher
{
    private class Logger : LoggerSingleton<Logger>
    {
        public Logger()
        {
            SetLoggerName("ManagerEventDispatcher");
        }
    }
    /// <summary>
    /// Each value is the combined multicast delegate for its key.
    /// </summary>
    static private Dictionary<string, DelegateCommonMsg> _deleDictCommon = new Dictionary<string, DelegateCommonMsg>();
    static private Dictionary<MSGTYPE_UI, DelegateUIMsg> _deleDictUIMsg = new Dictionary<MSGTYPE_UI, DelegateUIMsg>();

    public delegate object[] DelegateCommonMsg(params object[] options);
    public delegate void DelegateUIMsg(ActionController ac, params float[] args);

    static public void RegCommon(string msg, DelegateCommonMsg trigger)
    {
        if (_deleDictCommon.ContainsKey(msg))
        {
            // Delegate.Combine appends the new handler. Registering the same handler twice makes
            // it run twice.
            _deleDictCommon[msg] = (DelegateCommonMsg)System.Delegate.Combine(_deleDictCommon[msg], trigger);
        }
        else
        {
            _deleDictCommon.Add(msg, trigger);
        }
    }

    static public void UnRegCommon(string msg, DelegateCommonMsg trigger)
    {
        if (_deleDictCommon.ContainsKey(msg))
        {
            // Removing the last handler leaves the key mapped to null rather than deleting it, and
            // the senders check for that.
            _deleDictCommon[msg] = (DelegateCommonMsg)System.Delegate.Remove(_deleDictCommon[msg], trigger);
        }
    }

    /// <summary>
    /// Returns null when no handler is registered. With several handlers, all of them run, and the
    /// result is the array returned by the last one.
    /// </summary>
    static public object[] SendCommonMsg(string msg, params object[] options)
    {
        DelegateCommonMsg delegateMsg = null;
        if (_deleDictCommon.TryGetValue(msg, out delegateMsg) && delegateMsg != null)
        {
            // If a handler throws, the handlers after it in the chain do not run.
            return delegateMsg(options);
        }
        return null;
    }

    static public void RegUI(MSGTYPE_UI msgType, DelegateUIMsg trigger)
    {
        if (_deleDictUIMsg.ContainsKey(msgType))
        {
            // Uses the same chaining rules as RegCommon, but these handlers return nothing.
            _deleDictUIMsg[msgType] = (DelegateUIMsg)System.Delegate.Combine(_deleDictUIMsg[msgType], trigger);
        }
        else
        {
            _deleDictUIMsg.Add(msgType, trigger);
        }
    }

    static public void UnRegUI(MSGTYPE_UI msgType, DelegateUIMsg trigger)
    {
        if (_deleDictUIMsg.ContainsKey(msgType))
        {
            _deleDictUIMsg[msgType] = (DelegateUIMsg)System.Delegate.Remove(_deleDictUIMsg[msgType], trigger);
        }
    }

    static public void SendUIMsg(MSGTYPE_UI msgType, ActionController ac, params float[] args)
    {
        DelegateUIMsg delegateMsg = null;
        if (_deleDictUIMsg.TryGetValue(msgType, out delegateMsg) && delegateMsg != null)
        {
            delegateMsg(ac, args);
        }
    }
}
