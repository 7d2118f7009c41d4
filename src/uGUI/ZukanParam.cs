using UnityEngine;

// One monster-book entry (GetZukanParam).
public class ZukanParam
{
	public int Number;
	public bool OpenFlag;
	public int Type;
	public string Name;
	public int HP;
	public int EXP;
	public int GOLD;
	public string Item;
	public string Item2;
	public string Area;
	// Where the monster lives on the map screen.
	public Vector2 Point;
}
