/*
 * A non-generic AssetBundlesOperation fixed to UnityEngine.Object, whose constructors pass a
 * pending AssetBundleRequest or an already loaded asset, with its handlers, to the generic base.
 */
using System;
using UnityEngine;

namespace Zenmetor.AssetBundles
{
    public class AssetBundlesOperation : AssetBundlesOperation<UnityEngine.Object>
    {
        public AssetBundlesOperation(AssetBundleRequest assetBundleRequest, params Action<UnityEngine.Object>[] handlers)
            : base(assetBundleRequest, handlers)
        {
        }

        public AssetBundlesOperation(UnityEngine.Object asset, params Action<UnityEngine.Object>[] handlers)
            : base(asset, handlers)
        {
        }
    }
}
