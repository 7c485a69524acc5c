using UnityEngine;

/// <summary>
/// Frames per second, measured over each half second of real time and shown in the top left corner
/// while the component is enabled (the cheat menu switches it).
/// </summary>
public class FpsCounter : MonoBehaviour
{
	public float _updateInterval = 0.5f;

	private int _frames = 0;
	private float _intervalStart = 0f;
	private float _fps = 0f;

	public float FPS
	{
		get { return _fps; }
	}

	void OnEnable()
	{
		_frames = 0;
		_intervalStart = Time.realtimeSinceStartup;
	}

	void Update()
	{
		++_frames;
		float now = Time.realtimeSinceStartup;
		if (now - _intervalStart >= _updateInterval)
		{
			_fps = _frames / (now - _intervalStart);
			_frames = 0;
			_intervalStart = now;
		}
	}

	void OnGUI()
	{
		GUI.Label(new Rect(10f, 10f, 120f, 24f), "FPS: " + _fps.ToString("F1"));
	}
}
