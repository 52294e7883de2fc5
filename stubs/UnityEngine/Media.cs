// Stand-in for Unity's cameras, audio, particles, lines, animators, textures, fonts, gizmos and WWW.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f, orthographicSize = 5;
		public bool orthographic;
		public float aspect => (float)Screen.width / Screen.height;

		public static Camera main
		{
			get
			{
				foreach (GameObject root in Engine.roots)
					foreach (Camera c in root.GetComponentsInChildren<Camera>())
						if (c.enabled && c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}

		// Half the view's width and height at depth z.
		Vector2 Half(float z)
		{
			float h = orthographic ? orthographicSize : z * Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2) / Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2);
			return new Vector2(h * aspect, h);
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Vector2 h = Half(v.z);
			return new Vector3(0.5f + 0.5f * v.x / h.x, 0.5f + 0.5f * v.y / h.y, v.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			Vector2 h = Half(p.z);
			return transform.position + transform.rotation * new Vector3((p.x - 0.5f) * 2 * h.x, (p.y - 0.5f) * 2 * h.y, p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p) => Vector3.Scale(WorldToViewportPoint(p), new Vector3(Screen.width, Screen.height, 1));
		public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z));
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 o = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
			return new Ray(o, orthographic ? transform.rotation * Vector3.forward : o - transform.position);
		}
	}

	public class AudioClip : Object
	{
		public float length;
		public static AudioClip Create(string name, float length) => new AudioClip { name = name, length = length };
	}

	// Plays in unscaled time: isPlaying until the clip's length has passed, or always while looping.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1, pitch = 1;
		bool _playing;
		float _end, _shotEnd;
		static float Now => Time.realtimeSinceStartup;

		public bool isPlaying => _playing && (loop || Now < _end) || Now < _shotEnd;
		public void Play() { _playing = clip != null; _end = Now + (clip != null ? clip.length : 0); }
		/// <summary>
		/// volumeScale is ignored, and pitch does not change how long the clip plays here, while in
		/// Unity a higher pitch plays the clip faster and shorter.
		/// </summary>
		public void PlayOneShot(AudioClip c, float volumeScale = 1) { _shotEnd = Mathf.Max(_shotEnd, Now + c.length); Engine.log("PlayOneShot " + c.name); }
	}

	public class ParticleSystem : Component
	{
		public bool loop = true;
		/// <summary>
		/// Play, Stop and Clear do nothing in this stub; in Unity they start emitting, stop
		/// emitting and remove the system's particles.
		/// </summary>
		public void Play() { }
		public void Stop() { }
		public void Clear() { }
	}

	public class LineRenderer : Component
	{
		public bool enabled = true;
		Vector3[] _points = new Vector3[2];
		public void SetPosition(int i, Vector3 p) { _points[i] = p; }
		public Vector3 GetPosition(int i) => _points[i];
	}

	// Keeps its parameters so they can be read back; a set trigger reads as true.
	public class Animator : Behaviour
	{
		[NonSerialized] Dictionary<string, float> _params;
		float Get(string n) => _params != null && _params.TryGetValue(n, out float v) ? v : 0;
		void Set(string n, float v) { (_params ??= new Dictionary<string, float>())[n] = v; }
		public void SetInteger(string n, int v) { Set(n, v); }
		public void SetFloat(string n, float v) { Set(n, v); }
		public void SetTrigger(string n) { Set(n, 1); }
		public int GetInteger(string n) => (int)Get(n);
	}

	public enum TextureFormat { RGB24 = 3 }

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }
		/// <summary>
		/// Does nothing here, so the texture stays blank; Unity copies the given screen rectangle
		/// into the texture at destX, destY.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }

		// A valid RGB PNG of blank (zero) pixels.
		public byte[] EncodeToPNG()
		{
			MemoryStream idat = new MemoryStream();
			using (ZLibStream z = new ZLibStream(idat, CompressionLevel.Optimal, true))
				z.Write(new byte[(width * 3 + 1) * height]);
			byte[] ihdr = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(ihdr, width);
			BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), height);
			ihdr[8] = 8;
			ihdr[9] = 2;
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", idat.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] body = new byte[4 + data.Length], word = new byte[4];
			Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
			data.CopyTo(body, 4);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			BinaryPrimitives.WriteInt32BigEndian(word, data.Length);
			s.Write(word);
			s.Write(body);
			BinaryPrimitives.WriteUInt32BigEndian(word, ~crc);
			s.Write(word);
		}
	}

	public class Font : Object { }

	public static class Gizmos
	{
		public static Color color;
		/// <summary>
		/// The draw calls are empty in this stub; Unity draws these shapes in the Scene view with
		/// the current Gizmos.color.
		/// </summary>
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value)); }
		public void AddField(string name, int value) { AddField(name, value.ToString()); }
	}

	// A real HTTP POST of the form, run in the background; the system proxy settings apply.
	public class WWW
	{
		static readonly HttpClient Http = new HttpClient();
		readonly Task _task;
		public string text = "", error;
		// A yield on it holds the frame until the reply is in (at most 10 s), so runs do not hang on the wall clock.
		public bool isDone => _task.Wait(10000);

		public WWW(string url, WWWForm form)
		{
			_task = Task.Run(async () =>
			{
				try
				{
					HttpResponseMessage r = await Http.PostAsync(url, new FormUrlEncodedContent(form.fields));
					text = await r.Content.ReadAsStringAsync();
					if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
				catch (Exception e) { error = e.Message; }
			});
		}
	}
}
