/*
 * Fills a constellation detail panel from the ConstellationManager config for one id. The name is
 * always shown. An unlocked constellation gets a short description and one attribute row per
 * socket; a locked one gets the long description with every row hidden. Awake collects the rows
 * under Container/Table once, in hierarchy order, and UpdateSocketAttributes maps socket i of the
 * config to row i. Each row shows one of three socket states: locked with its unlock level, open
 * but empty with the attribute type and owned crystal count, or filled with the socketed crystal's
 * attribute bonus.
 */
#define LOGGING_LEVEL_ERROR
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIConstellationDetail : UIConstellationBaseAnimPanel
{
	private UILabel nameLabel;
	private UILabel shortDescLabel;
	private UILabel descLabel;
	private GameObject horizontalLine;
	/// <summary>
	/// Row objects in child order under Container/Table; their count caps how many sockets can be
	/// shown.
	/// </summary>
	private List<GameObject> attributes;
	
	protected override void Awake()
	{
		base.Awake ();
		Transform trans = transform;
		nameLabel = trans.FindChild("Container/NameLabel").GetComponent<UILabel>();
		descLabel = trans.FindChild("Container/DescLabel").GetComponent<UILabel>();
		shortDescLabel = trans.FindChild("Container/ShortDescLabel").GetComponent<UILabel>();
		horizontalLine = trans.FindChild("Container/HorizontalLine").gameObject;
		attributes = new List<GameObject>();
		Transform socketTrans = trans.FindChild("Container/Table");
		foreach(Transform child in socketTrans)
		{
			attributes.Add(child.gameObject);
		}
	}
	public void OnCloseNode()
	{
	}
	
	/// <summary>
	/// Needs Awake to have run, since every label and row is cached there; storage is only read for
	/// crystal counts of empty sockets.
	/// </summary>
	public void UpdateContent(InventoryStorage storage, string id)
	{
		ConstellationConfig config = Singleton<ConstellationManager>.Instance.configMap[id];
		nameLabel.text = Localization.instance.Get(config.nameIds);
		if(config.unlocked)
		{
			horizontalLine.SetActive(true);
			UpdateSocketAttributes(storage, config);
			// Only one of the two description labels carries text at a time, so the other is
			// cleared in each branch.
			descLabel.text = string.Empty;
			shortDescLabel.text = Localization.instance.Get(config.shortDescIds);
		}
		else
		{
			// Hides every row, including rows a previous unlocked call turned on.
			for(int i=0; i<attributes.Count; i++)
			{
				attributes[i].SetActive(false);
			}
			horizontalLine.SetActive(false);
			descLabel.text = Localization.instance.Get(config.descIds);
			shortDescLabel.text = string.Empty;
		}
	}

	/// <summary>
	/// Rows past the socket count are hidden first, then rows 0 up to the smaller of the two counts
	/// are filled. For example, 3 sockets and 5 rows hide rows 3 and 4, while 6 sockets and 5 rows
	/// fill all five and drop the sixth socket through the break.
	/// </summary>
	private void UpdateSocketAttributes(InventoryStorage storage, ConstellationConfig config)
	{
		for(int i=config.sockets.Count; i<attributes.Count; i++)
		{
			attributes[i].SetActive(false);
		}
		for(int i=0; i<config.sockets.Count; i++)
		{
			if(i >= attributes.Count)
				break;
			
			GameObject go = attributes[i];
			go.SetActive(true);
			
			// Each row needs children named LockSprite, TypeSprite, AttrLabel and ValueLabel; both
			// sprites start off so a state shown for an earlier config does not carry over.
			UISprite lockSprite = go.transform.FindChild("LockSprite").GetComponent<UISprite>();
			UISprite typeSprite = go.transform.FindChild("TypeSprite").GetComponent<UISprite>();
			UILabel attrLabel = go.transform.FindChild("AttrLabel").GetComponent<UILabel>();
			UILabel valueLabel = go.transform.FindChild("ValueLabel").GetComponent<UILabel>();
			lockSprite.enabled = false;
			typeSprite.enabled = false;
			
			ConstellationConfig.Socket socket = config.sockets[i];
			if(!config.IsSocketUnlocked(socket.id))
			{
				attrLabel.color = UIUtils.grayTextColor;
				valueLabel.color = UIUtils.grayTextColor;
				valueLabel.text = string.Empty;
				// The localized template receives socket.enableLevel as its {0} argument.
				attrLabel.text = string.Format(Localization.instance.Get("IDS_UNLOCK_LEVEL"), socket.enableLevel);
				lockSprite.enabled = true;
			}
			else
			{
				if (string.IsNullOrEmpty(socket.socketedId))
				{
					attrLabel.color = UIUtils.grayTextColor;
					valueLabel.color = UIUtils.grayTextColor;
					valueLabel.text = string.Empty;
					// The socket type becomes an attribute id through item display data, then a
					// localization id through UIAttributeList, then text; with 2 crystals of that
					// type in storage the label reads "Name(2)".
					string attributeIds = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData").GetAttributeIdOfSocketType(socket.type);
					attributeIds = EWDataManager.Instance.GetObjFromCache<UIAttributeList>("Assets/UI/ScriptObjects/UIAttributeList.asset").GetAttributeIDS(attributeIds);
					string attrName = Localization.instance.Get(attributeIds);
					attrLabel.text = string.Format("{0}({1})", attrName, storage.GetCrystalCountOfType(socket.type));
					typeSprite.enabled = true;
					typeSprite.spriteName = "Shine_" + socket.type;
				}
				else
				{
					attrLabel.color = UIUtils.normalTextColor;
					valueLabel.color = UIUtils.normalTextColor;
					
					string crystalId = socket.socketedId;
					ItemDisplayData crystalData = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData").GetItemDisplayData(crystalId);
					// Same lookup chain as the empty case, but starting from the socketed
					// crystal's own attributeId.
					string attributeIds = EWDataManager.Instance.GetObjFromCache<UIAttributeList>("Assets/UI/ScriptObjects/UIAttributeList.asset").GetAttributeIDS(crystalData.attributeId);
					string attrName = Localization.instance.Get(attributeIds);
					float attributeValue = crystalData.attributeNum;
					// Chooses the value format: a percentage string, or the value rounded up to an
					// integer, so 2.1 shows as "+3".
					bool bPercentage = EWDataManager.Instance.GetObjFromCache<UIAttributeList>("Assets/UI/ScriptObjects/UIAttributeList.asset").IsAttributePercentage(crystalData.attributeId);
					attrLabel.text = attrName;
					if(bPercentage)
					{
						valueLabel.text = "+" + UIUtils.GetPercentageString(attributeValue);
					}
					else 
					{
						valueLabel.text = "+" + Mathf.CeilToInt(attributeValue);
					}
					typeSprite.enabled = true;
					typeSprite.spriteName = "Shine_" + socket.type;
				}
			}
		}
	}
}
