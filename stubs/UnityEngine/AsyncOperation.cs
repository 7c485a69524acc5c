// Stand-in for UnityEngine.AsyncOperation (the Unity engine is not rebuilt): an operation (a level load
// or an asset request) that a coroutine can yield on until isDone.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		bool _isDone;
		float _progress;

		public bool isDone
		{
			get { return _isDone; }
		}

		public float progress
		{
			get { return _progress; }
		}

		/// <summary>While false, a level load waits at progress 0.9 without switching scenes.</summary>
		public bool allowSceneActivation { get; set; } = true;

		internal void SetProgress(float value)
		{
			_progress = value;
		}

		internal virtual void Complete()
		{
			_progress = 1f;
			_isDone = true;
		}
	}
}
