// The world map (UIWorldMap, opened from the town HUD's world_map_button) and the prefabs it loads by
// path: the chapter pages, their page dots, the daily dungeons' and the boss event's items, a possible
// loot of the quest panel and a loot of the auto fight's result. The screen is built as its prefab holds
// it (Screen: each serialized reference gets a child of its name), with the components its code looks
// up on them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public partial class Scenes
	{
		/// <summary>Where the chapter pages of ChapterData and the dungeons of DailyDungeonData are (ChapterPrefab, PrefabPath).</summary>
		public const string ChapterPrefabPath = "Assets/UI/ChapterNodes/chapter.prefab", DailyPrefabPath = "Assets/UI/ChapterNodes/daily.prefab";
		const string PageDotPath = "Assets/UI/ChapterNodes/page_dot.prefab";

		/// <summary>The world map screen under the nodes (none: a screen of its own), its prefabs registered.</summary>
		public static UIWorldMap BuildWorldMap(Transform nodes)
		{
			RegisterWorldMapAssets();
			UIWorldMap map = Screen<UIWorldMap>("UIWorldMap", nodes, m =>
			{
				m._uiQuestDetial.AddComponent<TweenPosition>();
				m._questFightButtonObj.AddComponent<UIButton>();
				AiBroMenu(m._uiAiBroMenu);
				Node<UILabel>("msg", m._downloadHudPrefab.transform);
				Node<UILabel>("Label", Node<UIProgressBar>("progress", m._downloadHudPrefab.transform).transform);
			});
			map.gameObject.AddComponent<UIRoot>();
			map._uiQuestScrollView.gameObject.AddComponent<UIPanel>();
			map._autoFightLootsScrollView.gameObject.AddComponent<UIPanel>();
			map._pageDotPrefabPath = PageDotPath;
			map._questRewardItemPrefabPath = "Assets/UI/QuestReward.prefab";
			map._autoFightLootItemPrefabPath = "Assets/UI/AutoLoot.prefab";
			// the quest panel's rank stamps, A (S) to D (C), at the paths the screen keeps
			foreach (string path in map._ratingTextures)
				Resources.RegisterPrefab(path, new Texture2D(2, 2));
			foreach (GameObject button in new[] { map._dailyDungeonButtonObj, map._challengeButtonObj, map._eventButtonObj })
			{
				Node("unlock_tip", button.transform);
				Node<UILabel>("Label", button.transform);
				Node<UISprite>("lock_sprite", button.transform);
			}
			// the buttons, named after the screen's messages (UINodeDelegate.Message): those the screen holds
			// (the side buttons, the quest panel's), the others beside them
			ScreenButton(map._refreshButtonObj, "refresh_button", map);
			ScreenButton(map._dailyDungeonButtonObj, "daily_button", map);
			// where the daily dungeons' tutorial finds it (TutorialManager.CheckDailyDungeonDataFromServer)
			map._dailyDungeonButtonObj.transform.parent = Node("buttons_panel", map.transform).transform;
			// the dungeons' grid inside their scroll view, where the tutorial looks for a dungeon (IndicateDailyDungeonItem)
			map._dailyDungeonGrid.transform.parent = map._dailyDungeonScrollView.transform;
			ScreenButton(map._challengeButtonObj, "challenge_button", map);
			ScreenButton(map._eventButtonObj, "event_button", map);
			ScreenButton(map._closeButtonObj, "close_button", map);
			// the quest panel's (the tutorial locks all of the panel's but one: UIWorldMap.LockQuestDetialMenu)
			ScreenButton(map._questNextButton.gameObject, "quest_next_button", map);
			ScreenButton(map._autoFightButtonObj, "auto_fight_button", map);
			ScreenButton(map._questFightButtonObj, "fight_button", map);
			foreach (GameObject go in new[] { map._questNextButton.gameObject, map._autoFightButtonObj, map._questFightButtonObj })
				go.transform.parent = map._uiQuestDetial.transform;
			foreach (string name in new[] { "story_button", "left_button", "right_button" })
				Button(name, map.transform, map);
			Button("quest_close_button", map._uiQuestDetial.transform, map);
			Button("leaderboard_button", map._bossEvent_Root.transform, map);
			Button("auto_fight_back_button", map._autoFightMenu.transform, map);
			Button("daily_buy_cd_button", map._dailyDungeonMessageboxNotReady.transform, map);
			Button("daily_not_ready_close_button", map._dailyDungeonMessageboxNotReady.transform, map);
			return map;
		}

		/// <summary>The helpers' menu (the world map's, the mission result's): it shows and hides as a whole
		/// (its _uiAiBroMenuObj is its own object, hidden until Init), fights alone, with the helper chosen,
		/// or closes.</summary>
		static void AiBroMenu(UISelectAiBro bros)
		{
			bros._uiAiBroMenuObj = bros.gameObject;
			bros.gameObject.SetActive(false);
			bros._showAnim = Node<TweenPosition>("_showAnim", bros.transform);
			foreach (KeyValuePair<UIButton, string> b in new Dictionary<UIButton, string> { { bros._soloFightButton, "OnSoloFight" }, { bros._fightButton, "OnFight" }, { bros._closeButton, "OnClose" } })
			{
				// named as the tutorial finds them (UIWorldMap.LockAiBroMenu)
				b.Key.name = b.Value == "OnSoloFight" ? "solo_fight_button" : b.Value == "OnFight" ? "fight_button" : "close_button";
				b.Key.gameObject.AddComponent<BoxCollider>();
				b.Key.onClick.Add(new EventDelegate(bros, b.Value));
			}
			// its cards of helpers (six)
			bros._aiBroItemCards = new UIAiBroItem[6];
			for (int i = 0; i < bros._aiBroItemCards.Length; i++)
			{
				bros._aiBroItemCards[i] = Node<UIAiBroItem>("card" + i, bros.transform);
				bros._aiBroItemCards[i].gameObject.AddComponent<BoxCollider>();
				// one helper at a time; choosing one tells the menu (and the tutorial)
				UIToggle toggle = bros._aiBroItemCards[i].gameObject.AddComponent<UIToggle>();
				toggle.group = 4;
				toggle.onChange.Add(new EventDelegate(bros, "OnClickAiBroCard") { parameters = new[] { new EventDelegate.Parameter(toggle, null) } });
				Fill(bros._aiBroItemCards[i], 1);
			}
		}

		/// <summary>An object of the screen made its button of that name: a click sends the screen Message_name.</summary>
		static void ScreenButton(GameObject go, string name, UINodeDelegate screen)
		{
			go.name = name;
			Clickable(go, screen);
		}

		static void RegisterWorldMapAssets()
		{
			// a chapter page: a title, story buttons named by their order, one bonus slot
			GameObject page = EngineHost.CreatePrefab("chapter");
			Node<UILabel>("title", page.transform);
			foreach (string slot in new[] { "1", "2", "3", "4", "5", "r1" })
			{
				UITexture story = Node<UITexture>(slot, page.transform);
				story.gameObject.AddComponent<UIButton>();
				story.gameObject.AddComponent<BoxCollider>();
				Node<UILabel>("level_name", story.transform);
				Node<UILabel>("new", story.transform);
				Node("halo", story.transform);
			}
			UIWorldMapItem item = page.AddComponent<UIWorldMapItem>();
			foreach (UIButton story in page.GetComponentsInChildren<UIButton>())
				story.onClick.Add(new EventDelegate(item, "OnClickButton") { parameters = new[] { new EventDelegate.Parameter(story.gameObject, null) } });
			Resources.RegisterPrefab(ChapterPrefabPath, page);
			GameObject dot = EngineHost.CreatePrefab("page_dot");
			dot.AddComponent<UIToggle>().group = 3;
			Resources.RegisterPrefab(PageDotPath, dot);
			// a daily dungeon's item, one prefab per dungeon (DailyDungeonData's PrefabPath), so each is found by its name
			foreach (string daily in new[] { DailyPrefabPath, "Assets/UI/ChapterNodes/daily_sc.prefab", "Assets/UI/ChapterNodes/daily_material.prefab" })
				Prefab<DailyDungeonItem>(daily, d => d.gameObject.AddComponent<BoxCollider>());
			Prefab<UIBossEventItem>("Assets/UI/ChapterNodes/UIBossEventItem.prefab", b => b.gameObject.AddComponent<BoxCollider>());
			GameObject reward = EngineHost.CreatePrefab("QuestReward");
			reward.AddComponent<UISprite>();
			reward.AddComponent<UIQuestItem>();
			Node<UILabel>("name", reward.transform);
			Node<UITexture>("icon", reward.transform);
			Node<UISprite>("sprite", reward.transform);
			Resources.RegisterPrefab("Assets/UI/QuestReward.prefab", reward);
			GameObject loot = EngineHost.CreatePrefab("AutoLoot");
			Node<UITexture>("Icon", loot.transform);
			Node<UILabel>("ItemCount", loot.transform);
			Resources.RegisterPrefab("Assets/UI/AutoLoot.prefab", loot);
		}

		/// <summary>A screen as its prefab holds it, under the parent: each serialized reference (a GameObject
		/// or a widget) that is still empty gets a child of that name, and the referenced scripts get theirs
		/// in turn. extra adds what the screen looks up on them with GetComponent.</summary>
		public static T Screen<T>(string name, Transform parent, Action<T> extra = null) where T : MonoBehaviour
		{
			T screen = Node<T>(name, parent);
			Fill(screen, 0);
			if (extra != null)
				extra(screen);
			return screen;
		}

		/// <summary>A prefab registered under the path, its serialized references filled as Screen fills them.</summary>
		public static T Prefab<T>(string path, Action<T> extra = null) where T : MonoBehaviour
		{
			GameObject go = EngineHost.CreatePrefab(System.IO.Path.GetFileNameWithoutExtension(path));
			T script = go.AddComponent<T>();
			Fill(script, 0);
			if (extra != null)
				extra(script);
			Resources.RegisterPrefab(path, go);
			return script;
		}

		static void Fill(Component owner, int depth)
		{
			foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				object value = f.GetValue(owner);
				if (f.FieldType.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType.GetElementType()) && value == null)
				{
					f.SetValue(owner, Array.CreateInstance(f.FieldType.GetElementType(), 0));
					continue;
				}
				if (value != null && !(value is UnityEngine.Object && !(UnityEngine.Object)value))
					continue;
				if (f.FieldType == typeof(GameObject))
					f.SetValue(owner, Node(f.Name, owner.transform));
				else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.FieldType != typeof(Transform))
				{
					Component c = Node(f.Name, owner.transform).AddComponent(f.FieldType);
					f.SetValue(owner, c);
					if (depth == 0 && c is MonoBehaviour)
						Fill(c, depth + 1);
				}
			}
		}
	}
}
