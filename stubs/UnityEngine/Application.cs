// Stand-in for the Unity engine: Application, Screen, Handheld, Debug (printed to standard output and handed to the log callbacks).
using System;
using System.IO;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }
	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		static LogCallback s_callback;
		public static void RegisterLogCallback(LogCallback handler) { s_callback = handler; }
		internal static void Log(string condition, string stackTrace, LogType type)
		{
			s_callback?.Invoke(condition, stackTrace, type);
		}

		static string s_dataPath;
		public static string persistentDataPath
		{
			get
			{
				if (s_dataPath == null)
				{
					string env = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
					// Unity gives a fixed folder per platform. Here it is UNITY_DATA_PATH, or a
					// folder under the system temp path, created on first read and kept for the
					// process.
					s_dataPath = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "casino-unity-data") : Path.GetFullPath(env);
					Directory.CreateDirectory(s_dataPath);
				}
				return s_dataPath;
			}
		}
		public static string temporaryCachePath
		{
			get { string p = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(p); return p; }
		}
		public static bool isPlaying { get { return true; } }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Japanese;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// Fixed here, while Unity returns the version set in the player settings.
		/// </summary>
		public static string version { get { return "1.0.0"; } }
		/// <summary>
		/// Nothing ends here: the call only sends OnApplicationQuit and logs, while Unity shuts the
		/// application down outside the editor.
		/// </summary>
		public static void Quit() { Engine.Broadcast("OnApplicationQuit", null); Debug.Log("Application.Quit"); }
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1136;
		public static int height { get; private set; } = 640;
		public static bool fullScreen { get; set; } = true;
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) { Debug.Log("Handheld.PlayFullScreenMovie " + path); return true; }
	}

	public static class Debug
	{
		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine("[" + type + "] " + text);
			Application.Log(text, type == LogType.Log ? "" : Environment.StackTrace, type);
		}
		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void SortLogWarning(object key, string label, string message) { Write(LogType.Warning, "[" + key + "] " + label + " " + message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogException(Exception exception)
		{
			Console.WriteLine("[Exception] " + exception);
			Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}
		public static void LogException(Exception exception, Object context) { LogException(exception); }
	}
}
