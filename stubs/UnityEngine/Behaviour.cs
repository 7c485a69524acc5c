// Stand-in for UnityEngine.Behaviour (the Unity engine is not rebuilt): a component that can be
// switched on and off; a MonoBehaviour gets OnEnable/OnDisable when that changes on an active object.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
					return;
				_enabled = value;
				if (!_destroyed)
					EngineHost.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; }
		}
	}
}
