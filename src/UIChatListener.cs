/*
 * Record of one chat subscription: the owning component, its room, and callbacks for live messages
 * and for stored history.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIChatListener
{
    public delegate void OnReceiveMessage(UIChatMessage msg);

    public delegate void OnReceiveBufferedMessage(List<UIChatMessage> msgs);

    public MonoBehaviour nodeObject;
    public OnReceiveMessage callback;
    public OnReceiveBufferedMessage buffCallback;
    public bool BuffType;
    public bool isBuffSent;
    public string roomName = string.Empty;
}
