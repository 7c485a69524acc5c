using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The mission: the level's triggers (TriggerAnalyse from the mission config the server sent), enemy
/// waves spawned from the actor pools at the trigger's born points, enemies killed by the player's
/// bullets, the trigger counting them down, loot dropped on death and picked up, and the skill levels
/// of an actor's attacks; its end on the stand-in (mission.battle_end) and the result screen.
/// </summary>
public class MissionTests : System.IDisposable
{
	public void Dispose()
	{
		BattleKit.End();
	}

	/// <summary>The managers of a battle for a warrior past the tutorial, without servers, in the host's
	/// world: its assets (the actor list with the goblin, the loot chests, the camera ...) and scenes.</summary>
	internal static void Battle()
	{
		Host.Scenes.RegisterAssets();
		WorldMapTests.SignIn(5, WorldKit.H("chapter_1_1", 0), BattleKit.TutorialsDone());
		GameObject global = GameObject.Find("GlobalManager");
		global.AddComponent<CacheObjectPoolManager>();
		global.AddComponent<InteractiveElementsManager>();
		GraphicQualityManager.graphicQuality = GraphicsQuality.Low;
		Host.Scenes scenes = new Host.Scenes();
		EngineHost.SceneBuilder = scenes.Build;
		EngineHost.Step(0.02f);
		LootManager.Instance.OnBundleDownloaded();
	}

	/// <summary>A level's enemy attributes (Hp, Attack, Defence ...): these crit always (the 1.2 floor).</summary>
	static Hashtable Attrs(int defense)
	{
		return WorldKit.H("Hp", 1000, "Attack", 100.0, "Defence", (double)defense, "CritRate", 1.0, "CritValue", 1.0);
	}

	static ArrayList V(double x, double y, double z)
	{
		return WorldKit.A(x, y, z);
	}

	/// <summary>A trigger as the level editor writes it: id, name, box, born points, next triggers.</summary>
	static Hashtable Trigger(int id, string name, bool isDefault, int condition, ArrayList bornPoints, params object[] next)
	{
		return WorldKit.H("TID", id, "TName", name, "TPos", V(id * 10, 0, 0), "TBCSize", V(4, 2, 4), "TRot", 0.0,
			"TDefault", isDefault, "TNTCondition", condition, "TBPList", bornPoints, "TNTName", WorldKit.A(next));
	}

	static List<ActionController> Alive(string typeName)
	{
		List<ActionController> list = new List<ActionController>();
		foreach (ActionController ac in Object.FindObjectsOfType<ActionController>())
			if (ac.ACDataConfig != null && ac.ACDataConfig.typeName == typeName && !ac.ACDataConfig._isPrefab && ac.IsAlive && ac.gameObject.activeInHierarchy)
				list.Add(ac);
		return list;
	}

	/// <summary>The shipped skill "mage_fireball" (one hit, an AttackNormal), with its level rows.</summary>
	const string Skill = "mage_fireball";

	/// <summary>The host's mage at the level's hero point, its skill "mage_fireball" learnt at the given level as a
	/// level's SkillList gives it. The host's mage strikes with its one attack, so its attack agent is handed the
	/// skill's node and config (its prefab's, once the mage's skills are in the host).</summary>
	static ActionController SkilledHero(int level)
	{
		TriggerAnalyse.Instance.UnzipData(CombatTests.HeroPointOnly());
		ActionController hero = CombatTests.Spawn("mage_player", Attrs(10), 0f, WorldKit.H(Skill, level));
		AttackAgent agent = hero.GetComponentInChildren<AttackAgent>(true);
		EWSkillMap map = agent._skillMaps[0];
		map._skillConfigs = new[] { map._skillConfigs[0], new EWSkillConfig { _skillName = Skill, _keyBind = EW_KEY_BIND.NONE } };
		EngineHost.BeginBuild();
		new GameObject(Skill).AddComponent<AttackNormal>().transform.parent = agent.transform;
		EngineHost.EndBuild();
		agent.InitAgent(hero);
		return hero;
	}

	[Fact]
	public void InALevelASkillsLevelScalesItsAttacksDamageAndGivesItsElement()
	{
		Battle();
		// the level's scene, as the host builds it
		EngineHost.BeginBuild();
		Host.Scenes.BuildMissionLevel();
		EngineHost.EndBuild();
		LevelManager.Instance.StartLevel();
		try
		{
			ActionController hero = SkilledHero(2);
			ActionController ogre = CombatTests.Spawn("goblin", Attrs(30), 10f);
			AttackBase slash = hero.agtAttack.GetSkill(Skill)._attacks[0];
			EWWeapon weapon = hero.GetComponentInChildren<EWWeapon>(true);

			// the mage's weapon hits with the skill's info, as AIAgent.WeaponHitTarget does: (100 - 30) * 1.2 * the level's 1.5
			hero.ResolveAttack(weapon, slash._attackInfo, ogre, slash, null, null, EWCommand.CMD.HURT_HEAD);

			Assert.Equal(1000 - 126, ogre.HP);
			Assert.Equal(ELEMENT_TYPE.FIRE, slash._attackInfo._elemType);
			Assert.Equal(3f, slash._attackInfo._superArmorDestroyScale);
		}
		finally
		{
			EWSkill._initDataFromJson = false;
		}
	}

	// ---- the end of a mission ----

	/// <summary>The host's result screen, for the tests that build their own UI root (LevelUpTests).</summary>
	internal static UIMissionResult ResultScreen()
	{
		EngineHost.BeginBuild();
		UIMissionResult result = Host.Scenes.BuildMissionResult(null);
		EngineHost.EndBuild();
		return result;
	}

	/// <summary>chapter_1_1 chosen on the world map, started by the stand-in, and frames until the player stands in its level.</summary>
	static ActionController Enter()
	{
		UIWorldMap.Fight(LevelManager.Categorys.PlayerStory, "chapter_1", "chapter_1_1", "m_1_1", string.Empty, string.Empty);
		BattleKit.Until(() => LevelManager.Instance.LevelState == LevelManager.LevelStates.InLevel, "the level");
		return ActionControllerManager.Instance.GetSelfPlayer();
	}

	static UIMissionResult HostResult()
	{
		return UIManager.Instance._uiNodeRoot.FindChild("UIMissionResult").GetComponent<UIMissionResult>();
	}

	/// <summary>The player walks to x on the ground (the host's trigger contacts meet what stands there).</summary>
	static void Walk(ActionController player, float x, float z = 0f)
	{
		player.ThisTransform.position = new Vector3(x, 0f, z);
		BattleKit.Steps(3);
	}

	[Fact]
	public void Mission1_1TheWaveTheHeroStandsInIsKilledItsLootPickedUpThenTheExitEndsItOnTheServerAndTheResultShowsItsRewards()
	{
		using (ServerWorld world = BattleKit.Play(5, "{\"chapter_1_1\":0}", null))
		{
			ActionController player = Enter();
			// the shipped level: the first wave (two goblins) comes as the hero stands in its trigger
			BattleKit.Until(() => Alive("goblin").Count == 2, "the wave");
			foreach (ActionController goblin in Alive("goblin"))
				for (int hp = goblin.HP, i = 0; goblin.IsAlive && i < 10; hp = goblin.HP, i++)
				{
					CombatTests.Shoot(player, goblin);
					Assert.True(goblin.HP < hp);
				}
			BattleKit.Steps(15);
			Assert.True(GameObject.Find("triggerRoot").transform.FindChild("exit").gameObject.activeSelf);

			// the first goblin's chest (two gems) picked up where it lies
			LootObject loot = Object.FindObjectOfType<LootObject>();
			Walk(player, loot.transform.position.x, loot.transform.position.z);
			Assert.Equal(2, LootManager.Instance.GetLootHashtable()["gem_red"]);

			Walk(player, 12f);
			BattleKit.Until(() => LevelManager.Instance.BattleEndHashTable != null, "the end's reply");
			UIMissionResult result = HostResult();
			BattleKit.Until(() => result.gameObject.activeSelf, "the result");
			BattleKit.Steps(70);

			// won alone, in time, unhurt: S
			Assert.Same(Resources.Load(Host.Scenes.RatingTextures[0]), result._rankTexture.mainTexture);
			Assert.Equal("+50", result._scLabel.text);
			Assert.Equal("+100", result._expLabel.text);
			RoleInfo role = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
			Assert.Equal(2050, role.sc);
			Assert.Equal(2, role.inventoryDict.Values.Single(i => i.ItemID == "gem_red").ItemCount);
			Assert.Single(result._lootsGrid.transform.Cast<Transform>());
			Assert.Equal("{\"chapter_1_1\":4,\"chapter_1_2\":0}", world.Role()["mission"]["mission_progress"].ToJsonString());
			Assert.Equal(0, EngineHost.ExceptionCount);

			result.SendMessage("Message_next_button");
			BattleKit.Until(() => LoginWorld.LoadedScenes.Contains("Town_Castle"), "the town");
		}
	}

	/// <summary>Typed lines run as the host runs them, each with its frames (the finger's, the wait's).</summary>
	internal static void Type(params string[] lines)
	{
		Host.TypedInput input = new Host.TypedInput(0.05f);
		foreach (string line in lines)
		{
			input.Run(line);
			while (input.Pending)
			{
				input.BeforeFrame();
				EngineHost.Step(0.05f);
				input.AfterFrame();
			}
		}
	}

	[Fact]
	public void ThePadsAttackButtonHitsTheGoblinsWhoHurtThePlayerAndItsStickWalksThePlayer()
	{
		using (ServerWorld world = BattleKit.Play(5, "{\"chapter_1_1\":0}", null))
		{
			ActionController player = Enter();
			BattleKit.Until(() => Alive("goblin").Count == 2, "the wave");
			// the goblins run to the player and strike: the player's HP falls
			int hp = player.HP;
			BattleKit.Until(() => player.HP < hp, "the goblins' blows");
			// the first attack button, pressed and let go: the swing's weapon hits both goblins before the player
			Type("press battleui/Camera/Pad/button0", "release battleui/Camera/Pad/button0", "wait 1");
			Assert.All(Alive("goblin"), g => Assert.True(g.HP < 150));

			// the stick pressed at the left of the screen and the finger drawn right: the player runs along +x, then stops
			Type("touch 300 300 0.1", "press battleui/Camera/Pad/JoystickZone", "touch 400 300 1", "release battleui/Camera/Pad/JoystickZone", "wait 0.5");
			float x = player.ThisTransform.position.x;
			Assert.InRange(x, 3f, 6f);
			Assert.Equal(0f, player.ThisTransform.position.z, 1);
			BattleKit.Steps(5);
			Assert.Equal(x, player.ThisTransform.position.x);
			Assert.Equal(0, EngineHost.ExceptionCount);
		}
	}

	[Fact]
	public void QuittingEndsTheLevelOnceAndAnEndTheServerRefusesShowsTheErrorAndStaysOutOfTown()
	{
		using (ServerWorld world = BattleKit.Play(5, "{\"chapter_1_1\":0}", null))
		{
			Enter();
			UIMissionResult result = HostResult();
			// The server has lost the battle (as after a restart): it refuses its end.
			world.Player.Remove("battle");
			while (world.Servers.Edge.Received.TryDequeue(out _))
				;

			// the in-game menu's quit, confirmed twice before the server answers
			BattleHudManager.Instance.SendMessage("Message_OK_Button");
			BattleHudManager.Instance.SendMessage("Message_OK_Button");
			BattleKit.Until(() => WorldKit.Boxes().Count > 0, "the error");
			BattleKit.Steps(70);

			Assert.Single(world.Servers.Edge.Received, r => r.Payload.Contains("mission.battle_end"));
			Assert.Single(WorldKit.Boxes());
			Assert.False(result.gameObject.activeSelf);
			Assert.DoesNotContain("Town_Castle", LoginWorld.LoadedScenes);
			Assert.Equal(PlayerStory.States.IsNew, PlayerTaskManager.Instance.GetPlayerStory("chapter_1_1")._state);
		}
	}

	// ---- answered by hand (LevelUpTests) ----

	[Fact]
	public void ATriggerWhoseNextListNamesNoTriggerOfTheLevelStillOpensTheOneAfter()
	{
		BattleKit.Begin(() => new UINodeDelegate[0]);
		// the gate's next list names 9, which the level lacks, before the exit
		Hashtable level = CombatTests.HeroPointOnly();
		((ArrayList)level["TRTD"]).Add(Trigger(1, "gate", true, (int)TriggerDetector.TriggerCallback.GoThrough, new ArrayList(), 9, 2));
		((ArrayList)level["TRTD"]).Add(Trigger(2, "exit", false, (int)TriggerDetector.TriggerCallback.PassLevel, new ArrayList()));
		PlayStory("chapter_1_1", "m_1_1", level);
		ActionController player = ActionControllerManager.Instance.GetSelfPlayer();
		Transform triggers = GameObject.Find("triggerRoot").transform;

		triggers.FindChild("gate").gameObject.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
		BattleKit.Steps(2);

		Assert.True(triggers.FindChild("exit").gameObject.activeSelf);
	}

	/// <summary>A level with one trigger, the way out (PassLevel), that the player stands before.</summary>
	static Hashtable ExitOnly()
	{
		Hashtable level = CombatTests.HeroPointOnly();
		((ArrayList)level["TRTD"]).Add(Trigger(1, "exit", true, (int)TriggerDetector.TriggerCallback.PassLevel, new ArrayList()));
		return level;
	}

	/// <summary>The story's battle_start, answered with this level (the exit only when none), and frames until the
	/// player stands in the level.</summary>
	internal static void PlayStory(string storyId, string missionId, Hashtable level = null)
	{
		UIWorldMap.Fight(LevelManager.Categorys.PlayerStory, "chapter_1", storyId, missionId, string.Empty, string.Empty);
		Hashtable start = BattleKit.BattleStart(missionId, "Level_1_1");
		((Hashtable)((ArrayList)((Hashtable)start["quest_data"])["MissionConfigID"])[0])["TriggerGroupID"] =
			WorldKit.H("TriggerConfig", level ?? ExitOnly(), "EnemyTrigger", new Hashtable(), "EnableFollower", "0");
		WorldKit.Reply(WorldKit.Request("mission.battle_start"), 0, start);
		BattleKit.UntilInLevel();
	}

	/// <summary>What the server answers to battle_end: the rating, the role's new exp, the story's
	/// progress, the mission's counts and the loot it gave.</summary>
	internal static Hashtable BattleEnd(int rate, bool timeOk, int exp, string storyId, ArrayList lootItems)
	{
		return WorldKit.H(
			"rating", WorldKit.H("rate", (double)rate, "succ", true, "time", timeOk, "time_limit", 125.0, "hurt", true, "hurt_limit", 300.0, "solo", true),
			"role_info", WorldKit.H("exp", exp),
			"mission", WorldKit.H("mission_result", WorldKit.A(1, 0, 11, "story", "chapter_1"), "mission_progress", WorldKit.H(storyId, rate)),
			"loot_items", lootItems);
	}
}

static class MissionTestExtensions
{
	public static float[] OrderedCopy(this float[] values)
	{
		float[] copy = (float[])values.Clone();
		System.Array.Sort(copy);
		return copy;
	}
}
