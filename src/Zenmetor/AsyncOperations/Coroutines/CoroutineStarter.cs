/*
 * Starts coroutines on one hidden host object that is created on first use and survives scene
 * loads. Callers without a MonoBehaviour of their own can run coroutines through it.
 */
using UnityEngine;
using System.Collections;
using Zenmetor.AsyncOperations.Coroutines.Internals;

namespace Zenmetor.AsyncOperations.Coroutines
{
    public class CoroutineStarter : ICoroutineStarter
    {
        private static string hostName = "_Zenmetor.Coroutines.CoroutineStarter";

        private static Internals.CoroutineHost _host;
        private static Internals.CoroutineHost host
        {
            get
            {
                if (_host == null)
                {
                    GameObject hostObject = new GameObject(hostName);
                    GameObject.DontDestroyOnLoad(hostObject);
                    _host = hostObject.AddComponent<Internals.CoroutineHost>();
                    _host.enabled = false;
                    _host.useGUILayout = false; // don't want to create or dispose the controls inside this object
                }
                return _host;
            }
        }

        /// <summary>
        /// Creates the host on the first call and returns Unity's coroutine handle as an object.
        /// </summary>
        public object StartCoroutine(IEnumerator enumerator)
        {
            return host.StartCoroutine(enumerator);
        }
    }
}
