// Stat points one character gains on the growth-board screen; AddCharaParam adds them to the
// character ID. A new one holds none.
public class CharaParam
{
	public int ID;
	public int STR;
	public int VIT;
	public int MND;
	public int SPD;
	public int MaxHP;
	public int MaxMP;

	public CharaParam(short id)
	{
		ID = id;
	}
}
