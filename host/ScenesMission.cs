// A mission: its level scene (Level_*, as the mission's QuestData names it, with the trigger contacts that
// stand for Unity's trigger physics), the additive battleui scene (the battle HUD with its pause menu, the HP
// bars, the pad, the indicators and the task tips), the result screen under the UI root (UIMissionResult),
// and what a battle loads by path: the loot chests and the battle's actors that the actor list holds beside
// the town's (the local player of each class, the goblin of the enemy waves, each class as an arena opponent).
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public partial class Scenes
	{
		const EW_AC_FACTIOH_TYPE Friends = (EW_AC_FACTIOH_TYPE)EW_CONST.LAYER_FRIENT, Enemies = (EW_AC_FACTIOH_TYPE)EW_CONST.LAYER_ENEMY;

		/// <summary>A level scene: the objects LevelManager and TriggerAnalyse look up (the level's root,
		/// TriggerAnalyse, which builds the hero point, triggers, camera and story triggers from the level's data,
		/// the effects' manager and StoryManager).</summary>
		public static void BuildMissionLevel()
		{
			Node<GlobalEffectManager>("GlobalEffectManager", null);
			Node("level_root", null);
			Node<TriggerAnalyse>("TriggerAnalyse", null);
			Node<TriggerContacts>("TriggerContacts", null);
			// plays the stories of the level's story triggers
			Node<StoryManager>("StoryManager", null);
		}

		/// <summary>What a battle loads by path beside its actors: the loot chests and coins that a killed enemy drops
		/// (LootManager), each a collider the player walks into, and the hit effects' table.</summary>
		static void RegisterBattleAssets()
		{
			foreach (string chest in new[] { "box_c", "box_r", "box_uc", "sc_c", "sc_r", "sc_uc" })
			{
				GameObject loot = EngineHost.CreatePrefab("lootitem_" + chest);
				loot.AddComponent<BoxCollider>();
				loot.AddComponent<LootObject>();
				Resources.RegisterPrefab("Assets/Prefab/LootChest/lootitem_" + chest + ".prefab", loot);
			}
			// the hit effects' table (GlobalEffectManager): no effect for any hit
			HitEffectList hitEffects = ScriptableObject.CreateInstance<HitEffectList>();
			hitEffects._effectQuickIDTable = new HitEffectList.EffectList[0];
			Resources.RegisterPrefab("Assets/Data/Effect/HitEffectList.asset", hitEffects);
		}

		/// <summary>The battle's actors, for the actor list: enemies (the goblin of the waves, the classes as
		/// arena opponents), the local player of each class and its helper of a story (AI bro, led by its AI).</summary>
		static IEnumerable<ActorInfo> BattleActors()
		{
			yield return BattleActor("goblin", Enemies, AC_BASECONF_TYPE.BATTLE_AI_ENEMY_MC);
			foreach (string cls in Classes)
			{
				yield return BattleActor(cls + "_pvp", Enemies, AC_BASECONF_TYPE.BATTLE_AI_ENEMY_MC);
				yield return BattleActor(cls + "_player", Friends, AC_BASECONF_TYPE.BATTLE_PLAYER_LOCAL);
				yield return BattleActor(RoleInfo.ConvertToFollowerActorId(cls), Friends, AC_BASECONF_TYPE.BATTLE_AI_ENEMY_MC);
			}
		}

		/// <summary>A battle actor: its model (collider, ActionController) and logic (AI with its states: idle, run, attack,
		/// hurt, death; hurt, effects-over-time, the keys of the local player or an enemy's sight).</summary>
		public static ActorInfo BattleActor(string id, EW_AC_FACTIOH_TYPE faction, AC_BASECONF_TYPE type)
		{
			GameObject model = EngineHost.CreatePrefab(id);
			model.AddComponent<BoxCollider>();
			model.AddComponent<ActionController>();
			model.AddComponent<NavMeshAgent>();
			GameObject logic = EngineHost.CreatePrefab(id + "_logic");
			// an enemy runs to its target until this near, then attacks
			// (a helper's AI keeps it near the player between fights; its brain picks the attack or the wait)
			bool helper = id.EndsWith("_ai_follower");
			AINormalWarrior ai = helper ? logic.AddComponent<AiNormalFollower>() : logic.AddComponent<AINormalWarrior>();
			if (helper)
				logic.AddComponent<Brain_normalInteractive>();
			ai._attackRangeDistance = type == AC_BASECONF_TYPE.BATTLE_PLAYER_LOCAL ? 0f : 1.5f;
			logic.AddComponent<HurtAgentNormal>();
			logic.AddComponent<EotAgent>();
			logic.AddComponent<EWStateDead_meleeNormal>();
			logic.AddComponent<EWStateIdle_meleeNormal>();
			logic.AddComponent<EWStateRun_meleeNormal>();
			logic.AddComponent<EWStateAttack_meleeNormal>();
			logic.AddComponent<EWStateHurt_meleeNormal>();
			logic.AddComponent<MoveAgent>();
			logic.AddComponent<CountAgent>();
			// every fighter's attacks read its keys (only the local player's listen to the pad)
			logic.AddComponent<KeyAgent>();
			if (type != AC_BASECONF_TYPE.BATTLE_PLAYER_LOCAL)
				logic.AddComponent<DiscoverAgent>();
			logic.GetComponent<EWStateIdle_meleeNormal>()._animation = "idle1_normal_loop";
			logic.GetComponent<EWStateRun_meleeNormal>()._animation = "run1_normal_loop";
			Attack(logic, id + "_attack", type == AC_BASECONF_TYPE.BATTLE_PLAYER_LOCAL ? EW_KEY_BIND.ATTACK_1 : EW_KEY_BIND.NONE);
			if (type == AC_BASECONF_TYPE.BATTLE_PLAYER_LOCAL && id == "warrior_player")
				GodTimeSkill(logic, "warrior_whirl", EW_KEY_BIND.ATTACK_2);
			Animate(model);
			Arm(model);
			Resources.RegisterPrefab("Assets/Actor/" + id + ".prefab", model);
			Resources.RegisterPrefab("Assets/Actor/" + id + "_logic.prefab", logic);
			ACDataConfig config = ScriptableObject.CreateInstance<ACDataConfig>();
			config._basicConfig = new ACBasicConfig();
			config._basicConfig._faction = faction;
			config._basicConfig._configType = type;
			config._basicConfig._modelPath = "Assets/Actor/" + id + ".prefab";
			config._basicConfig._logicPath = "Assets/Actor/" + id + "_logic.prefab";
			config._despawnConfig = ScriptableObject.CreateInstance<ACDespawnConfig>();
			config._attributeConfig = ScriptableObject.CreateInstance<ACAttributeConfig>();
			config._animConfig = new ACAnimConfig();
			return new ActorInfo { _actorID = id, _acConfig = config };
		}

		/// <summary>An actor's one skill (the first skill map), bound to key (the pad's first attack button, of the first of the
		/// pad's two skill maps; NONE: the AI's own): one hit that plays the attack clip once (the loop count ends it).</summary>
		static void Attack(GameObject logic, string skill, EW_KEY_BIND key)
		{
			EWSkillMap map = new EWSkillMap { _skillConfigs = new[] { new EWSkillConfig { _skillName = skill, _keyBind = key } } };
			logic.AddComponent<AttackAgent>()._skillMaps = key == EW_KEY_BIND.NONE ? new[] { map } : new[] { map, new EWSkillMap { _skillConfigs = new EWSkillConfig[0] } };
			Hit<AttackNormal>(logic, skill);
		}

		/// <summary>A skill's one hit (the node named after the skill): it plays the attack clip once (the loop count ends it).</summary>
		static T Hit<T>(GameObject logic, string skill) where T : AttackNormal
		{
			T hit = Node<T>(skill, logic.transform);
			hit._attackAnimation = AttackClip;
			hit._animationCount = 1;
			hit._isFirstAttack = hit._isFinalAttack = true;
			return hit;
		}

		const string AttackClip = "attack1";

		/// <summary>A skill of the player, beside the attack in the first skill map, bound to key (the pad's second
		/// button): three spins, the actor kept from harm (god time) while they last, two seconds at most, as the prefab sets it (once the
		/// skill tables are in use, from the second level on, its level's Para1Value and DamageScale, SkillLevelData).</summary>
		static void GodTimeSkill(GameObject logic, string skill, EW_KEY_BIND key)
		{
			EWSkillMap map = logic.GetComponent<AttackAgent>()._skillMaps[0];
			map._skillConfigs = new[] { map._skillConfigs[0], new EWSkillConfig { _skillName = skill, _keyBind = key } };
			AttackNormalGodTime whirl = Hit<AttackNormalGodTime>(logic, skill);
			whirl._godTime = 2f;
			// the whirl spins three times (its clip thrice, a hit each)
			whirl._animationCount = 3;
		}

		/// <summary>The actor's weapon as its gear holds it (the gear agent's node, beside the avatar): its hurt trigger
		/// stands before the actor, off until the attack's clip turns the weapon on.</summary>
		static void Arm(GameObject model)
		{
			model.AddComponent<AvatarController>();
			EquipmentsAgent gear = model.AddComponent<EquipmentsAgent>();
			gear._equipmentsAgent = Node("gear", model.transform);
			EWWeapon weapon = Node<EWWeapon>("weapon", gear._equipmentsAgent.transform);
			weapon._equipmentSlots = new EWEquipmentsBase.EquipmentSlot[0];
			BoxCollider edge = Node<BoxCollider>("edge", weapon.transform);
			edge.transform.localPosition = new Vector3(0f, 0f, 1f);
			edge.size = new Vector3(1.5f, 2f, 1.5f);
			edge.enabled = false;
			edge.gameObject.AddComponent<MessageReciever>()._parent = weapon;
		}

		/// <summary>
		/// The model's Animator and its controller's clips, as the actor's animation asset holds them: idle and run
		/// (loops), and the attack, whose events the actor's EWAniController (beside the Animator) takes: the weapon
		/// turned on for the swing, off after it, then the attack may switch.
		/// </summary>
		static void Animate(GameObject model)
		{
			AnimationClip idle = new AnimationClip { name = "idle1_normal_loop", wrapMode = WrapMode.Loop };
			AnimationClip run = new AnimationClip { name = "run1_normal_loop", wrapMode = WrapMode.Loop, length = 0.8f };
			AnimationClip attack = new AnimationClip { name = AttackClip, length = 0.6f };
			attack.AddEvent(new AnimationEvent { functionName = "WeaponActive", time = 0.15f });
			attack.AddEvent(new AnimationEvent { functionName = "WeaponDeactive", time = 0.35f });
			attack.AddEvent(new AnimationEvent { functionName = "CanSwitch", time = 0.4f });
			RuntimeAnimatorController controller = new RuntimeAnimatorController { animationClips = new[] { idle, run, attack } };
			model.AddComponent<Animator>().runtimeAnimatorController = controller;
			model.AddComponent<EWAniController>();
		}

		/// <summary>The rank textures of a mission's result, S to C (UIMissionResult._ratingTextures), and its loot page.</summary>
		public static readonly string[] RatingTextures = { "Assets/UI/Simple/rank_s.png", "Assets/UI/Simple/rank_a.png", "Assets/UI/Simple/rank_b.png", "Assets/UI/Simple/rank_c.png" };
		const string LootPagePath = "Assets/UI/LootPage.prefab";

		/// <summary>
		/// A mission's result (UIMissionResult, opened by LevelManager after the end's reply) as its prefab
		/// holds it: its tweens, nine rating tweens (the last, the stamp, a texture), the reward rows (each
		/// label in a row the screen shows or hides), the rank textures and a loot page of two slots by path,
		/// its buttons named after its messages (next goes on to the town, fight again, continue) and the
		/// helpers' menu that fight again opens.
		/// </summary>
		public static UIMissionResult BuildMissionResult(Transform nodes)
		{
			UIMissionResult result = Screen<UIMissionResult>("UIMissionResult", nodes, r =>
			{
				foreach (System.Reflection.FieldInfo f in typeof(UIMissionResult).GetFields())
					if (f.FieldType == typeof(UITweener))
						f.SetValue(r, Node<TweenScale>(f.Name, r.transform));
				r._ratingTextures = RatingTextures;
				r._ratingAnimList = new UITweener[9];
				for (int i = 0; i < 9; i++)
					r._ratingAnimList[i] = Node<TweenScale>("rating" + i, r.transform);
				r._ratingAnimList[8].gameObject.AddComponent<UITexture>();
				r._playerAttrubutesAnims = new UITweener[] { Node<TweenAlpha>("attr0", r.transform) };
				foreach (UILabel label in new[] { r._scLabel, r._expLabel, r._hcLabel, r._energyLabel })
					label.transform.parent = Node(label.name + "Row", r.transform).transform;
				r._lootsPageObjPath = LootPagePath;
				AiBroMenu(r._uiAiBroMenu);
			});
			ScreenButton(result._nextButton.gameObject, "next_button", result);
			ScreenButton(result._fightAgainButton, "fight_again_button", result);
			ScreenButton(result._inventoryButton, "inventory_button", result);
			Button("continue_button", result.transform, result);
			foreach (string path in RatingTextures)
				Resources.RegisterPrefab(path, new Texture2D(2, 2));
			GameObject page = EngineHost.CreatePrefab("LootPage");
			page.AddComponent<UIDragScrollView>();
			for (int i = 0; i < 2; i++)
			{
				Transform slot = Node<UIDragScrollView>("slot" + i, page.transform).transform;
				Node<UITexture>("Icon", slot);
				Node<UILabel>("ItemCount", slot);
			}
			Resources.RegisterPrefab(LootPagePath, page);
			return result;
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
			camera.gameObject.AddComponent<UICamera>();
			Node<MessageBoxCamera>("MessageBoxCamera", null);

			Screen<BattleHudManager>("BattleHud", camera, h =>
			{
				h.gameObject.AddComponent<UIWidget>();
				foreach (UIProgressBar bar in new UIProgressBar[] { h._playerHPBar, h._playerRageBar, h._followerHPBar, h._progressBar, h._targetHpBarInfo._progressBar })
					bar.foregroundWidget = Node<UISprite>("foreground", bar.transform);
				h._targetHpBarInfo._progressBar.backgroundWidget = Node<UISprite>("background", h._targetHpBarInfo._progressBar.transform);
				h._playerRageBar.thumb = Node<UISprite>("thumb", h._playerRageBar.transform).transform;
				Transform buttons = Node("buttons", Node("options", h._levelFailedObj.transform).transform).transform;
				foreach (string button in new[] { "star_map", "gearsets", "skills", "perks", "gacha" })
					Node("mark", Node(button, buttons).transform);
				// the pause button and the in-game menu's (resume, quit) and its confirmation's (OK, cancel), named after the HUD's messages
				ScreenButton(h._pauseButton.gameObject, "Pause_Button", h);
				h._igmMenuQuitButton.transform.parent = h._igmMenu.transform;
				ScreenButton(h._igmMenuQuitButton.gameObject, "Quit_Button", h);
				Button("Resume_Button", h._igmMenu.transform, h);
				foreach (string button in new[] { "OK_Button", "Cancel_Button" })
					Button(button, h._igmConfirm.transform, h);
				h._pvpResult.myInfo = PlayerInfo(h._pvpResult.transform, "my");
				h._pvpResult.oppoInfo = PlayerInfo(h._pvpResult.transform, "oppo");
				Button("continue_button", h._pvpResult.transform, h._pvpResult, "ContinueButtonClicked");
			});
			// the HP bars over the actors: an elite's or MC enemy's shows in the HUD's target bar, in these colours
			Screen<HPBarManager>("HPBars", camera, m => m._targetHpBarColors = new[] { Color.red, Color.yellow, Color.green });
			// the pad as in town (the joystick, the seven action buttons)
			PadManager pad = BuildPad(camera);
			// in a battle the attack and skill buttons (keys 1..5) show their skill's icon and cooldown (PadManager.InitSkillIcons)
			pad._skillButtonCdAgents = new PadManager.SkillButtonCdAgent[5];
			for (int i = 0; i < pad._skillButtonCdAgents.Length; i++)
			{
				Transform button = pad._buttons[i].transform;
				pad._skillButtonCdAgents[i] = new PadManager.SkillButtonCdAgent { _buttonCollider = button.GetComponent<BoxCollider>(), _icon = Node<UITexture>("icon", button), _label = Node<UILabel>("cooldown", button), _root = button.gameObject };
			}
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

		/// <summary>
		/// Unity's trigger physics, as far as a level needs it: each frame, a collider that is no actor's (a
		/// level trigger, a loot chest, a weapon's or bullet's receiver) that has come to overlap an actor's
		/// collider is sent OnTriggerEnter with it, and OnTriggerExit once they are apart. An actor counts once
		/// it has spawned at its place (before, its pooled object waits at the origin).
		/// </summary>
		public class TriggerContacts : MonoBehaviour
		{
			readonly HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

			void LateUpdate()
			{
				List<Collider> bodies = new List<Collider>(), triggers = new List<Collider>();
				foreach (Collider c in FindObjectsOfType<Collider>())
				{
					ActionController ac = c.GetComponent<ActionController>();
					if (c.enabled && c.gameObject.activeInHierarchy && (ac == null || ac.IsSpawned))
						(ac != null ? bodies : triggers).Add(c);
				}
				HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
				foreach (Collider trigger in triggers)
					foreach (Collider body in bodies)
						if (Overlap(trigger.bounds, body.bounds))
							now.Add((trigger, body));
				foreach ((Collider trigger, Collider body) in now)
					if (!_touching.Contains((trigger, body)) && trigger)
						trigger.SendMessage("OnTriggerEnter", body, SendMessageOptions.DontRequireReceiver);
				foreach ((Collider trigger, Collider body) in _touching)
					if (!now.Contains((trigger, body)) && trigger && body)
						trigger.SendMessage("OnTriggerExit", body, SendMessageOptions.DontRequireReceiver);
				_touching.Clear();
				_touching.UnionWith(now);
			}

			static bool Overlap(Bounds a, Bounds b)
			{
				return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;
			}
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
