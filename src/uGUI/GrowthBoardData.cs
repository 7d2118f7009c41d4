using System.Collections.Generic;
using System.Linq;

// A growth board the party holds. LayoutID names its layout: group * 100 + board.
public class BoardData
{
	public int LayoutID;

	public BoardData(int layout_id)
	{
		LayoutID = layout_id;
	}
}

// The growth boards the party holds. They are kept in the 0xfad-short block at scr_hensu[6000]
// (GrowthBoardInit loads it, updateGrowthBoard stores it): [0] the board count, then one
// LayoutID per board.
public static class GrowthBoardData
{
	// A board layout's name.
	public class LayoutData
	{
		public string Name;
		public string eName;
	}

	private const int SAVE_SIZE = 0xfad;
	private const int GROUP_BOARDS = 100;

	public static List<BoardData> BoardList = new List<BoardData>();

	// board is 0-based. flag is not kept: a board holds no state but its layout yet.
	public static BoardData CreateBoard(int group, int board, bool flag)
	{
		return new BoardData(group * GROUP_BOARDS + board);
	}

	// The group's first board.
	public static BoardData CreateBoard(int group, bool flag)
	{
		return CreateBoard(group, 0, flag);
	}

	// No layout table is held yet, so the name is the group and the 1-based board number.
	public static LayoutData GetLayoutData(int group, int board)
	{
		LayoutData d = new LayoutData();
		d.Name = string.Format("{0}-{1}", group, board + 1);
		d.eName = d.Name;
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
		for (int i = 0; i < cnt && 1 + i < a.Length; i++) {
			BoardList.Add(new BoardData(a[1 + i]));
		}
	}

	public static short[] SaveBoardData()
	{
		short[] a = new short[SAVE_SIZE];
		int cnt = 0;
		if (BoardList != null) {
			foreach (BoardData b in BoardList) {
				if (b != null && 1 + cnt < SAVE_SIZE) {
					a[1 + cnt] = (short)b.LayoutID;
					cnt++;
				}
			}
		}
		a[0] = (short)cnt;
		return a;
	}
}
