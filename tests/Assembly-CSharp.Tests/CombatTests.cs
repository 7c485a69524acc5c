using System.Collections;
using UnityEngine;
using Xunit;

public class CombatTests
{
	const EW_AC_FACTIOH_TYPE Friends = (EW_AC_FACTIOH_TYPE)EW_CONST.LAYER_FRIENT;
	const EW_AC_FACTIOH_TYPE Enemies = (EW_AC_FACTIOH_TYPE)EW_CONST.LAYER_ENEMY;

	/// <summary>The battle scene's effect manager, on low graphics quality (hit effects are skipped).</summary>
	static void MakeScene()
	{
		EngineHost.Reset();
		GraphicQualityManager.graphicQuality = GraphicsQuality.Low;
		new GameObject("GlobalEffectManager").AddComponent<GlobalEffectManager>();
	}

	/// <summary>An actor as a level spawns it: model with ActionController, logic child with the AI and hurt agent,
	/// stats parsed from its attribute table row.</summary>
	static ActionController MakeActor(string name, EW_AC_FACTIOH_TYPE faction, Hashtable row, bool superArmor = false, AC_BASECONF_TYPE type = AC_BASECONF_TYPE.BATTLE_AI_ENEMY_MC)
	{
		EngineHost.BeginBuild();
		GameObject go = new GameObject(name);
		go.AddComponent<BoxCollider>();
		ActionController ac = go.AddComponent<ActionController>();
		GameObject logic = new GameObject(name + "_logic");
		logic.transform.parent = go.transform;
		AINormalWarrior ai = logic.AddComponent<AINormalWarrior>();
		logic.AddComponent<HurtAgentNormal>();
		logic.AddComponent<EotAgent>();
		logic.AddComponent<EWStateHurt_meleeNormal>();
		if (superArmor)
		{
			ai._hasSuperArmor = true;
			ai._superArmorValue = 1000;
			ai._superArmorAbsorb = 0.5f;
		}
		ACDataConfig config = ScriptableObject.CreateInstance<ACDataConfig>();
		config._basicConfig = new ACBasicConfig();
		config._basicConfig._faction = faction;
		config._basicConfig._configType = type;
		config._attributeConfig = ScriptableObject.CreateInstance<ACAttributeConfig>();
		config._attributeConfig.ParseData(row);
		ac.DataConfig = config;
		EngineHost.EndBuild();
		ac.ACToSpawn();
		return ac;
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
		ActionController hero = MakeActor("hero", Friends, Row(1000, 100, 10));
		ActionController goblin = MakeActor("goblin", Enemies, Row(1000, 50, 30));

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
		ActionController hero = MakeActor("hero", Friends, Row(1000, 100, 10));
		ActionController friend = MakeActor("friend", Friends, Row(1000, 50, 30));

		Assert.False(Shoot(hero, friend).IsDead);
		Assert.Equal(1000, friend.HP);
	}

	[Fact]
	public void DamageRulesCritDefenseFloorAndElement()
	{
		MakeScene();
		Hashtable heroRow = Row(1000, 100, 10);
		heroRow["CritValue"] = 2.0;
		heroRow["FireDamageBoost"] = 0.5;
		ActionController hero = MakeActor("hero", Friends, heroRow);
		Hashtable ogreRow = Row(1000, 50, 30);
		ogreRow["ResilienceValue"] = 0.5;
		ogreRow["FireDamageReduce"] = 0.1;
		ActionController ogre = MakeActor("ogre", Enemies, ogreRow);
		ActionController golem = MakeActor("golem", Enemies, Row(1000, 50, 200));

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
		ActionController hero = MakeActor("hero", Friends, Row(1000, 100, 10));
		ActionController goblin = MakeActor("goblin", Enemies, Row(50, 50, 30));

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
		ActionController hero = MakeActor("hero", Friends, Row(1000, 100, 10));
		ActionController knight = MakeActor("knight", Enemies, Row(1000, 50, 30), true);

		Shoot(hero, knight);

		Assert.Equal(1000 - 42, knight.HP);
		Assert.Equal(1, knight.SuperArmor.ActiveArmor());
	}

	[Fact]
	public void AHitPutsTheTargetInItsHurtStatePlayingTheHitsReaction()
	{
		MakeScene();
		ActionController hero = MakeActor("hero", Friends, Row(1000, 100, 10));
		ActionController goblin = MakeActor("goblin", Enemies, Row(1000, 50, 30));
		AIAgent ai = goblin.GetComponentInChildren<AIAgent>();
		ai.ActiveAI();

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
		ActionController hero = MakeActor("hero", Friends, Row(1000, 100, 10));
		ActionController goblin = MakeActor("goblin", Enemies, Row(1000, 50, 30));
		AttackNormalGodTime whirl = new GameObject("warrior_whirl").AddComponent<AttackNormalGodTime>();
		whirl._godTime = 2f;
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
		EngineHost.Reset();
		GraphicQualityManager.graphicQuality = GraphicsQuality.Low;
		Host.Scenes.BuildMissionLevel();
		Hashtable quests = (Hashtable)SydanoJson.jsonDecode(System.IO.File.ReadAllText(System.IO.Path.Combine(Resources.RootPath, "JsonData", "QuestData.json")));
		Hashtable scene = (Hashtable)((ArrayList)((Hashtable)quests["m_1_1"])["MissionConfigID"])[0];
		TriggerAnalyse.Instance.UnzipData((Hashtable)((Hashtable)scene["TriggerGroupID"])["TriggerConfig"]);
		ActionController hero = MakeActor("hero", Friends, Row(1000, 100, 10), false, AC_BASECONF_TYPE.BATTLE_PLAYER_LOCAL);
		StoryTrigger story = Object.FindObjectOfType<StoryTrigger>();
		Assert.Equal(TriggerAnalyse.Instance.GetHeroPoint(0).position, story.transform.position);
		Assert.False(StoryManager.Instance._inStoryMode);

		story.SendMessage("OnTriggerEnter", hero.GetComponent<Collider>());

		Assert.True(StoryManager.Instance._inStoryMode);
		Assert.False(story.GetComponent<Collider>().enabled);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}
}
