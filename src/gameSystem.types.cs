using UnityEngine;

// Types nested in gameSystem that the pieces use: the menu callback, the tilt key state, and
// GSYS, the running gameSystem.
public partial class gameSystem
{
	// A menu step: add_menu keeps ctrl, draw and return callbacks in menu_func_tbl.
	public delegate void Delegate(GameLib app);

	// The running gameSystem (Start sets Glb.Wk.game_system).
	public gameSystem GSYS
	{
		get { return Glb.Wk.game_system; }
	}

	// Tilt (accelerometer) key state: sys_katamuki_init clears it and the sensor control
	// turns the tilt into key bits in _katamuki_key.
	public class KATAMUKI_KEY
	{
		public long _katamuki_key;
		public Vector3 _katamuki_key_pos;
		public Vector3 _katamuki_key_pos_old;
		public Vector3 _katamuki_key_move_spd;
		public short _katamuki_power_right_left;
		public short _katamuki_power_up_down;
		public short _key_asobix;
		public int _key_asobiy;
		public short now_degx;
		public short now_degy;
		public short now_degz;
		public short base_degx;
		public short base_degy;
		public short base_degz;
		public short nor_degx;
		public short nor_degy;
		public short nor_degz;
		public int mv_degx;
		public int mv_degy;
		public int mv_degz;
	}
}
