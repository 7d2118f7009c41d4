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
		Input.SetKey(KeyCode.Escape, true);
		Wait(2);
		Input.SetKey(KeyCode.Escape, false);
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
	// joined into lines where they follow each other on one row.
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
			for (int sub = 0; sub < mesh.subMeshCount && sub < mats.Length; sub++) {
				Font font = FontOf(mats[sub]);
				if (font == null) {
					continue;
				}
				int[] tri = mesh.GetTriangles(sub);
				StringBuilder sb = null;
				float lx = 0, ly = 0, nx = 0;
				for (int t = 0; t + 5 < tri.Length; t += 6) {
					int v = tri[t];
					Vector3 p = mesh.vertices[v];
					char c = font.CharAt(mesh.uv[v + 3]);
					if (sb != null && (Math.Abs(p.y - ly) > 1 || Math.Abs(p.x - nx) > 24)) {
						lines.Add(Line(sb, lx, ly));
						sb = null;
					}
					if (sb == null) {
						sb = new StringBuilder();
						lx = p.x;
						ly = p.y;
					}
					sb.Append(c);
					nx = mesh.vertices[v + 1].x;
				}
				if (sb != null) {
					lines.Add(Line(sb, lx, ly));
				}
			}
		}
		return lines;
	}

	private static DrawnText Line(StringBuilder sb, float x, float y)
	{
		DrawnText d = new DrawnText();
		d.text = sb.ToString();
		d.x = (int)Math.Round(x);
		d.y = (int)Math.Round(y);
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
