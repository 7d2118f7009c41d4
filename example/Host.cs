// The host's part, as the Unity player plays it: the scene (main camera carrying gameSystem, the
// "Directional light"), the frame loop, the input, and a reading of what the game draws.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class Host
{
	public const float FRAME_TIME = 1f / 30f;

	public gameSystem game;
	public int frame;

	// One line of text as the game drew it: game coordinates of its top-left corner.
	public struct DrawnText
	{
		public string text;
		public int x;
		public int y;
		public override string ToString() { return "(" + x + "," + y + ") " + text; }
	}

	public Host(string save_path)
	{
		Application.ResetPlayer();
		Directory.CreateDirectory(save_path);
		Binding.mem_path = Path.GetFullPath(save_path) + Path.DirectorySeparatorChar;
		Binding.sdcard_path = Binding.mem_path;
		GameObject cam = new GameObject("Main Camera");
		cam.AddComponent<Camera>();
		game = cam.AddComponent<gameSystem>();
		new GameObject("Directional light").AddComponent<Light>();
	}

	public int Phase { get { return game.gameLibWork == null ? -1 : game.gameLibWork.gamPha; } }

	// One frame of the player: the clock, this frame's input, Start/Update and the coroutines.
	public void Frame(params Touch[] touches)
	{
		Time.Advance(FRAME_TIME);
		Input.SetTouches(touches);
		MonoBehaviour.RunFrame();
		frame++;
	}

	public void Wait(int frames)
	{
		for (int i = 0; i < frames; i++) {
			Frame();
		}
	}

	// A tap at game coordinates (640x960, origin top-left): down, held, up.
	public void Tap(int x, int y)
	{
		Vector2 pos = new Vector2(x, Glb.Wk.main_camear.pixelHeight - y);
		Frame(MakeTouch(pos, TouchPhase.Began));
		Frame(MakeTouch(pos, TouchPhase.Stationary));
		Frame(MakeTouch(pos, TouchPhase.Stationary));
		Frame(MakeTouch(pos, TouchPhase.Ended));
		Wait(2);
	}

	// The back key: down for two frames, then up.
	public void Back()
	{
		Press(KeyCode.Escape, 2);
	}

	// A key held down for the given frames, then let go. The key changes in the frame's own input,
	// after the clock has moved to that frame.
	public void Press(KeyCode key, int frames)
	{
		for (int i = 0; i <= frames; i++) {
			Time.Advance(FRAME_TIME);
			Input.SetKey(key, i < frames);
			Input.SetTouches();
			MonoBehaviour.RunFrame();
			frame++;
		}
		Wait(1);
	}

	// A line of text typed in one frame and ended with Enter (Unity's Input.inputString).
	public void Type(string text)
	{
		Time.Advance(FRAME_TIME);
		Input.SetTouches();
		Input.SetInputString(text + "\n");
		MonoBehaviour.RunFrame();
		frame++;
		Wait(2);
	}

	private static Touch MakeTouch(Vector2 pos, TouchPhase phase)
	{
		Touch t = new Touch();
		t.fingerId = 0;
		t.position = pos;
		t.phase = phase;
		return t;
	}

	// The text on the screen now: the glyphs of the font texture in the active layer meshes,
	// joined into lines where they follow each other on one row. A copy of a line one or two
	// pixels off (a shadow or an outline) is left out.
	public List<DrawnText> Screen()
	{
		List<DrawnText> lines = new List<DrawnText>();
		for (int layer = 1; layer < 8; layer++) {
			GameObject obj = GameObject.Find("mesh " + layer);
			if (obj == null || !obj.activeSelf) {
				continue;
			}
			Mesh mesh = obj.GetComponent<MeshFilter>().mesh;
			Material[] mats = obj.GetComponent<MeshRenderer>().materials;
			List<Glyph> glyphs = new List<Glyph>();
			for (int sub = 0; sub < mesh.subMeshCount && sub < mats.Length; sub++) {
				Font font = FontOf(mats[sub]);
				if (font == null) {
					continue;
				}
				int[] tri = mesh.GetTriangles(sub);
				for (int t = 0; t + 5 < tri.Length; t += 6) {
					int v = tri[t];
					Glyph g = new Glyph();
					g.c = font.CharAt(mesh.uv[v + 3]);
					g.x = mesh.vertices[v].x;
					g.r = mesh.vertices[v + 1].x;
					g.y = (int)Math.Round(mesh.vertices[v].y);
					glyphs.Add(g);
				}
			}
			glyphs.Sort((a, b) => a.y != b.y ? a.y.CompareTo(b.y) : a.x.CompareTo(b.x));
			StringBuilder sb = null;
			float lx = 0, right = 0;
			int ly = 0;
			foreach (Glyph g in glyphs) {
				if (sb != null && (g.y != ly || g.x - right > 24 || g.x < right - 4)) {
					Add(lines, sb, lx, ly);
					sb = null;
				}
				if (sb == null) {
					sb = new StringBuilder();
					lx = g.x;
					ly = g.y;
				}
				sb.Append(g.c);
				right = g.r;
			}
			if (sb != null) {
				Add(lines, sb, lx, ly);
			}
		}
		return lines;
	}

	private struct Glyph
	{
		public char c;
		public float x;
		public float r;
		public int y;
	}

	private static void Add(List<DrawnText> lines, StringBuilder sb, float x, int y)
	{
		DrawnText d = Line(sb, x, y);
		foreach (DrawnText o in lines) {
			if (o.text == d.text && Math.Abs(o.x - d.x) <= 2 && Math.Abs(o.y - d.y) <= 2) {
				return;
			}
		}
		lines.Add(d);
	}

	private static DrawnText Line(StringBuilder sb, float x, int y)
	{
		DrawnText d = new DrawnText();
		d.text = sb.ToString();
		d.x = (int)Math.Round(x);
		d.y = y;
		return d;
	}

	private static Font FontOf(Material mat)
	{
		if (mat == null || mat.mainTexture == null) {
			return null;
		}
		foreach (Font f in Font.Loaded) {
			if (f.material.mainTexture == mat.mainTexture) {
				return f;
			}
		}
		return null;
	}

	public string ScreenText()
	{
		StringBuilder sb = new StringBuilder();
		foreach (DrawnText d in Screen()) {
			sb.Append(d.text).Append('\n');
		}
		return sb.ToString();
	}
}
