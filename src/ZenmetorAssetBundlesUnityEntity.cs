/*
 * Empty subclass of UnityEntity that adds no members of its own.
 */
using Zenmetor.AssetBundles.Internal;

public class ZenmetorAssetBundlesUnityEntity : UnityEntity
{
}
