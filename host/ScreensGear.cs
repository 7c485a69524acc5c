// The gear screens, as their prefabs hold them: the new gear's popup (UIGotNewGear, which the tutorial
// manager opens over the town HUD or the world map when the bag gets gear better than what is worn), the
// reforge (UIReforge, from the inventory's Reforge button), the gear set shops (UIGearSet, the town HUD's
// gear_set_button) and a shop's pieces (UIGearSetDetail), with the list rows they copy per entry. The
// attribute row (UIInventoryAttributeItem) is the one the inventory's detail panel lists too.
using UnityEngine;

namespace Host
{
	public partial class Scenes
	{
		/// <summary>The gear screens under the node root.</summary>
		public static void BuildGearScreens(Transform nodes)
		{
			BuildGotNewGear(nodes);
			BuildReforge(nodes);
			BuildGearSet(nodes);
			BuildGearSetDetail(nodes);
		}

		/// <summary>A row of an attribute list: its label and the line that parts base from extra attributes
		/// (UIInventoryAttributeItem), or its label alone (T: UILabelItemAttrItem, a set piece's maxima).</summary>
		static GameObject AttributeItemPrefab<T>() where T : UIListItemBase
		{
			GameObject prefab = EngineHost.CreatePrefab("AttributeItem");
			prefab.AddComponent<UIWidget>().height = 30;
			Under<UILabel>(prefab.transform, "AttributeLabel");
			Under<UISprite>(prefab.transform, "Sprite");
			prefab.AddComponent<T>();
			return prefab;
		}

		/// <summary>A list (UIListContainer) at the path, its grid below it and the row it copies per entry.</summary>
		static UIListContainer List(Transform parent, string path, string grid, GameObject row)
		{
			GameObject go = Under(parent, path);
			Under<UIGrid>(go.transform, grid).cellHeight = 40;
			UIListContainer list = Under<UIListContainer>(parent, path);
			list.template = row;
			return list;
		}

		/// <summary>A scrolled list: the list with its clipped panel and vertical scroll view.</summary>
		static UIListContainer ScrolledList(Transform parent, string path, GameObject row)
		{
			GameObject go = Under(parent, path);
			go.AddComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, 800, 500);
			go.AddComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
			return List(parent, path, "grid", row);
		}

		/// <summary>The new gear's popup: its fade (TweenAlpha) and the button that wears the best gear of each part.</summary>
		public static UIGotNewGear BuildGotNewGear(Transform nodes)
		{
			UIGotNewGear popup = FilledScreen<UIGotNewGear>("UIGotNewGear", nodes);
			popup._tweenAlpha.duration = 0.3f;
			Clickable(popup.transform, "equip_all_button", popup);
			return popup;
		}

		/// <summary>The reforge: the gear's current and new attribute boards (four attribute lines each, the
		/// power score with its comparison), the price and cost item, the reforge, save and close buttons.</summary>
		public static UIReforge BuildReforge(Transform nodes)
		{
			UIReforge reforge = FilledScreen<UIReforge>("UIReforge", nodes);
			foreach (UIReforgeStatsBoard board in new[] { reforge.currentStatBoard, reforge.newStatBoard })
			{
				board.attributeLabels = new UILabel[4];
				for (int i = 0; i < board.attributeLabels.Length; i++)
					board.attributeLabels[i] = Under<UILabel>(board.table.transform, "Attr" + i);
				board.lineSprite.transform.parent = board.table.transform;
				board.psLabel.transform.parent = board.curPsObj.transform;
				board.psCompareLabel.transform.parent = board.curPsObj.transform;
				board.bestPsLabel.transform.parent = board.bestPsObj.transform;
			}
			ScreenButton(reforge.reforgeButton.gameObject, "ReforgeButton", reforge);
			ScreenButton(reforge.saveButton.gameObject, "SaveButton", reforge);
			reforge.reforgePriceLabel.transform.parent = reforge.reforgeButton.transform;
			Clickable(reforge.transform, "Close", reforge);
			return reforge;
		}

		/// <summary>A set shop of the list: its name and level, the shards owned, the cover, the lock and buy
		/// hints, two bonus lines ("0", "1"); a tap opens the shop's pieces.</summary>
		static GameObject GearSetItemPrefab()
		{
			GameObject prefab = EngineHost.CreatePrefab("GearSetItem");
			Transform t = prefab.transform;
			prefab.AddComponent<UIWidget>().height = 200;
			foreach (string path in new[] { "Frame/Title/Text", "Frame/Level", "Frame/Shards/cnt", "Frame/LockText", "Frame/Desc/0", "Frame/Desc/1" })
				Under<UILabel>(t, path);
			Under<UISprite>(t, "Frame/Shards/bg");
			Under<UITexture>(t, "Frame/Shards/bg/icon");
			Under<UITexture>(t, "Frame/GearSet");
			Under<UISprite>(t, "Frame/GearSet/Bg");
			Under(t, "Frame/BuyTip");
			UIGearSetItemTemplate item = prefab.AddComponent<UIGearSetItemTemplate>();
			prefab.AddComponent<BoxCollider>();
			prefab.AddComponent<UIButton>().onClick.Add(new EventDelegate(item, "OnItemClick"));
			return prefab;
		}

		/// <summary>The set shops: the tabs (all, ready to buy, the event's), the list, the hint shown when
		/// nothing is ready, the close and more shards buttons.</summary>
		public static UIGearSet BuildGearSet(Transform nodes)
		{
			UIGearSet screen = Node<UIGearSet>("UIGearSet", nodes);
			Transform t = screen.transform;
			ScrolledList(t, "Frame/ListPanel", GearSetItemPrefab());
			foreach (string tab in new[] { "All", "Ready", "Event" })
			{
				Under<UIToggle>(t, "Frame/Tabs/" + tab).group = 7;
				Clickable(t, "Frame/Tabs/" + tab, screen);
			}
			Under<UILabel>(t, "Frame/ReadyTip");
			Clickable(t, "Frame/Close", screen);
			Clickable(t, "Frame/MoreShards", screen);
			return screen;
		}

		/// <summary>A piece of a set shop: its name, icon and owned check, its attributes, the price in shards
		/// and the buy buttons (red: not bought before, blue: bought before).</summary>
		static GameObject GearSetPiecePrefab()
		{
			GameObject prefab = EngineHost.CreatePrefab("GearSetPiece");
			Transform t = prefab.transform;
			prefab.AddComponent<UIWidget>().height = 300;
			Under<UILabel>(t, "Frame/Title");
			Under<UITexture>(t, "Frame/Gear");
			Under<UISprite>(t, "Frame/Gear/Bg");
			Under<UISprite>(t, "Frame/Gear/Check");
			List(t, "Frame/Desc", "Grid", AttributeItemPrefab<UILabelItemAttrItem>());
			Under<UILabel>(t, "Frame/Buy/Text");
			Under<UITexture>(t, "Frame/Buy/Text/Mat");
			UIGearSetItemDetailTemplate piece = prefab.AddComponent<UIGearSetItemDetailTemplate>();
			foreach (string buy in new[] { "BuyRed", "BuyBlue" })
			{
				UIButton button = Under<UIButton>(t, "Frame/Buy/" + buy);
				button.gameObject.AddComponent<BoxCollider>();
				button.onClick.Add(new EventDelegate(piece, "OnBuyClick"));
			}
			return prefab;
		}

		/// <summary>A set shop's pieces: the set's name with the pieces owned, the shards owned, the list of
		/// the role's pieces, the close and more shards buttons.</summary>
		public static UIGearSetDetail BuildGearSetDetail(Transform nodes)
		{
			UIGearSetDetail screen = Node<UIGearSetDetail>("UIGearSetDetail", nodes);
			Transform t = screen.transform;
			ScrolledList(t, "Frame/ListPanel", GearSetPiecePrefab());
			Under<UILabel>(t, "Frame/Title/name");
			Under<UISprite>(t, "Frame/Shards");
			Under<UITexture>(t, "Frame/Shards/icon");
			Under<UILabel>(t, "Frame/Shards/cnt");
			Clickable(t, "Frame/Close", screen);
			Clickable(t, "Frame/MoreShards", screen);
			return screen;
		}
	}
}
