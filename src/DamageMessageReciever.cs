/*
 * Subclass of MessageReciever that declares no members of its own.
 */
using UnityEngine;

public class DamageMessageReciever : MessageReciever
{

}
