using System.Collections;

namespace Zenmetor.AsyncOperations.Coroutines
{
    /// <summary>
    /// Something that runs Unity coroutines, e.g. a MonoBehaviour or the shared CoroutineStarter.
    /// </summary>
    public interface ICoroutineStarter
    {
        object StartCoroutine(IEnumerator enumerator);
    }
}
