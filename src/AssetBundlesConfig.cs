/*
 * Builds the download and upload addresses for content by filling placeholder tokens in fixed URL
 * templates. Each address property passes a template and a mode to ProcessBaseURL. ProcessBaseURL
 * picks the server root, build tag and bundle tag for that mode, and fills platform and config
 * type the same way for all modes. Download addresses follow CurrentDebugMode, and upload
 * addresses follow CurrentUploadMode. All values are static and read each time a property is
 * called, so changing a root or tag affects every later address.
 */
using UnityEngine;

public class AssetBundlesConfig {
  /// <summary>
  /// Selects which server root and tags ProcessBaseURL substitutes; CurrentDebugMode starts at
  /// Default (0) until it is assigned.
  /// </summary>
  public enum DebugMode {
    Default = 0,
    AmazonUS = 1,
    AmazonChina = 2,
    LocalQA = 3,
    PrivateDebug = 4,
    PublicDebug = 5,
    AbandonedPublicDebug = 6,
    AbandonedLocalQA = 7,
  }

  /// <summary>
  /// Replaces &lt;BuildTag&gt; only in PublicDebug and AbandonedPublicDebug, in place of the
  /// running build's tag.
  /// </summary>
  private static string publicDebugBinaryTag = "TestFolder";
  /// <summary>
  /// Replaces &lt;AssetBundleTag&gt; in PrivateDebug, PublicDebug and AbandonedPublicDebug, so
  /// those modes ignore AssetBundleTag.
  /// </summary>
  private static string debugAssetBundleTag = "0";

  public static string ABIndexName = "index.version";
  public static string DCInfoName = "DynamicContentInfo.json";

  /// <summary>
  /// Templates carry only the tokens they need. Replace leaves a string unchanged when its token is
  /// absent, so the music template is affected only by the server root.
  /// </summary>
  private static string baseMusicURL = "http://<ServerRoot>/ew4/music";
  private static string baseDCInfoURL = "http://<ServerRoot>/ew4/<Platform>/<ConfigType>/bundles/<BuildTag>";
  private static string baseABIndexURL = "http://<ServerRoot>/ew4/<Platform>/<ConfigType>/bundles/<BuildTag>/AssetBundles/<AssetBundleTag>";
  private static string baseWebtextureURL = "http://<ServerRoot>/ew4/<Platform>/<ConfigType>/webtexture";
  private static string baseHtmlURL = "http://<ServerRoot>/ew4/<Platform>/<ConfigType>/html";

  public static DebugMode CurrentDebugMode { get; set; }
  /// <summary>
  /// Upload addresses default to PrivateDebug, independent of CurrentDebugMode.
  /// </summary>
  private static DebugMode _currentUploadMode = DebugMode.PrivateDebug;
  public static DebugMode CurrentUploadMode {
    get {
      return _currentUploadMode;
    } set {
      _currentUploadMode = value;
    }
  }
  /// <summary>
  /// Starts empty, so Default-mode addresses have no host until a caller assigns a root.
  /// </summary>
  private static string _publicServerRoot = string.Empty;
  public static string PublicServerRoot {
    get {
      return _publicServerRoot;
    } set {
      _publicServerRoot = value;
    }
  }
  private static string _amazonUSServerRoot = "assets.example";
  public static string AmazonUSServerRoot {
    get {
      return _amazonUSServerRoot;
    } set {
      _amazonUSServerRoot = value;
    }
  }
  private static string _amazonChinaServerRoot = "cn.assets.example/content";
  public static string AmazonChinaServerRoot {
    get {
      return _amazonChinaServerRoot;
    } set {
      _amazonChinaServerRoot = value;
    }
  }
  private static string _localServerRoot = "10.5.11.52";
  public static string LocalServerRoot {
    get {
      return _localServerRoot;
    } set {
      _localServerRoot = value;
    }
  }
  private static string _abandonedLocalServerRoot = "locals3.example";
  public static string AbandonedLocalServerRoot {
    get {
      return _abandonedLocalServerRoot;
    } set {
      _abandonedLocalServerRoot = value;
    }
  }
  /// <summary>
  /// Never assigned here, so it is null until set. Passing null to string.Replace removes the
  /// token, which leaves an empty path segment in modes that use this tag.
  /// </summary>
  public static string AssetBundleTag { get; set; }
  public static string ConfigType {
    get {
      return "live";
    }
  }
  public static string BuildTag {
    get {
      return Zenmetor.UnityBuildSystem.BuildInfo.buildTag;
    }
  }
  /// <summary>
  /// Any platform not listed, such as the editor, yields an empty string, which leaves an empty
  /// segment in the URL, as in /ew4//live/.
  /// </summary>
  public static string Platform {
    get {
      string platform = string.Empty;
      switch (Application.platform) {
        case RuntimePlatform.Android:
          platform = "android";
          break;
        case RuntimePlatform.IPhonePlayer:
          platform = "ios";
          break;
        case RuntimePlatform.OSXPlayer:
          platform = "mac";
          break;
        case RuntimePlatform.WindowsPlayer:
          platform = "win";
          break;
      }
      return platform;
    }
  }

  /// <summary>
  /// Chains one Replace per token, choosing the values by mode. For example, baseABIndexURL in
  /// PublicDebug on Android gives the LocalServerRoot host followed by
  /// /ew4/android/live/bundles/TestFolder/AssetBundles/0. LocalQA and AbandonedLocalQA produce
  /// identical output, and a mode value outside the enum returns an empty string.
  /// </summary>
  public static string ProcessBaseURL(string baseURL, DebugMode currentMode) {
    switch (currentMode) {
      case DebugMode.PrivateDebug:
        return baseURL.Replace("<ServerRoot>", AssetBundlesConfig.LocalServerRoot).Replace("<Platform>", AssetBundlesConfig.Platform).Replace("<ConfigType>", AssetBundlesConfig.ConfigType).Replace("<BuildTag>", AssetBundlesConfig.BuildTag).Replace("<AssetBundleTag>", AssetBundlesConfig.debugAssetBundleTag);
      case DebugMode.PublicDebug:
        return baseURL.Replace("<ServerRoot>", AssetBundlesConfig.LocalServerRoot).Replace("<Platform>", AssetBundlesConfig.Platform).Replace("<ConfigType>", AssetBundlesConfig.ConfigType).Replace("<BuildTag>", AssetBundlesConfig.publicDebugBinaryTag).Replace("<AssetBundleTag>", AssetBundlesConfig.debugAssetBundleTag);
      case DebugMode.LocalQA:
        return baseURL.Replace("<ServerRoot>", AssetBundlesConfig.LocalServerRoot).Replace("<Platform>", AssetBundlesConfig.Platform).Replace("<ConfigType>", AssetBundlesConfig.ConfigType).Replace("<BuildTag>", AssetBundlesConfig.BuildTag).Replace("<AssetBundleTag>", AssetBundlesConfig.AssetBundleTag);
      case DebugMode.AbandonedPublicDebug:
        return baseURL.Replace("<ServerRoot>", AssetBundlesConfig.AbandonedLocalServerRoot).Replace("<Platform>", AssetBundlesConfig.Platform).Replace("<ConfigType>", AssetBundlesConfig.ConfigType).Replace("<BuildTag>", AssetBundlesConfig.publicDebugBinaryTag).Replace("<AssetBundleTag>", AssetBundlesConfig.debugAssetBundleTag);
      case DebugMode.AbandonedLocalQA:
        return baseURL.Replace("<ServerRoot>", AssetBundlesConfig.LocalServerRoot).Replace("<Platform>", AssetBundlesConfig.Platform).Replace("<ConfigType>", AssetBundlesConfig.ConfigType).Replace("<BuildTag>", AssetBundlesConfig.BuildTag).Replace("<AssetBundleTag>", AssetBundlesConfig.AssetBundleTag);
      case DebugMode.Default:
        return baseURL.Replace("<ServerRoot>", AssetBundlesConfig.PublicServerRoot).Replace("<Platform>", AssetBundlesConfig.Platform).Replace("<ConfigType>", AssetBundlesConfig.ConfigType).Replace("<BuildTag>", AssetBundlesConfig.BuildTag).Replace("<AssetBundleTag>", AssetBundlesConfig.AssetBundleTag);
      case DebugMode.AmazonChina:
        return baseURL.Replace("<ServerRoot>", AssetBundlesConfig.AmazonChinaServerRoot).Replace("<Platform>", AssetBundlesConfig.Platform).Replace("<ConfigType>", AssetBundlesConfig.ConfigType).Replace("<BuildTag>", AssetBundlesConfig.BuildTag).Replace("<AssetBundleTag>", AssetBundlesConfig.AssetBundleTag);
      case DebugMode.AmazonUS:
        return baseURL.Replace("<ServerRoot>", AssetBundlesConfig.AmazonUSServerRoot).Replace("<Platform>", AssetBundlesConfig.Platform).Replace("<ConfigType>", AssetBundlesConfig.ConfigType).Replace("<BuildTag>", AssetBundlesConfig.BuildTag).Replace("<AssetBundleTag>", AssetBundlesConfig.AssetBundleTag);
      default:
        return string.Empty;
    }
  }

  public static string MusicAddress { 
    get { 
      return ProcessBaseURL(AssetBundlesConfig.baseMusicURL, CurrentDebugMode); 
    } 
  }
  /// <summary>
  /// Appends the file name after filling the template, so the result points at the JSON file itself
  /// rather than its folder.
  /// </summary>
  public static string DynamicContentInfoAddress { 
    get { 
      return ProcessBaseURL(AssetBundlesConfig.baseDCInfoURL, CurrentDebugMode) + "/" + AssetBundlesConfig.DCInfoName; 
    } 
  }
  /// <summary>
  /// The index file sits under the bundle-tag folder, so in modes that use AssetBundleTag this
  /// address changes whenever that tag is set.
  /// </summary>
  public static string IndexAddress {
    get {
      return ProcessBaseURL(AssetBundlesConfig.baseABIndexURL, CurrentDebugMode) + "/" + AssetBundlesConfig.ABIndexName;
    }
  }

  /// <summary>
  /// Returned without a trailing slash, so callers must add the separator before any file name.
  /// </summary>
  public static string WebtextureAddressPrefix {
    get {
      return ProcessBaseURL(AssetBundlesConfig.baseWebtextureURL, CurrentDebugMode);
    }
  }

  public static string HtmlAddressPrefix {
    get {
      return ProcessBaseURL(AssetBundlesConfig.baseHtmlURL, CurrentDebugMode);
    }
  }

  /// <summary>
  /// Uses CurrentUploadMode and appends no file name, giving the folder that holds the file
  /// DynamicContentInfoAddress reads.
  /// </summary>
  public static string UploadLocalS3BuildJSONAddress {
    get {
      return ProcessBaseURL(AssetBundlesConfig.baseDCInfoURL, CurrentUploadMode);
    }
  }
  /// <summary>
  /// Same folder as IndexAddress but resolved with CurrentUploadMode and without the index file
  /// name.
  /// </summary>
  public static string UploadLocalS3BuildBundleTagAddress {
    get {
      return ProcessBaseURL(AssetBundlesConfig.baseABIndexURL, CurrentUploadMode);
    }
  }
  /// <summary>
  /// A plain stored value, not derived from any template or mode.
  /// </summary>
  public static string UploadLocalDynamicInfoURLPrefix { get; set; }
}
