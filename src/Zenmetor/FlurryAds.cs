/*
 * Wraps a native rewarded-ad plugin. Init passes the API key and ad space to native code and
 * stores the reward amount. It also creates a persistent GameObject whose FlurryAdsFetcher raises
 * onFetch every 180 seconds, which asks native code to fetch another ad. The nested platform class
 * holds the P/Invoke declarations. Its static constructor registers three managed callbacks with
 * native code the first time platform is used, and those callbacks raise onStarted, onFinished and
 * onReward. IsAvailable reports false until Init has run; Show and SetUserID call native code
 * without checking.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.Collections;
using Zenmetor.RuntimeDataProtection;

namespace Zenmetor
{
    namespace FlurryAds
    {
        public static class FlurryAds
        {
            /// <summary>
            /// Name given to the GameObject that Init creates to host the periodic fetcher.
            /// </summary>
            private const string GAME_OBJECT_NAME = "FlurryAdsFetcher";
            /// <summary>
            /// Guards Init so the native plugin is initialized and the fetcher object is created
            /// once per run.
            /// </summary>
            static bool _isInitialized = false;
            /// <summary>
            /// Kept in an Encrypted&lt;uint&gt; wrapper, assigned from a plain uint in Init and
            /// converted back to uint when read in GetExpectedReward and RewardReceived.
            /// </summary>
            private static Encrypted<uint> _rewardAmount = 0;

            public static event Action onStarted;
            public static event Action onFinished;
            /// <summary>
            /// Subscribers receive the amount given to Init; the native reward callback carries no
            /// amount of its own.
            /// </summary>
            public static event Action<uint> onReward;

            public static void Init(string apiKey, string adSpaceName, uint rewardAmount)
            {
                // Second and later calls do nothing, even with different arguments, so the first
                // apiKey, adSpaceName and reward amount stay in effect.
                if(!_isInitialized)
                {
                    Logger.Debug("Initialized with apiKey:{0}, adSpaceName:{1}, rewardAmount:{2}", apiKey, adSpaceName, rewardAmount);
                    //Initialize FlurryAds
                    platform.Initialize(apiKey, adSpaceName);

                    //Store rewardAmount
                    _rewardAmount = rewardAmount;

                    // Create Object to managed the fetching of ads every 3 minutes
                    GameObject go = new GameObject(GAME_OBJECT_NAME);
                    // The component's Start launches the fetch loop. The first fetch therefore
                    // happens 180 seconds after Init, not immediately.
                    FlurryAdsFetcher afManager = go.AddComponent<FlurryAdsFetcher>();
                    // Keeps the fetcher alive across scene loads, so periodic fetching continues
                    // for the rest of the run.
                    GameObject.DontDestroyOnLoad(go);

                    // Register the callbacks
                    afManager.onFetch += OnFetch;

                    // Done
                    _isInitialized = true;
                }
            }

            public static bool IsAvailable()
            {
                // Returns before touching platform, so before Init neither the native availability
                // check nor the callback registration in platform's static constructor runs.
                if (!_isInitialized)
                    return false;

                return platform.IsAvailable();
            }

            public static uint GetExpectedReward()
            {
                // Returns 0 before Init, and otherwise the amount stored by the first Init.
                return _rewardAmount;
            }

            public static void Show()
            {
                Logger.Debug("Showing ad");
                platform.Show();
            }

            public static void SetUserID(string userId)
            {
                platform.SetUserID(userId);
            }

            /// <summary>
            /// Runs on the Unity main thread from the fetcher's coroutine, once per 180-second
            /// interval.
            /// </summary>
            private static void OnFetch()
            {
                platform.FetchAd();
                Logger.Debug("Ad fetched");
            }

            class Logger : LoggerSingleton<Logger>
            {
                public Logger()
                {
                    // All Debug output from this package is tagged with this logger name.
                    SetLoggerName("Package.FlurryAds");
                }
            }

            /// <summary>
            /// A local attribute class, so the callbacks below can carry the MonoPInvokeCallback
            /// attribute that the comment in platform describes.
            /// </summary>
            class MonoPInvokeCallbackAttribute : System.Attribute
            {
                private Type type;
                public MonoPInvokeCallbackAttribute( Type t ) { type = t; }
            }

            /// <summary>
            /// Holds every native entry point for the ad plugin. Any first access runs the static
            /// constructor, which registers the callbacks before the member call proceeds.
            /// </summary>
            static class platform
            {
                // MonoPInvokeCallbackAttribute marks a method as a target for
                // native->managed callback conversion if IL2CPP AOT is used, can
                // also be used to emit platform dependent code if using a custom
                // fork of mono
                //
                // We could write alias versions, but marking a method allows us
                // to see a log of the callbacks in the IL2CPP cpp file,
                // alias methods would get lost.
                //
                // MonoPInvokeCallbackAttribute requires a single parameter (the
                // argument cannot be omitted) to indicate the return type of the
                // delegate.
                // Unfortunately it is not possible to pass the
                // System.Reflection.MethodInfo instance as an attribute to any
                // method marked with [MonoPInvokeCallbackAttribute]

                private const string DLLIMPORT_NAME = "__Internal";

                /// <summary>
                /// CharSet.Ansi marshals both strings to native code as narrow, zero-terminated
                /// char pointers.
                /// </summary>
                [DllImport(DLLIMPORT_NAME, CharSet = CharSet.Ansi, EntryPoint = "FlurryAds_initialize")]
                static extern void FlurryAds_initialize(string apiKey, string adSpaceName);

                [DllImport(DLLIMPORT_NAME, EntryPoint = "FlurryAds_isAvailable")]
                static extern bool FlurryAds_isAvailable();

                [DllImport(DLLIMPORT_NAME, EntryPoint = "FlurryAds_setUserID")]
                static extern bool FlurryAds_setUserID(string userId);

                [DllImport(DLLIMPORT_NAME, EntryPoint = "FlurryAds_show")]
                static extern void FlurryAds_show();

                [DllImport(DLLIMPORT_NAME, EntryPoint = "FlurryAds_fetchAd")]
                static extern void FlurryAds_fetchAd();

                [DllImport(DLLIMPORT_NAME, EntryPoint = "FlurryAds_setCallbacks")]
                static extern void FlurryAds_setCallbacks(ViewOpenedCallback callback, ViewClosedCallback callback2, RewardReceivedCallback callback3);

                /// <summary>
                /// Each callback type takes no arguments, matching the three parameters of
                /// FlurryAds_setCallbacks.
                /// </summary>
                private delegate void ViewOpenedCallback(); 
                private delegate void ViewClosedCallback(); 
                private delegate void RewardReceivedCallback(); 

                static platform() {
                    // Runs once, before the first Initialize, IsAvailable, Show, SetUserID or
                    // FetchAd call reaches native code, so ad events cannot arrive before a
                    // handler is registered.
                    FlurryAds_setCallbacks(ViewOpened, ViewClosed, RewardReceived);
                }

                public static void Initialize(string apiKey, string adSpaceName)
                {
                    FlurryAds_initialize(apiKey, adSpaceName);
                }

                public static bool IsAvailable()
                {
                    return FlurryAds_isAvailable();
                }

                public static void SetUserID(string userId)
                {
                    FlurryAds_setUserID(userId);
                }

                public static void Show()
                {
                    FlurryAds_show();
                }

                public static void FetchAd()
                {
                    FlurryAds_fetchAd();
                }

                [MonoPInvokeCallback(typeof(ViewOpenedCallback))]
                static void ViewOpened()
                {
                    Logger.Debug("FlurryAds view opened");
                    // Checking for null avoids a NullReferenceException when no one has subscribed
                    // to the event.
                    if (onStarted != null) onStarted();
                }

                [MonoPInvokeCallback(typeof(ViewClosedCallback))]
                static void ViewClosed()
                {
                    Logger.Debug("FlurryAds view closed");
                    // Raised when native code reports the ad view closed, whether or not a reward
                    // was granted.
                    if (onFinished != null) onFinished();
                }

                [MonoPInvokeCallback(typeof(RewardReceivedCallback))]
                static void RewardReceived()
                {
                    Logger.Debug("FlurryAds reward received");
                    // The amount comes from Init, converted from the encrypted wrapper back to
                    // uint.
                    if (onReward != null)
                        onReward((uint) _rewardAmount);
                }
            }
        }

        /// <summary>
        /// Hosts the coroutine that periodically triggers ad fetches; Init creates exactly one
        /// instance of it.
        /// </summary>
        public class FlurryAdsFetcher : MonoBehaviour
        {
            /// <summary>
            /// 180 seconds, which is the three-minute interval mentioned in Init.
            /// </summary>
            private float COROUTINE_SLEEP_INTERVAL = 180f;

            public event Action onFetch;

            void Start()
            {
                StartCoroutine(FetchCoroutine());
            }

            /// <summary>
            /// The wait comes before each raise, so fetches happen at 180, 360, 540 seconds and so
            /// on. The loop ends only when the object is destroyed or its coroutines are stopped.
            /// </summary>
            IEnumerator FetchCoroutine()
            {
                while(true)
                {
                    yield return new WaitForSeconds(COROUTINE_SLEEP_INTERVAL);

                    // Checking for null avoids a NullReferenceException if nothing has subscribed
                    // to onFetch.
                    if (onFetch != null)
                        onFetch();
                }
            }
        }
    }
}
