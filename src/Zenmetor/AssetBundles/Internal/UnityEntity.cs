using UnityEngine;

namespace Zenmetor.AssetBundles.Internal
{
	/// <summary>
	/// The asset bundles package's object in the scene: it runs the package's downloads as
	/// coroutines and lives across scene loads. The game supplies the concrete component
	/// (ZenmetorAssetBundlesUnityEntity); one is created on first use if the scene has none.
	/// </summary>
	public class UnityEntity : MonoBehaviour
	{
		private const string ENTITY_NAME = "_Zenmetor.AssetBundles";
		private const string ENTITY_COMPONENT = "ZenmetorAssetBundlesUnityEntity";

		private static UnityEntity _instance;

		public static UnityEntity Instance
		{
			get
			{
				// Unity's == also reports a destroyed entity as null, so it is created again.
				if (_instance == null)
				{
					GameObject go = new GameObject(ENTITY_NAME);
					DontDestroyOnLoad(go);
					go.AddComponent(ENTITY_COMPONENT);
				}
				return _instance;
			}
		}

		protected virtual void Awake()
		{
			_instance = this;
		}
	}
}
