// The assets (prefabs and ScriptableObject assets, as Unity keeps them in the project and its bundles)
// that the scenes' code loads by path (EWDataManager.LoadData, Resources.Load): blank placeholders
// where they are art, with the values the code reads. Tables and text (JSON, the town's trigger table)
// are files in src/Resources/.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public partial class Scenes
	{
		/// <summary>The town's one NPC (the trigger table's NPC point) and the action its bar shows.</summary>
		public const string TownNpc = "goddess";
		public const string TownNpcAction = "gacha";

		/// <summary>The steps of the tutorial in town (TutorialManager: the town screen's steps), a chain
		/// of normal steps that each start when the town HUD opens (the missions 1_1 to 1_4 between the
		/// gear, a skill, a training and the gacha, in the order of the steps' analytics), then the rename
		/// after the gacha. The first step of the game's chain, the tutorial mission (StoryTutorial), is a
		/// battle and is left out.</summary>
		static TutorialData[] TutorialSteps()
		{
			return new[]
			{
				new TutorialData { _name = "EnterMission1_1", _type = TutorialTypes.NormalType, _isEnable = true, _needCheckTownUI = true, _nextTutorialName = "Equip", _storyId = "chapter_1_1" },
				new TutorialData { _name = "Equip", _type = TutorialTypes.NormalType, _isEnable = true, _needCheckTownUI = true, _nextTutorialName = "EnterMission1_2" },
				new TutorialData { _name = "EnterMission1_2", _type = TutorialTypes.NormalType, _isEnable = true, _needCheckTownUI = true, _nextTutorialName = "SkillUpdate", _storyId = "chapter_1_2" },
				new TutorialData { _name = "SkillUpdate", _type = TutorialTypes.NormalType, _isEnable = true, _needCheckTownUI = true, _nextTutorialName = "EnterMission1_3" },
				new TutorialData { _name = "EnterMission1_3", _type = TutorialTypes.NormalType, _isEnable = true, _needCheckTownUI = true, _nextTutorialName = "ProficiencyUpdate", _storyId = "chapter_1_3" },
				// the training button of the character screen shows once this step has started (UICharUpdate)
				new TutorialData { _name = "ProficiencyUpdate", _type = TutorialTypes.NormalType, _isEnable = true, _needCheckTownUI = true, _nextTutorialName = "EnterMission1_4" },
				// the mission with a friend (AI bro) of the highest power
				new TutorialData { _name = "EnterMission1_4", _type = TutorialTypes.NormalType, _isEnable = true, _needCheckTownUI = true, _nextTutorialName = "Gacha", _storyId = "chapter_1_4" },
				new TutorialData { _name = "Gacha", _type = TutorialTypes.NormalType, _isEnable = true, _needCheckTownUI = true, _nextTutorialName = "ProficiencyAdvance" },
				// the town points at the training button again until a part's training reaches level 3
				new TutorialData { _name = "ProficiencyAdvance", _type = TutorialTypes.NormalType, _isEnable = true, _needCheckTownUI = true, _nextTutorialName = string.Empty },
				new TutorialData { _name = "NickName", _type = TutorialTypes.TriggerType, _isEnable = true, _nextTutorialName = string.Empty },
				// after the chain, from level 6, the world map points at the daily dungeon of XP until one is entered
				new TutorialData { _name = "DailyExp", _type = TutorialTypes.TriggerType, _isEnable = true, _nextTutorialName = string.Empty, _preconditionTutorialName = "Gacha" },
				// the daily dungeons of SC (from level 7) and of materials (from level 8), each after the one before
				new TutorialData { _name = "DailySC", _type = TutorialTypes.TriggerType, _isEnable = true, _nextTutorialName = string.Empty, _preconditionTutorialName = "DailyExp" },
				new TutorialData { _name = "DailyMaterial", _type = TutorialTypes.TriggerType, _isEnable = true, _nextTutorialName = string.Empty, _preconditionTutorialName = "DailySC" },
				// after the chain, from level 10, the star map's first socket and a crystal in it
				new TutorialData { _name = "StarMap", _type = TutorialTypes.TriggerType, _isEnable = true, _needCheckTownUI = true, _nextTutorialName = string.Empty },
			};
		}

		/// <summary>Makes the assets loadable by their paths (fresh ones on each call).</summary>
		public static void RegisterAssets()
		{
			// the project's layers that the code's rays name (UITownHUD: other players; the blink attacks: enemies)
			EngineHost.LayerNames[EW_CONST.LAYER_NEUTRAL_1] = "NEUTRAL_1";
			EngineHost.LayerNames[EW_CONST.LAYER_NEUTRAL_2] = "NEUTRAL_2";
			// LevelManager._cameraControllerPath: the camera that the character stage uses.
			Resources.RegisterPrefab("Assets/Camera/CameraController.prefab", CameraPrefab("CameraController"));
			// Player3dStage._player3dModelsPath: a preview model per class, which plays its select animation.
			foreach (string cls in Classes)
			{
				GameObject model = EngineHost.CreatePrefab(cls + "_preview");
				model.AddComponent<Animator>();
				Resources.RegisterPrefab(PreviewModelPath(cls), model);
			}
			// LoadingLevel: what the loading scene shows.
			GameObject loading = EngineHost.CreatePrefab("LoadingPref");
			loading.AddComponent<UIPanel>();
			Resources.RegisterPrefab("Assets/UI/UINodes/LoadingPref.prefab", loading);

			RegisterTownAssets();
			RegisterBattleAssets();

			// TutorialManager.HighlightTarget: the arrows of four sides, the glow and the tips the steps name.
			GameObject highlight = EngineHost.CreatePrefab("TutorialHighlight");
			highlight.AddComponent<UIPanel>();
			Transform arrows = Node("Arrows", highlight.transform).transform;
			foreach (string arrow in new[] { "Down", "Up", "Left", "Right" })
				Node(arrow, arrows);
			Node("Highlight", highlight.transform);
			Transform tips = Node("tips", highlight.transform).transform;
			foreach (string tip in new[] { "EnterMission1_1_1", "EnterMission1_2_1", "EnterMission1_5_1", "Equip_1", "Equip_2", "Gacha_1", "Gacha_2", "SkillUpdate_1",
				"ProficiencyUpdate_1", "ProficiencyUpdate_2", "ProficiencyAdvance_1", "StarMap_1", "StartMap_2", "StarMap_3", "DailyExp", "DailySC", "DailyMaterial" })
				Node(tip, tips);
			Resources.RegisterPrefab("Assets/UI/UINodes/TutorialHighlight.prefab", highlight);
			// TutorialManager.ShowTips: a text box with its modal mask, which fades out after a while.
			GameObject tipBox = BoxPrefab("MessageBox(Text)");
			Node("ModalMask", tipBox.transform);
			tipBox.AddComponent<TweenAlpha>().to = 0f;
			Resources.RegisterPrefab("Assets/UI/UINodes/MessageBox/MessageBox(Text).prefab", tipBox);

			TutorialDataList tutorial = ScriptableObject.CreateInstance<TutorialDataList>();
			tutorial._dataList.AddRange(TutorialSteps());
			Resources.RegisterPrefab("Assets/Data/TutorialDataObject.asset", tutorial);
		}

		/// <summary>A camera rig (CameraController): it turns about its focus point, which holds the camera.</summary>
		static GameObject CameraPrefab(string name)
		{
			GameObject rig = EngineHost.CreatePrefab(name);
			Transform focus = Node("Focus", rig.transform).transform;
			CameraController controller = rig.AddComponent<CameraController>();
			controller._focusPoint = focus;
			controller._cameraSpeedCurve = AnimationCurve.Linear(0f, 0f, 100f, 100f);
			controller._targetSpeedCurve = AnimationCurve.Linear(0f, 0f, 100f, 100f);
			controller._coreCamera = Node<Camera>("Camera", focus);
			return rig;
		}

		/// <summary>
		/// What TownManager loads: the town's config (the paths below; up to ten other players shown,
		/// swapped every 30 s, asked for every 120 s), the camera, the texture builder, the NPCs and the
		/// actors: for each class the local player in town (class_town) and another player (class_townai).
		/// The trigger table (hero, NPC and path points, the camera that follows the player, a story trigger, the shop's music area) is src/Resources/Assets/Town/town_trigger.txt.
		/// </summary>
		static void RegisterTownAssets()
		{
			TownConfig config = ScriptableObject.CreateInstance<TownConfig>();
			config.cameraPrefabPath = "Assets/Camera/TownCamera.prefab";
			config.texBuilderPrefabPath = "TexBuilder/TexBuilder2";
			config.triggerPath = "Assets/Town/town_trigger.txt";
			config.npcDataPath = "Assets/Town/town_npc.asset";
			config._playerMaxCount = 10;
			config._changePlayers = true;
			config._changePlayerInterval = 30f;
			config._updatePlayerInterval = 120f;
			Resources.RegisterPrefab("Assets/Town/town_config.asset", config);
			Resources.RegisterPrefab(config.cameraPrefabPath, CameraPrefab("TownCamera"));
			Resources.RegisterPrefab(config.texBuilderPrefabPath, EngineHost.CreatePrefab("TexBuilder2"));

			// An NPC stands on its point; its collider and nav agent (whose height places its bar) wake with it.
			NpcConfig npcs = ScriptableObject.CreateInstance<NpcConfig>();
			string npcModel = "Assets/Town/npc_" + TownNpc + ".prefab";
			npcs._configs = new[] { new NpcConfig.NpcConfigDetail { _nameID = TownNpc, _modelPath = npcModel, _action = TownNpcAction } };
			Resources.RegisterPrefab(config.npcDataPath, npcs);
			GameObject npc = EngineHost.CreatePrefab("npc_" + TownNpc);
			npc.AddComponent<BoxCollider>();
			npc.AddComponent<NavMeshAgent>().height = 2.5f;
			Resources.RegisterPrefab(npcModel, npc);

			List<ActorInfo> actors = new List<ActorInfo>();
			foreach (string cls in Classes)
			{
				actors.Add(TownActor(cls + "_town", AC_BASECONF_TYPE.TOWN_PLAYER_LOCAL));
				actors.Add(TownActor(cls + "_townai", AC_BASECONF_TYPE.TOWN_AI_PLAYER));
			}
			actors.AddRange(BattleActors());
			ActorList list = ScriptableObject.CreateInstance<ActorList>();
			list._actors = actors.ToArray();
			Resources.RegisterPrefab("Assets/Data/Actor/ActorList.asset", list);
		}

		/// <summary>
		/// An actor of the town as the actor list holds it: its config (a friend; spawn, despawn, debug,
		/// attribute settings and the avatar's flash when tapped) and its two prefabs: the model (collider,
		/// ActionController, nav agent, avatar) and the logic (AI, hurt, effects-over-time, death state,
		/// moving; another player walks as AITownPlayer).
		/// </summary>
		static ActorInfo TownActor(string id, AC_BASECONF_TYPE type)
		{
			string modelPath = "Assets/Actor/" + id + ".prefab";
			string logicPath = "Assets/Actor/" + id + "_logic.prefab";
			GameObject model = EngineHost.CreatePrefab(id);
			// a town actor stands on the layer that a tap's ray looks for (UITownHUD.UpdateSelectPlayer)
			model.layer = EW_CONST.LAYER_NEUTRAL_1;
			model.AddComponent<BoxCollider>();
			model.AddComponent<ActionController>();
			model.AddComponent<NavMeshAgent>();
			model.AddComponent<AvatarController>();
			GameObject logic = EngineHost.CreatePrefab(id + "_logic");
			if (type == AC_BASECONF_TYPE.TOWN_AI_PLAYER)
				logic.AddComponent<AITownPlayer>();
			else
			{
				// the player walks with the pad's stick (its keys: idle, then run)
				logic.AddComponent<AINormalWarrior>();
				logic.AddComponent<EWStateIdle_meleeNormal>();
				logic.AddComponent<EWStateRun_meleeNormal>();
				logic.AddComponent<KeyAgent>();
			}
			logic.AddComponent<HurtAgentNormal>();
			logic.AddComponent<EotAgent>();
			logic.AddComponent<EWStateDead_meleeNormal>();
			logic.AddComponent<MoveAgent>();
			Resources.RegisterPrefab(modelPath, model);
			Resources.RegisterPrefab(logicPath, logic);

			ACDataConfig config = ScriptableObject.CreateInstance<ACDataConfig>();
			config._basicConfig = new ACBasicConfig();
			config._basicConfig._faction = (EW_AC_FACTIOH_TYPE)EW_CONST.LAYER_FRIENT;
			config._basicConfig._configType = type;
			config._basicConfig._modelPath = modelPath;
			config._basicConfig._logicPath = logicPath;
			config._debugConfig = new ACDebugConfig();
			// the avatar's flash when tapped (AvatarController.SelectFlash)
			config._matModConfig = ScriptableObject.CreateInstance<ACMaterialModeConfig>();
			config._matModConfig._matModConfigList.Add(new MaterialModConfig { _name = "select", _type = MAT_MOD_TYPE.SELECT });
			config._spawnConfig = ScriptableObject.CreateInstance<ACSpawnConfig>();
			config._despawnConfig = ScriptableObject.CreateInstance<ACDespawnConfig>();
			config._attributeConfig = ScriptableObject.CreateInstance<ACAttributeConfig>();
			// they walk at the classes' run speed (PlayerLevelAttributesData: RunSpeed 5, AngleSpeed 720)
			config._attributeConfig.ParseData(new System.Collections.Hashtable { { "Hp", 100 }, { "RunSpeed", 5 }, { "AngleSpeed", 720 } });
			return new ActorInfo { _actorID = id, _acConfig = config };
		}
	}
}
