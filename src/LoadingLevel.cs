/*
 * Provides a persistent loading screen that starts the scene load chosen by the static
 * NextLoadType and survives scene changes until LoadingFinished destroys it. Callers set
 * NextLoadType before this object starts, and Start consumes it and then resets it to None.
 */
using UnityEngine;

public class LoadingLevel : MonoBehaviour
{
    public enum LoadType
    {
        LoadLevel,
        LoadTown,
        LoadTownForWorldmap,
        LoadTownForInventory,
        LoadTownForSkills,
        LoadTownForTraining,
        LoadTownForStarmap,
        LoadTownForGacha,
        LoadTownForGearSet,

        None,
    }

    /// <summary>
    /// The default value is LoadType.LoadLevel, the enum's zero member, so a Start that runs before
    /// anything sets the type begins a battle load.
    /// </summary>
    public static LoadType NextLoadType { get;set;}

    private static string _loadingPrefabPath = "Assets/UI/UINodes/LoadingPref.prefab";
    private static GameObject _loadingPrefab = null;

    void Start()
    {
        // Keeps a static handle to this object so that the static LoadingFinished can destroy it
        // without an instance reference. A second LoadingLevel overwrites the handle.
        _loadingPrefab = gameObject;

        NGUITools.AddChild(gameObject, EWDataManager.Instance.LoadData( _loadingPrefabPath ) as GameObject );
        // Kept alive across scene loads so the loading screen stays up while LevelManager performs
        // the load.
        DontDestroyOnLoad( gameObject );
     
       switch( NextLoadType )
        {
           case LoadType.LoadLevel:
               // Battle mode is set before LoadLevel is called, so the player mode already reads
               // battle during the load.
               GameManager.Instance.CurPlayerModeStatus = GameManager.PlayerModStatus.PMS_BATTLE;
               LevelManager.Instance.LoadLevel();
               break;
            case LoadType.LoadTown:
                LevelManager.Instance.LoadTown();
                break;
            case LoadType.LoadTownForWorldmap:
                // Each LoadTownFor case passes its own UI node name to LoadTown, while the plain
                // LoadTown case passes none.
                LevelManager.Instance.LoadTown("UIWorldMap");
                break;
            case LoadType.LoadTownForInventory:
                LevelManager.Instance.LoadTown("UIInventory");
                break;
            case LoadType.LoadTownForSkills:
                LevelManager.Instance.LoadTown("UISkillManage");
                break;
            case LoadType.LoadTownForTraining:
                LevelManager.Instance.LoadTown("UITraining");
                break;
            case LoadType.LoadTownForStarmap:
                LevelManager.Instance.LoadTown("UIConstellation");
                break;
            case LoadType.LoadTownForGacha:
                LevelManager.Instance.LoadTown("UIGachaCoverPage");
                break;
            case LoadType.LoadTownForGearSet:
                LevelManager.Instance.LoadTown("UIGearSet");
                break;
            case LoadType.None:
                LoggerSingleton< AppLogger >.Info( "Load level for Nothing!" );
                break;
            default:

                break;
        }

        // Resetting to None means a later LoadingLevel started without a new type only logs.
        NextLoadType = LoadType.None;
    }

    public static void LoadingFinished()
    {
        // DestroyImmediate removes the screen at once, and the handle is cleared before unused
        // assets are unloaded.
        Object.DestroyImmediate( _loadingPrefab );
        _loadingPrefab = null;
		Resources.UnloadUnusedAssets();
    }
}
