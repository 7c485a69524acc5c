// The growth screens, as their prefabs hold them: the character screen (UICharUpdate, the town HUD's
// charinfo_button), and from it the training (UITraining), skill (UISkillManage) and star map
// (UIConstellation) screens; the crystal shop (UICrystalShop, from the star map) and the level up
// (UILevelUp, over a mission's result). Each has the children its code finds by path and the buttons
// named after its messages (UINodeDelegate.Message); the item prefabs they load by path are registered
// here. The cheat menu (EWCheat) and AdvanceEffectMgr (the character screen turns the post effects off and on) stand under the UI root.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public partial class Scenes
	{
		public const string TrainingItemPath = "Assets/UI/UINodes/UITrainingItem.prefab";
		public const string ConstellationPagePath = "Assets/UI/Constellations/Page.prefab";
		public const string AttributeListPath = "Assets/UI/ScriptObjects/UIAttributeList.asset";

		/// <summary>The growth screens under the nodes, their prefabs registered.</summary>
		public static void BuildGrowthScreens(Transform nodes)
		{
			RegisterGrowthAssets();
			// The post effects of a camera (its clone is made from the empty prefab): off until a screen that
			// turned them off turns them on again; they draw nothing here.
			AdvanceEffectMgr effects = Node<Camera>("AdvanceEffectMgr", nodes.parent).gameObject.AddComponent<AdvanceEffectMgr>();
			effects._emptyObjPrefab = EngineHost.CreatePrefab("EmptyObj");
			effects._screenMat = new Material((Shader)null);
			effects._downSampleFactor = 2;
			effects.enabled = false;
			BuildCharUpdate(nodes);
			BuildLevelUp(nodes);
			BuildTraining(nodes);
			BuildSkillManage(nodes);
			BuildConstellation(nodes);
			BuildCrystalShop(nodes);
			BuildCheats(nodes.parent);
		}

		/// <summary>The cheat menu (EWCheat), kept with the UI root: a finger held in the top-left corner
		/// opens it over the UI camera (its IMGUI buttons: the host's `gui CAPTION`).</summary>
		public static EWCheat BuildCheats(Transform root)
		{
			return Node<EWCheat>("EWCheat", root);
		}

		static void RegisterGrowthAssets()
		{
			Resources.RegisterPrefab(TrainingItemPath, TrainingItemPrefab());
			Resources.RegisterPrefab(ConstellationPagePath, ConstellationPagePrefab());
			UIAttributeList attributes = ScriptableObject.CreateInstance<UIAttributeList>();
			List<UIAttributeItem> items = new List<UIAttributeItem>();
			foreach (string name in new[] { "Attack", "Defence", "Hp" })
				items.Add(new UIAttributeItem { attributeName = name, attributeIDS = "IDS_" + name.ToUpper() });
			attributes.items = items.ToArray();
			Resources.RegisterPrefab(AttributeListPath, attributes);
		}

		/// <summary>The object at a path such as "Content/Progress/ProgressBar" under parent (made as needed).</summary>
		static GameObject Under(Transform parent, string path)
		{
			foreach (string name in path.Split('/'))
			{
				Transform next = parent.FindChild(name);
				parent = next != null ? next : Node(name, parent).transform;
			}
			return parent.gameObject;
		}

		/// <summary>The component T at a path under parent (the object and the component made as needed).</summary>
		static T Under<T>(Transform parent, string path) where T : Component
		{
			GameObject go = Under(parent, path);
			T c = go.GetComponent<T>();
			return c != null ? c : go.AddComponent<T>();
		}

		/// <summary>The object at the path made a button (with its collider) that sends the screen its name.</summary>
		static BoxCollider Clickable(Transform parent, string path, UINodeDelegate screen)
		{
			return Clickable(Under(parent, path), screen);
		}

		/// <summary>The object made a button (with its collider) that sends the screen its name.</summary>
		static BoxCollider Clickable(GameObject go, UINodeDelegate screen)
		{
			UIButton button = go.GetComponent<UIButton>() ?? go.AddComponent<UIButton>();
			button.onClick.Add(new EventDelegate(screen, "Message") { parameters = new[] { new EventDelegate.Parameter(go, null) } });
			return go.GetComponent<BoxCollider>() ?? go.AddComponent<BoxCollider>();
		}

		/// <summary>A screen whose serialized references each get a child of the field's name (as its prefab
		/// sets them), one level into the components they name.</summary>
		static T FilledScreen<T>(string name, Transform nodes) where T : MonoBehaviour
		{
			GameObject go = Node(name, nodes);
			T screen = go.AddComponent<T>();
			Fill(screen, 0);
			return screen;
		}

		/// <summary>The character screen: its labels and tips, the detail page (hidden), the current page
		/// with the close, all characters, training, skill and star map buttons and the preview.</summary>
		public static UICharUpdate BuildCharUpdate(Transform nodes)
		{
			UICharUpdate c = FilledScreen<UICharUpdate>("UICharUpdate", nodes);
			c._playerDetailPage.gameObject.SetActive(false);
			c._curCharPage.name = "CurCharPage";
			Transform page = c._curCharPage.transform;
			c._constellationButton.name = "constellation_button";
			c._constellationButton.transform.parent = Under(page, "RightAnchor").transform;
			c._allButtons = new[] {
				Clickable(page, "Close", c), Clickable(page, "LeftAnchor/all_char_button", c),
				Clickable(page, "RightAnchor/training_button", c), Clickable(page, "RightAnchor/skill_button", c),
				Clickable(page, "RightAnchor/constellation_button", c) };
			UIPreview preview = Under<UIPreview>(page, "PreviewAnchor/PerviewCtrl");
			preview._playerCamera = Under<Camera>(preview.transform, "Camera");
			return c;
		}

		/// <summary>The level up screen: the frame with the sprite and its three tweens, the last of which closes it.</summary>
		public static UILevelUp BuildLevelUp(Transform nodes)
		{
			UILevelUp l = FilledScreen<UILevelUp>("UILevelUp", nodes);
			GameObject sprite = Under<UISprite>(Under<UIWidget>(l.transform, "Frame").transform, "sprite").gameObject;
			sprite.AddComponent<TweenAlpha>();
			sprite.AddComponent<TweenPosition>();
			sprite.AddComponent<TweenScale>().AddOnFinished(l.OnTweenFinished);
			return l;
		}

		/// <summary>A part of the training strip: its picture, its level label with the arrow.</summary>
		static GameObject TrainingItemPrefab()
		{
			GameObject prefab = EngineHost.CreatePrefab("UITrainingItem");
			Under<UISprite>(prefab.transform, "Texture");
			Under<UISprite>(prefab.transform, "Label/Green");
			prefab.transform.FindChild("Label").gameObject.AddComponent<UILabel>();
			prefab.AddComponent<BoxCollider>();
			prefab.AddComponent<UITrainingItem>();
			return prefab;
		}

		/// <summary>The training screen: the labels Awake finds, three material slots, the part strip and its buttons.</summary>
		public static UITraining BuildTraining(Transform nodes)
		{
			UITraining training = Node<UITraining>("UITraining", nodes);
			Transform t = training.transform;
			foreach (string path in new[] { "Content/ButtonBottom/TrainingButton/PriceLabel", "Content/Decorations/BgMid/PartName",
				"Content/Progress/ProgressLabel", "Content/DescLabel", "Content/PS/Label" })
				Under<UILabel>(t, path);
			UIProgressBar bar = Under<UIProgressBar>(t, "Content/Progress/ProgressBar");
			bar.foregroundWidget = Under<UISprite>(bar.transform, "Fill");
			Under(t, "Content/Progress/ProgressMaxLabel");
			BoxCollider trainButton = Clickable(t, "Content/ButtonBottom/TrainingButton", training);
			Clickable(t, "Content/ButtonBottom/BuyAllMaterialsButton", training);
			BoxCollider close = Clickable(t, "Close", training);
			foreach (string attr in new[] { "Attribute1", "Attribute2" })
				foreach (string label in new[] { "CurAttr", "NextAttr", "TypeLabel" })
					Under<UILabel>(t, "Content/TrainingAttributes/" + attr + "/" + label);
			for (int i = 1; i <= 3; i++)
			{
				Transform mat = Under<UITexture>(t, "Content/Materials/Mat" + i).transform;
				Clickable(mat.parent, mat.name, training);
				Under<UILabel>(mat, "Count");
				Under<UISprite>(mat, "BGSprite");
				Under<TweenAlpha>(mat, "AddSprite");
			}
			GameObject strip = Under(t, "EquipmentParts/ItemCenter");
			strip.AddComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, 600, 200);
			strip.AddComponent<UIScrollView>().movement = UIScrollView.Movement.Horizontal;
			GameObject grid = Under(strip.transform, "Grid");
			grid.AddComponent<UIGrid>().cellWidth = 150;
			grid.AddComponent<UICenterOnChild>();
			training.gameObject.AddComponent<UITrainingFlowViewer>();
			training._allButtons = new[] { trainButton, close };
			return training;
		}

		/// <summary>A skill of the list: name, level, icon, the selection and the arrows.</summary>
		static GameObject SkillItemPrefab()
		{
			GameObject prefab = EngineHost.CreatePrefab("SkillItem");
			foreach (string name in new[] { "Name", "Level" })
				Under<UILabel>(prefab.transform, name);
			Under<UITexture>(prefab.transform, "Icon");
			Under<UISprite>(prefab.transform, "bg/selected").gameObject.AddComponent<TweenAlpha>();
			Under<UISprite>(prefab.transform, "Red");
			Under<UISprite>(prefab.transform, "Green");
			prefab.AddComponent<BoxCollider>();
			prefab.AddComponent<UISkillDisplayItemTemplate>();
			return prefab;
		}

		/// <summary>The skill screen: the tabs (Active, Passive), the description, the cost, the upgrade and close buttons and the skill list.</summary>
		public static UISkillManage BuildSkillManage(Transform nodes)
		{
			UISkillManage screen = Node<UISkillManage>("UISkillManage", nodes);
			Transform t = screen.transform;
			foreach (string tab in new[] { "Active", "Passive" })
			{
				Under<UIToggle>(t, "Frame/Tabs/" + tab);
				Clickable(t, "Frame/Tabs/" + tab, screen);
				Under<TweenScale>(t, "Frame/Tabs/" + tab + "/Select");
				Under<UISprite>(t, "Frame/Tabs/" + tab + "/Select/Red").spriteName = "arrow_red";
				Under<UISprite>(t, "Frame/Tabs/" + tab + "/UnSelect/Red");
			}
			Under<UISprite>(t, "Frame/Tabs/Green").spriteName = "arrow_green";
			foreach (string path in new[] { "Frame/Desc/SkillLvSpec", "Frame/Desc/SkillDesc", "Frame/Desc/RequireLevel",
				"Frame/Desc/ReachMaxLevel", "Frame/Material/count", "Frame/Upgrade/count", "Frame/PS/Label" })
				Under<UILabel>(t, path);
			Under<UITexture>(t, "Frame/Material/icon");
			Clickable(t, "Frame/Material/icon", screen);
			Under<UISprite>(t, "Frame/Material/icon/bg");
			Under<UISprite>(t, "Frame/Material/icon/AddSprite");
			BoxCollider[] buttons = { Clickable(t, "Frame/Upgrade", screen), Clickable(t, "Frame/Close", screen) };
			GameObject list = Under(t, "Frame/ListPanel");
			list.AddComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, 200, 600);
			list.AddComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
			GameObject grid = Under(list.transform, "grid");
			grid.AddComponent<UIGrid>().cellHeight = 120;
			grid.AddComponent<UICenterOnChild>();
			list.AddComponent<UIListContainer>().template = SkillItemPrefab();
			// the buttons the tutorial locks but one (LockButtons)
			screen._allButtons = buttons;
			return screen;
		}

		/// <summary>A constellation page (ConstellationData's StarPrefab): the lock hint, the picture and two socket slots.</summary>
		static GameObject ConstellationPagePrefab()
		{
			GameObject page = EngineHost.CreatePrefab("Page");
			Transform t = page.transform;
			page.AddComponent<UIWidget>();
			Under<UIPanel>(t, "LockHintPanel");
			Under<UILabel>(t, "LockHintPanel/LockHintLabel");
			Under<UITexture>(t, "Texture");
			for (int i = 0; i < 2; i++)
			{
				Transform socket = Under(t, "Sockets/Socket" + i).transform;
				Under<UISprite>(socket, "LockSprite");
				Under<UISprite>(socket, "TypeSprite");
				Under<UITexture>(socket, "CrystalTexture");
				Under<UISprite>(socket, "CrystalTexture/Extra");
				Under<UITexture>(socket, "EffectTexture");
				Under<UISprite>(socket, "CircleSprite");
				Under(socket, "Highlight");
				socket.gameObject.AddComponent<BoxCollider>();
			}
			page.AddComponent<UIConstellationSockets>();
			return page;
		}

		/// <summary>The star map: the detail panel (two socket rows), the crystals panel (a crystal cell
		/// template, the embed, merge and shop buttons), the power score, the page strip and the page dots.</summary>
		public static UIConstellation BuildConstellation(Transform nodes)
		{
			UIConstellation screen = Node<UIConstellation>("UIConstellation", nodes);
			Transform t = screen.transform;
			Transform detail = Under<UIPanel>(t, "UIConstellationDetailPanel").transform;
			Under<UIWidget>(detail, "Container");
			foreach (string label in new[] { "NameLabel", "DescLabel", "ShortDescLabel" })
				Under<UILabel>(detail, "Container/" + label);
			Under(detail, "Container/HorizontalLine");
			for (int i = 0; i < 2; i++)
			{
				Transform row = Under(detail, "Container/Table/Row" + i).transform;
				Under<UISprite>(row, "LockSprite");
				Under<UISprite>(row, "TypeSprite");
				Under<UILabel>(row, "AttrLabel");
				Under<UILabel>(row, "ValueLabel");
			}
			Transform crystals = Under<UIPanel>(t, "UIConstellationCrystals").transform;
			Under<UIWidget>(crystals, "Container");
			foreach (string label in new[] { "BasicInfo/NameLabel", "BasicInfo/AttrLabel", "BasicInfo/UpgradeHintLabel", "Crystals/HintLabel", "UpgradeCrystalButton/CountLabel" })
				Under<UILabel>(crystals, "Container/" + label);
			foreach (string button in new[] { "EmbedButton", "UpgradeCrystalButton", "Crystals/CrystalShopButton", "CloseCrystalsPanelButton" })
				Clickable(crystals, "Container/" + button, screen);
			Transform cell = Under<UISprite>(crystals, "Container/Crystals/Table/Crystal").transform;
			cell.parent.gameObject.AddComponent<UITable>();
			Under<UITexture>(cell, "Icon");
			Under<UISprite>(cell, "Icon/Extra");
			Under<UILabel>(cell, "CountLabel");
			Under<UILabel>(cell, "UpLabel");
			Under<UISprite>(crystals, "Container/Crystals/Highlight");
			Under<UILabel>(t, "TopMask/PS/Label");
			Under<UISprite>(t, "TopMask/Dots/Dot");
			Under<UIGrid>(t, "TopMask/Dots");
			Clickable(t, "TopMask/CloseButton", screen);
			GameObject scroll = Under(t, "ScrollView");
			scroll.AddComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, 800, 400);
			scroll.AddComponent<UIScrollView>().movement = UIScrollView.Movement.Horizontal;
			GameObject table = Under(scroll.transform, "Table");
			table.AddComponent<UITable>().columns = 0;
			table.AddComponent<UICenterOnChild>();
			return screen;
		}

		/// <summary>The crystal shop: its title, the scroll view, the item table with one item (the pool's
		/// template: level, attribute, count, VIP and price, and the purchase button) and the close button.</summary>
		public static UICrystalShop BuildCrystalShop(Transform nodes)
		{
			GameObject node = Node("UICrystalShop", nodes);
			Under<UILabel>(node.transform, "TitleLabel");
			Under<UIScrollView>(node.transform, "ScrollView");
			Transform item = Under<UITable>(node.transform, "ScrollView/ItemsTable").transform;
			item = Under(item, "Item").transform;
			foreach (string path in new[] { "LevelLabel", "AttributeLabel", "OwnedCountLabel", "VIPLevelLabel", "PurchaseButton/PriceLabel" })
				Under<UILabel>(item, path);
			Under<UISprite>(item, "CrystalBG");
			Under<UITexture>(item, "CrystalBG/Icon");
			Under<UISprite>(item, "CrystalBG/ExtraSprite");
			Under<UISprite>(item, "VIPSprite");
			item.gameObject.AddComponent<UICrystalShopItem>();
			UICrystalShop shop = node.AddComponent<UICrystalShop>();
			// The purchase button hands its item to the shop (the item's name is the crystal's id).
			UIButton purchase = Under<UIButton>(item, "PurchaseButton");
			purchase.gameObject.AddComponent<BoxCollider>();
			purchase.onClick.Add(new EventDelegate(shop, "PurchaseButtonClicked") { parameters = new[] { new EventDelegate.Parameter(item.gameObject, null) } });
			Clickable(node.transform, "Close", shop);
			return shop;
		}
	}
}
