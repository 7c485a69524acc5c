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
			BuildGachaCover(nodes);
			BuildGachaDetail(nodes);
			BuildGachaResult(nodes);
		}

		static void RegisterEconomyAssets()
		{
			Resources.RegisterPrefab("Assets/UI/UINodes/Gacha/UIGachaAnim.prefab", GachaAnimPrefab());
			Resources.RegisterPrefab("Assets/UI/ScriptObjects/UIAttributeOrderList.asset", ScriptableObject.CreateInstance<UIAttributeOrderList>());
			// The attributes' names and icons (a world that has its own keeps it).
			if (Resources.Load("Assets/UI/ScriptObjects/UIAttributeList.asset") == null)
			{
				UIAttributeList attributes = ScriptableObject.CreateInstance<UIAttributeList>();
				attributes.items = new UIAttributeItem[0];
				Resources.RegisterPrefab("Assets/UI/ScriptObjects/UIAttributeList.asset", attributes);
			}
		}

		/// <summary>A private serialized field, set as the prefab sets it.</summary>
		static void Serialize(object target, string field, object value)
		{
			target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
		}

		/// <summary>Buttons at the paths below a screen, each sending it its name (Message).</summary>
		static BoxCollider[] Buttons(Transform t, UINodeDelegate screen, params string[] paths)
		{
			return System.Array.ConvertAll(paths, path => Clickable(t, path, screen));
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
			// the filter's tab opens the panel of kinds, each of which filters the bag
			Under(t, "SubTypePanel");
			Buttons(t, screen, "Package/Filter", "SubTypePanel/CloseSubType");
			foreach (string name in new[] { "All", "Weapons", "Crystal", "Other" })
			{
				Under<UILabel>(t, "SubTypePanel/Container/" + name + "/Label");
				Clickable(t, "SubTypePanel/Container/" + name, screen);
			}
			Under<UILabel>(t, "SubTypePanel/Container/Select/LabelTemplate");
			Under<UILabel>(t, "Package/InventoryCountLabel");
			Under<UIProgressBar>(t, "Package/InventoryProgress");
			Under<UILabel>(t, "Package/AllType/Label");
			BoxCollider[] buttons = Buttons(t, screen, "Package/VIPButton", "BottomButtons/Equip", "BottomButtons/Sell", "BottomButtons/BreakDown", "BottomButtons/Reforge", "Close");
			Under<UILabel>(t, "BottomButtons/Sell/PriceLabel");
			Under<UILabel>(t, "BottomButtons/CharacterPS/Label");

			// The bag's grid: a clipped scroll view showing three rows of four cells (the tutorial's Equip step
			// points at the tenth item), a fourth row to wrap; a cell selects its item.
			GameObject scroll = Under(t, "Package/ItemsPanel/ScrollView");
			UIPanel panel = scroll.AddComponent<UIPanel>();
			panel.baseClipRegion = new Vector4(0, 0, 400, 300);
			UIScrollView scrollView = scroll.AddComponent<UIScrollView>();
			scrollView.movement = UIScrollView.Movement.Vertical;
			SpringPanel spring = scroll.AddComponent<SpringPanel>();
			UIWrapContent wrapContent = Under<UIWrapContent>(scroll.transform, "Wrap");
			for (int row = 0; row < 4; row++)
			{
				GameObject set = Under(wrapContent.transform, "Set" + row);
				set.AddComponent<UIWidget>().height = 100;
				UIInventoryItem[] cells = new UIInventoryItem[4];
				for (int i = 0; i < 4; i++)
				{
					UIInventoryItem item = Node<UIInventoryItem>("Cell" + i, set.transform);
					Transform cell = item.transform;
					Serialize(item, "iconTexture", Under<UITexture>(cell, "Icon"));
					Serialize(item, "extraSprite", Under<UISprite>(cell, "Extra"));
					Serialize(item, "bgSprite", Under<UISprite>(cell, "Bg"));
					Serialize(item, "gearStatusSprite", Under<UISprite>(cell, "Status"));
					Serialize(item, "newSprite", Under<UISprite>(cell, "New"));
					Serialize(item, "gsCompareLabel", Under<UILabel>(cell, "Compare"));
					Serialize(item, "itemCountLabel", Under<UILabel>(cell, "Count"));
					Serialize(item, "highlightSprite", Under<UISprite>(cell, "Highlight"));
					// A tap selects the cell's item.
					cell.gameObject.AddComponent<BoxCollider>();
					cell.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(screen, "OnSelectItemCallback") { parameters = new[] { new EventDelegate.Parameter(item, null) } });
					cells[i] = item;
				}
				set.AddComponent<UIInventoryItemsSet>().items = cells;
			}
			UIInventoryItemsPanel itemsPanel = Under<UIInventoryItemsPanel>(t, "Package/ItemsPanel");
			itemsPanel.scrollView = scrollView;
			itemsPanel.springPanel = spring;
			itemsPanel.wrapContent = wrapContent;

			Transform detail = Under(t, "ItemDetailPanel").transform;
			foreach (string path in new[] { "Name", "SignGS/CurrentGS", "RequiresLevelContainer/RequiresLevel", "DesLabel" })
				Under<UILabel>(detail, path);
			List(detail, "DescListGroup/DescList", "Grid", AttributeItemPrefab<UIInventoryAttributeItem>());
			detail.gameObject.AddComponent<UIInventoryItemDetailPanel>();

			Transform character = Under(t, "CharacterDetailPanel").transform;
			foreach (string path in new[] { "VIP/Label", "RoleIcon/NickNameLabel", "RoleIcon/GuildNameLabel", "BasicInfo/Level",
				"BasicInfo/Attack/ValueLabel", "BasicInfo/Defence/ValueLabel", "BasicInfo/HP/ValueLabel", "BasicInfo/PS/Label",
				"BasicInfo/Attack/Title", "BasicInfo/Defence/Title", "BasicInfo/HP/Title" })
				Under<UILabel>(character, path);
			Under<UISprite>(character, "RoleIcon");
			Under<UIProgressBar>(character, "BasicInfo/EXP/XPProgress");
			Under<UIListContainer>(character, "AttributeListGroup/AttributeList");
			character.gameObject.AddComponent<UIInventoryCharacterDetailPanel>();
			// The power score opens the character's panel, its close button hides it.
			Buttons(t, screen, "BottomButtons/CharacterInfo", "CharacterDetailPanel/CloseCharacterInfo");

			UICheckVIPPanel check = Under<UICheckVIPPanel>(t, "CheckVIPPanel");
			check.titleLabel = Under<UILabel>(check.transform, "Title");
			check.contentLabel = Under<UILabel>(check.transform, "Content");
			check.buttonLabel = Under<UILabel>(check.transform, "Button/Label");
			UIGearBreakDownPanel breakdown = Under<UIGearBreakDownPanel>(t, "GearBreakDownPanel");
			breakdown.itemsGrid = Under<UIGrid>(breakdown.transform, "Grid");
			Transform result = Under<UISprite>(breakdown.itemsGrid.transform, "Cell").transform;
			Under<UISprite>(Under<UITexture>(result, "Texture").transform, "Sprite");
			Under<UILabel>(result, "ItemNameLabel");
			Under<UILabel>(result, "ItemCountLabel");
			Under<UIPreview>(t, "PreviewAnchor/PlayerPerviewCtrl");
			// the buttons the tutorial locks but one (LockButtons)
			screen._allButtons = buttons;
		}

		/// <summary>The gate animation the result page plays (UIGachaAnim with its gate and mask), its timeline
		/// playing by itself: the sound at the start, the gate opening after a second, the end after two.</summary>
		static GameObject GachaAnimPrefab()
		{
			GameObject prefab = EngineHost.CreatePrefab("UIGachaAnim");
			UIGachaAnim anim = prefab.AddComponent<UIGachaAnim>();
			AnimationClip timeline = new AnimationClip { name = "gacha_timeline", length = 2f };
			timeline.AddEvent(new AnimationEvent { functionName = "OnTimeLineStart", time = 0.01f });
			timeline.AddEvent(new AnimationEvent { functionName = "OnGateOpenStart", time = 1f });
			timeline.AddEvent(new AnimationEvent { functionName = "OnTimeLineFinish", time = 2f });
			prefab.AddComponent<Animation>().clip = timeline;
			prefab.AddComponent<PlayAutomatically>();
			anim._gate = Under<Animation>(prefab.transform, "Gate");
			anim.mask = Under<MeshRenderer>(prefab.transform, "Mask");
			anim.mask.sharedMaterial = new Material("gacha_mask");
			return prefab;
		}

		/// <summary>
		/// Unity's part for an Animation that plays by itself (its playAutomatically): its default clip plays
		/// when the object starts, and the clip's events reach the object's scripts as its time runs.
		/// </summary>
		public class PlayAutomatically : MonoBehaviour
		{
			void Start()
			{
				GetComponent<Animation>().Play();
			}

			void Update()
			{
				// reading a state brings its time up to now, firing the events passed
				foreach (AnimationState state in GetComponent<Animation>())
					_ = state.enabled;
			}
		}

		/// <summary>The cover page: the scroll view's grid with the card template it copies per offer.</summary>
		static UIGachaCoverPage BuildGachaCover(Transform nodes)
		{
			GameObject node = Node("UIGachaCoverPage", nodes);
			Under(node.transform, "CardList/ScrollView").AddComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, 900, 400);
			Transform card = Under(node.transform, "CardList/ScrollView/Grid/GachaCardItem").transform;
			card.gameObject.AddComponent<UIWidget>().width = 200;
			Under<WebTexture>(card, "AdWebTexture");
			Under<UIWidget>(card, "Normal");
			foreach (string path in new[] { "Normal/TypeLabel", "Normal/PromotionBGSprite/PromotionLabel", "Normal/BottomPart/PrimeCostLabel",
				"Normal/BottomPart/FreeIndicatorLabel", "Normal/BottomPart/PriceInfo/CountLabel", "Normal/BottomPart/NowFreeLabel" })
				Under<UILabel>(card, path);
			Under<UITexture>(card, "Normal/GachaTexture");
			Under<UIWidget>(card, "Normal/BottomPart/PriceInfo");
			Under<UISprite>(card, "Normal/BottomPart/PriceInfo/CurrencySprite");
			Under<BoxCollider>(card, "ClickableCollider");
			UIGachaCoverPage cover = node.AddComponent<UIGachaCoverPage>();
			cover._allButtons = new BoxCollider[0];
			Buttons(node.transform, cover, "Close");
			return cover;
		}

		/// <summary>The detail page: the offer, its guarantee panel, its rewards and the buy buttons (one draw, ten).</summary>
		static UIGachaDetailPage BuildGachaDetail(Transform nodes)
		{
			GameObject node = Node("UIGachaDetailPage", nodes);
			Transform t = node.transform;
			Under<UITexture>(t, "LeftPart/GachaTexture");
			foreach (string path in new[] { "LeftPart/PromotionBGSprite/PromotionLabel", "LeftPart/GachaTitleLabel", "LeftPart/TipBG/GachaDescLabel", "LeftPart/FreeLabel" })
				Under<UILabel>(t, path);
			// The guarantee panel.
			Transform g = Under(t, "GuaranteePanel").transform;
			Under<UIWidget>(g, "Guarantee");
			Under<UILabel>(g, "Guarantee/NTimes");
			Under<UILabel>(g, "Guarantee/ProgressLabel");
			UIProgressBar bar = Under<UIProgressBar>(g, "Guarantee/ProgressBar");
			bar.foregroundWidget = Under<UISprite>(bar.transform, "Fill");
			Under<UISprite>(g, "Guarantee/IconBGSprite");
			Under<UITexture>(g, "Guarantee/IconBGSprite/NextItemTexture");
			Under<UISprite>(g, "Guarantee/IconBGSprite/QuestionMarkSprite");
			Under<ParticleSystem>(g, "Guarantee/IconBGSprite/Box");
			Under<UIGrid>(g, "TargetPosition/Grid");
			Under<UISprite>(g, "TargetPosition/Grid/ItemTemplate").gameObject.AddComponent<TweenScale>();
			Under<UISprite>(Under<UITexture>(g, "TargetPosition/Grid/ItemTemplate/Icon").transform, "Groove");
			Under<ParticleSystem>(g, "TargetPosition/ShanGuang");
			Under<UISprite>(g, "Mask");
			Under(g, "NormalPosition");
			// The offer's rewards: four slots and the question mark (the fifth).
			for (int i = 0; i < 5; i++)
			{
				Transform slot = Under<UISprite>(t, "RightPart/Items/Item" + i).transform;
				Under<UISprite>(slot, "Icon/Groove");
				slot.FindChild("Icon").gameObject.AddComponent<UITexture>();
				Under<UILabel>(slot, "Attr");
			}
			foreach (string button in new[] { "BatchBuyButton", "BuyButton" })
			{
				Transform b = Under<UIButton>(t, "BottomPart/" + button).transform;
				b.gameObject.AddComponent<UIWidget>();
				b.gameObject.AddComponent<UIAlignChildren>();
				foreach (string path in new[] { "CountLabelBG/CountLabel", "CostLabel", "PrimeCostLabel" })
					Under<UILabel>(b, path);
				Under<UISprite>(b, "CurrencySprite");
			}
			UIGachaDetailPage detail = node.AddComponent<UIGachaDetailPage>();
			detail._allButtons = Buttons(t, detail, "BottomPart/BuyButton", "BottomPart/BatchBuyButton", "Close");
			return detail;
		}

		/// <summary>The result page: ten slots for the drawn cards, continue and skip.</summary>
		static UIGachaResultPage BuildGachaResult(Transform nodes)
		{
			GameObject node = Node("UIGachaResultPage", nodes);
			Transform t = node.transform;
			Under(t, "Frame").AddComponent<Animation>();
			Under<ParticleSystem>(t, "Frame/Decorations/congratulations");
			Under<UIGrid>(t, "Frame/Items");
			for (int i = 0; i < 10; i++)
			{
				Transform slot = Under<UISprite>(t, "Frame/Items/Slot" + i).transform;
				slot.gameObject.AddComponent<TweenScale>().duration = 0.2f;
				slot.gameObject.AddComponent<BoxCollider>();
				Under<UISprite>(Under<UITexture>(slot, "IconTexture").transform, "Groove");
				Under<UILabel>(slot, "AttrLabel");
			}
			Under<UIButton>(t, "Frame/ContinueButton");
			Under<UILabel>(t, "Frame/SkipButton");
			UIGachaResultPage result = node.AddComponent<UIGachaResultPage>();
			Buttons(t, result, "Frame/ContinueButton", "Frame/SkipButton");
			return result;
		}
	}
}
