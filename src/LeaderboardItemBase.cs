/*
 * Stores a guild or player id through Init and passes it to the onItemClick delegate on click, if
 * one is attached.
 */
using UnityEngine;

public class LeaderboardItemBase : MonoBehaviour
{
    public delegate void OnItemClickNotification(string id);
    //The id is either guildId or playerId
    private string _id;

    public OnItemClickNotification onItemClick;

    public void Init(string id)
    {
        _id = id;
    }

    public void OnItemClick()
    {

        if (onItemClick != null)
        {
            onItemClick(_id);
        }
    }
}
