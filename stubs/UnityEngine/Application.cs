// Stand-in for the Unity engine: time, logging, the application, scenes, screen and web requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum RuntimePlatform { WindowsPlayer = 2 }
	public enum SystemLanguage { French = 14 }
	public enum ThreadPriority { Low = 0 }
	public enum LogType { }

	public static class Time
	{
		internal static float ms_deltaTime;
		internal static float ms_time;
		internal static float ms_realtime;
		private static float ms_timeScale = 1f;

		public static float deltaTime { get { return ms_deltaTime; } }
		public static float time { get { return ms_time; } }
		// Counts frames, never the wall clock, so that runs repeat exactly.
		public static float realtimeSinceStartup { get { return ms_realtime; } }
		public static float timeScale { get { return ms_timeScale; } set { ms_timeScale = value; } }

		internal static void advance(float frameDuration)
		{
			ms_deltaTime = frameDuration * ms_timeScale;
			ms_time += ms_deltaTime;
			ms_realtime += frameDuration;
		}

		internal static void reset()
		{
			ms_deltaTime = 0f;
			ms_time = 0f;
			ms_realtime = 0f;
			ms_timeScale = 1f;
		}
	}

	public static class Debug
	{
		private const LogType ms_error = (LogType)0;
		private const LogType ms_warning = (LogType)2;
		private const LogType ms_log = (LogType)3;
		private const LogType ms_exception = (LogType)4;

		public static void Log(object message) { write(message, ms_log, string.Empty); }
		public static void LogWarning(object message) { write(message, ms_warning, string.Empty); }
		/// <summary>
		/// Draws nothing in this stub, unlike Unity, which draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		/// <summary>
		/// Does not pause in this stub, unlike Unity, where it pauses the editor.
		/// </summary>
		public static void Break() { }

		internal static void logException(Exception e)
		{
			Host.ms_exceptions.Add(e);
			write(e.GetType().Name + ": " + e.Message, ms_exception, e.StackTrace ?? string.Empty);
		}

		private static void write(object message, LogType type, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			(type == ms_log ? Console.Out : Console.Error).WriteLine(text);
			Application.LogCallback callback = Application.ms_logCallback;
			if (callback != null)
			{
				try
				{
					callback(text, stackTrace, type);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(e);
				}
			}
		}
	}

	public class AsyncOperation
	{
		internal bool m_done;

		internal AsyncOperation() { }

		public bool isDone { get { return m_done; } }
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback ms_logCallback;
		internal static Dictionary<string, Action> ms_sceneBuilders = new Dictionary<string, Action>();
		private static List<KeyValuePair<string, AsyncOperation>> ms_pendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
		private static List<AsyncOperation> ms_loadedThisFrame = new List<AsyncOperation>();
		private static List<string> ms_pendingScreenshots = new List<string>();

		public static ThreadPriority backgroundLoadingPriority { get; set; }

		public static RuntimePlatform platform { get { return (RuntimePlatform)13; } }

		// Follows the machine's language setting (LANG).
		public static SystemLanguage systemLanguage
		{
			get
			{
				string lang = Environment.GetEnvironmentVariable("LANG") ?? string.Empty;
				return lang.StartsWith("fr") ? SystemLanguage.French : (SystemLanguage)10;
			}
		}

		public static void RegisterLogCallback(LogCallback handler) { ms_logCallback = handler; }

		public static void LoadLevelAdditive(string name)
		{
			Action builder;
			if (ms_sceneBuilders.TryGetValue(name, out builder))
			{
				// The scene is built inside this call, unlike Unity, which loads an additive level
				// only after the current frame.
				builder();
			}
			else
			{
				Debug.LogWarning("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			}
		}

		// The scene is built at the start of the next frame; the operation is done at the end of that frame.
		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			AsyncOperation operation = new AsyncOperation();
			ms_pendingLoads.Add(new KeyValuePair<string, AsyncOperation>(name, operation));
			return operation;
		}

		internal static void runPendingLoads()
		{
			List<KeyValuePair<string, AsyncOperation>> loads = new List<KeyValuePair<string, AsyncOperation>>(ms_pendingLoads);
			ms_pendingLoads.Clear();
			foreach (KeyValuePair<string, AsyncOperation> load in loads)
			{
				LoadLevelAdditive(load.Key);
				ms_loadedThisFrame.Add(load.Value);
			}
		}

		internal static void endFrame()
		{
			foreach (AsyncOperation operation in ms_loadedThisFrame)
			{
				operation.m_done = true;
			}
			ms_loadedThisFrame.Clear();
			foreach (string path in ms_pendingScreenshots)
			{
				writeBlankPng(path, Screen.width, Screen.height);
			}
			ms_pendingScreenshots.Clear();
		}

		public static void Quit()
		{
			foreach (Component component in Engine.ms_components.ToArray())
			{
				if (component.m_awoken && !component.m_destroyed && component.m_gameObject.isLive)
				{
					Engine.send(component, "OnApplicationQuit");
				}
			}
			Engine.ms_quit = true;
		}

		/// <summary>
		/// Prints the URL rather than opening it, unlike Unity, which opens it in the default
		/// browser.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

		// Written at the end of the frame, as a blank PNG of the screen's size (missing art is a blank placeholder).
		public static void CaptureScreenshot(string filename) { ms_pendingScreenshots.Add(filename); }

		private static void writeBlankPng(string path, int width, int height)
		{
			try
			{
				MemoryStream raw = new MemoryStream();
				using (System.IO.Compression.ZLibStream zlib = new System.IO.Compression.ZLibStream(raw, System.IO.Compression.CompressionLevel.Optimal, true))
				{
					byte[] row = new byte[1 + width * 3];
					for (int y = 0; y < height; y++)
					{
						zlib.Write(row, 0, row.Length);
					}
				}
				using (FileStream file = File.Create(path))
				{
					file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
					byte[] header = new byte[13];
					writeBigEndian(header, 0, width);
					writeBigEndian(header, 4, height);
					header[8] = 8;
					header[9] = 2;
					writeChunk(file, "IHDR", header);
					writeChunk(file, "IDAT", raw.ToArray());
					writeChunk(file, "IEND", new byte[0]);
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("Screenshot failed: " + e.Message);
			}
		}

		private static void writeBigEndian(byte[] buffer, int offset, int value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		private static void writeChunk(Stream stream, string type, byte[] data)
		{
			byte[] length = new byte[4];
			writeBigEndian(length, 0, data.Length);
			stream.Write(length, 0, 4);
			byte[] typeAndData = new byte[4 + data.Length];
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, typeAndData, 0);
			Array.Copy(data, 0, typeAndData, 4, data.Length);
			stream.Write(typeAndData, 0, typeAndData.Length);
			byte[] crc = new byte[4];
			writeBigEndian(crc, 0, (int)crc32(typeAndData));
			stream.Write(crc, 0, 4);
		}

		private static uint crc32(byte[] data)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in data)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
				}
			}
			return ~crc;
		}

		internal static void reset()
		{
			ms_pendingLoads.Clear();
			ms_loadedThisFrame.Clear();
			ms_pendingScreenshots.Clear();
			ms_logCallback = null;
		}
	}

	public static class Screen
	{
		private static int ms_width = 1280;
		private static int ms_height = 720;
		private static Resolution[] ms_resolutions = new Resolution[] { new Resolution(1024, 768), new Resolution(1280, 720), new Resolution(1920, 1080) };

		public static int width { get { return ms_width; } }
		public static int height { get { return ms_height; } }
		public static bool fullScreen { get; private set; }
		public static bool showCursor { get; set; }
		/// <summary>
		/// Always the last entry of a fixed list, unlike Unity, which reports the display's actual
		/// mode.
		/// </summary>
		public static Resolution currentResolution { get { return ms_resolutions[ms_resolutions.Length - 1]; } }
		public static Resolution[] resolutions { get { return (Resolution[])ms_resolutions.Clone(); } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			ms_width = width;
			ms_height = height;
			fullScreen = fullscreen;
		}

		internal static void reset()
		{
			SetResolution(1280, 720, false);
			showCursor = false;
			QualitySettings.vSyncCount = 0;
			AudioListener.volume = 1f;
		}
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Writes nothing in this stub, unlike Unity, which saves the preferences to disk.
		/// </summary>
		public static void Save() { }
	}

	public static class Resources
	{
		/// <summary>
		/// Done at once and frees nothing, unlike Unity, whose operation completes over later
		/// frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { AsyncOperation operation = new AsyncOperation(); operation.m_done = true; return operation; }
	}

	public class WWWForm
	{
		internal MultipartFormDataContent m_multipart = new MultipartFormDataContent();
		internal List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
		internal bool m_hasBinary;

		public WWWForm() { }

		public void AddField(string fieldName, string value)
		{
			m_fields.Add(new KeyValuePair<string, string>(fieldName, value));
			m_multipart.Add(new StringContent(value), fieldName);
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName)
		{
			m_hasBinary = true;
			ByteArrayContent content = new ByteArrayContent(contents);
			content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
			m_multipart.Add(content, fieldName, fileName);
		}
	}

	// Posts its form over HTTP for real; the standard http_proxy setting points the request at a proxy.
	// The answer is waited for from the second frame after the request on, so that runs repeat frame by frame.
	public class WWW
	{
		private int m_answerFrame = Engine.ms_frameCount + 2;
		private Task<HttpResponseMessage> m_request;
		private string m_text = string.Empty;
		private string m_error;
		private bool m_done;

		public WWW(string url, WWWForm form)
		{
			HttpClientHandler handler = new HttpClientHandler();
			string proxy = Environment.GetEnvironmentVariable("http_proxy");
			if (!string.IsNullOrEmpty(proxy))
			{
				handler.Proxy = new WebProxy(proxy);
				handler.UseProxy = true;
			}
			else
			{
				handler.UseProxy = false;
			}
			HttpClient client = new HttpClient(handler);
			client.Timeout = TimeSpan.FromSeconds(30);
			HttpContent content = form.m_hasBinary ? (HttpContent)form.m_multipart : new FormUrlEncodedContent(form.m_fields);
			m_request = client.PostAsync(url, content);
		}

		internal bool isDone
		{
			get
			{
				if (!m_done && Engine.ms_frameCount >= m_answerFrame)
				{
					try
					{
						m_request.Wait();
						HttpResponseMessage response = m_request.Result;
						m_text = response.Content.ReadAsStringAsync().Result;
						if (!response.IsSuccessStatusCode)
						{
							m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
						}
					}
					catch (Exception e)
					{
						Exception inner = e.InnerException ?? e;
						m_error = inner.InnerException != null ? inner.Message + " " + inner.InnerException.Message : inner.Message;
					}
					m_done = true;
				}
				return m_done;
			}
		}

		public string text { get { return isDone ? m_text : string.Empty; } }
		public string error { get { return isDone ? m_error : null; } }
	}
}
