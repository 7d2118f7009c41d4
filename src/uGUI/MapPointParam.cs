using UnityEngine;

// A place shown on the monster-book map (GetZukanMapPoint): its name, its world_point_tbl row
// and the offset of the name.
public class MapPointParam
{
	private string name;
	private int[] point;
	private int str_x;
	private int str_y;

	public MapPointParam(string name, int[] point, int str_x, int str_y)
	{
		this.name = name;
		this.point = point;
		this.str_x = str_x;
		this.str_y = str_y;
	}
}

// A place name drawn on the map screen at pos.
public class MapTextParam
{
	private Vector3 pos;
	private string text;

	public MapTextParam(Vector3 pos, string text)
	{
		this.pos = pos;
		this.text = text;
	}
}
