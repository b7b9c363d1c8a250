// Stand-in for UnityEngine's services: Debug (prints, fires Application.logMessageReceived),
// Application (paths, OpenURL recorded), Screen, SystemInfo (describes this headless stand-in),
// QualitySettings (state held), Input (what the host set for the frame), WWW (local files only),
// ScreenCapture (recorded), and the attributes and enums the game names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum StackTraceLogType { None, ScriptOnly, Full }
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
	public enum ShadowQuality { Disable, HardOnly, All }
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
	}
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
		public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
	}

	public static class Debug
	{
		/// <summary>Where log lines are printed (the console by default; null prints nothing).</summary>
		public static TextWriter Output = Console.Out;

		static void Emit(LogType type, string message, string stack = "")
		{
			string prefix = type == LogType.Log ? "" : "[" + type + "] ";
			string at = type == LogType.Exception ? stack.Split('\n').FirstOrDefault(l => l.Contains(" in "))?.Trim() : null;
			Output?.WriteLine(prefix + message + (at != null ? " (" + at + ")" : ""));
			Application.RaiseLog(message, stack, type);
		}
		public static void Log(object message) => Emit(LogType.Log, message?.ToString() ?? "Null");
		/// <summary>
		/// The context object is dropped here; Unity uses it to point at the object the message
		/// came from in the editor.
		/// </summary>
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) => Emit(LogType.Warning, message?.ToString() ?? "Null");
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => Emit(LogType.Error, message?.ToString() ?? "Null", Environment.StackTrace);
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogException(Exception e) => Emit(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace ?? "");
		public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
		public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
		public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
		public static void Assert(bool condition) { if (!condition) Emit(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Emit(LogType.Assert, message?.ToString()); }
		/// <summary>
		/// Draws nothing, unlike Unity, which shows the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
		public static void DrawLine(Vector3 a, Vector3 b, Color c, float d) { }
		public static void DrawRay(Vector3 a, Vector3 b, Color c) { }
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

		public static event LogCallback logMessageReceived;
		internal static void RaiseLog(string message, string stack, LogType type) => logMessageReceived?.Invoke(message, stack, type);

		/// <summary>The StreamingAssets folder beside the built game.</summary>
		public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		/// <summary>GAME_DATA_PATH when set, else a folder under the user's home.</summary>
		public static string persistentDataPath { get; set; } = Environment.GetEnvironmentVariable("GAME_DATA_PATH")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "tactics-game");
		/// <summary>
		/// Settable here and set to Android by default; in Unity it is read-only and names the
		/// platform actually running.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static int targetFrameRate = -1;
		/// <summary>
		/// Always true here; in Unity it is false in edit mode.
		/// </summary>
		public static bool isPlaying => true;
		public static readonly List<string> OpenedURLs = new List<string>();
		public static readonly Dictionary<LogType, StackTraceLogType> StackTraceTypes = new Dictionary<LogType, StackTraceLogType>();

		/// <summary>
		/// Only records and logs the URL; Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url)
		{
			OpenedURLs.Add(url);
			Debug.Log("OpenURL " + url);
		}
		/// <summary>
		/// Only stored: Debug here never reads these settings, while Unity changes how much stack
		/// trace each log type carries.
		/// </summary>
		public static void SetStackTraceLogType(LogType type, StackTraceLogType st) => StackTraceTypes[type] = st;
		/// <summary>No advertising service here: not supported, and the callback is never called.</summary>
		public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback) => false;
	}

	public static class Screen
	{
		/// <summary>
		/// Starts at 1080 by 1920 and changes only through SetResolution; in Unity it is read from
		/// the real window.
		/// </summary>
		public static int width { get; private set; } = 1080;
		public static int height { get; private set; } = 1920;
		public static float dpi = 480;
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
		public static bool fullScreen = true;
		public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
		public static void SetResolution(int w, int h, bool full)
		{
			width = w; height = h; fullScreen = full;
			Debug.Log($"Screen.SetResolution {w}x{h}");
		}
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get; } = new Guid(System.Security.Cryptography.MD5.HashData(
			System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + Environment.UserName))).ToString("N");
		public static string graphicsDeviceName => "Headless stand-in";
		public static string graphicsDeviceVendor => "none";
		public static string graphicsDeviceVersion => "none";
		public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
		public static int graphicsDeviceID => 0;
		public static int graphicsDeviceVendorID => 0;
		public static bool graphicsMultiThreaded => false;
		public static int graphicsShaderLevel => 0;
		public static int graphicsMemorySize => 0;
		/// <summary>Nothing is rendered here, so every format is accepted.</summary>
		public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => true;
	}

	public static class QualitySettings
	{
		public static int Level { get; private set; }
		public static string[] names = { "Low", "Medium", "High" };
		public static ShadowQuality shadows = ShadowQuality.All;
		public static int shadowCascades = 1;
		public static void SetQualityLevel(int index) => SetQualityLevel(index, true);
		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			// Only the index is kept and applyExpensiveChanges is ignored; none of the level's
			// settings, such as shadows, change as they would in Unity.
			Level = index;
			Debug.Log("QualitySettings.SetQualityLevel " + index);
		}
		public static int GetQualityLevel() => Level;
	}

	/// <summary>Keys, touches and the mouse are what the host set for the current frame.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _nextUp = new HashSet<KeyCode>();
		static Touch[] _touches = new Touch[0];

		/// <summary>Host: a key pressed and released in the next frame.</summary>
		public static void PressKey(KeyCode k) => _nextUp.Add(k);
		/// <summary>Host: the touches on screen from now on.</summary>
		public static void SetTouches(params Touch[] touches) => _touches = touches;
		internal static void Reset() { _up.Clear(); _nextUp.Clear(); _touches = new Touch[0]; }
		internal static void BeginFrame()
		{
			_up.UnionWith(_nextUp);
			_nextUp.Clear();
		}
		internal static void EndFrame() => _up.Clear();

		public static bool GetKeyUp(KeyCode k) => _up.Contains(k);
		public static Touch[] touches => _touches.ToArray();
	}

	/// <summary>Reads file:// URLs; there is no network, so any other URL fails.</summary>
	public class WWW : IDisposable
	{
		/// <summary>
		/// Finishes inside the constructor, so isDone is true at once; Unity's WWW loads in the
		/// background.
		/// </summary>
		public WWW(string url)
		{
			this.url = url;
			try {
				if (url.StartsWith("file://")) text = File.ReadAllText(new Uri(url).LocalPath);
				else error = "no network";
			}
			catch (Exception e) { error = e.Message; }
		}
		public string url { get; }
		public string text { get; } = "";
		public string error { get; }
		public bool isDone => true;
		public void Dispose() { }
	}

	public static class ScreenCapture
	{
		public static readonly List<string> Captured = new List<string>();
		/// <summary>Nothing is rendered: the request is recorded, no file is written.</summary>
		public static void CaptureScreenshot(string filename)
		{
			Captured.Add(filename);
			Debug.Log("CaptureScreenshot " + filename);
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class ColorUsageAttribute : Attribute { public ColorUsageAttribute(bool showAlpha, bool hdr) { } public ColorUsageAttribute(bool showAlpha) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ImageEffectAllowedInSceneView : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute
	{
		public string fileName { get; set; }
		public string menuName { get; set; }
		public int order { get; set; }
	}
}

namespace UnityEngine.Rendering
{
	public enum GraphicsDeviceType { OpenGLES2 = 8, OpenGLES3 = 11, Metal = 16, OpenGLCore = 17, Vulkan = 21, Null = 4 }
}

namespace UnityEngine.Audio
{
	/// <summary>Stand-in: the game imports UnityEngine.Audio and uses nothing from it.</summary>
	internal static class AudioNamespace { }
}

namespace UnityEngine.Assertions
{
	public static class Assert
	{
		/// <summary>
		/// Reported through Debug.LogError, where Unity logs a failed assertion as LogType.Assert.
		/// </summary>
		public static void IsTrue(bool condition, string message = null) { if (!condition) Debug.LogError("Assertion failed: " + message); }
	}
}

namespace UnityEngine.Assertions.Must
{
	/// <summary>Stand-in: the game imports UnityEngine.Assertions.Must and uses nothing from it.</summary>
	internal static class MustNamespace { }
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
