using System.Collections;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle's rules on the host's actors (its actor list: warrior_player, goblin), spawned as a level spawns
/// them with the attributes of a level's enemy table: the damage formula, factions, death, super armor, the hurt
/// state, a skill's god time, and mission 1_1's story trigger.
/// </summary>
public class CombatTests : System.IDisposable
{
	public void Dispose()
	{
		BattleKit.End();
	}

	/// <summary>The host's world of a battle (MissionTests.Battle: its assets, managers, actor pools) and its level
	/// scene with one hero point, where the player is born (triggers: none).</summary>
	static void MakeScene()
	{
		MissionTests.Battle();
		s_goblins = 0;
		EngineHost.BeginBuild();
		Host.Scenes.BuildMissionLevel();
		EngineHost.EndBuild();
		TriggerAnalyse.Instance.UnzipData(HeroPointOnly());
	}

	/// <summary>A level's trigger table with only its hero point, at the origin.</summary>
	internal static Hashtable HeroPointOnly()
	{
		return WorldKit.H("TRHPD", WorldKit.A(WorldKit.H("HPPos", WorldKit.A(0.0, 0.0, 0.0), "HPRot", 0.0)), "TRCT", new ArrayList(), "TRTD", new ArrayList());
	}

	/// <summary>
	/// An actor of the host's actor list as a level spawns it: the pool of its kind made from its prefabs and
	/// config (LevelManager.CreateACObjectWithSkillAndGear, as for the level's enemy table, with the skill levels
	/// of its SkillList), then one taken from the pool (SpawnAC) with its attributes, those of a level's enemy Attrs
	/// (Hp, Attack, Defence ...). A "_player" is born at the level's hero point, the others at x.
	/// </summary>
	internal static ActionController Spawn(string actorId, Hashtable attrs, float x = 0f, Hashtable skills = null)
	{
		LevelManager level = LevelManager.Instance;
		if (!CacheObjectPoolManager.Inst.CheckHasPool(actorId))
			CacheObjectPoolManager.Inst.CreatePoolForObject<CacheACInfo>(actorId, 3, level.CreateACObjectWithSkillAndGear(actorId, attrs, skills, null).ThisObject);
		return level.SpawnAC(actorId, new Vector3(x, 0f, 0f), 0f, attrs, null, false);
	}

	/// <summary>The host's local warrior (a friend) and goblins (enemies), each with its row's stats.</summary>
	static ActionController Hero(Hashtable row)
	{
		return Spawn("warrior_player", row);
	}

	static int s_goblins;

	static ActionController Goblin(Hashtable row)
	{
		return Spawn("goblin", row, 10f * ++s_goblins);
	}

	/// <summary>Every hit rolls a crit at least 5% of the time (the mission's random), so the attackers here
	/// crit always (rate 1): a crit value of 1.0 gives the 1.2 floor.</summary>
	static Hashtable Row(int hp, double attack, double defense)
	{
		Hashtable row = new Hashtable();
		row["CritRate"] = 1.0;
		row["CritValue"] = 1.0;
		row["Hp"] = hp;
		row["Attack"] = attack;
		row["Defence"] = defense;
		return row;
	}

	/// <summary>A bullet of the attacker whose damage receiver's trigger meets the target's collider.</summary>
	internal static EWBullet Shoot(ActionController attacker, ActionController target, ELEMENT_TYPE element = ELEMENT_TYPE.NONE, EW_HIT_TYPE hitType = EW_HIT_TYPE.NONE)
	{
		GameObject go = new GameObject("bullet");
		EWBullet bullet = go.AddComponent<EWBullet>();
		GameObject trigger = new GameObject("damage");
		trigger.transform.parent = go.transform;
		trigger.AddComponent<BoxCollider>();
		DamageMessageReciever receiver = trigger.AddComponent<DamageMessageReciever>();
		receiver._parent = bullet;
		bullet._damageReceiver = receiver;
		bullet._hitInfo = new BulletHitInfo[] { new BulletHitInfo() };
		bullet._attackInfo._elemType = element;
		bullet._attackInfo._hitType = hitType;
		bullet.Fire(attacker, null);
		EngineHost.Step(0.02f);
		trigger.SendMessage("OnTriggerEnter", target.GetComponent<Collider>());
		return bullet;
	}

	[Fact]
	public void BulletHitLowersTargetHPByFormulaDamage()
	{
		MakeScene();
		ActionController hero = Hero(Row(1000, 100, 10));
		ActionController goblin = Goblin(Row(1000, 50, 30));

		Shoot(hero, goblin);

		// (attack 100 - defense 30) * crit floor 1.2, no bonus, no element, skill scale 1
		Assert.Equal(1000 - 84, goblin.HP);
		Assert.Equal(1000, hero.HP);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void SameFactionIsNotHurt()
	{
		MakeScene();
		// two goblins: the one's bullet passes through the other
		ActionController goblin = Goblin(Row(1000, 100, 10));
		ActionController friend = Goblin(Row(1000, 50, 30));

		Assert.False(Shoot(goblin, friend).IsDead);
		Assert.Equal(1000, friend.HP);
	}

	[Fact]
	public void DamageRulesCritDefenseFloorAndElement()
	{
		MakeScene();
		Hashtable heroRow = Row(1000, 100, 10);
		heroRow["CritValue"] = 2.0;
		heroRow["FireDamageBoost"] = 0.5;
		ActionController hero = Hero(heroRow);
		Hashtable ogreRow = Row(1000, 50, 30);
		ogreRow["ResilienceValue"] = 0.5;
		ogreRow["FireDamageReduce"] = 0.1;
		ActionController ogre = Goblin(ogreRow);
		// an enemy of another kind (its own pool: a pool's actors keep the stats of its first)
		ActionController golem = Spawn("warrior_pvp", Row(1000, 50, 200), 30f);

		// crit: 70 * (2.0 - 0.5)
		Shoot(hero, ogre);
		Assert.Equal(1000 - 105, ogre.HP);

		// fire: 70 * 1.5 * (1 + 0.5 - 0.1)
		Shoot(hero, ogre, ELEMENT_TYPE.FIRE);
		Assert.Equal(1000 - 105 - 147, ogre.HP);

		// defense above attack: 5% of attack, times crit 1.5 (golem has no resilience: 2.0)
		Shoot(hero, golem);
		Assert.Equal(1000 - 10, golem.HP);
	}

	[Fact]
	public void TargetDiesAtZeroHPAndTakesNoMoreHits()
	{
		MakeScene();
		ActionController hero = Hero(Row(1000, 100, 10));
		ActionController goblin = Goblin(Row(50, 50, 30));

		Assert.True(Shoot(hero, goblin).IsDead);
		Assert.Equal(0, goblin.HP);
		Assert.False(goblin.IsAlive);

		// the dead body refuses the hit: the bullet flies on
		Assert.False(Shoot(hero, goblin).IsDead);
		Assert.Equal(0, goblin.HP);
	}

	[Fact]
	public void SuperArmorAbsorbsHalfTheDamage()
	{
		MakeScene();
		ActionController hero = Hero(Row(1000, 100, 10));
		// the goblin in a knight's armor: its logic prefab's AI with super armor, as a knight's prefab sets it
		AINormalWarrior armor = ((GameObject)Resources.Load("Assets/Actor/goblin_logic.prefab")).GetComponent<AINormalWarrior>();
		armor._hasSuperArmor = true;
		armor._superArmorValue = 1000;
		armor._superArmorAbsorb = 0.5f;
		ActionController knight = Goblin(Row(1000, 50, 30));

		Shoot(hero, knight);

		Assert.Equal(1000 - 42, knight.HP);
		Assert.Equal(1, knight.SuperArmor.ActiveArmor());
	}

	[Fact]
	public void AHitPutsTheTargetInItsHurtStatePlayingTheHitsReaction()
	{
		MakeScene();
		ActionController hero = Hero(Row(1000, 100, 10));
		ActionController goblin = Goblin(Row(1000, 50, 30));
		// its AI started as it was spawned
		AIAgent ai = goblin.agtAI;

		Shoot(hero, goblin, ELEMENT_TYPE.NONE, EW_HIT_TYPE.NORMAL);
		EngineHost.Step(0.02f);
		EngineHost.Step(0.02f);

		Assert.Equal(AIAgent.STATE.HURT, ai.AIStateAgent.CurrentStateID);
		Assert.NotEqual(EW_HIT_TYPE.NONE, ai.agtHurt.CurHitType);
		Assert.Equal(AnimHash.HURT_NOMAL, ai.agtHurt.CurHurtAnimHash);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void ASkillsGodTimeKeepsItsActorFromHarmUntilTheSkillEnds()
	{
		MakeScene();
		ActionController hero = Hero(Row(1000, 100, 10));
		ActionController goblin = Goblin(Row(1000, 50, 30));
		// the warrior's whirl (two seconds of god time)
		AttackNormalGodTime whirl = hero.GetComponentInChildren<AttackNormalGodTime>(true);
		whirl.InitAgent(hero.agtAI);

		whirl.AttackEnter();
		Shoot(goblin, hero);
		Assert.Equal(1000, hero.HP);

		// the skill's end ends its god time: (attack 50 - defense 10) * crit floor 1.2
		whirl.AttackQuit();
		Shoot(goblin, hero);
		Assert.Equal(1000 - 48, hero.HP);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void MissionOnesStoryTriggerStandsAtTheHeroPointAndThePlayerThereStartsItsStoryOnce()
	{
		// the host's level scene (its root, TriggerAnalyse, StoryManager), the level's triggers from the shipped row
		MissionTests.Battle();
		Host.Scenes.BuildMissionLevel();
		Hashtable quests = (Hashtable)SydanoJson.jsonDecode(System.IO.File.ReadAllText(System.IO.Path.Combine(Resources.RootPath, "JsonData", "QuestData.json")));
		Hashtable scene = (Hashtable)((ArrayList)((Hashtable)quests["m_1_1"])["MissionConfigID"])[0];
		TriggerAnalyse.Instance.UnzipData((Hashtable)((Hashtable)scene["TriggerGroupID"])["TriggerConfig"]);
		ActionController hero = Hero(Row(1000, 100, 10));
		StoryTrigger story = Object.FindObjectOfType<StoryTrigger>();
		Assert.Equal(TriggerAnalyse.Instance.GetHeroPoint(0).position, story.transform.position);
		Assert.False(StoryManager.Instance._inStoryMode);

		story.SendMessage("OnTriggerEnter", hero.GetComponent<Collider>());

		Assert.True(StoryManager.Instance._inStoryMode);
		Assert.False(story.GetComponent<Collider>().enabled);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void ALevelsCameraShakeOnACameraWithoutAnimationsPlaysAndStopsWithoutError()
	{
		MakeScene();
		LevelManager.Instance.CreateCamera();

		// a camera effect as an asset holds it (a shake, no path curve) for 0.2 s, then its stop
		new MMediaEffectInfoCemara { _lastTime = 0.2f, _cameraAnimation = CameraController.EnumCameraAnimation.shake1, _pathCurveName = string.Empty }.PlayEffect();
		BattleKit.Steps(5);

		Assert.Equal(0, EngineHost.ExceptionCount);
	}
}
