// The town's economy screens, as their prefabs hold them: the inventory (the bag's grid, the item and
// character panels, the VIP check and the breakdown panel), the reforge, the gacha's cover, detail and
// result pages, and the assets they load by path. The town HUD opens them (inventory_button,
// gacha_button ...).
using UnityEngine;

namespace Host
{
	public partial class Scenes
	{
		/// <summary>The economy screens under the node root, and what they look up beside it.</summary>
		public static void BuildEconomyScreens(Transform nodes)
		{
			RegisterEconomyAssets();
			// The bag's tips line (UITips.Instance) stands beside the screens, kept with the UI root.
			UITips tips = Node<UITips>("UITips", nodes.parent);
			Node<UILabel>("tips_label", tips.transform);
			Node<VIPManager>("VIPManager", nodes.parent);
			BuildInventory(nodes);
		}

		static void RegisterEconomyAssets()
		{
			Resources.RegisterPrefab("Assets/UI/ScriptObjects/UIAttributeOrderList.asset", ScriptableObject.CreateInstance<UIAttributeOrderList>());
			// The attributes' names and icons (a world that has its own keeps it).
			if (Resources.Load("Assets/UI/ScriptObjects/UIAttributeList.asset") == null)
			{
				UIAttributeList attributes = ScriptableObject.CreateInstance<UIAttributeList>();
				attributes.items = new UIAttributeItem[0];
				Resources.RegisterPrefab("Assets/UI/ScriptObjects/UIAttributeList.asset", attributes);
			}
		}

		/// <summary>A child at a slash path below parent (made as needed), with a T (added when missing).</summary>
		static T At<T>(Transform parent, string path) where T : Component
		{
			GameObject go = At(parent, path);
			T c = go.GetComponent<T>();
			return c != null ? c : go.AddComponent<T>();
		}

		/// <summary>A private serialized field, set as the prefab sets it.</summary>
		static void Serialize(object target, string field, object value)
		{
			target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
		}

		static GameObject At(Transform parent, string path)
		{
			foreach (string name in path.Split('/'))
			{
				Transform next = parent.Find(name);
				parent = next != null ? next : Node(name, parent).transform;
			}
			return parent.gameObject;
		}

		/// <summary>Buttons at the paths below a screen, each sending it its name (Message).</summary>
		static void Buttons(Transform t, UINodeDelegate screen, params string[] paths)
		{
			foreach (string path in paths)
			{
				int slash = path.LastIndexOf('/');
				Button(path.Substring(slash + 1), slash < 0 ? t : At(t, path.Substring(0, slash)).transform, screen);
			}
		}

		/// <summary>
		/// The inventory: the children UIInventory and its panels find by path: the filter tabs, the bag's
		/// count and VIP button, the bottom buttons (equip, sell with its price, break down, reforge), the
		/// bag's grid (a clipped scroll view of rows of four cells, UIInventoryItemsSet), the item's and the
		/// character's detail panels, the VIP check and the breakdown result (a grid with its cell).
		/// </summary>
		static void BuildInventory(Transform nodes)
		{
			UIInventory screen = Node<UIInventory>("UIInventory", nodes);
			Transform t = screen.transform;
			At(t, "SubTypePanel");
			foreach (string name in new[] { "All", "Weapons", "Other" })
				At<UILabel>(t, "SubTypePanel/Container/" + name + "/Label");
			At<UILabel>(t, "SubTypePanel/Container/Select/LabelTemplate");
			At<UILabel>(t, "Package/InventoryCountLabel");
			At<UIProgressBar>(t, "Package/InventoryProgress");
			At<UILabel>(t, "Package/AllType/Label");
			Buttons(t, screen, "Package/VIPButton", "BottomButtons/Equip", "BottomButtons/Sell", "BottomButtons/BreakDown", "BottomButtons/Reforge", "Close");
			At<UILabel>(t, "BottomButtons/Sell/PriceLabel");
			At<UILabel>(t, "BottomButtons/CharacterPS/Label");

			// The bag's grid: a clipped scroll view with two rows of four cells; a cell selects its item.
			GameObject scroll = At(t, "Package/ItemsPanel/ScrollView");
			UIPanel panel = scroll.AddComponent<UIPanel>();
			panel.baseClipRegion = new Vector4(0, 0, 400, 200);
			UIScrollView scrollView = scroll.AddComponent<UIScrollView>();
			scrollView.movement = UIScrollView.Movement.Vertical;
			SpringPanel spring = scroll.AddComponent<SpringPanel>();
			UIWrapContent wrapContent = At<UIWrapContent>(scroll.transform, "Wrap");
			for (int row = 0; row < 2; row++)
			{
				GameObject set = At(wrapContent.transform, "Set" + row);
				set.AddComponent<UIWidget>().height = 100;
				UIInventoryItem[] cells = new UIInventoryItem[4];
				for (int i = 0; i < 4; i++)
				{
					UIInventoryItem item = Node<UIInventoryItem>("Cell" + i, set.transform);
					Transform cell = item.transform;
					Serialize(item, "iconTexture", At<UITexture>(cell, "Icon"));
					Serialize(item, "extraSprite", At<UISprite>(cell, "Extra"));
					Serialize(item, "bgSprite", At<UISprite>(cell, "Bg"));
					Serialize(item, "gearStatusSprite", At<UISprite>(cell, "Status"));
					Serialize(item, "newSprite", At<UISprite>(cell, "New"));
					Serialize(item, "gsCompareLabel", At<UILabel>(cell, "Compare"));
					Serialize(item, "itemCountLabel", At<UILabel>(cell, "Count"));
					Serialize(item, "highlightSprite", At<UISprite>(cell, "Highlight"));
					// A tap selects the cell's item.
					cell.gameObject.AddComponent<BoxCollider>();
					cell.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(screen, "OnSelectItemCallback") { parameters = new[] { new EventDelegate.Parameter(item, null) } });
					cells[i] = item;
				}
				set.AddComponent<UIInventoryItemsSet>().items = cells;
			}
			UIInventoryItemsPanel itemsPanel = At<UIInventoryItemsPanel>(t, "Package/ItemsPanel");
			itemsPanel.scrollView = scrollView;
			itemsPanel.springPanel = spring;
			itemsPanel.wrapContent = wrapContent;

			Transform detail = At(t, "ItemDetailPanel").transform;
			foreach (string path in new[] { "Name", "SignGS/CurrentGS", "RequiresLevelContainer/RequiresLevel", "DesLabel" })
				At<UILabel>(detail, path);
			At<UIListContainer>(detail, "DescListGroup/DescList");
			detail.gameObject.AddComponent<UIInventoryItemDetailPanel>();

			Transform character = At(t, "CharacterDetailPanel").transform;
			foreach (string path in new[] { "VIP/Label", "RoleIcon/NickNameLabel", "RoleIcon/GuildNameLabel", "BasicInfo/Level",
				"BasicInfo/Attack/ValueLabel", "BasicInfo/Defence/ValueLabel", "BasicInfo/HP/ValueLabel", "BasicInfo/PS/Label",
				"BasicInfo/Attack/Title", "BasicInfo/Defence/Title", "BasicInfo/HP/Title" })
				At<UILabel>(character, path);
			At<UISprite>(character, "RoleIcon");
			At<UIProgressBar>(character, "BasicInfo/EXP/XPProgress");
			At<UIListContainer>(character, "AttributeListGroup/AttributeList");
			character.gameObject.AddComponent<UIInventoryCharacterDetailPanel>();

			UICheckVIPPanel check = At<UICheckVIPPanel>(t, "CheckVIPPanel");
			check.titleLabel = At<UILabel>(check.transform, "Title");
			check.contentLabel = At<UILabel>(check.transform, "Content");
			check.buttonLabel = At<UILabel>(check.transform, "Button/Label");
			UIGearBreakDownPanel breakdown = At<UIGearBreakDownPanel>(t, "GearBreakDownPanel");
			breakdown.itemsGrid = At<UIGrid>(breakdown.transform, "Grid");
			Transform result = At<UISprite>(breakdown.itemsGrid.transform, "Cell").transform;
			At<UISprite>(At<UITexture>(result, "Texture").transform, "Sprite");
			At<UILabel>(result, "ItemNameLabel");
			At<UILabel>(result, "ItemCountLabel");
			At<UIPreview>(t, "PreviewAnchor/PlayerPerviewCtrl");
			screen._allButtons = new BoxCollider[0];
		}
	}
}
