// Stand-in for the Unity engine: Input. Mouse, touch and key state that the Player sets (SetMousePosition, SetMouseButton,
// SetTouches, SetKey); nothing is pressed by default. Down/up edges last one frame (Engine.Step clears them).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, Mouse0 = 323, Mouse1, Mouse2 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly bool[] s_button = new bool[3], s_down = new bool[3], s_up = new bool[3];
		static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>(), s_keysDown = new HashSet<KeyCode>(), s_keysUp = new HashSet<KeyCode>();
		static Touch[] s_touches = new Touch[0];

		public static Vector3 mousePosition { get; private set; }

		public static void SetMousePosition(Vector3 position) { mousePosition = position; }
		public static void SetMouseButton(int button, bool pressed)
		{
			if (s_button[button] == pressed) return;
			s_button[button] = pressed;
			if (pressed) s_down[button] = true; else s_up[button] = true;
		}
		public static void SetTouches(params Touch[] touches) { s_touches = touches ?? new Touch[0]; }
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed ? s_keys.Add(key) : s_keys.Remove(key)) (pressed ? s_keysDown : s_keysUp).Add(key);
		}
		internal static void EndFrame()
		{
			for (int i = 0; i < 3; i++) s_down[i] = s_up[i] = false;
			s_keysDown.Clear();
			s_keysUp.Clear();
			s_touches = s_touches.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
				.Select(t => { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; return t; }).ToArray();
		}

		public static bool GetMouseButton(int button) { return s_button[button]; }
		public static bool GetMouseButtonDown(int button) { return s_down[button]; }
		public static bool GetMouseButtonUp(int button) { return s_up[button]; }
		public static int touchCount { get { return s_touches.Length; } }
		public static Touch GetTouch(int index) { return s_touches[index]; }
		/// <summary>
		/// Mouse buttons set through SetMouseButton are kept apart from the key set, so
		/// GetKey(KeyCode.Mouse0) stays false while the left button is held, unlike Unity, where
		/// the mouse key codes report the buttons.
		/// </summary>
		public static bool GetKey(KeyCode key) { return s_keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }
		// The default input axes: Fire1, Fire2 and Fire3 are the left, right and middle mouse buttons.
		public static bool GetButton(string name) { int i = Array.IndexOf(new[] { "Fire1", "Fire2", "Fire3" }, name); return i >= 0 && s_button[i]; }
	}
}
