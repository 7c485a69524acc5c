// A mission: its level scene (Level_*, as the mission's QuestData names it), the additive battleui scene
// (the battle HUD, the pad, the indicators and the task tips), and the battle's actors that the actor list
// holds beside the town's (the local player of each class, the goblin of the enemy waves, each class as an
// arena opponent).
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public partial class Scenes
	{
		const EW_AC_FACTIOH_TYPE Friends = (EW_AC_FACTIOH_TYPE)EW_CONST.LAYER_FRIENT, Enemies = (EW_AC_FACTIOH_TYPE)EW_CONST.LAYER_ENEMY;

		/// <summary>A level scene: the objects LevelManager and TriggerAnalyse look up (the level's root,
		/// TriggerAnalyse, which builds the hero point, triggers and camera triggers from the level's data,
		/// and the effects' manager).</summary>
		public static void BuildMissionLevel()
		{
			Node<GlobalEffectManager>("GlobalEffectManager", null);
			Node("level_root", null);
			Node<TriggerAnalyse>("TriggerAnalyse", null);
		}

		/// <summary>The battle's actors, for the actor list: enemies (the goblin of the waves, the classes as
		/// arena opponents) and the local player of each class, whose attacks have the pad's two skill maps.</summary>
		static IEnumerable<ActorInfo> BattleActors()
		{
			yield return BattleActor("goblin", Enemies, AC_BASECONF_TYPE.BATTLE_AI_ENEMY_MC);
			foreach (string cls in Classes)
			{
				yield return BattleActor(cls + "_pvp", Enemies, AC_BASECONF_TYPE.BATTLE_AI_ENEMY_MC);
				ActorInfo player = BattleActor(cls + "_player", Friends, AC_BASECONF_TYPE.BATTLE_PLAYER_LOCAL);
				GameObject logic = (GameObject)Resources.Load("Assets/Actor/" + cls + "_player_logic.prefab");
				logic.AddComponent<AttackAgent>()._skillMaps = new[] { new EWSkillMap { _skillConfigs = new EWSkillConfig[0] }, new EWSkillMap { _skillConfigs = new EWSkillConfig[0] } };
				yield return player;
			}
		}

		/// <summary>A battle actor: its model (collider, ActionController) and logic (AI, hurt, effects-over-time, death).</summary>
		public static ActorInfo BattleActor(string id, EW_AC_FACTIOH_TYPE faction, AC_BASECONF_TYPE type)
		{
			GameObject model = EngineHost.CreatePrefab(id);
			model.AddComponent<BoxCollider>();
			model.AddComponent<ActionController>();
			GameObject logic = EngineHost.CreatePrefab(id + "_logic");
			logic.AddComponent<AINormalWarrior>();
			logic.AddComponent<HurtAgentNormal>();
			logic.AddComponent<EotAgent>();
			logic.AddComponent<EWStateDead_meleeNormal>();
			Resources.RegisterPrefab("Assets/Actor/" + id + ".prefab", model);
			Resources.RegisterPrefab("Assets/Actor/" + id + "_logic.prefab", logic);
			ACDataConfig config = ScriptableObject.CreateInstance<ACDataConfig>();
			config._basicConfig = new ACBasicConfig();
			config._basicConfig._faction = faction;
			config._basicConfig._configType = type;
			config._basicConfig._modelPath = "Assets/Actor/" + id + ".prefab";
			config._basicConfig._logicPath = "Assets/Actor/" + id + "_logic.prefab";
			config._despawnConfig = ScriptableObject.CreateInstance<ACDespawnConfig>();
			return new ActorInfo { _actorID = id, _acConfig = config };
		}

		/// <summary>The battleui scene: its root fits the screen and holds the HUD, the pad, the indicator
		/// arrows and the task tips under its camera; message boxes open under its MessageBoxCamera.</summary>
		public static void BuildBattleUI()
		{
			GameObject root = Node("battleui", null);
			root.AddComponent<UIRoot>();
			root.AddComponent<UIPanel>();
			root.AddComponent<BattleUIRootAdaption>();
			Transform camera = Node<Camera>("Camera", root.transform).transform;
			Node<MessageBoxCamera>("MessageBoxCamera", null);

			Screen<BattleHudManager>("BattleHud", camera, h =>
			{
				h.gameObject.AddComponent<UIWidget>();
				foreach (UIProgressBar bar in new UIProgressBar[] { h._playerHPBar, h._playerRageBar, h._followerHPBar, h._progressBar })
					bar.foregroundWidget = Node<UISprite>("foreground", bar.transform);
				h._playerRageBar.thumb = Node<UISprite>("thumb", h._playerRageBar.transform).transform;
				Transform buttons = Node("buttons", Node("options", h._levelFailedObj.transform).transform).transform;
				foreach (string button in new[] { "star_map", "gearsets", "skills", "perks", "gacha" })
					Node("mark", Node(button, buttons).transform);
				h._pvpResult.myInfo = PlayerInfo(h._pvpResult.transform, "my");
				h._pvpResult.oppoInfo = PlayerInfo(h._pvpResult.transform, "oppo");
				Button("continue_button", h._pvpResult.transform, h._pvpResult, "ContinueButtonClicked");
			});
			// the pad as in town (the joystick, the seven action buttons)
			BuildPad(camera);
			Screen<UIIndicatorManager>("Indicators", camera, i =>
			{
				i._enemyIndicatorPrefab = EngineHost.CreatePrefab("arrow");
				i._triggerIndicatorPrefab = EngineHost.CreatePrefab("trigger_arrow");
			});
			Screen<UITaskTips>("TaskTips", camera, t =>
			{
				t._quest.transform.parent = t._table.transform;
				Transform tween = Node<TweenScale>("tween", t._quest.transform).transform;
				Node<UILabel>("label_title", tween);
				Node<UISprite>("icon", t._quest.transform);
			});
		}

		static UIPVPResultPlayerInfo PlayerInfo(Transform parent, string name)
		{
			return new UIPVPResultPlayerInfo
			{
				nameLabel = Node<UILabel>(name + "Name", parent),
				rankLabel = Node<UILabel>(name + "Rank", parent),
				scoreLabel = Node<UILabel>(name + "Score", parent),
				scoreDeltaLabel = Node<UILabel>(name + "Delta", parent),
			};
		}
	}
}
