// Stand-in for the Unity engine: Application, Screen and SystemInfo describing this machine as a
// desktop player with no renderer. (The listed RuntimePlatform values have no Linux player; a
// non-Windows machine reports OSXPlayer, the Unix desktop player.)
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Application
	{
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isWebPlayer { get { return false; } }
		public static string absoluteURL { get { return ""; } }
		public static int targetFrameRate = -1;

		public static RuntimePlatform platform
		{
			get { return RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer : RuntimePlatform.OSXPlayer; }
		}

		/// <summary>
		/// Always NotReachable here, whatever the machine's connection; Unity reports the device's
		/// actual network state.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }

		/// <summary>The player's data folder: "Data" beside the program.</summary>
		public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }

		/// <summary>Settable so the host and tests can choose where saves go (Unity's is read-only).</summary>
		public static string persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "bike-race");

		public static bool CanStreamedLevelBeLoaded(string levelName) { return EngineLoop.HasScene(levelName); }

		public static float GetStreamProgressForLevel(string levelName) { return EngineLoop.HasScene(levelName) ? 1f : 0f; }

		public static void LoadLevel(string name) { EngineLoop.RequestLoad(name); }
	}

	public static class Screen
	{
		/// <summary>
		/// Width and height are plain settable fields that start at 1280 by 720; Unity's are
		/// read-only and report the real window size.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		public static bool lockCursor;
		public static bool showCursor = true;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "PC"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceUniqueIdentifier { get { return Environment.MachineName.GetHashCode().ToString("x8"); } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
		/// <summary>
		/// Takes the memory the .NET garbage collector may use and shifts out 20 bits to give
		/// mebibytes, which can be less than the physical memory Unity reports.
		/// </summary>
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
		public static int graphicsDeviceID { get { return 0; } }
		public static int graphicsDeviceVendorID { get { return 0; } }
		public static string graphicsDeviceName { get { return "none (engine stand-in)"; } }
		public static string graphicsDeviceVendor { get { return "none"; } }
		public static string graphicsDeviceVersion { get { return "OpenGL 2.1 (engine stand-in, no renderer)"; } }
		public static int graphicsMemorySize { get { return 0; } }
		public static int graphicsPixelFillrate { get { return 0; } }
		public static int graphicsShaderLevel { get { return 20; } }
		public static bool supportsImageEffects { get { return false; } }
		public static bool supportsRenderTextures { get { return false; } }
		public static bool supportsShadows { get { return false; } }
		public static bool supportsVertexPrograms { get { return true; } }
	}
}
