using System;
using UnityEngine;

// Effect work: one slot per running effect. shared_data.efe_buff_data_efe_no[slot] holds the
// effect number (-1 = free), efe_buff_data_x/y/z the effect position in hundredths and
// efe_buff_data_flg the draw layer and the EFE_FLG_* bits. An effect waits its start frames,
// plays EFE_PLAY_TIME frames and frees its slot; slots held in app.tefe_lock_tbl play on until
// efe_kill.
public partial class gameSystem
{
	// Slots; the shared_data.efe_buff_data_* tables have this size.
	private const int EFE_WORK_MAX = 200;
	// Frames an effect plays after its start wait.
	private const int EFE_PLAY_TIME = 30;
	// efe_buff_data_flg: the low byte is the layer; the work destroys the object at the end.
	private const int EFE_FLG_OWN = 0x100;
	// efe_buff_data_flg: a particle, placed when set and not counted in effect_req_cnt.
	private const int EFE_FLG_PARTICLE = 0x200;

	// Frames left before the effect starts.
	private int[] efe_work_wait;
	// Frames played.
	private int[] efe_work_time;
	// Scale of the effect.
	private float[] efe_work_size;
	// Object of the effect (null none).
	private GameObject[] efe_work_obj;

	//-----------------------------------------------------------
	// Makes the effects' work tables
	//-----------------------------------------------------------
	private void effect_work_init()
	{
		if (efe_work_wait == null) {
			efe_work_wait = new int[EFE_WORK_MAX];
			efe_work_time = new int[EFE_WORK_MAX];
			efe_work_size = new float[EFE_WORK_MAX];
			efe_work_obj = new GameObject[EFE_WORK_MAX];
		}
		efe_all_reset(0, 0);
	}

	//-----------------------------------------------------------
	// Clears the slots from idx_start on; effect_request then searches from req_start.
	//-----------------------------------------------------------
	private void efe_all_reset(int idx_start, int req_start)
	{
		if (efe_work_wait == null) return;

		for (int i = idx_start; i < EFE_WORK_MAX; i++) {
			efe_end(i);
		}
		shared_data.efe_req_idx_start = (short)req_start;
		efe_req_cnt_set();
	}

	//-----------------------------------------------------------
	// Effect request: target is 1-based (0 none); returns the slot, -1 when none is free
	//-----------------------------------------------------------
	private int effect_request(int no, int x, int y, int z, int tag, int wait, float size, Vector3 st_pos, Vector3 ed_pos)
	{
		// st_pos/ed_pos (actor, target) are for effects that travel; these play at x, y, z.
		int i = efe_slot_get();

		if (no < 0 || i < 0) return -1;

		shared_data.efe_buff_data_efe_no[i] = (short)no;
		shared_data.efe_buff_data_x[i] = (short)x;
		shared_data.efe_buff_data_y[i] = (short)y;
		shared_data.efe_buff_data_z[i] = (short)z;
		// A set draw priority puts the effect on the front layer.
		shared_data.efe_buff_data_flg[i] = (short)((shared_data.efe_pri != 0 ? 3 : 0) | EFE_FLG_OWN);
		efe_work_wait[i] = (wait > 0) ? wait : 0;
		efe_work_time[i] = 0;
		efe_work_size[i] = size;
		efe_work_obj[i] = new GameObject();
		efe_work_obj[i].name = String.Format("efe{0:D3}", no);
		efe_req_cnt_set();
		return i;
	}

	private void effect_request2(int no, int x, int y, int z, int tag, int wait, float size, Vector3 st_pos, Vector3 ed_pos)
	{
		effect_request(no, x, y, z, tag, wait, size, st_pos, ed_pos);
	}

	//-----------------------------------------------------------
	// Particle: the object is named name (callers find it by name) and placed on cam_layer
	//-----------------------------------------------------------
	private void efe_particle_set(int no, float x, float y, float z, int ang, float scl_x, float scl_y, float spd, Vector3 gravity, Vector3 rnd, string name)
	{
		// spd, gravity and rnd drive the particle motion of the asset; the object is placed only.
		GameObject obj = new GameObject();
		obj.name = name;
		obj.transform.position = new Vector3(x, y, z);
		obj.transform.rotation = Quaternion.Euler(0, 0, ang);
		obj.transform.localScale = new Vector3(scl_x, scl_y, 1);
		g3d_req(obj);

		// "2D" particles (draw_2d_req_draw_sub) are one-shot and end with their slot; named ones
		// belong to the caller, which destroys them.
		if (name != "2D") return;

		int i = efe_slot_get();
		if (i < 0) {
			UnityEngine.Object.Destroy(obj);
			return;
		}
		// The object holds the position of a particle.
		shared_data.efe_buff_data_efe_no[i] = (short)no;
		shared_data.efe_buff_data_flg[i] = (short)((cam_layer & 0xff) | EFE_FLG_OWN | EFE_FLG_PARTICLE);
		efe_work_wait[i] = 0;
		efe_work_time[i] = 0;
		efe_work_size[i] = 1;
		efe_work_obj[i] = obj;
	}

	//-----------------------------------------------------------
	// Each frame: start waits, play time, end
	//-----------------------------------------------------------
	private void efe_control()
	{
		if (efe_work_wait == null) return;

		for (int i = 0; i < EFE_WORK_MAX; i++) {
			if (shared_data.efe_buff_data_efe_no[i] == -1) continue;

			if (efe_work_wait[i] > 0) {
				efe_work_wait[i]--;
				continue;
			}
			efe_work_time[i]++;
			if (efe_work_time[i] >= EFE_PLAY_TIME) {
				// A locked effect (script %e) plays again until efe_kill.
				if (efe_lock_chk(i)) {
					efe_work_time[i] = 0;
				} else {
					efe_end(i);
				}
			}
		}
		efe_req_cnt_set();
	}

	//-----------------------------------------------------------
	// Stops the effect of lock number (slot)
	//-----------------------------------------------------------
	public static void efe_kill(int idx)
	{
		gameSystem gs = Glb.Wk.game_system;

		if (gs == null || gs.efe_work_wait == null) return;
		gs.efe_end(idx);
		gs.efe_req_cnt_set();
	}

	//-----------------------------------------------------------
	// Places the started effects of layer on it, up to max draws this frame (draw_counter).
	//-----------------------------------------------------------
	private void draw_req_effect(int layer, int max)
	{
		if (efe_work_wait == null) return;

		int temp = cam_layer;
		cam_layer = layer;

		for (int i = 0; i < EFE_WORK_MAX; i++) {
			if (shared_data.efe_buff_data_efe_no[i] == -1 || efe_work_wait[i] > 0) continue;
			if ((shared_data.efe_buff_data_flg[i] & EFE_FLG_PARTICLE) != 0) continue;
			if ((shared_data.efe_buff_data_flg[i] & 0xff) != layer) continue;
			if (shared_data.draw_counter >= max) break;

			GameObject obj = efe_work_obj[i];
			if (obj != null) {
				obj.transform.position = new Vector3(
					shared_data.efe_buff_data_x[i] / 100f,
					shared_data.efe_buff_data_y[i] / 100f,
					shared_data.efe_buff_data_z[i] / 100f);
				obj.transform.localScale = new Vector3(efe_work_size[i], efe_work_size[i], efe_work_size[i]);
				g3d_req(obj);
			}
			shared_data.draw_counter++;
			shared_data.draw_3d_flg = 1;
		}
		cam_layer = temp;
	}

	//-----------------------------------------------------------
	// A free slot (from shared_data.efe_req_idx_start), -1 when all are busy
	//-----------------------------------------------------------
	private int efe_slot_get()
	{
		if (efe_work_wait == null) return -1;

		for (int i = shared_data.efe_req_idx_start; i < EFE_WORK_MAX; i++) {
			if (shared_data.efe_buff_data_efe_no[i] == -1) return i;
		}
		return -1;
	}

	private void efe_end(int i)
	{
		if (i < 0 || i >= EFE_WORK_MAX) return;

		if (efe_work_obj[i] != null && (shared_data.efe_buff_data_flg[i] & EFE_FLG_OWN) != 0) {
			UnityEngine.Object.Destroy(efe_work_obj[i]);
		}
		efe_work_obj[i] = null;
		shared_data.efe_buff_data_efe_no[i] = -1;
		shared_data.efe_buff_data_flg[i] = 0;
		efe_work_wait[i] = 0;
		efe_work_time[i] = 0;
	}

	// Slot held in app.tefe_lock_tbl?
	private bool efe_lock_chk(int i)
	{
		GameLib app = gameLibWork;

		if (app == null || app.tefe_lock_tbl == null || app.tefe_lock_cnt <= 0) return false;
		for (int j = 0; j < app.tefe_lock_tbl.Length; j++) {
			if (app.tefe_lock_tbl[j] == i) return true;
		}
		return false;
	}

	// effect_req_cnt = running effects (particles not counted); the message code waits on it.
	private void efe_req_cnt_set()
	{
		int cnt = 0;

		for (int i = 0; i < EFE_WORK_MAX; i++) {
			if (shared_data.efe_buff_data_efe_no[i] != -1 && (shared_data.efe_buff_data_flg[i] & EFE_FLG_PARTICLE) == 0) {
				cnt++;
			}
		}
		if (cnt > sbyte.MaxValue) cnt = sbyte.MaxValue;
		shared_data.effect_req_cnt = (sbyte)cnt;
	}
}
