using System.Collections.Generic;
using System.Linq;

// A growth board the party holds. LayoutID names its layout: group * 100 + board.
public class BoardData
{
	public int LayoutID;
	// The character the board is set on, -1 while it is set on nobody.
	public int Owner;
	// Bit n is set once point n of the layout is opened.
	public int OpenFlag;

	public BoardData(int layout_id)
	{
		LayoutID = layout_id;
		Owner = -1;
	}
}

// The growth boards the party holds. They are kept in the 0xfad-short block at scr_hensu[6000]
// (GrowthBoardInit loads it, updateGrowthBoard stores it): [0] the board count, then 3 shorts
// per board: the owner (game_data_init sets 6001 + n * 3), the LayoutID and the opened points.
// Unused shorts hold -1, as game_data_init fills the block.
public static class GrowthBoardData
{
	// One point of a layout: opening it costs Cost energy and adds Value to stat Kind
	// (0 MaxHP, 1 MaxMP, 2 STR, 3 VIT, 4 MND, 5 SPD, the order of AddCharaParam).
	public class BoardPoint
	{
		public int Kind;
		public int Value;
		public int Cost;
	}

	// A board layout: its name and its points.
	public class LayoutData
	{
		public string Name;
		public string eName;
		public BoardPoint[] Points;
	}

	private const int SAVE_SIZE = 0xfad;
	private const int GROUP_BOARDS = 100;
	private const int BOARD_SIZE = 3;

	// Every layout has these points: kind, value, cost.
	private static readonly int[][] point_tbl = {
		new int[] { 2, 2, 1 },
		new int[] { 3, 2, 1 },
		new int[] { 4, 2, 1 },
		new int[] { 5, 2, 1 },
		new int[] { 0, 10, 1 },
		new int[] { 1, 5, 1 },
	};

	public static List<BoardData> BoardList = new List<BoardData>();

	// board is 0-based. flag is not kept.
	public static BoardData CreateBoard(int group, int board, bool flag)
	{
		return new BoardData(group * GROUP_BOARDS + board);
	}

	// The group's first board.
	public static BoardData CreateBoard(int group, bool flag)
	{
		return CreateBoard(group, 0, flag);
	}

	// The name is the group and the 1-based board number.
	public static LayoutData GetLayoutData(int group, int board)
	{
		LayoutData d = new LayoutData();
		d.Name = string.Format("{0}-{1}", group, board + 1);
		d.eName = d.Name;
		d.Points = point_tbl.Select(x => new BoardPoint { Kind = x[0], Value = x[1], Cost = x[2] }).ToArray();
		return d;
	}

	public static LayoutData GetLayoutData(int layout_id)
	{
		return GetLayoutData(layout_id / GROUP_BOARDS, layout_id % GROUP_BOARDS);
	}

	public static void LoadBoardData(IEnumerable<short> data)
	{
		short[] a = data.ToArray();
		BoardList = new List<BoardData>();
		int cnt = a.Length > 0 ? a[0] : 0;
		for (int i = 0; i < cnt && 1 + i * BOARD_SIZE + 2 < a.Length; i++) {
			int ofs = 1 + i * BOARD_SIZE;
			BoardData b = new BoardData(a[ofs + 1]);
			b.Owner = a[ofs];
			b.OpenFlag = (ushort)a[ofs + 2];
			BoardList.Add(b);
		}
	}

	public static short[] SaveBoardData()
	{
		short[] a = Enumerable.Repeat((short)-1, SAVE_SIZE).ToArray();
		int cnt = 0;
		if (BoardList != null) {
			foreach (BoardData b in BoardList) {
				int ofs = 1 + cnt * BOARD_SIZE;
				if (b != null && ofs + 2 < SAVE_SIZE) {
					a[ofs] = (short)b.Owner;
					a[ofs + 1] = (short)b.LayoutID;
					a[ofs + 2] = (short)b.OpenFlag;
					cnt++;
				}
			}
		}
		a[0] = (short)cnt;
		return a;
	}
}
