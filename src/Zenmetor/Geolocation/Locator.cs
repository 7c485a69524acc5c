/*
 * Bridges a native geolocation lookup. Each Locator gets a numeric id and is registered with
 * native code under its service URL. Start asks native code to begin a lookup. Native code reports
 * back through a single static callback, which finds the Locator by id, stores the outcome as
 * geoData or errorMessage, and then calls the optional user callback. The registry holds weak
 * references, so it does not keep Locators alive, and a result that arrives for a collected
 * Locator is dropped.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using AOT;


namespace Zenmetor.Geolocation
{

public class Locator {

    public Locator(string serviceURL)
        : this(serviceURL, null) {
    }

    public Locator(string serviceURL, Action<bool, string> callback) {
        _serviceURL = serviceURL;
        _callback = callback;
        // Assigns _instanceId and registers with native code, so Start can be called right after
        // construction.
        platform.Init(serviceURL, this);
    }

    public string serviceURL { get { return _serviceURL; } }

    /// <summary>
    /// Null until a failed result arrives, and reset to null by a later successful one.
    /// </summary>
    public string errorMessage { get; private set; }

    /// <summary>
    /// Null until a successful result arrives, and reset to null by a later failure.
    /// </summary>
    public string geoData { get; private set; }

    public void Start() { platform.Start(this); }


    // - private: ----------------------------

    readonly string        _serviceURL;
    readonly Action<bool, string> _callback;
    /// <summary>
    /// 0 until platform.Init runs; assigned ids start at 1.
    /// </summary>
    int                    _instanceId;


    static class platform {

        [DllImport ("__Internal")]
        static extern void ZenmetorGeolocationInit(string url, int instanceId);

        [DllImport ("__Internal")]
        static extern void ZenmetorGeolocationStart(int instanceId);

        [DllImport ("__Internal")]
        static extern void ZenmetorGeolocationSetCallback(GeolocationCallback callback);

        private delegate void GeolocationCallback(int instanceId, bool result, string data);

        /// <summary>
        /// Runs once before the first Init, so the native callback is set before any Locator
        /// registers.
        /// </summary>
        static platform() {
            _instanceCounter = 0;
            _instances = new Dictionary<int, System.WeakReference>();

            ZenmetorGeolocationSetCallback(Callback);
        }

        public static void Init(string URL, Locator instance) {
            // Increments first and then assigns, so the first Locator gets id 1 and the second
            // gets id 2.
            instance._instanceId = _instanceCounter = _instanceCounter + 1;
            // Dictionary.Add throws on a duplicate key. The counter only increases, so each new
            // Locator gets a fresh key.
            _instances.Add (_instanceCounter, new System.WeakReference(instance));
            ZenmetorGeolocationInit(URL, instance._instanceId);
        }

        public static void Start(Locator instance) {
            ZenmetorGeolocationStart (instance._instanceId);
        }

        [MonoPInvokeCallback(typeof(Zenmetor.Geolocation.Locator.platform.GeolocationCallback))]
        static void Callback(int instanceId, bool result, string data) {
            // The indexer throws KeyNotFoundException for an id that Init never registered.
            // Entries are never removed here, so every registered id is found. Target is null once
            // the Locator has been garbage-collected.
            var instance = _instances[instanceId].Target as Locator;
            if (instance != null) {
                // The same data string carries either the location data or the error text,
                // depending on result.
                if (result) {
                    instance.geoData = data;
                    instance.errorMessage = null;
                } else {
                    instance.geoData = null;
                    instance.errorMessage = data;
                }

                if (instance._callback != null) {
                    // Called after the properties are updated, so the callback can also read
                    // geoData or errorMessage.
                    instance._callback(result, data);
                }
            }
        }

        static int _instanceCounter;
        static Dictionary<int, System.WeakReference> _instances;
    }
}

} // Zenmetor.Geolocation
