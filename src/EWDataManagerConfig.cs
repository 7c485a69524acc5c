/// <summary>
/// this class holds defines,
/// just want to have the class name and attribtues together, for easily confliction
/// </summary>
public class EWDataManagerConfig
{

	#region activity scene data

	// set the path for manager 
	// in web, this the URL json address
	// otherwise, this is the local resource asset

	public const string
		CACHE_KEY_GearAndMatData = "JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData",
		CACHE_KEY_BreakDownRuleData = "JsonData/BreakDownRuleData",
		CACHE_KEY_SetGearData = "JsonData/SetGearData",
        CACHE_KEY_SetGearShopData = "JsonData/SetGearShopData",
		CACHE_KEY_TrainingAttributesData = "JsonData/TrainingAttributesData",
		CACHE_KEY_TrainingCostData = "JsonData/TrainingCostData",
		CACHE_KEY_GearBaseAttributesData = "JsonData/GearParametersData",
		CACHE_KEY_PlayerLevelAttributesData = "JsonData/PlayerLevelAttributesData",
		CACHE_KEY_CurrencyDisplayDataList = "JsonData/CurrencyData",
		CACHE_KEY_IAPData = "JsonData/IAPData",
        CACHE_KEY_IAPFristData = "JsonData/IAPFirstData",
		CACHE_KEY_VIPData = "JsonData/VIPData",
		CACHE_KEY_HCExchangeLevelsData = "JsonData/ExchangeLevelData",
		CACHE_KEY_HCExchangeTimesData = "JsonData/ExchangeTimesData",
		CACHE_KEY_EnergyData = "JsonData/EnergyData",
		CACHE_KEY_SkillData = "JsonData/SkillData",
		CACHE_KEY_SkillLevelData = "JsonData/SkillLevelData",
		CACHE_KEY_AttributesValueData = "JsonData/AttributesValueData",
        CACHE_KEY_PlayerBasicData = "JsonData/PlayerBasicData",
		CACHE_KEY_ConstellationData = "JsonData/ConstellationData",
		CACHE_KEY_ConstellationShopData = "JsonData/ConstellationShopData",
        CACHE_KEY_AIBroData = "JsonData/AIBroData",

        //Losbose Scene3 Monster 纯数据文件
        CACHE_KEY_TriggerGroup = "JsonData/TriggerGroupData",
        CACHE_KEY_EnemyTrigger = "JsonData/EnemyTriggerData",
        CACHE_KEY_EnemyData = "JsonData/MonsterDataData",

        //UI活动相关数据
        CACHE_KEY_LoginRewardData = "JsonData/LoginRewardData",
        CACHE_KEY_EventAchievementData = "JsonData/EventAchievementData",
        CACHE_KEY_EventLbRewardPlayerData = "JsonData/EventLbRewardPlayerData",
        CACHE_KEY_EventLbRewardGuildData = "JsonData/EventLbRewardGuildData",
        CACHE_KEY_PVPLeadboardRewardData = "JsonData/PVPLeadboardRewardData",
        CACHE_KEY_PVPAchievementData = "JsonData/PVPAchievementData",
        CACHE_KEY_LiveOpsData = "JsonData/LiveOpsData",
        CACHE_KEY_IAPSalesData = "JsonData/IAPSalesData",

        CACHE_KEY_GachaDiscountData = "JsonData/GachaDiscountData",
        CACHE_KEY_GachaWeightData = "JsonData/GachaWeightData",

        CACHE_KEY_DailyDungeonBonusData = "JsonData/DailyDungeonBonusData",
        CACHE_KEY_EventSetGearShopData = "JsonData/EventSetGearShopData",

        CACHE_KEY_ErrorCodeData = "JsonData/ErrorCodeData",

        //Unity 资源文件
		CACHE_KEY_ActorList = "Assets/Data/Actor/ActorList.asset",
		CACHE_KEY_UIAttributeList = "Assets/UI/ScriptObjects/UIAttributeList.asset",
		CACHE_KEY_UIAttributeOrderList = "Assets/UI/ScriptObjects/UIAttributeOrderList.asset",
		CACHE_KEY_CharacterInfoAttributeOrderList = "Assets/UI/ScriptObjects/CharacterAttributeList.asset",
		CACHE_KEY_BadWordsText = "Assets/Data/WordChecker/BadWords.txt",
		CACHE_KEY_BadCharactorText = "Assets/Data/WordChecker/BadCharactors.txt",
		CACHE_KEY_TutorialDataList = "Assets/Data/TutorialDataObject.asset",
		CACHE_KEY_TownConfig = "Assets/Town/town_config.asset";

	#endregion

	///////////////////PlayerPlay/////////////////////
	public const string
		KEY_PlayerStory = "JsonData/StoryData",
		KEY_PlayerDailyDungeon = "JsonData/DailyDungeonData",
		KEY_PlayerEvent = "JsonData/EventData",
		KEY_PlayerChapter = "JsonData/ChapterData",
        KEY_PlayerGacha = "JsonData/GachaItemData",
        KEY_PlayerGachaGuarantee = "JsonData/GachaGuaranteeData",
        KEY_PlayerGachaGroup = "JsonData/GachaGroupData",
        KEY_Mission = "JsonData/MissionData",
        KEY_Monster = "JsonData/MonsterDataData",
        KEY_GlobalConfig = "JsonData/GlobalConfigData";
}
