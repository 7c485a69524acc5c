/*
 * Empty MonoBehaviour used only as the component that CoroutineStarter runs coroutines on.
 */
using UnityEngine;

namespace Zenmetor.AsyncOperations.Coroutines.Internals
{
    class CoroutineHost : MonoBehaviour { }
}
