/*
 * Base for pooled list entries, which the container refills through ApplyData.
 */
using UnityEngine;

public abstract class UIListItemBase : MonoBehaviour
{
	public object DataObject;
	public virtual void OnCreateItem() { }
	public abstract void ApplyData(object dataObject);
}
