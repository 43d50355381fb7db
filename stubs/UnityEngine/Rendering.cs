// Stand-in for the Unity engine: cameras, renderers, materials, textures, text meshes, particles and sound.
// Nothing is rendered or played: they keep the state the scripts set, for the host to read.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode { Point = 0 }

	public class Shader : Object { }

	public class Texture : Object
	{
		internal int m_width;
		internal int m_height;

		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
		public FilterMode filterMode { get; set; }
	}

	public class Texture2D : Texture
	{
		// Host side: a blank texture of the given size (missing art is a blank placeholder).
		public Texture2D(int width, int height) { m_width = width; m_height = height; }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { m_width = width; m_height = height; }

		/// <summary>
		/// Does nothing here, whereas Unity's Release frees the texture's hardware resources.
		/// </summary>
		public void Release() { }
	}

	public class Material : Object
	{
		internal Renderer m_owner;
		private Dictionary<string, float> m_floats = new Dictionary<string, float>();
		// Colours and vectors are the same four-component properties.
		private Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();
		private Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		private Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
		private Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();

		internal Material() { }

		internal Material(Material source)
		{
			name = source.name;
			m_floats = new Dictionary<string, float>(source.m_floats);
			m_vectors = new Dictionary<string, Vector4>(source.m_vectors);
			m_textures = new Dictionary<string, Texture>(source.m_textures);
			m_offsets = new Dictionary<string, Vector2>(source.m_offsets);
			m_scales = new Dictionary<string, Vector2>(source.m_scales);
		}

		public void SetFloat(string propertyName, float value) { m_floats[propertyName] = value; }
		public void SetColor(string propertyName, Color color) { m_vectors[propertyName] = color; }
		public void SetVector(string propertyName, Vector4 vector) { m_vectors[propertyName] = vector; }
		public void SetTexture(string propertyName, Texture texture) { m_textures[propertyName] = texture; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_offsets[propertyName] = offset; }
		public void SetTextureScale(string propertyName, Vector2 scale) { m_scales[propertyName] = scale; }

		/// <summary>
		/// An unset name gives 0 here, whereas Unity returns the shader's default value for that
		/// property.
		/// </summary>
		public float GetFloat(string propertyName) { float value; return m_floats.TryGetValue(propertyName, out value) ? value : 0f; }

		// Host side readers.
		public Color GetColor(string propertyName) { Vector4 v = GetVector(propertyName); return new Color(v.x, v.y, v.z, v.w); }
		public Vector4 GetVector(string propertyName) { Vector4 value; return m_vectors.TryGetValue(propertyName, out value) ? value : new Vector4(0f, 0f, 0f, 0f); }
		public Texture GetTexture(string propertyName) { Texture value; return m_textures.TryGetValue(propertyName, out value) ? value : null; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 value; return m_offsets.TryGetValue(propertyName, out value) ? value : Vector2.zero; }
		public Vector2 GetTextureScale(string propertyName) { Vector2 value; return m_scales.TryGetValue(propertyName, out value) ? value : new Vector2(1f, 1f); }
	}

	// Holds one blank material; each renderer works on its own copy, as renderer.material does in the engine.
	public class Renderer : Component
	{
		public bool enabled = true;
		private Material[] m_materials = new Material[] { new Material() };

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_materials.Length; i++)
				{
					if (!ReferenceEquals(m_materials[i].m_owner, this))
					{
						m_materials[i] = new Material(m_materials[i]);
						m_materials[i].m_owner = this;
					}
				}
				return (Material[])m_materials.Clone();
			}
		}

		public Material material { get { return materials[0]; } }
	}

	public class Camera : Behaviour
	{
		private float m_aspect = -1f;

		public float orthographicSize = 5f;
		public RenderTexture targetTexture { get; set; }
		public float aspect
		{
			get { return m_aspect > 0f ? m_aspect : (float)pixelWidth / pixelHeight; }
			set { m_aspect = value; }
		}

		private int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		private int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		public void SetReplacementShader(Shader shader, string replacementTag)
		{
			this.replacementShader = shader;
			this.replacementTag = replacementTag;
		}

		// Host side readers: the replacement shader and tag the camera renders with (none drawn here).
		public Shader replacementShader { get; private set; }
		public string replacementTag { get; private set; }

		// Orthographic projection: the camera sees orthographicSize above and below its centre.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			// Treats every camera as orthographic and unrotated, unlike Unity, which projects with
			// the camera's rotation and its perspective or orthographic setting.
			Vector3 offset = position - transform.position;
			return new Vector3(
				(offset.x / (orthographicSize * aspect) + 1f) * 0.5f * pixelWidth,
				(offset.y / orthographicSize + 1f) * 0.5f * pixelHeight,
				offset.z);
		}
	}

	public static class Graphics
	{
		/// <summary>
		/// Empty here, so nothing is copied, unlike Unity, which draws source into dest through the
		/// material.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Ray r) { }
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
	}

	public class ParticleSystem : Component
	{
		private bool m_playing;

		public bool isPlaying { get { return m_playing; } }
		public bool isStopped { get { return !m_playing; } }
		public void Play() { m_playing = true; }
		public void Stop() { m_playing = false; }
	}

	public class AudioClip : Object
	{
		internal float m_length;

		// Host side: a silent clip of the given length in seconds (missing sound is a blank placeholder).
		public AudioClip(float length) { m_length = length; }
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	// Keeps its play state: a clip that does not loop stops when its length has played.
	public class AudioSource : Behaviour
	{
		private bool m_playing;
		private float m_playedTime;

		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		public float volume = 1f;

		public bool isPlaying { get { return m_playing; } }
		public void Play() { m_playing = true; m_playedTime = 0f; }
		public void Pause() { m_playing = false; }
		public void Stop() { m_playing = false; m_playedTime = 0f; }

		internal static void tick(float frameDuration)
		{
			foreach (Component component in Engine.ms_components.ToArray())
			{
				AudioSource source = component as AudioSource;
				if (source != null && source.m_playing && !source.loop && source.m_gameObject.isLive)
				{
					source.m_playedTime += frameDuration;
					if (source.clip == null || source.m_playedTime >= source.clip.m_length)
					{
						source.m_playing = false;
					}
				}
			}
		}
	}
}
