// Stand-in for UnityEngine.Input (the Unity engine is not rebuilt): there is no screen or keyboard, so
// nothing is pressed and nothing touches unless the host sets it with the Set* methods.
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

		public static bool GetMouseButtonUp(int button)
		{
			return button >= 0 && button < s_buttons.Length && s_upFrame[button] == Time.frameCount;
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
