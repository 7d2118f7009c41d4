using System;
using System.IO;
using UnityEngine;

// Data files of Resources and the save records: record idx is the file mem_path + "savedata" + idx
// (setRecord/getRecord), raw bytes.
public partial class gameSystem
{
	//-----------------------------------------------------------
	// Data file: reads at most max bytes into buf from ofs; returns the count (0 none)
	//-----------------------------------------------------------
	private int file_read(string name, sbyte[] buf, int ofs, int max)
	{
		int len;
		byte[] dat = sysFile.fread_buff(name, out len, japan);

		if (dat == null || len <= 0) return 0;
		if (len > dat.Length) len = dat.Length;
		if (len > max) len = max;
		if (len > buf.Length - ofs) len = buf.Length - ofs;
		if (len <= 0) return 0;

		Buffer.BlockCopy(dat, 0, buf, ofs, len);
		return len;
	}

	//-----------------------------------------------------------
	// Save: writes buf[ofs .. ofs+len) as record idx; returns len, -1 on a write error
	//-----------------------------------------------------------
	private int data_idx_save(GameLib app, sbyte[] buf, int idx, int ofs, int len)
	{
		if (ofs == 0) {
			return setRecord(app, idx, buf, len);
		}
		sbyte[] wk = new sbyte[len];
		data_move_byte2byte(wk, buf, 0, ofs, len);
		return setRecord(app, idx, wk, len);
	}

	//-----------------------------------------------------------
	// Load: reads at most len bytes of record idx into buf; returns the count, -1 without the file
	//-----------------------------------------------------------
	private int data_idx_load(GameLib app, sbyte[] buf, int idx, int len)
	{
		return getRecord(app, idx, buf, len);
	}

	//-----------------------------------------------------------
	// Save of shorts: cnt shorts from buf[ofs], low byte first
	//-----------------------------------------------------------
	private void data_idx_save_short(GameLib app, short[] buf, int idx, int ofs, int cnt)
	{
		sbyte[] wk = new sbyte[cnt * 2];

		data_move_short2byte(wk, buf, 0, ofs, cnt);
		setRecord(app, idx, wk, cnt * 2);
	}

	//-----------------------------------------------------------
	// Load of shorts: len is in bytes; buf keeps its values without the file
	//-----------------------------------------------------------
	private void data_idx_load_short(GameLib app, short[] buf, int idx, int len)
	{
		sbyte[] wk = new sbyte[len];
		int size = getRecord(app, idx, wk, len);

		if (size > 0) {
			data_move_byte2short(buf, wk, 0, 0, size / 2);
		}
	}

	//-----------------------------------------------------------
	// Record store: makes the save folder; no system record yet is a new store
	//-----------------------------------------------------------
	private void _initRecordStore(GameLib app)
	{
		try {
			string dir = Path.GetDirectoryName(mem_path + "savedata0");
			if (!string.IsNullOrEmpty(dir)) {
				Directory.CreateDirectory(dir);
			}
		} catch (Exception e) {
			shared_data.err_code = 1;
			return;
		}
		if (initRecordStore(app) == 0) {
			app.gamIniFlg = true;
		}
	}

	//-----------------------------------------------------------
	// Model: Resources model name into object slot idx (a blank object when missing)
	//-----------------------------------------------------------
	public void fbx_data_read(int idx, string name)
	{
		// The same model already in the slot is kept.
		if (cobj_data_obj[idx] != null && string.Compare(keep_read_fbx_name[idx], name) == 0) {
			cobj_data_del_flg[idx] = false;
			return;
		}
		if (cobj_data_obj[idx] != null) {
			UnityEngine.Object.Destroy(cobj_data_obj[idx]);
			cobj_data_obj[idx] = null;
		}

		GameObject res = Resources.Load(name) as GameObject;
		GameObject obj = null;
		if (res != null) {
			obj = UnityEngine.Object.Instantiate(res) as GameObject;
		}
		if (obj == null) {
			obj = new GameObject();
		}
		obj.name = name;

		gobj3d_tbl[idx] = res;
		cobj_data_obj[idx] = obj;
		cobj_data_del_flg[idx] = false;
		keep_read_fbx_name[idx] = name;
	}
}
