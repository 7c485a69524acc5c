// Stand-in for CN Controls' CnInputManager (small working replacement): the virtual joystick's
// axes and buttons; an axis reads 0 and a button up until something sets them.
using System.Collections.Generic;

namespace CnControls
{
	public static class CnInputManager
	{
		static readonly Dictionary<string, float> mAxes = new Dictionary<string, float>();
		static readonly Dictionary<string, bool> mButtons = new Dictionary<string, bool>();

		public static float GetAxis(string axisName)
		{
			float v;
			return mAxes.TryGetValue(axisName, out v) ? v : 0f;
		}

		public static void SetAxis(string axisName, float value)
		{
			mAxes[axisName] = value;
		}

		public static bool GetButton(string buttonName)
		{
			bool v;
			return mButtons.TryGetValue(buttonName, out v) && v;
		}

		public static void SetButton(string buttonName, bool pressed)
		{
			mButtons[buttonName] = pressed;
		}
	}
}
