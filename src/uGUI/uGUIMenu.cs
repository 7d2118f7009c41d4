using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The uGUI menu (status, growth boards, equipment, monster book). One is open at a time, made
// by uGUIObject.Create; the game talks to it through the static members. Run takes the taps;
// the view is drawn over the game's frame, as a uGUI canvas is, with the game's own text calls.
public class uGUIMenu : MonoBehaviour
{
	// A tap area of the view drawn last, in game coordinates (640x960).
	private class Button
	{
		public int x;
		public int y;
		public int w;
		public int h;
		public Action act;

		public Button(int x, int y, int w, int h, Action act)
		{
			this.x = x;
			this.y = y;
			this.w = w;
			this.h = h;
			this.act = act;
		}
	}

	private const int ROW = 36;
	private const int LIST_ROWS = 14;
	private const int COL_TEXT = 0xffffff;
	private const int COL_BUTTON = 0xffe070;
	private const int COL_OFF = 0x909090;

	// The open menu, null when none.
	private static uGUIMenu menu;
	// The screen shown (ModeChange).
	private static MenuMode mode;
	// 0 the screen's first page; 1 the page under it (a slot's items, a board's points, a
	// monster's entry).
	private static int page;
	// The party slot shown.
	private static int party_idx;
	// The equipment slot, board or monster the second page shows.
	private static int sub_idx;
	// The first row of the list shown.
	private static int list_top;
	// The monster-book entries of the monsters beaten, read when the book opens.
	private static List<ZukanParam> zukan_list;
	// The book row of each of zukan_list's entries.
	private static List<int> zukan_rows;
	private static List<Button> buttons = new List<Button>();
	// A touch began while the menu was open; its end is a tap.
	private static bool touch_began;

	// true while a menu is open.
	public static bool ActiveFlag
	{
		get { return menu != null; }
	}
	// Whether the time and gold bar is drawn over the open menu.
	public static bool CockDrawFlag;
	// A sound the menu asks the game to play (1 to 5); the game clears it after playing.
	public static int SoundID;
	// Key (pad) operation rather than touch.
	public static bool KeyMode;
	// Keeps key operation on whatever the save says.
	public static bool KeyLock;
	// The menu takes input.
	public static bool Enabled;
	// The on-screen back button is shown.
	public static bool BackButtonFlag;
	// A swipe is in progress (back input waits for it).
	public static bool SwaipeFlag;
	// One entry per party slot, for the status and growth-board screens.
	public static List<CharaParam> CharaParam;

	private static gameSystem gs
	{
		get { return Glb.Wk.game_system; }
	}

	private static gameSystem.GameLib app
	{
		get { return Glb.Wk.game_system.gameLibWork; }
	}

	private void Awake()
	{
		menu = this;
		buttons.Clear();
		touch_began = false;
	}

	public static void ModeChange(MenuMode next)
	{
		mode = next;
		page = 0;
		party_idx = 0;
		sub_idx = 0;
		list_top = 0;
		zukan_list = null;
	}

	// One frame of the menu's input: a touch that began and ended while the menu was open is a
	// tap on the view drawn last.
	public static void Run()
	{
		if (menu == null || !Enabled) {
			return;
		}
		for (int i = 0; i < Input.touchCount; i++) {
			Touch t = Input.GetTouch(i);
			if (t.fingerId != 0) {
				continue;
			}
			if (t.phase == TouchPhase.Began) {
				touch_began = true;
			} else if (t.phase == TouchPhase.Canceled) {
				touch_began = false;
			} else if (t.phase == TouchPhase.Ended && touch_began) {
				touch_began = false;
				tap(t.position);
			}
		}
	}

	// Back on the second page returns to the first; back on the first closes the menu: true tells
	// the caller to delete it.
	public static bool OnBackButton()
	{
		if (page > 0) {
			page = 0;
			list_top = 0;
			return false;
		}
		return true;
	}

	public static void Delete()
	{
		if (menu != null) {
			UnityEngine.Object.Destroy(menu.gameObject);
		}
		menu = null;
		buttons.Clear();
	}

	// Frees the screens' images; the views load none.
	public static void UnloadResources()
	{
	}

	// Unity runs this after the game's Update: the view goes on a layer of its own over the frame.
	private void Update()
	{
		if (menu != this || gs == null || app == null) {
			return;
		}
		buttons.Clear();
		gs.g2d_req_init(1f);
		int font = gs.setFont(0, 24);
		gs.fillRectRGB(0, 0, 640, 960, unchecked((int)0xe0102030), 0, 1);
		switch (mode) {
		case MenuMode.Status_Main:
			draw_status();
			break;
		case MenuMode.Soubi_Main:
			draw_soubi();
			break;
		case MenuMode.GrowthBoard_TOP:
			draw_board();
			break;
		case MenuMode.Zukan_Main:
			draw_zukan();
			break;
		}
		gs.setFont(0, font);
		gs.req_flush(1);
	}

	private static void tap(Vector2 pos)
	{
		// Screen pixels (origin bottom-left) to the 640x960 game screen, fitted and centred.
		Camera cam = Glb.Wk.main_camear;
		float pw = cam.pixelWidth;
		float ph = cam.pixelHeight;
		float scale = Math.Min(pw / 640f, ph / 960f);
		int x = (int)((pos.x - (pw - 640f * scale) / 2f) / scale);
		int y = (int)((ph - pos.y - (ph - 960f * scale) / 2f) / scale);
		foreach (Button b in buttons.ToArray()) {
			if (x >= b.x && x < b.x + b.w && y >= b.y && y < b.y + b.h) {
				SoundID = 1;
				b.act();
				return;
			}
		}
	}

	private static string str(string jp, string en)
	{
		return gameSystem.japan ? jp : en;
	}

	private static void text(string s, int x, int y, int col)
	{
		gs.__setColor(app, col);
		gs.drawString_sub(app, s, x, y, 0);
	}

	private static void button(string s, int x, int y, int w, Action act)
	{
		text(s, x, y, COL_BUTTON);
		buttons.Add(new Button(x - 4, y - 4, w, ROW, act));
	}

	// The party's names; a tap shows that member.
	private static void draw_party_tabs(int y)
	{
		int n = CharaParam.Count;
		for (int i = 0; i < n; i++) {
			int idx = i;
			string name = gs.GetName(app, CharaParam[i].ID);
			if (i == party_idx) {
				text(name, 16 + i * 620 / n, y, COL_TEXT);
			} else {
				button(name, 16 + i * 620 / n, y, 620 / n, () => { party_idx = idx; page = 0; list_top = 0; });
			}
		}
	}

	// Prev/next for a list longer than LIST_ROWS.
	private static void draw_list_pages(int total, int y)
	{
		if (list_top > 0) {
			button(str("前へ", "< Prev"), 20, y, 200, () => list_top = Math.Max(0, list_top - LIST_ROWS));
		}
		if (list_top + LIST_ROWS < total) {
			button(str("次へ", "Next >"), 440, y, 200, () => list_top += LIST_ROWS);
		}
	}

	// One member a page: the values, the jobs learned (rank, the job's passive skill and its
	// level), then the skills learned with their icon and text.
	private static void draw_status()
	{
		int chr = CharaParam[party_idx].ID;
		int[] p = gs.GetParam(app, chr);
		text(str("ステータス", "Status"), 20, 16, COL_TEXT);
		draw_party_tabs(64);
		text(gs.GetName(app, chr) + "  Lv " + p[0] + "  " + gs.GetJobName(app, chr), 20, 120, COL_TEXT);
		text("HP " + p[1] + "/" + p[2] + "  MP " + p[3] + "/" + p[4], 40, 152, COL_TEXT);
		text("ATK " + p[5] + "  DEF " + p[6] + "  STR " + p[7] + "  VIT " + p[8], 40, 184, COL_TEXT);
		text("MND " + p[10] + "  SPD " + p[9] + "  EP " + p[11], 40, 216, COL_TEXT);
		int y = 264;
		// 12 jobs a member, as GetJobLevel reads them.
		for (int job = 0; job < 12; job++) {
			if (gs.JobFlag(app, chr, job)) {
				int id = gs.GetPassiveSkillID(job);
				text(gs.GetJobName(gs.GetJobLevel(app, chr, job), job) + str("  ランク ", "  Rank ") + gs.GetJobRank(app, chr, job) + str("  パッシブ ", "  Passive ") + gs.GetSkillName(id) + " Lv " + gs.GetSkillLevel(app, chr, id / 3), 20, y, COL_TEXT);
				y += ROW;
			}
		}
		foreach (short id in gs.GetItemList(app, chr, 5).ToList()) {
			// A skill without an icon (the game's -1) reads -448.
			int icon = gs.GetSKillIconID(id);
			text((icon >= 0 ? "[" + icon + "] " : "") + gs.GetSkillName(id), 20, y, COL_TEXT);
			text(gs.GetSkillText(id).Replace('\n', ' '), 60, y + 32, COL_OFF);
			y += 72;
		}
	}

	private static string soubi_slot_name(int slot)
	{
		switch (slot) {
		case 0:
			return str("武器", "Weapon");
		case 1:
			return str("防具", "Armor");
		case 2:
			return str("護符", "Charm");
		}
		return str("スキル", "Skill");
	}

	private static string soubi_item_str(int id)
	{
		if (id == 9999) {
			return str("(外す)", "(Remove)");
		}
		string s = "[" + gs.GetItemIconID(id) + "] " + gs.GetItemName(id) + "  x" + gs.GetItemNum(app, id);
		if (id >= 100 && id < 200) {
			// The values the weapon raises.
			s += "  ATK " + gs.GetItemParam(id, 0) + string.Concat(gs.GetItemIcon(id, 0).Select(k => "  +" + stat_name(k)));
		} else if (id >= 200 && id < 300) {
			s += "  DEF " + gs.GetItemParam(id, 1);
		}
		return s;
	}

	// First page: the member's attack, defence and the four slots. Second page: what the member
	// can put in the slot; a tap equips it.
	private static void draw_soubi()
	{
		int chr = CharaParam[party_idx].ID;
		int[] p = gs.GetParam(app, chr);
		text(str("装備", "Equipment"), 20, 16, COL_TEXT);
		draw_party_tabs(64);
		text("ATK " + p[5] + "  DEF " + p[6], 20, 120, COL_TEXT);
		if (page == 0) {
			for (int s = 0; s < 4; s++) {
				int slot = s;
				int idx = gs.GetEquipIndex(app, chr, s);
				string name = idx >= 0 ? gs.GetItemName(idx) : "-";
				button(soubi_slot_name(s) + ": " + name, 20, 180 + s * 48, 600, () => { sub_idx = slot; page = 1; list_top = 0; });
			}
			button(str("最強装備", "Best"), 20, 400, 280, () => gs.SaikyouSoubi(app, (short)chr));
			button(str("全員最強装備", "Best for all"), 320, 400, 300, () => gs.SaikyouSoubi(app, CharaParam.Select(c => (short)c.ID).ToArray()));
			return;
		}
		int now = gs.GetEquipIndex(app, chr, sub_idx);
		text(soubi_slot_name(sub_idx) + ": " + (now >= 0 ? gs.GetItemName(now) : "-"), 20, 170, COL_TEXT);
		if (now >= 0) {
			string[] lines = gs.GetItemText(now).Split('\n');
			for (int i = 0; i < lines.Length && i < 2; i++) {
				text(lines[i], 40, 206 + i * 32, COL_OFF);
			}
		}
		List<short> list = gs.GetItemList(app, chr, sub_idx).ToList();
		if (list.Count == 0) {
			text(str("装備できる物がありません", "Nothing to equip."), 20, 290, COL_TEXT);
		}
		for (int i = list_top; i < list.Count && i < list_top + LIST_ROWS; i++) {
			int id = list[i];
			button(soubi_item_str(id), 20, 290 + (i - list_top) * ROW, 600, () => { gs.SetEquip(app, chr, sub_idx, id); page = 0; });
		}
		draw_list_pages(list.Count, 300 + LIST_ROWS * ROW);
	}

	private static string stat_name(int kind)
	{
		string[] tbl = { "MaxHP", "MaxMP", "STR", "VIT", "MND", "SPD" };
		return tbl[kind];
	}

	private static string board_name(BoardData b)
	{
		GrowthBoardData.LayoutData d = GrowthBoardData.GetLayoutData(b.LayoutID);
		int open = 0;
		for (int k = 0; k < d.Points.Length; k++) {
			if ((b.OpenFlag >> k & 1) != 0) {
				open++;
			}
		}
		return (gameSystem.japan ? d.Name : d.eName) + "  (" + open + "/" + d.Points.Length + ")";
	}

	// Opens point k of board b for chr: the energy is spent and the point's stat is added.
	private static void board_point_open(int chr, BoardData b, int k)
	{
		GrowthBoardData.LayoutData d = GrowthBoardData.GetLayoutData(b.LayoutID);
		GrowthBoardData.BoardPoint pt = d.Points[k];
		int energy = gs.GetEnergy(app, chr);
		if (energy < pt.Cost) {
			SoundID = 4;
			return;
		}
		gs.SetEnergy(app, chr, energy - pt.Cost);
		b.OpenFlag |= 1 << k;
		CharaParam c = new CharaParam((short)chr);
		switch (pt.Kind) {
		case 0:
			c.MaxHP = pt.Value;
			break;
		case 1:
			c.MaxMP = pt.Value;
			break;
		case 2:
			c.STR = pt.Value;
			break;
		case 3:
			c.VIT = pt.Value;
			break;
		case 4:
			c.MND = pt.Value;
			break;
		case 5:
			c.SPD = pt.Value;
			break;
		}
		gs.AddCharaParam(app, c);
		gs.board_point_open_count_up(app, 1);
		if (b.OpenFlag == (1 << d.Points.Length) - 1) {
			gs.board_point_all_open(app);
		}
		gs.updateGrowthBoard(app);
	}

	// First page: the member's energy and boards, and the free boards to set while a place is
	// open. Second page: a board's points; a tap opens one.
	private static void draw_board()
	{
		int chr = CharaParam[party_idx].ID;
		int[] p = gs.GetParam(app, chr);
		List<BoardData> all = GrowthBoardData.BoardList;
		text(str("成長盤", "Growth Board"), 20, 16, COL_TEXT);
		draw_party_tabs(64);
		text("EP " + gs.GetEnergy(app, chr) + "  MaxHP " + p[2] + "  MaxMP " + p[4], 20, 120, COL_TEXT);
		text("STR " + p[7] + "  VIT " + p[8] + "  MND " + p[10] + "  SPD " + p[9], 20, 152, COL_TEXT);
		if (page == 1 && sub_idx < all.Count) {
			BoardData b = all[sub_idx];
			GrowthBoardData.LayoutData d = GrowthBoardData.GetLayoutData(b.LayoutID);
			text(board_name(b), 20, 210, COL_TEXT);
			for (int k = 0; k < d.Points.Length; k++) {
				int pt_idx = k;
				GrowthBoardData.BoardPoint pt = d.Points[k];
				string s = stat_name(pt.Kind) + " +" + pt.Value;
				if ((b.OpenFlag >> k & 1) != 0) {
					text(s + str("  開放済", "  open"), 40, 260 + k * 48, COL_OFF);
				} else {
					button(s + "  EP " + pt.Cost, 40, 260 + k * 48, 560, () => board_point_open(chr, b, pt_idx));
				}
			}
			return;
		}
		page = 0;
		int max = gs.BoardOpenNum(app, chr);
		int own = 0;
		int y = 210;
		for (int i = 0; i < all.Count; i++) {
			int idx = i;
			if (all[i].Owner == chr) {
				button(board_name(all[i]), 20, y, 600, () => { sub_idx = idx; page = 1; });
				y += 48;
				own++;
			}
		}
		text(str("成長盤 ", "Boards ") + own + "/" + max, 20, y, COL_TEXT);
		y += 48;
		if (own >= max) {
			return;
		}
		int shown = 0;
		for (int i = 0; i < all.Count && shown < 8; i++) {
			BoardData b = all[i];
			if (b.Owner < 0) {
				button(str("セット: ", "Set: ") + board_name(b), 20, y, 600, () => { b.Owner = chr; gs.updateGrowthBoard(app); });
				y += 48;
				shown++;
			}
		}
	}

	private static string zukan_type_name(int type)
	{
		string[] tbl = { "-", "I", "II", "III" };
		return tbl[type];
	}

	// First page: the monsters met; a tap shows the entry (second page).
	private static void draw_zukan()
	{
		if (zukan_list == null) {
			zukan_list = new List<ZukanParam>();
			zukan_rows = new List<int>();
			// Rows below 0 are headings; an entry opens (state 2) once the monster is beaten.
			for (int i = 0; i < gs.GetZukanMax; i++) {
				int no = gs.GetMonIndex(i);
				if (no >= 0 && gs.monster_zukan_info(app, no) == 2) {
					zukan_list.Add(gs.GetZukanParam(app, i));
					zukan_rows.Add(i);
				}
			}
		}
		text(str("モンスター図鑑", "Monster Book"), 20, 16, COL_TEXT);
		if (page == 1 && sub_idx < zukan_list.Count) {
			ZukanParam z = zukan_list[sub_idx];
			// The heading row above the entry.
			int head = zukan_rows[sub_idx];
			while (head >= 0 && gs.GetMonIndex(head) >= 0) {
				head--;
			}
			if (head >= 0) {
				text(gs.GetZukanLabel(head), 20, 48, COL_OFF);
			}
			text("No." + z.Number + "  " + z.Name, 20, 80, COL_TEXT);
			text(str("種別 ", "Type ") + zukan_type_name(z.Type), 40, 130, COL_TEXT);
			text("HP " + z.HP, 40, 170, COL_TEXT);
			text("EXP " + z.EXP + str("  ゴールド ", "  Gold ") + z.GOLD, 40, 210, COL_TEXT);
			text(str("落とす物 ", "Drop ") + z.Item, 40, 250, COL_TEXT);
			text(str("まれに ", "Rare ") + z.Item2, 40, 290, COL_TEXT);
			text(str("生息地 ", "Area ") + z.Area, 40, 330, COL_TEXT);
			Texture tex = gs.GetZukanTexture(app, zukan_rows[sub_idx]);
			text(str("絵 ", "Picture ") + (tex != null ? tex.name : "-"), 40, 370, COL_TEXT);
			// The area map: the places' names, the places visited, the points of the monster's kind.
			text(str("地図 ", "Map ") + string.Join(", ", gs.GetMapText().Select(t => t.text)), 40, 410, COL_TEXT);
			text(str("訪れた所 ", "Visited ") + string.Join(", ", gs.GetZukanMapPoint(app).Select(m => m.text)), 40, 450, COL_TEXT);
			text(str("地点 ", "Points ") + string.Join(" ", gs.GetZukanMapPoint(app, z.Type).Select(v => "(" + v.x + "," + v.y + ")")), 40, 490, COL_TEXT);
			return;
		}
		page = 0;
		text(str("出会った数 ", "Met ") + zukan_list.Count, 20, 64, COL_TEXT);
		if (zukan_list.Count == 0) {
			text(str("まだ出会っていません", "No monster met yet."), 20, 120, COL_TEXT);
		}
		for (int i = list_top; i < zukan_list.Count && i < list_top + LIST_ROWS; i++) {
			int idx = i;
			ZukanParam z = zukan_list[i];
			button("No." + z.Number + "  " + z.Name, 20, 120 + (i - list_top) * ROW, 600, () => { sub_idx = idx; page = 1; });
		}
		draw_list_pages(zukan_list.Count, 130 + LIST_ROWS * ROW);
	}
}
