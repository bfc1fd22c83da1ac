// Stand-in for the Unity engine: downloads that read file:// URLs from disk at once (the machine is offline).
using System;
using System.IO;

namespace UnityEngine
{
	public class WWW
	{
		readonly string url;
		AssetBundle bundle;

		public WWW(string url)
		{
			this.url = url;
			if (!url.StartsWith("file://"))
			{
				error = "unsupported URL";
				return;
			}
			try
			{
				bytes = File.ReadAllBytes(FilePath);
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		string FilePath
		{
			get { return Uri.UnescapeDataString(url.StartsWith("file://") ? url.Substring(7) : url); }
		}

		public bool isDone
		{
			get { return true; }
		}

		public float progress
		{
			get { return 1f; }
		}

		public byte[] bytes { get; private set; }

		/// <summary>Null on success.</summary>
		public string error { get; private set; }

		/// <summary>The bundle the host registered for this file's name; null if none or the download failed.</summary>
		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && error == null)
					bundle = AssetBundle.Open(Path.GetFileName(FilePath));
				return bundle;
			}
		}

		/// <summary>A placeholder clip named after the file; there is no decoder, so its length is bytes / 16000 seconds, at least 1.
		/// After a failed download the clip is empty and never ready to play.</summary>
		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			if (error != null)
				return AudioClip.Create(Path.GetFileNameWithoutExtension(FilePath), 0f, false);
			return AudioClip.Create(Path.GetFileNameWithoutExtension(FilePath), Math.Max(1f, bytes.Length / 16000f));
		}

		/// <summary>Like new WWW(url); a successful download is recorded in Caching under url and version.</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			WWW www = new WWW(url);
			if (www.error == null)
				Caching.Add(url, version, www.bytes.Length);
			return www;
		}
	}
}
