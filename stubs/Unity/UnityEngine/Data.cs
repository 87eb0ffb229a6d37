// Stand-in for Unity's engine (UnityEngine): components and assets that only hold data here (nothing is drawn or heard):
// textures, sprites, audio, text meshes, animators, cameras, particles, renderers, colliders, GUI, Input.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum TextureFormat { ARGB32 = 5 }
	public enum TextAnchor { UpperLeft, UpperCenter, LowerLeft, LowerCenter, LowerRight }

	public class Texture : Object {
		internal int w, h;
		public virtual int width => w;
		public virtual int height => h;
	}

	public sealed class Texture2D : Texture {
		public Texture2D(int width, int height) { w = width; h = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		// Takes the size from the PNG header; anything else gives Unity's 8x8 error texture.
		public bool LoadImage(byte[] data) {
			bool png = data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
			w = png ? Big(data, 16) : 8;
			h = png ? Big(data, 20) : 8;
			return png;
		}
		static int Big(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
	}

	public sealed class Sprite : Object {
		Sprite() { }
		public Texture2D texture { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) {
			if (texture == null) throw new ArgumentNullException(nameof(texture));
			return new Sprite { texture = texture, pixelsPerUnit = pixelsPerUnit };
		}
	}

	public sealed class AudioClip : Object {
		AudioClip() { }
		/// <summary>
		/// Length, channels, frequency and stream are ignored and only the name is kept, unlike
		/// Unity, which builds a clip of that size.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name };
	}

	public sealed class AudioSource : Behaviour {
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public void Play() { }
		public void Stop() { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}

	public sealed class TextMesh : Component {
		public string text { get; set; } = "";
	}

	public sealed class Animator : Behaviour {
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		internal string state;
		public float speed { get; set; } = 1;
		T Get<T>(string name) => values.TryGetValue(name, out var v) && v is T t ? t : default;
		public bool GetBool(string name) => Get<bool>(name);
		public float GetFloat(string name) => Get<float>(name);
		public void SetBool(string name, bool value) { values[name] = value; Engine.AnimatorSet(this, name); }
		public void SetInteger(string name, int value) { values[name] = value; Engine.AnimatorSet(this, name); }
		public void Play(string stateName) => Play(stateName, -1, 0);
		public void Play(string stateName, int layer, float normalizedTime) { state = stateName; Engine.AnimatorSet(this, stateName); }
	}

	public sealed class Animation : Behaviour {
		/// <summary>
		/// Always true here, while Unity returns false when there is no default clip to play.
		/// </summary>
		public bool Play() => true;
	}

	public sealed class Camera : Behaviour {
		public float orthographicSize { get; set; } = 5;
		public float aspect { get; set; } = 16f / 9f;
		/// <summary>
		/// Falls back to any enabled camera when none is tagged MainCamera, while Unity gives null
		/// then.
		/// </summary>
		public static Camera main => Engine.Find(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).OrderBy(c => c.tag == "MainCamera" ? 0 : 1).FirstOrDefault();
		public Vector3 ViewportToWorldPoint(Vector3 position) {
			var p = transform.position;
			// Treats the camera as orthographic and unrotated, which Unity does not assume.
			return new Vector3(p.x + (position.x - 0.5f) * 2 * orthographicSize * aspect, p.y + (position.y - 0.5f) * 2 * orthographicSize, p.z + position.z);
		}
	}

	[RequireComponent(typeof(ParticleSystemRenderer))]
	public sealed class ParticleSystem : Component {
		public float startLifetime { get; set; } = 5;
	}

	public class Renderer : Component {
		public bool enabled { get; set; } = true;
	}
	public sealed class SpriteRenderer : Renderer {
		public Sprite sprite { get; set; }
	}
	public sealed class ParticleSystemRenderer : Renderer { }

	public class Collider2D : Behaviour { }
	public sealed class BoxCollider2D : Collider2D { }

	public sealed class GUIStyle {
		public static implicit operator GUIStyle(string str) => new GUIStyle();
	}
	public static class GUI {
		internal static readonly List<string> labels = new List<string>();
		public static void Label(Rect position, string text, GUIStyle style) => labels.Add(text);
	}

	public static class Input {
		public static Vector3 mousePosition { get; internal set; }
	}
}
