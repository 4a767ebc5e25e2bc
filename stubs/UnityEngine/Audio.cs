// A stand-in for Unity's audio (AudioClip, AudioSource, AudioListener), Resources, PlayerPrefs and
// WWW, written for this project. Nothing is heard: the clips played are listed for the host. Clips
// are the silent placeholder WAV files under Resources/ beside the program; their length is read
// from the WAV header. WWW stands in for the demo's licence server, which cannot be had: it opens no
// connection and refuses every request.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		internal static AudioClip FromWav(string path)
		{
			byte[] bytes = File.ReadAllBytes(path);
			int byteRate = 1, dataSize = 0;
			for (int i = 12; i + 8 <= bytes.Length; )
			{
				string id = Encoding.ASCII.GetString(bytes, i, 4);
				int size = BitConverter.ToInt32(bytes, i + 4);
				if (id == "fmt ") byteRate = BitConverter.ToInt32(bytes, i + 16);
				if (id == "data") dataSize = size;
				i += 8 + size + (size & 1);
			}
			AudioClip clip = new AudioClip();
			clip.name = Path.GetFileNameWithoutExtension(path);
			clip.length = (float)dataSize / byteRate;
			return clip;
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		public bool playOnAwake = true;
		bool playing;
		float startedAt, offset;

		float Elapsed { get { return offset + Engine.realTime - startedAt; } }

		public bool isPlaying
		{
			get { return playing && clip && (loop || Elapsed < clip.length); }
		}

		public float time
		{
			get { return isPlaying ? (loop ? Mathf.Repeat(Elapsed, clip.length) : Elapsed) : 0; }
			set { offset = value; startedAt = Engine.realTime; }
		}

		public void Play()
		{
			if (!clip) return;
			playing = true;
			offset = 0;
			startedAt = Engine.realTime;
			Engine.Played.Add(clip.name);
		}

		public void Stop()
		{
			playing = false;
			offset = 0;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			Engine.Played.Add(clip.name);
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			Engine.Played.Add(clip.name);
		}

		internal override void OnWake()
		{
			if (playOnAwake && clip) Play();
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, AudioClip> loaded = new Dictionary<string, AudioClip>();

		static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		static AudioClip LoadClip(string file)
		{
			AudioClip clip;
			if (!loaded.TryGetValue(file, out clip)) loaded[file] = clip = AudioClip.FromWav(file);
			return clip;
		}

		/// <summary>
		/// Only audio clips are found, read from WAV files: asking for any other type gives null in
		/// this stub, while Unity's Resources.Load returns any asset of the requested type stored
		/// under that path.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			string file = Path.Combine(Folder, path + ".wav");
			return typeof(AudioClip).IsAssignableFrom(systemTypeInstance) && File.Exists(file) ? LoadClip(file) : null;
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> found = new List<Object>();
			string dir = Path.Combine(Folder, path);
			if (typeof(AudioClip).IsAssignableFrom(systemTypeInstance) && Directory.Exists(dir))
			{
				string[] files = Directory.GetFiles(dir, "*.wav", SearchOption.AllDirectories);
				Array.Sort(files, StringComparer.Ordinal);
				foreach (string file in files) found.Add(LoadClip(file));
			}
			return found.ToArray();
		}
	}

	// a key/value text file, written on every Set, at $FL_PLAYERPREFS (default: in the home folder)
	public static class PlayerPrefs
	{
		static string loadedPath;
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();

		static string FilePath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("FL_PLAYERPREFS");
				return string.IsNullOrEmpty(path) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".foreignlegion-playerprefs") : path;
			}
		}

		static Dictionary<string, string> Values
		{
			get
			{
				string path = FilePath;
				if (path != loadedPath)
				{
					loadedPath = path;
					values.Clear();
					if (File.Exists(path))
						foreach (string line in File.ReadAllLines(path))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n").Replace("\\\\", "\\");
						}
				}
				return values;
			}
		}

		static string Get(string key, string kind)
		{
			string value;
			return Values.TryGetValue(key, out value) && value.StartsWith(kind) ? value.Substring(kind.Length) : null;
		}

		/// <summary>
		/// Each Set rewrites the whole file at once, so every change is on disk before the call
		/// returns; Unity keeps changes in memory until PlayerPrefs.Save or a normal quit writes
		/// them.
		/// </summary>
		static void Set(string key, string kind, string value)
		{
			Values[key] = kind + value;
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in values)
				text.Append(pair.Key).Append('\t').Append(pair.Value.Replace("\\", "\\\\").Replace("\n", "\\n")).Append('\n');
			File.WriteAllText(loadedPath, text.ToString());
		}

		public static int GetInt(string key, int defaultValue)
		{
			string v = Get(key, "int:");
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			string v = Get(key, "float:");
			return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
		}

		public static string GetString(string key, string defaultValue)
		{
			string v = Get(key, "string:");
			return v == null ? defaultValue : v;
		}

		public static void SetInt(string key, int value) { Set(key, "int:", value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, "float:", value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, "string:", value); }
	}

	// the licence server cannot be had: no connection is opened and every request is refused at once
	public class WWW
	{
		public WWW(string url) { }

		public string error { get { return null; } }
		public string data { get { return "REFUSED. The licence server stand-in grants no licence."; } }
	}
}
