// Stand-in for Unity (UnityEngine): input. The host feeds it each frame, after Time.Advance:
// touches (screen pixels, origin bottom-left as in Unity) and typed text last one frame; keys
// stay as set until set again. GetKeyDown/Up are true in the frame (Time.frameCount) in which the
// host changed the state. Mouse buttons, named buttons and axes are never set: never held, 0.
using System.Collections.Generic;

namespace UnityEngine
{
	// Unity's numbers.
	public enum KeyCode
	{
		Return = 13,
		Escape = 27,
		A = 97,
		B = 98,
		F = 102,
		G = 103,
		H = 104,
		I = 105,
		J = 106,
		K = 107,
		L = 108,
		M = 109,
		N = 110,
		O = 111,
		P = 112,
		R = 114,
		T = 116,
		U = 117,
		V = 118,
		X = 120,
		Y = 121,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		PageUp = 280,
		PageDown = 281,
		F1 = 282,
		F2 = 283,
		F3 = 284,
		F4 = 285,
		F5 = 286,
		F6 = 287,
		Menu = 319,
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4,
	}

	public struct Touch
	{
		private int finger_id;
		private Vector2 touch_position;
		private TouchPhase touch_phase;

		public int fingerId
		{
			get { return finger_id; }
			set { finger_id = value; }
		}

		public Vector2 position
		{
			get { return touch_position; }
			set { touch_position = value; }
		}

		public TouchPhase phase
		{
			get { return touch_phase; }
			set { touch_phase = value; }
		}
	}

	public static class Input
	{
		// A held state and the frames it last went down and up.
		private sealed class Switch
		{
			public bool held;
			public int down_frame = -1;
			public int up_frame = -1;
		}

		private static readonly Dictionary<KeyCode, Switch> keys = new Dictionary<KeyCode, Switch>();
		private static readonly Dictionary<int, Switch> mouse_buttons = new Dictionary<int, Switch>();
		private static readonly Dictionary<string, Switch> buttons = new Dictionary<string, Switch>();
		private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		private static Touch[] touches = new Touch[0];
		private static int touch_frame = -1;
		private static Vector3 mouse_pos;
		private static string input_string = "";
		private static int input_string_frame = -1;

		// Host: the touches of the current frame (gone the next frame).
		public static void SetTouches(params Touch[] list)
		{
			touches = list ?? new Touch[0];
			touch_frame = Time.frameCount;
		}

		// Host: a key pressed (true) or released (false) from this frame on.
		public static void SetKey(KeyCode key, bool held)
		{
			set_switch(get_switch(keys, key), held);
		}

		// Host: the text typed in the current frame (gone the next frame); "\n" is Enter, "\b" a
		// backspace, as Unity reports them.
		public static void SetInputString(string text)
		{
			input_string = text ?? "";
			input_string_frame = Time.frameCount;
		}

		public static int touchCount
		{
			get { return touch_frame == Time.frameCount ? touches.Length : 0; }
		}

		public static Touch GetTouch(int index)
		{
			if (touch_frame != Time.frameCount) {
				throw new System.ArgumentException("Index out of bounds.");
			}
			return touches[index];
		}

		public static string inputString
		{
			get { return input_string_frame == Time.frameCount ? input_string : ""; }
		}

		public static Vector3 mousePosition
		{
			get { return mouse_pos; }
		}

		public static bool GetKey(KeyCode key)
		{
			return held(keys, key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return went_down(keys, key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return went_up(keys, key);
		}

		public static bool GetMouseButton(int button)
		{
			return held(mouse_buttons, button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return went_down(mouse_buttons, button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return went_up(mouse_buttons, button);
		}

		public static bool GetButton(string buttonName)
		{
			return held(buttons, buttonName);
		}

		public static bool GetButtonDown(string buttonName)
		{
			return went_down(buttons, buttonName);
		}

		public static bool GetButtonUp(string buttonName)
		{
			return went_up(buttons, buttonName);
		}

		public static float GetAxisRaw(string axisName)
		{
			float v;
			return axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		internal static void reset_all()
		{
			keys.Clear();
			mouse_buttons.Clear();
			buttons.Clear();
			axes.Clear();
			touches = new Touch[0];
			touch_frame = -1;
			mouse_pos = Vector3.zero;
			input_string = "";
			input_string_frame = -1;
		}

		private static Switch get_switch<T>(Dictionary<T, Switch> tbl, T id)
		{
			Switch sw;
			if (!tbl.TryGetValue(id, out sw)) {
				sw = new Switch();
				tbl[id] = sw;
			}
			return sw;
		}

		private static void set_switch(Switch sw, bool held)
		{
			if (held && !sw.held) {
				sw.down_frame = Time.frameCount;
			} else if (!held && sw.held) {
				sw.up_frame = Time.frameCount;
			}
			sw.held = held;
		}

		private static bool held<T>(Dictionary<T, Switch> tbl, T id)
		{
			Switch sw;
			return tbl.TryGetValue(id, out sw) && sw.held;
		}

		private static bool went_down<T>(Dictionary<T, Switch> tbl, T id)
		{
			Switch sw;
			return tbl.TryGetValue(id, out sw) && sw.down_frame == Time.frameCount;
		}

		private static bool went_up<T>(Dictionary<T, Switch> tbl, T id)
		{
			Switch sw;
			return tbl.TryGetValue(id, out sw) && sw.up_frame == Time.frameCount;
		}
	}
}
