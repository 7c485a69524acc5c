/*
 * Keeps a pool of list item objects under an NGUI grid or table. It fills them from a data list
 * and hides surplus ones rather than destroying them. InitList calls UpdateDatalist, then asks the
 * grid or table to reposition and can also reset the scroll view. Awake must have run first so
 * that the layout component and the item list exist. _itemList holds every item ever created,
 * while activeItemsCount marks how many of them currently carry data. ScrollListItems tweens the
 * grid items below a given item and reports completion through onScrollFinish.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIListContainer : MonoBehaviour 
{
	public enum ListControlType { UIGrid, UITable }

	public GameObject template;
	public GameObject rootNode;
	/// <summary>
	/// Decides whether Awake looks up a UIGrid or a UITable among the children; only the chosen one
	/// is assigned, and the other stays null.
	/// </summary>
	public ListControlType _controlType;
	
	#region Grid Config
	public int maxItemCount = 8;
	public int maxRows = 4;
	public int maxColumns = 4;
	public int spacing = 128;
	public int padding = 10;
	#endregion
	
	public UIGrid _grid { get; private set; }
	public UITable _table { get; private set; }
	public UIScrollView _scrollView { get; private set; }
	public List<UIListItemBase> _itemList { get; private set; }
	
	public delegate void ScrollFinishCallback();
	public ScrollFinishCallback onScrollFinish;
	
	/// <summary>
	/// This is -1 until the first UpdateDatalist; GetLastListItem treats it, and 0, as an empty
	/// list.
	/// </summary>
	private int activeItemsCount = -1;
	
	void Awake()
	{
		_scrollView = gameObject.GetComponent<UIScrollView>();
		if (_controlType == ListControlType.UIGrid)
		{
			_grid = GetComponentInChildren<UIGrid>();
		}
		else
		{
			_table = GetComponentInChildren<UITable>();
		}

		_itemList = new List<UIListItemBase>();
	}
	
	public void InitList(System.Collections.ArrayList dataList, bool repostion = true)
	{
		if (template != null)
		{
			UpdateDatalist(dataList);
			
			if (repostion)
			{
				RepositionAll();
			}
			else
			{
				RepositionElement();
			}
		}
	}	
	
	public void UpdateDatalist(System.Collections.ArrayList dataList)
	{
		var root = _controlType == ListControlType.UIGrid ?
					_grid.gameObject :
					_table.gameObject;
		
		for (int count = 0; count < dataList.Count; ++count)
		{
			var dataObj = dataList[count];

			UIListItemBase item = null;

			// Existing items are reused in order: with 5 pooled items and 3 data entries, items
			// 0-2 are reactivated and refilled, and the loop below hides items 3 and 4.
			if (count < _itemList.Count)
			{
				item = _itemList[count];
				item.gameObject.SetActive(true);
			}
			else
			{
				// New items are cloned from template under the layout node, so the template must
				// carry a UIListItemBase; OnCreateItem runs once per item, before its first
				// ApplyData.
				GameObject childObj = NGUITools.AddChild(root, template);

				item = childObj.GetComponent<UIListItemBase>();
				item.OnCreateItem();
				_itemList.Add(item);
			}

			item.DataObject = dataObj;
			item.ApplyData(dataObj);
		}

		for (int count = dataList.Count; count < _itemList.Count; ++count)
		{
			_itemList[count].gameObject.SetActive(false);
		}

		activeItemsCount = dataList.Count;
	}
	
	public void ClearList()
	{
		for (int idx = 0; idx < _itemList.Count; ++idx)
		{
			Destroy(_itemList[idx].gameObject);
		}
		
		_itemList.Clear();
		activeItemsCount = 0;
	}
	
	public void ScrollListItems(UIListItemBase indexItem, Vector3 indexPos, float duration)
	{
		int indexOfItemList = _itemList.IndexOf(indexItem);
		if (indexOfItemList >= 0)
		{
			// The grid's child order can differ from _itemList order, so the item is located again
			// in the grid's own list.
			var items = _grid.GetChildList();
			var indexOfGrid = items.IndexOf(indexItem.transform);
			if (indexOfGrid >= 0)
			{
				UITweener tw = null;
				Vector3 offset = Vector3.zero;
				for (int idx = indexOfGrid + 1; idx < items.size; ++idx)
				{
					Transform trans = items[idx];
					if (offset == Vector3.zero)
					{
						// The offset is taken from the first item after indexItem, with x zeroed,
						// and is applied to every later item. With indexPos (0,-100) and that item
						// at (0,-228), each following item slides up by 128.
						offset = indexPos - trans.transform.localPosition;
						offset.x = 0;
					}
					
					var to = trans.gameObject.AddComponent<TweenPosition>();
					to.from = trans.transform.localPosition;
					to.to = to.from + offset;
					to.tweenGroup = 1;
					to.enabled = true;
					to.duration = duration;
					tw = to;
				}

				if (tw != null)
				{
					tw.tweenGroup = 1;
					// Only the last tween created gets the finish callback, so onScrollFinish
					// fires once per call, and not at all when indexItem is the last child.
					tw.AddOnFinished(OnScrollTweenFinished);
				}
			}
		}
	}
	
	void OnScrollTweenFinished ()
	{
		if (onScrollFinish != null) { onScrollFinish(); }
	}
	
	public UIListItemBase GetFirstListItem()
	{
		if(_itemList.Count > 0)
			return _itemList[0];
		else
			return null;
	}
	
	public UIListItemBase GetLastListItem()
	{
		if (activeItemsCount > 0)
		{
			// Returns the last item that holds data, not the last pooled one, because hidden
			// surplus items sit after it.
			return _itemList[activeItemsCount - 1];
		}
		else
		{
			return null;
		}
	}
	
	public void RepositionAll()
	{
		RepositionElement();

		if (_scrollView != null)
		{
			// Resets the scroll view only after the layout request, so the list is shown from its
			// start.
			_scrollView.ResetPosition();
		}
	}

	void RepositionElement()
	{
		if (_controlType == ListControlType.UIGrid)
		{
			// repositionNow asks NGUI to lay out the children on its next update, not immediately.
			_grid.repositionNow = true;
		}
		else if (_controlType == ListControlType.UITable)
		{
			_table.repositionNow = true;
		}
	}
}
