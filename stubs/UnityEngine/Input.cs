// Stand-in for UnityEngine.Input (the Unity engine is not rebuilt): there is no screen or keyboard, so
// nothing is pressed and nothing touches unless the host sets it: SetTouch puts one finger (which is
// also mouse button 0) on the screen for the coming frame, ClearTouch lifts it.
namespace UnityEngine
{
	public static class Input
	{
		static Touch[] s_touches = new Touch[0];
		static readonly bool[] s_buttons = new bool[3];
		static readonly int[] s_downFrame = { -1, -1, -1 };
		static readonly int[] s_upFrame = { -1, -1, -1 };

		public static Vector3 mousePosition { get; set; }

		public static int touchCount
		{
			get { return s_touches.Length; }
		}

		public static Touch[] touches
		{
			get { return (Touch[])s_touches.Clone(); }
		}

		public static Touch GetTouch(int index)
		{
			return s_touches[index];
		}

		public static bool GetMouseButton(int button)
		{
			return button >= 0 && button < s_buttons.Length && s_buttons[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button >= 0 && button < s_buttons.Length && s_downFrame[button] == Time.frameCount;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button >= 0 && button < s_buttons.Length && s_upFrame[button] == Time.frameCount;
		}

		/// <summary>The finger of the coming frame at a screen point (pixels, y from the bottom) in that phase;
		/// mouse button 0 follows it: down from Began, up on the frame it is Ended or Canceled.</summary>
		public static void SetTouch(Vector2 position, TouchPhase phase)
		{
			s_touches = new[] { new Touch { position = position, phase = phase } };
			mousePosition = position;
			bool down = phase != TouchPhase.Ended && phase != TouchPhase.Canceled;
			if (down != s_buttons[0])
			{
				if (down)
					s_downFrame[0] = Time.frameCount + 1;
				else
					s_upFrame[0] = Time.frameCount + 1;
			}
			s_buttons[0] = down;
		}

		/// <summary>No finger on the screen from the coming frame on.</summary>
		public static void ClearTouch()
		{
			s_touches = new Touch[0];
			s_buttons[0] = false;
		}

		internal static void ResetState()
		{
			s_touches = new Touch[0];
			for (int i = 0; i < s_buttons.Length; i++)
			{
				s_buttons[i] = false;
				s_downFrame[i] = s_upFrame[i] = -1;
			}
			mousePosition = Vector3.zero;
		}
	}
}
