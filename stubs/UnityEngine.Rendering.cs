// Stand-in for Unity (UnityEngine): cameras, lights, meshes, materials, textures, fonts and
// animations. They hold the values they are given and draw nothing. The font records the text
// the game asks it for (Font.RequestedText) so the host can print it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		SolidColor = 2,
		Depth = 3,
	}

	// A camera looks along its transform's +z. Pixel sizes are the 640x960 screen
	// times the viewport rect.
	public class Camera : Behaviour
	{
		private static int screen_w = 640;
		private static int screen_h = 960;

		private float near_plane = 0.3f;
		private float far_plane = 1000f;

		public Color backgroundColor;
		public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
		public int cullingMask = -1;
		public float depth;
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public Matrix4x4 worldToCameraMatrix;

		public float nearClipPlane
		{
			get { return near_plane; }
			set { near_plane = value; }
		}

		public float farClipPlane
		{
			get { return far_plane; }
			set { far_plane = value; }
		}

		// Unity 4 names of the clip planes.
		public float near
		{
			get { return near_plane; }
			set { near_plane = value; }
		}

		public float far
		{
			get { return far_plane; }
			set { far_plane = value; }
		}

		public int pixelWidth
		{
			get { return (int)Math.Round(rect.width * screen_w); }
		}

		public int pixelHeight
		{
			get { return (int)Math.Round(rect.height * screen_h); }
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = VecMath.rotate(VecMath.inverse(cam_rotation()), VecMath.sub(position, cam_position()));
			float half_h = half_height(p.z);
			float half_w = half_h * aspect();
			return new Vector3(p.x / (2f * half_w) + 0.5f, p.y / (2f * half_h) + 0.5f, p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float half_h = half_height(position.z);
			float half_w = half_h * aspect();
			Vector3 p = new Vector3((position.x - 0.5f) * 2f * half_w, (position.y - 0.5f) * 2f * half_h, position.z);
			return VecMath.add(VecMath.rotate(cam_rotation(), p), cam_position());
		}

		private float half_height(float dist)
		{
			if (orthographic) {
				return orthographicSize;
			}
			return (float)Math.Tan(fieldOfView * Math.PI / 360.0) * dist;
		}

		private float aspect()
		{
			int h = pixelHeight;
			return h == 0 ? 1f : (float)pixelWidth / h;
		}

		private Vector3 cam_position()
		{
			Transform t = transform;
			return (object)t == null ? Vector3.zero : t.position;
		}

		private Quaternion cam_rotation()
		{
			Transform t = transform;
			return (object)t == null ? Quaternion.identity : t.rotation;
		}
	}

	public enum LightShadows
	{
		None = 0,
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
		public LightShadows shadows;
	}

	public class GUITexture : Behaviour
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	public class Renderer : Component
	{
		public bool castShadows = true;
		public bool receiveShadows = true;
		public Material[] materials = new Material[0];
	}

	public class MeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class Mesh : Object
	{
		private readonly List<int[]> triangles = new List<int[]>();

		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];

		public int subMeshCount
		{
			get { return triangles.Count; }
			set {
				while (triangles.Count < value) {
					triangles.Add(new int[0]);
				}
				if (triangles.Count > value) {
					triangles.RemoveRange(value, triangles.Count - value);
				}
			}
		}

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			for (int i = 0; i < triangles.Count; i++) {
				triangles[i] = new int[0];
			}
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh >= subMeshCount) {
				subMeshCount = submesh + 1;
			}
			this.triangles[submesh] = triangles;
		}

		// Host: the triangles of a submesh as set.
		public int[] GetTriangles(int submesh)
		{
			return triangles[submesh];
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}
	}

	public class Material : Object
	{
		public Color color = new Color(1f, 1f, 1f, 1f);
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Vector2 mainTextureScale = new Vector2(1f, 1f);
		public int renderQueue = 2000;

		public Material(Shader shader)
		{
		}
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
	}

	public enum TextureFormat
	{
		ARGB32 = 5,
	}

	public class Texture : Object
	{
		internal int tex_width;
		internal int tex_height;

		public FilterMode filterMode = FilterMode.Bilinear;

		public int width
		{
			get { return tex_width; }
		}

		public int height
		{
			get { return tex_height; }
		}
	}

	// Holds a size only; pixels are not kept.
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			tex_width = width;
			tex_height = height;
		}

		public void Apply()
		{
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		// Takes the size from a PNG header; false for anything else.
		public bool LoadImage(byte[] data)
		{
			byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (data == null || data.Length < 24) {
				return false;
			}
			for (int i = 0; i < sig.Length; i++) {
				if (data[i] != sig[i]) {
					return false;
				}
			}
			tex_width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			tex_height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}
	}

	public struct CharacterInfo
	{
		public int index;
		public Rect uv;
		public Rect vert;
		public float width;
		public bool flipped;
	}

	// A dynamic font of 32-pixel cells: a character has glyph info only once it was requested
	// (as in Unity); half-width characters (below U+0100) advance 16, the rest 32.
	public class Font : Object
	{
		// The font texture is an atlas of 32-px cells, one cell per character requested.
		private const int TEX_SIZE = 2048;
		private const int CELL = 32;

		// One call of RequestCharactersInTexture: the frame, the clock and the text.
		public sealed class TextRequest
		{
			public int frame;
			public float time;
			public string text;
		}

		// Host: every text the game requested from a font, in order. The host reads and clears it.
		public static readonly List<TextRequest> RequestedText = new List<TextRequest>();

		// Host: every font made, so that a reader of the meshes can tell the font texture.
		public static readonly List<Font> Loaded = new List<Font>();

		private readonly Dictionary<char, int> in_texture = new Dictionary<char, int>();
		private readonly List<char> cells = new List<char>();
		private Material font_material;

		public Font()
		{
			font_material = new Material(Shader.Find("Font"));
			font_material.mainTexture = new Texture2D(TEX_SIZE, TEX_SIZE, TextureFormat.ARGB32, false);
			Loaded.Add(this);
		}

		public Material material
		{
			get { return font_material; }
			set { font_material = value; }
		}

		public void RequestCharactersInTexture(string characters)
		{
			if (characters == null) {
				return;
			}
			TextRequest req = new TextRequest();
			req.frame = Time.frameCount;
			req.time = Time.time;
			req.text = characters;
			RequestedText.Add(req);
			foreach (char ch in characters) {
				if (!in_texture.ContainsKey(ch) && cells.Count < (TEX_SIZE / CELL) * (TEX_SIZE / CELL)) {
					in_texture[ch] = cells.Count;
					cells.Add(ch);
				}
			}
		}

		public bool GetCharacterInfo(char ch, out CharacterInfo info)
		{
			info = new CharacterInfo();
			int cell;
			if (!in_texture.TryGetValue(ch, out cell)) {
				return false;
			}
			float w = ch < 0x100 ? 16f : 32f;
			info.index = ch;
			info.width = w;
			info.vert = new Rect(0f, 29f, w, -32f);
			info.uv = new Rect((cell % (TEX_SIZE / CELL)) * CELL / (float)TEX_SIZE, (cell / (TEX_SIZE / CELL)) * CELL / (float)TEX_SIZE, w / TEX_SIZE, 32f / TEX_SIZE);
			info.flipped = false;
			return true;
		}

		// Host: the character whose atlas cell holds the texture point uv, or '\0' for none.
		public char CharAt(Vector2 uv)
		{
			int col = (int)(uv.x * TEX_SIZE / CELL + 0.01f);
			int row = (int)(uv.y * TEX_SIZE / CELL + 0.01f);
			int cell = row * (TEX_SIZE / CELL) + col;
			return (col >= 0 && row >= 0 && cell < cells.Count) ? cells[cell] : '\0';
		}
	}

	public enum WrapMode
	{
		Loop = 2,
		ClampForever = 8,
	}

	public class AnimationClip : Object
	{
	}

	// The state of one clip. Clips here carry no keys: length 0, so a played clip has ended at
	// once unless it loops.
	public class AnimationState
	{
		internal bool playing;

		public int layer;
		public float length;
		public float time;
		public WrapMode wrapMode;
	}

	public class Animation : Behaviour
	{
		private Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationClip clip;
		public bool playAutomatically = true;

		public AnimationState this[string name]
		{
			get {
				AnimationState st;
				if (!states.TryGetValue(name, out st)) {
					st = new AnimationState();
					states[name] = st;
				}
				return st;
			}
		}

		public bool Play(string animation)
		{
			stop_all();
			this[animation].playing = true;
			return true;
		}

		public AnimationState PlayQueued(string animation)
		{
			AnimationState st = this[animation];
			st.playing = true;
			return st;
		}

		public void CrossFade(string animation, float fadeLength)
		{
			stop_all();
			this[animation].playing = true;
		}

		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			this[animation].playing = true;
		}

		public void Rewind(string animation)
		{
			this[animation].time = 0f;
		}

		public void Stop(string animation)
		{
			AnimationState st = this[animation];
			st.playing = false;
			st.time = 0f;
		}

		public bool IsPlaying(string animation)
		{
			AnimationState st;
			if (!states.TryGetValue(animation, out st) || !st.playing) {
				return false;
			}
			return st.wrapMode == WrapMode.Loop || st.wrapMode == WrapMode.ClampForever || st.time < st.length;
		}

		internal override Object make_clone()
		{
			Animation copy = (Animation)base.make_clone();
			copy.states = new Dictionary<string, AnimationState>();
			foreach (KeyValuePair<string, AnimationState> kv in states) {
				AnimationState st = new AnimationState();
				st.layer = kv.Value.layer;
				st.length = kv.Value.length;
				st.time = kv.Value.time;
				st.wrapMode = kv.Value.wrapMode;
				copy.states[kv.Key] = st;
			}
			return copy;
		}

		private void stop_all()
		{
			foreach (AnimationState st in states.Values) {
				st.playing = false;
			}
		}
	}
}
