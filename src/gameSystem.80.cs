/*
 * Sets up a battle on the shared GameLib object. btl_init puts the per-battle state back to its
 * starting values: the twelve fighter slots, the four party and four enemy tables, the 4000-entry
 * damage request tables, the animation request tables and many single flags and counters. When
 * btl_retry_flg is nonzero, a few tables keep their values. btl_chr_make then fills one fighter
 * slot per call, and btl_emy_model_set picks a texture variant, loads the model and sets its
 * Animation layers. btl_init has to run first, because btl_chr_make picks its slot from counters
 * that btl_init sets to zero.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{

	//モデルサイズ[monster_model_no]
	// model size of each monster model (img number): 0 normal
	private sbyte[] btl_mon_model_size = { 0, 0, 0 };
	//テクスチャ変更モンスター[no*2]
	private short[] boss_tex_chg_monster;
	/// <summary>
	/// Read in pairs: element n*2 packs a model number in its low byte and a colour number in the
	/// next byte, and element n*2+1 is the texture value returned on a match. boss_tex_chg_monster
	/// uses the same packed key with no second value.
	/// </summary>
	private short[] kachin_tex_chg_monster;
	//立ち位置テーブル
	// screen centre {x, y} of each fighter place: 0..4 party slots, then the 3x3 enemy grid of
	// areas 5..13, repeated for the size-shifted rows 14..22, 23..31, 32..40 and 41..49
	private short[][] btl_chr_cen_pos_tbl = {
		new short[] { 64, 600 }, new short[] { 192, 600 }, new short[] { 320, 600 }, new short[] { 448, 600 }, new short[] { 576, 600 },
		new short[] { 200, 260 }, new short[] { 320, 260 }, new short[] { 440, 260 }, new short[] { 200, 350 }, new short[] { 320, 350 }, new short[] { 440, 350 }, new short[] { 200, 440 }, new short[] { 320, 440 }, new short[] { 440, 440 },
		new short[] { 200, 260 }, new short[] { 320, 260 }, new short[] { 440, 260 }, new short[] { 200, 350 }, new short[] { 320, 350 }, new short[] { 440, 350 }, new short[] { 200, 440 }, new short[] { 320, 440 }, new short[] { 440, 440 },
		new short[] { 200, 260 }, new short[] { 320, 260 }, new short[] { 440, 260 }, new short[] { 200, 350 }, new short[] { 320, 350 }, new short[] { 440, 350 }, new short[] { 200, 440 }, new short[] { 320, 440 }, new short[] { 440, 440 },
		new short[] { 200, 260 }, new short[] { 320, 260 }, new short[] { 440, 260 }, new short[] { 200, 350 }, new short[] { 320, 350 }, new short[] { 440, 350 }, new short[] { 200, 440 }, new short[] { 320, 440 }, new short[] { 440, 440 },
		new short[] { 200, 260 }, new short[] { 320, 260 }, new short[] { 440, 260 }, new short[] { 200, 350 }, new short[] { 320, 350 }, new short[] { 440, 350 }, new short[] { 200, 440 }, new short[] { 320, 440 }, new short[] { 440, 440 }
	};

	//敵アニメーションレイヤー
	// animation layer of each emy_anime_name_tbl entry
	private short[] emy_anime_layer_tbl = { 0, 1, 1, 1, 1, 1, 1, 1, 1 };
	/// <summary>
	/// Layers for emy_anime_name_tbl entries 0..21. Used only in the btl_emy_model_set branch taken
	/// when scr_hensu[317] is 999.
	/// </summary>
	private short[] emy_anime_layer_tbl2;

	/// <summary>
	/// Called once per battle before any btl_chr_make. On a retry (btl_retry_flg nonzero),
	/// takara_item_idx_kp, takara_kara_flg_kp, btl_efe_obj_id_tag, fuiuchi_flg and sensei_flg are
	/// left as they are; most other state listed here is reset.
	/// </summary>
	private void btl_init(GameLib app)
	{
		int i = 0;

		// Twelve fighter slots. btl_chr_make fills them from 0 upward, and an effect character
		// always goes into slot 11. A pattern value of -1 marks a slot with no pattern.
		for(i = 0;i < 12;i++) {
			//キャラクター情報
			app.btl_chr_ptn[i] = -1;									//画像パターン番号
			app.btl_chr_hp_max[i] = 0;								//キャラHP最大
			app.btl_chr_hp[i] = 0;										//キャラHP
			app.btl_chr_hp_write[i] = 0;								//キャラHP（描画時計算値）
			app.btl_chr_sp[i] = 0;										//キャラSP
			app.btl_chr_sp_write[i] = 0;								//キャラSP（描画時計算値）
			app.btl_chr_sp_max[i] = 0;								//キャラSP最大
			app.btl_chr_str[i] = 0;									//キャラ力
			app.btl_chr_str2[i] = 0;									//キャラ力補助
			app.btl_chr_atk2[i] = 0;									//キャラ攻撃補助
			app.btl_chr_def[i] = 0;									//キャラ守備
			app.btl_chr_def2[i] = 0;									//キャラ守備補助
			app.btl_chr_agl[i] = 0;									//キャラ速度
			app.btl_chr_agl2[i] = 0;									//キャラ速度補助
			app.btl_chr_mnd[i] = 0;									//キャラ精力
			app.btl_chr_mnd2[i] = 0;									//キャラ精力補助
			app.btl_chr_mdef[i] = 0;									//キャラ防御精力
			app.btl_chr_mdef2[i] = 0;									//キャラ防御精力補助
			app.btl_chr_str_keep[i] = 0;								//力保持用
			app.btl_chr_def_keep[i] = 0;								//守備保持用
			app.btl_chr_mnd_keep[i] = 0;								//精力保持用
			app.btl_chr_mdef_keep[i] = 0;								//防御精力保持用（未使用）
			app.btl_chr_agl_keep[i] = 0;								//速度保持用
			app.btl_chr_stat[i] = 0;									//状態異常
			app.btl_chr_size[i] = 0;									//キャラ大きさ
			app.btl_chr_area[i] = 0;									//キャラ立ち位置エリア
			app.btl_chr_pos[i] = 0;									//キャラ戦闘中位置
			// A chained assignment, so the requested next pattern and the current pattern both
			// start at -1.
			app.btl_chr_ptn_chg[i] = app.btl_chr_now_ptn[i] = -1;		//チェンジ時次パターン番号
			app.btl_chr_ptn_chg_time[i] = 0;							//チェンジ時カウンタ
			app.btl_chr_ptn_chg_idx[i] = 0;							//巻き戻し番号
			app.btl_act_que_time_cnt[i] = 0;							//行動順位時間カウンタ
			app.btl_act_que_tbl[i] = 0;								//行動順位テーブル
			app.btl_chr_turn[i] = 0;									//キャラターン数
			app.btl_ref_draw_time[i] = 0;								//プレイヤー描画座標補助
			app.btl_chr_vector[i] = 0;									//キャラ移動方向
			app.over_kill_num[i] = 0;									//オーバーキルしたか（階層数入る）
			app.renkei_atk_chr_idx[i] = 0;							//合体攻撃した味方記録
			app.btl_chr_lv[i] = 0;										//キャラレベル
			app.skl_count[i] = 0;										//攻撃時スキル発動したときUP
			app.btl_chr_ptn_chg_req[i] = -1;							//チェンジ時要求バッファNO.
			//各種フラグ
			btl_chr_clear(app, i);
			app.btl_chr_flg2[i] = 0;
			app.btl_chr_flg3[i] = 0;
			app.nor_atk_hit_flg[i] = false;
			app.nor_atk_cri_flg[i] = false;
			app.renkei_atk_hit_flg[i] = false;
			app.renkei_atk_clr_flg[i] = false;
			app.action_two_flg[i] = false;							//アクション２回フラグ（立ったままDAMAGEが来たとき２回するフラグ）
			app.btl_chr_drain_damage[i] = 0;							//キャラドレインダメージ
			// Colour multipliers of 1.0 leave the model untinted. btl_emy_model_set passes these
			// three values to g3d_col_set_chr.
			app.btl_chr_col[i, 0] = 1.0f;								//キャラ色R（通常は１）
			app.btl_chr_col[i, 1] = 1.0f;								//キャラ色G（通常は１）
			app.btl_chr_col[i, 2] = 1.0f;								//キャラ色B（通常は１）
			app.btl_up_damage[i] = 0;								//アップダメージ数
			app.madmaddo_idx[i] = 0;									//マッドマッドスキルで生き残る割合
			app.btl_chr_stat_chk[i] = 0;								//ステータスチェック用
			app.cri_per_num[i] = 0;									//攻防UP攻撃時クリティカル率保存用
			app.rerays_efe[i] = -1;									//レイズコマエフェクト再生用
			app.rerays_power[i] = 0;									//レレイズスキルはMPを消費完全回復させるため一時保持用
			app.btl_one_skill_flg[i] = 0;								//一度発動したスキルを記録用
		}
		i = 0;
		// Eight effect object handles of each kind are cleared.
		for(i = 0;i < 8;i++) {
			app.btl_efe_obj_id[i] = null;
			app.btl_efe_obj_id_ijou[i] = null;
			app.limit_efe_obj_id[i] = null;
		}

		i = 0;
		// Four party members. The lvup tables are indexed [kind][member], so the kind index 0..3
		// comes first.
		for(i = 0;i < 4;i++) {
			//プレイヤー関係
			app.lvup_cnt[0][i] = 0;								//レベルアップカウンタ買
			app.lvup_cnt[1][i] = 0;								//レベルアップカウンタ力
			app.lvup_cnt[2][i] = 0;								//レベルアップカウンタ守
			app.lvup_cnt[3][i] = 0;								//レベルアップカウンタ中

			app.lvup_ani[0][i] = 0;								//レベルアップアニメフラグ買
			app.lvup_ani[1][i] = 0;								//レベルアップアニメフラグ力
			app.lvup_ani[2][i] = 0;								//レベルアップアニメフラグ守
			app.lvup_ani[3][i] = 0;								//レベルアップアニメフラグ中

			// scr_hensu[269 + i] is also read by btl_chr_make as the member index for slot i, so
			// this copy records the formation in place when the battle starts.
			app.keep_chr_narabi[i] = (sbyte)app.scr_hensu[269 + i];		//キャラ立ち位置退避


			app.kabau_dam_draw_wait[i] = 0;							//キャラ庇い処理時かぁ～てぃ(damege描画早め用)

			app.death_dam_req_flg[i] = false;							//消えていくタイミングでDMG要求処理したらRELOADの回復正しく出来ない（2回目は表示しない処理が動く）

			app.brain_action_time[i] = 0;								//敵行動用　通常敵もテーブルはつくっておく　ちゃんと行動できるように

			app.auto_brain_hosei_chk[i] = 0;							//オートモードON用ブレインテーブル補正フラグ

			app.kabaware_chr_idx[i] = 0;								//人間の中でかばわれた人のINDEXを記録する。

			app.btl_chr_charged_flg[i] = 0;							//呪歌の集いにかかっているか

			app.btl_ply_zoku[i] = -1;									//キャラクター属性

			//アニメーションプレイヤー
			for(int x = 0;x < 24;x++) {
				app.btl_ply_animation_ply_flg[i, x] = false;
			}
		}

		//敵
		i = 0;
		// Four enemy entries. Each enemy's five skill entries start at -120.
		for(i = 0;i < 4;i++) {
			app.btl_emy_skill[i][0] = -120;
			app.btl_emy_skill[i][1] = -120;
			app.btl_emy_skill[i][2] = -120;
			app.btl_emy_skill[i][3] = -120;
			app.btl_emy_skill[i][4] = -120;
			app.btl_mst_skl_tbl_no[i] = 0;
			app.emy_req_use_item[i] = -1;								//モンスター使用アイテム

			//敵の支配された状態保持用
			app.btl_chr_death_turn[i] = 0;							//戦闘不能時ターンカウンタ保存用

			app.skill_fore_use_flg[i] = 0;

			app.tag_lock_idx[i] = -1;

			app.btl_emy_atk_tag[i] = 0;								//敵攻撃対象予約フラグ

			//宝箱クラス
			app.takara_spd[i] = 0;
			app.takara_item_idx[i] = -1;
			app.takara_kara_flg[i] = false;

			//ステータス表示写真表示用
			app.dam_bar_write_flg[i] = false;

			//ケチャクチャ消去チェック
			app.steal_end_chk[i][0] = false;
			app.steal_end_chk[i][1] = false;
			app.steal_end_chk[i][2] = false;

			//宝箱発生敵
			app.kibako_open_chr_flg[i] = false;

			app.btl_mon_name[i] = "";

			//リロード用
			app.keep_death_hp[i] = 0;

			//記録用
			app.stat_icon_draw_time[i] = 0;

			//動作記録用
			app.btl_efe_obj_id_emy[i] = null;

			// On the first entry the kept treasure tables are set to -1 and false. On a retry they
			// keep their values, except that a kept item index of 98 or 99 becomes 0.
			if(app.btl_retry_flg == 0)	//最初の一回だけ
			{
				app.takara_item_idx_kp[i] = -1;
				app.takara_kara_flg_kp[i] = false;
			}
			else				//リセットしたとき
			{
				//リセットした時リセットの宝に変更（インナーの中は条件付けて）
				if(app.takara_item_idx_kp[i] == 98 || app.takara_item_idx_kp[i] == 99) {
					app.takara_item_idx_kp[i] = 0;
				}
			}

			app.emy_chk_think_flg[i] = 0;

			app.emy_chk_think_skill[i, 0] = -1;
			app.emy_chk_think_skill[i, 1] = -1;
			app.emy_chk_think_target[i, 0, 0] = 0;
			app.emy_chk_think_target[i, 0, 1] = 0;
			app.emy_chk_think_target[i, 0, 2] = 0;
			app.emy_chk_think_target[i, 0, 3] = 0;
			app.emy_chk_think_target[i, 1, 0] = 0;
			app.emy_chk_think_target[i, 1, 1] = 0;
			app.emy_chk_think_target[i, 1, 2] = 0;
			app.emy_chk_think_target[i, 1, 3] = 0;

			app.btl_emy_toppa_lv[i] = 0;
		}

		i = 0;
		for(i = 0;i < 9;i++) {
			app.area_emy_idx_tbl[i] = -1;
		}
		i = 0;
		for(i = 0;i < 30;i++) {
			app.btbg_act_koma[i] = 0;
		}

		//PLAY記録用
		if(app.btl_retry_flg == 0) {
			// Only on the first entry; on a retry these eight handles are kept.
			i = 0;
			for(i = 0;i < 8;i++) {
				app.btl_efe_obj_id_tag[i] = null;
			}
		}

		i = 0;
		for(i = 0;i < 20;i++) {
			for(int x = 0;x < 4;x++) {
				app.btl_mon_ev_cnt[x][i] = 0;
				app.btl_mon_ev_chk[x][i] = false;
			}
		}

		get_skill_tbl_clear(app);

		// monster_dat_tbl is indexed [enemy][field]. The outer loop runs over the 22 fields and
		// the inner loop over the four enemies.
		for(int x = 0;x < 22;x++) {
			for(i = 0;i < 4;i++) {
				app.monster_dat_tbl[i][x] = 0;
			}
		}

		//ダメージ表示管理用変数初期化
		i = 0;
		// 4000 damage request entries. Columns 0, 3 and 6 start at -1 and columns 2, 4, 5 and 7 at
		// 0; column 1 is not written here. Each entry also has six digit records set to -1, -1, 0.
		// tag_set_idx_max and dam_req_idx_max are set to 0 further down.
		for(i = 0;i < 4000;i++) {
			app.req_dam_tbl[i][0] = -1;
			app.req_dam_tbl_num[i] = 0;
			app.req_dam_tbl[i][2] = 0;
			app.req_dam_tbl[i][3] = -1;
			app.req_dam_tbl[i][6] = -1;
			app.req_dam_tbl[i][4] = 0;

			app.req_dam_tbl[i][5] = 0;
			app.req_dam_tbl[i][7] = 0;

			app.btl_tag_set_tbl[i] = -1;

			for(int x = 0;x < 6;x++) {
				app.btl_dam_moji[i][x][0] = -1;
				app.btl_dam_moji[i][x][1] = -1;
				app.btl_dam_moji[i][x][2] = 0;
			}
		}

		//objアニメーション限定
		i = 0;
		// A new ObjAniReq is made for each of the 24 entries on every call. obj_idx -1 and an
		// empty animation name mark the request as unset.
		for(i = 0;i < 24;i++) {
			app.btl_obj_ani_req[i] = null;
			app.btl_obj_ani_req[i] = new ObjAniReq();
			app.btl_obj_ani_req[i].obj_idx = -1;
			app.btl_obj_ani_req[i].mode = 0;
			app.btl_obj_ani_req[i].wait = 0;
			app.btl_obj_ani_req[i].fade_time = 0.0f;
			app.btl_obj_ani_req[i].ani_name = "";

			app.obj_ani_end_req_dat[i, 0] = -1;
			app.obj_ani_end_req_dat[i, 1] = 0;
			app.obj_ani_end_req_name[i] = "";

			//アニメーション終了チェック
			app.chr_ani_end_req[i, 0] = -1;
			app.chr_ani_end_req[i, 1] = 0;
			app.chr_ani_end_req[i, 2] = 0;
		}

		i = 0;
		// The alpha, colour and scale request tables have 30 rows each, with -1 in every column;
		// the scale vectors start at zero.
		for(i = 0;i < 30;i++) {
			for(int x = 0;x < 5;x++) {
				app.btl_chr_alpha_req[i, x] = -1;
			}
		}

		i = 0;
		for(i = 0;i < 30;i++) {
			for(int x = 0;x < 7;x++) {
				app.btl_chr_color_req[i, x] = -1;
			}
		}

		i = 0;
		for(i = 0;i < 30;i++) {
			for(int x = 0;x < 6;x++) {
				app.btl_chr_scale_req[i, x] = -1;
			}
		}

		i = 0;
		for(i = 0;i < 30;i++) {
			for(int x = 0;x < 4;x++) {
				app.btl_chr_scale_req2[i, x] = -1;
			}
		}

		i = 0;
		for(i = 0;i < 30;i++) {
			for(int x = 0;x < 2;x++) {
				app.btl_chr_scale_req2f[i, x] = Vector3.zero;
			}
		}

		//2D介入要求エフェクト
		i = 0;
		// Ten 2D effect request rows. The first three columns are -1 and the fourth is 0.
		for(i = 0;i < 10;i++) {
			app.draw_2d_req_efe_tbl[i][0] = -1;
			app.draw_2d_req_efe_tbl[i][1] = -1;
			app.draw_2d_req_efe_tbl[i][2] = -1;
			app.draw_2d_req_efe_tbl[i][3] = 0;

		}

		//移動前に記録しておいてターンで移動した時に再度位置修正するためのテーブル（MOV_ROL前に
		mov_rol_req_reset(app);

		//戦闘中ログ
		btl_msg_log_clear(app);

		//EFEフラグ初期化
		efe_all_reset(0, 0);

		//SE要求テーブル
		app.req_sound[0] = -1;
		app.req_sound[1] = 0;

		// btl_chr_make raises these counts and uses btl_chr_max as the next free slot, so they
		// must be zero before the first fighter is made.
		app.btl_ply_max = 0;
		app.btl_emy_max = 0;
		app.btl_chr_max = 0;
		app.btl_mst_max = 0;
		app.btl_chr_death = 0;		//全滅
		app.btl_ply_death = 0;		//プレイヤー全滅用

		app.btlemyTime = 0;			//敵ドット抜けタイマー
		app.btlaniTime = 0;			//aniメーション待ち時間
		app.btldeathTime = 0;		//降りてくる時間
		app.btl_moji_flg = 0;
		// Starts at 1, not 0.
		app.btl_act_stn_time = 1;	//行動前タイム

		app.btl_damage_point = 0;	//ダメージポイント

		app.forward_cnt = 0;		//攻撃ビーム前段階カウンタ
		app.back_cnt = 0;			//攻撃ビーム後段階カウンタ

		app.other_flg = 0;
		app.Attack_Target = 0;		//攻撃対象
		app.get_item_cnt = 0;		//落したアイテムのカウンタ
		app.efe_draw_flg = 0;		//エフェクトのDRAWフラグ
		app.battle_efe_idx = -1;	//エフェクトのインデックス
		app.moji_time = 0;			//文字の表示時間
		app.dam_ani_time = 0;		//ダメージのアニメーション時間

		//ループゲームリザルト経験値アップ
		app.loop_exp_point = 0;

		app.rare_percentage_up = 0;
		app.drop_percentage_up = 0;
		shared_data.alpha_mode = 0;

		//モンスターのダメージの表示する場所
		app.dam_draw_position = 0;

		//反射処理をした数
		app.reflect_cnt = 0;
		app.reflect_cnt_keep = 0;

		//戦闘結果
		app.btl_get_hunter_exp = 0;
		app.btl_get_exp = 0;
		app.btl_get_gold = 0;
		app.btl_get_skill_point = 0;
		app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus = 0;

		app.keep_get_sp = 0;

		//スキルコンボ
		app.skl_combo_num = 0;
		app.skl_combo_draw_num = app.skl_combo_draw_num_sub = 0;

		//ダブル攻撃同時殺害
		app.double_atk_death_time = -1;

		// The damage rate starts at 1 rather than 0.
		app.atk_dam_late = 1;

		//リザルトウエイト（超え再生時に表示）
		app.result_wait = 0;
		app.get_item_wait = 0;

		//プレイヤーの味方全行動記録用
		app.btl_all_trun = 0;

		//使用属性数
		app.use_zoku_max = 0;

		//攻撃時のカメラ補正
		shared_data.btl_scr_ofs_x = 0;
		shared_data.btl_scr_ofs_spd = 0;
		shared_data.btl_scr_ofs_x_sub = 0;

		//超越スキル覚えた時見せるフラグ
		app.btl_scr_mode = 0;

		//BGMのウエイト
		app.keep_bgm_wait = 0;

		//超越スキルが入るようになった装備記録
		app.get_bskill_num = -1;

		app.tag_set_idx_max = app.dam_req_idx_max = 0;

		// Starts at 100.
		app.draw_req_alpha = 100;

		app.skl_combo_draw_num_max = 0;

		app.result_phase = 0;

		app.takara_op_ani_wait = 0;
		app.takara_op_end = false;

		app.btl_menu_flg = false;
		app.btl_esc_flg = false;
		app.btl_all_esc_flg = false;
		app.btl_end_flg = false;
		app.ncall_flg = false;

		shared_data.back_shake = 0;

		app.attack_hit_flg = false;	//攻撃が当たっているか
		app.draw_dam_num_chk = false;
		app.battle_flg = true;			//バトルルーチンを回すか
		app.btl_auto_flg = app.btl_auto_flg_keep = false;		//オートモードのフラグ
		app.battle_end_flg = false;		//バトル終了フラグ
		shared_data.now_effect_draw_flg = 0;	    //現在描画中のエフェクトのフラグ
		app.chr_move_flg = false;			//キャラが移動したか
		app.flash_req_flg = false;			//キャラのフラッシュ要求
		app.btl_ranaway_flg = false;		//逃げた時のフラグ
		app.btl_auto_flg_chg_chk_flg = false;	//オートモードのテーブルを編成入れ替え時の反映をするか∥char入れ替え　Autoモードをはじめから使っているとき
		app.kaiwa_flg = false;			//会話中かどうか
		app.auto_moji_non_kasoku_flg = false; //会話中かどうか

		// On a retry these two flags keep their values.
		if(app.btl_retry_flg == 0) {
			app.fuiuchi_flg = app.sensei_flg = false;	//不意打ちのフラグ
		}

		app.kakuri_chk_flg = false;		//攻防一体状態
		app.act_chr_flg = false;			//誰か動いているか
		app.btl_result_flg = false;		//リザルト表示したか
		app.res_bonus_end_flg = false;		//ボーナス文字列最後かどうか
		app.btl_skl_msg_flg = false;		//スキル説明表示それとも説明重ね合わせ表示
		app.bcombo_ply_flg = false;		//Bコンボコマンドの音の制御フラグ
		app.hoshoku_flg = false;			//補食いれました
		app.repeat_flg = false;			//繰り返し攻撃
		app.repeat_end_flg = false;		//繰り返し攻撃終わったよ

		app.zenmetu_flg = false;			//全滅した
		app.skill_eisyou_flg = false;		//スキル詠唱が始まる
		app.dam_ref_cnt = 0;				//ダメージ表示カウント
		app.auto_lock_flg = false;		//ターゲットロックしていい？

		app.skill_dam_up_flg = false;		//ダメージ増加スキル使用
		app.atk_critical_flg = false;		//クリティカルフラグ

		//制限関係フラグ
		app.btl_turn_cnt = 0;				//戦闘終わるターン数
		app.command_ini_wait_time = 0;		//味方敵選択後行動を選択するまでの時間

		app.btl_act_chr_idx = -1;			//プレイヤーの行動キャラ記録用

		app.ncall_idx = 0;					//ncall呼んでいいか生きている人が0になったら呼ばない

		app.btl_counter_use_idx = -1;		//返事スキル使用用

		app.btl_emy_sum_damage = 0;		//敵全体でプレイヤーに与えたダメージ

		app.btl_skill_idx_bak = -1;	//プレイヤー攻撃記録バックアップ（スイッチ待ち中に記録が消える資格処理の修正）

		app.btl_exp_up_flg = app.btl_exp_up_flg2 = false;		//戦闘経験値アップ（アイテム取得用）
		app.btl_gold_up_flg = app.btl_gold_up_flg2 = false;	//所持金アップ（アイテム取得用）
		app.btl_sp_up_flg = app.btl_sp_up_flg2 = false;		//sp（assistです）アップ（アイテム取得用）

		app.btl_emy_efe_idx = -1;												//敵のエフェクト
		app.emy_draw_add_cnt = 0;

		app.ambient_light_chg_tim = 0;											//超え再生時にアンビエントライトチェンジ処理に時間を入れるため
		app.skl_effect_on = false;												//LIMITスキルフラグ
		app.boss_cam_flg = false;												//ボスカメラフラグ
		app.bcombo_num_idx = 0;												//全体攻撃ダメージ数用でランダムを早い段階で出した
		app.btl_shouhi_agp_num = 0;

		app.b_menu_act_time = app.b_menu_act_time_now = 0;	//戦闘stdでボスがメニュー表示是非を決めるもの
		GSYS.emy_tex_png_flg = false;											//BOSSテクスチャPNG化

		app.effect_set_flg = false;

		app.stan_button_draw_time = 0;											// SPアイテム取得

		app.btl_total_dam = 0;
		app.btl_toppa_klv = 0;
		app.btl_toppa_klv_max_flg = false;
		app.btl_get_kp = 0;
		app.draw_stat_str_chg_tim = 0;
		app.emy_draw_stat_str_chg_tim = 0;

		app.btl_high_total_dam2 = app.btl_total_dam2 = 0;
		app.voice_req_dat = -1;
		app.voice_req_wait = 0;
		app.auto_chg_wait = 0;
		app.rupi_dam_goukei = 0;

		app.moshasu_chr_idx = -1;
		app.com_set_selUse = -1;
		app.com_set_area_check = -1;

		app.chr_hanten_reset_flg = false;
		app.stan_moji_draw_flg = false;
		app.stan_button_draw_flg = false;

		app.non_tex_load_flg = false;

		app.battle_kyousei_end_flg = false;
		app.resist_flg = false;
		app.ijyou_fuyo_flg = false;

		app.non_escape_flg = false;
		app.stat_msg_set = false;

		app.eizoku_doku_flg = app.eizoku_doku_msg_flg = false;
		app.eizoku_virus_flg = app.eizoku_virus_msg_flg = false;
		app.eizoku_taida_flg = app.eizoku_taida_msg_flg = false;
		app.eizoku_hirou_flg = app.eizoku_hirou_msg_flg = false;

		app.kiri_msg_draw_flg = false;

		app.llboss_death_flg = false;
		
		app.btl_tw_flg_set = false;
		app.btl_shokai_chart_flg = false;

		app.exp_up_item_use = app.exp_up_item_use2 = false;
		app.sp_up_item_use = app.sp_up_item_use2 = false;
		app.gold_up_item_use = app.gold_up_item_use2 = false;

		// 65535 * 100 = 6553500, which fits in an int.
		app.taihou_hit_per = 65535 * 100;

		// Cleared up to the table's own Length, so this works for any size. The cursor then starts
		// at 5.
		for(i = 0;i < app.pre_action_chk_tbl.Length;i++) {
			app.pre_action_chk_tbl[i] = 0;
		}
		app.pre_action_csr = 5;
		app.taihou_csr_flg = 0;
		app.taihou_action_flg = 0;

		app.turn_through_chr = app.active_copy_chr = -1;

		for(i = 0;i < 5;i++) {
			app.taihou_zoku_lv_tbl[i] = 0;
		}

		app.taihou_bonus_gold = app.taihou_bonus_exp = app.taihou_bonus_nor_drop = app.taihou_bonus_rare_drop = 0;

		app.tougijyou_next_flg = 0;
		app.ply_escape_flg = false;

		app.btl_pha_end_action_flg = 0;

		app.btl_admob_flg = 0;

		app.taihou_enable_flg = 0;
		// Four capture entries: the index is -1 and the three correction values are 0.
		for(i = 0;i < 4;i++) {
			app.btl_emy_hokaku_idx_tbl[i] = -1;

			app.btl_emy_hokaku_per_hosei[i] = 0;
			app.btl_emy_hokaku_per_hosei2[i] = 0;
			app.btl_emy_hokaku_gage_hosei[i] = 0;

		}
		app.btl_emy_hokaku_idx_tbl_idx = 0;
		app.have_hokaku_tbl_idx = -1;

		app.taihou_active_flg = 0;

		app.taihou_slot_csr = app.taihou_slot_csr_start = 0;

		app.btl_mission_flg = 0;

		app.btl_metal_bonus = 0;

		app.btl_skill_use_item = 0;

		app.btl_lv_up_max_flg = 0;

		app.btl_dam_kabau_chr = -1;

	}//BTL_init

	/*
	======================================
	戦闘時データ更新
	======================================
	*/

	private void btl_chr_make(GameLib app, int chr_flg, int hpmax, int hp, int spmax, int sp, int str, int str2, int def, int vit, int mnd, int mdef, int agl, int img, int ptn, int stat, int size, int area, int lv, int flg)
	{

		//chr_flg＝0プレイヤー１敵
		int i = 0;
		// Fills one fighter slot. chr_flg 0 is a party member, 1 an enemy and 2 an effect
		// character. Stats are clamped, img is split into model and colour numbers, the model is
		// loaded, and the screen points are taken from btl_chr_cen_pos_tbl by area.
		int ii = 0;
		int area2 = area;

		int mon_flg = 0;


		//リソースのmake
		i = app.btl_chr_max;

		// The slot is btl_chr_max for party members and enemies, and always 11 for chr_flg 2.
		// btl_emy_model_set turns a slot into an enemy index as idx - btl_ply_max. That gives 0
		// for the first enemy only when every party member was made before it; for example, with 3
		// party members the first enemy is slot 3, which maps to index 0 and object 9.
		if(chr_flg == 0) {
			app.btl_ply_max++;
		}
		else if(chr_flg == 1) {
			app.btl_emy_max++;
		}
		else if(chr_flg == 2) {	//エフェクトキャラ
			i = 11;
		}

		// Values of zero or below become 1, so later divisions and products never see 0. def is
		// raised only when it is exactly 0, so a negative def is kept.
		if(agl <= 0) agl = 1;
		if(str <= 0) str = 1;
		if(def == 0) def = 1;
		if(vit <= 0) vit = 1;
		if(mnd <= 0) mnd = 1;
		if(mdef <= 0) mdef = 1;

		// The upper limit of 32000 keeps the (short) casts below from wrapping.
		if(agl >= 32000) agl = 32000;
		if(str >= 32000) str = 32000;
		if(def >= 32000) def = 32000;
		if(vit >= 32000) vit = 32000;
		if(mnd >= 32000) mnd = 32000;
		if(mdef >= 32000) mdef = 32000;

		// HP is capped at 99999999; max SP and SP at 32000.
		if(hpmax >= 99999999) hpmax = 99999999;
		if(hp >= 99999999) hp = 99999999;
		if(spmax >= 32000) spmax = 32000;
		if(sp >= 32000) sp = 32000;

		app.btl_chr_ptn[i] = ptn;
		app.btl_chr_hp_max[i] = hpmax;
		app.btl_chr_hp[i] = hp;
		app.btl_chr_hp_write[i] = hp;
		app.btl_chr_sp_max[i] = spmax;
		app.btl_chr_sp[i] = sp;
		app.btl_chr_sp_write[i] = sp;
		app.btl_chr_str[i] = (short)str;
		app.btl_chr_str2[i] = (short)str2;
		app.btl_chr_def[i] = (short)def;
		app.btl_chr_vit[i] = (short)vit;
		app.btl_chr_mnd[i] = (short)mnd;
		app.btl_chr_mdef[i] = (short)mdef;

		app.btl_chr_agl[i] = (short)agl;
		// The keep copies hold the clamped base stats as they were when the fighter was made.
		app.btl_chr_str_keep[i] = app.btl_chr_str[i];
		app.btl_chr_def_keep[i] = app.btl_chr_def[i];
		app.btl_chr_mnd_keep[i] = app.btl_chr_mnd[i];
		app.btl_chr_mdef_keep[i] = app.btl_chr_mdef[i];
		app.btl_chr_agl_keep[i] = app.btl_chr_agl[i];

		app.btl_chr_size[i] = (short)size;
		app.btl_chr_area[i] = (short)area;
		app.btl_chr_lv[i] = (sbyte)lv;

		btl_chr_clear(app, i);
		// Only the low 16 bits of stat are stored.
		app.btl_chr_stat[i] = (stat & 0xFFFF);

		// Party members only. Each of four status bits starts a counter through stat_counter_set,
		// and the counter is then replaced with a saved value at a fixed base + scr_hensu[269 +
		// i], the member index for this slot. Bit 0x4000 also sets bit 0x4 in btl_chr_flg2.
		if(chr_flg == 0) {
			//カウンターがだせるなら出す
			if((app.btl_chr_stat[i] & SYS_KEY_BUTTON_OFF) != 0) {
				stat_counter_set(app, i, 1, 5, 8);
				app.btl_chr_stat_counter[i][1] = (sbyte)app.scr_hensu[832 + app.scr_hensu[269 + i]];
			}
			if((app.btl_chr_stat[i] & SYS_KEY_BUTTON_MOVE_END) != 0) {
				stat_counter_set(app, i, 2, 5, 8);
				app.btl_chr_stat_counter[i][2] = (sbyte)app.scr_hensu[824 + app.scr_hensu[269 + i]];
			}
			if((app.btl_chr_stat[i] & 0x8000) != 0) {
				stat_counter_set(app, i, 38, 5, 8);
				app.btl_chr_stat_counter[i][38] = (sbyte)app.scr_hensu[1021 + app.scr_hensu[269 + i]];
			}
			if((app.btl_chr_stat[i] & 0x4000) != 0) {
				app.btl_chr_flg2[i] |= 0x00000004;
				stat_counter_set(app, i, 31, 5, 5);
				app.btl_chr_stat_counter[i][31] = (sbyte)app.scr_hensu[1029 + app.scr_hensu[269 + i]];
			}
		}

		// img packs the model in its low byte and the colour in bits 8..15. img 0x0205 gives model
		// 5, colour 2. A negative img gives model -1; because the shift keeps the sign, img -1
		// gives colour 255.
		app.btl_chr_img_no[i] = (short)(img < 0 ? -1 : (img & 0xFF));	//モデルチェンジ記入箇所
		app.btl_chr_col_no[i] = (short)((img >> 8) & 0xFF);							//モデルチェンジ記入箇所

		// A negative img is stored as the image index and no model is loaded. Otherwise loading
		// happens only while btl_short_cut_num is below 16, and the pattern becomes 728 + (index -
		// 23), so index 23 gives pattern 728.
		if(img < 0) app.btl_chr_img_idx[i] = (short)img;
		else if(app.btl_short_cut_num < 16) {
			app.btl_chr_img_idx[i] = btl_chr_img_set(app, img, 0, i);
			app.btl_chr_ptn[i] = 728 + ((int)app.btl_chr_img_idx[i] - 23);

			//敵キャラのモデル割り当て箇所
			btl_emy_model_set(app, i, area, flg);
		}

		area = area2;

		//DRAW座標登録
		//Y座標はここから記録する
		//X座標は立ち位置で

		if(chr_flg == 1) {
			//敵の場合は足の位置を記録　落ちてくるのをかっこよくしたいから
			app.btl_chr_width[i] = 64;					//左右の幅を記録しておく・・・倍速表示で当たり判定１／２になるのとタッチしやすいようにモンスター専用

			// Enemies get a 64 x 46 box. The box is used below for the foot and top positions.
			app.btl_chr_height[i] = 46;					//上DIRの高さ
			app.btl_chr_pos_ofsz[i] = 0;				//座標0合わせ

			//主に・・・・動物
			if(btl_mon_model_size[app.btl_chr_img_no[i]] == 1 || btl_mon_model_size[app.btl_chr_img_no[i]] == 3) {
				// The model size moves the area into a later block of the position table: size 1
				// or 3 moves area 5 to 14, sizes 2, 4 and 6 move it to 23, and size 8 moves it to
				// 41. With the table's current values (all 0) none of these branches match, and
				// the later blocks repeat the same coordinates as areas 5..13 in any case.
				area = area - 5 + 14;	//1
			}
			//主に・・・・アラクネ
			else if(btl_mon_model_size[app.btl_chr_img_no[i]] == 4 || btl_mon_model_size[app.btl_chr_img_no[i]] == 6 || btl_mon_model_size[app.btl_chr_img_no[i]] == 2) {
				area = area - 5 + 23;	//1
			}
			//口裂け
			else if(btl_mon_model_size[app.btl_chr_img_no[i]] == 8) {
				area = area - 5 + 41;	//1
			}
		}
		else {
			// Party members and effect characters get a 50 x 68 box. Party members also read a
			// saved value from scr_hensu[800 + member index].
			app.btl_chr_width[i] = 50;					//左右の幅を記録しておく・・・倍速表示で当たり判定１／２になるのとタッチしやすいようにモンスター専用
			app.btl_chr_height[i] = 68;					//上DIRの高さ
			app.btl_chr_pos_ofsz[i] = 0;				//座標0合わせ

			if(chr_flg == 0) {
				app.btl_chr_bp_write[i] = app.scr_hensu[800 + app.scr_hensu[269 + i]];
			}
		}

		if(chr_flg == 0) {
			//プレイヤーは胴体中心で
			app.btl_chr_down_x[i] = btl_chr_cen_pos_tbl[area][0];
			app.btl_chr_down_y[i] = (short)(btl_chr_cen_pos_tbl[area][1] + (app.btl_chr_height[i] >> 1));
			app.btl_chr_cen_x[i] = btl_chr_cen_pos_tbl[area][0];
			app.btl_chr_cen_y[i] = btl_chr_cen_pos_tbl[area][1];
		}
		else if(chr_flg == 1) {
			//										モデルの大きさで基準ずらす
			app.btl_chr_down_x[i] = btl_chr_cen_pos_tbl[area][0];
			// The half height is scaled by emy_draw_rate_get as a percentage. For area 5, half
			// height 23: at 100 the foot is at 283 and the top at 237; at 200 they are at 306 and
			// 214. Effect characters get no position here.
			app.btl_chr_down_y[i] = (short)(btl_chr_cen_pos_tbl[area][1] + (app.btl_chr_height[i] >> 1) * emy_draw_rate_get(app, i) / 100);
			app.btl_chr_top_y[i] = (short)(btl_chr_cen_pos_tbl[area][1] - (app.btl_chr_height[i] >> 1) * emy_draw_rate_get(app, i) / 100);
			//敵体の中心
			app.btl_chr_cen_x[i] = btl_chr_cen_pos_tbl[area][0];
			app.btl_chr_cen_y[i] = btl_chr_cen_pos_tbl[area][1];
		}

		// An effect character does not use up a slot, so the next fighter still goes into
		// btl_chr_max, and slot 11 is simply written again.
		if(chr_flg != 2) {
			app.btl_chr_max++;
		}
	}

	/// <summary>
	/// Checks every packed key in boss_tex_chg_monster. A negative key counts as model -1. Returns
	/// 1 at the first key matching both model and colour, and 0 if none matches.
	/// </summary>
	private int btl_boss_tex_chg_emy_chk(GameLib app, int img_no, int col_no)
	{
		int n;
		int i_no, c_no, num;
		int ret = 0;
		for(num = boss_tex_chg_monster.Length, n = 0;n < num;n++) {
			//テクスチャ変更モンスター群から回す
			i_no = (boss_tex_chg_monster[n] < 0 ? -1 : boss_tex_chg_monster[n] & 0xFF);						//モデルチェンジ記入箇所
			c_no = (boss_tex_chg_monster[n] >> 8) & 0xFF;														//モデルチェンジ記入箇所

			if(i_no == img_no && c_no == col_no) {
				ret = 1;
				break;;
			}
		}
		return ret;
	}

	/// <summary>
	/// Checks Length / 2 pairs, so a trailing odd element is never read. Returns the second value
	/// of the first matching pair, or 0 if none matches. A stored value of 0 therefore looks the
	/// same as no match, and the caller falls back to 27.
	/// </summary>
	private int btl_kachin_tex_chg_emy_chk(GameLib app, int img_no, int col_no)
	{
		int n;
		int i_no, c_no, num;
		int ret = 0;
		for(num = kachin_tex_chg_monster.Length / 2, n = 0;n < num;n++) {
			//テクスチャ変更モンスター群から回す
			i_no = (kachin_tex_chg_monster[n * 2] < 0 ? -1 : kachin_tex_chg_monster[n * 2] & 0xFF);						//モデルチェンジ記入箇所
			c_no = (kachin_tex_chg_monster[n * 2] >> 8) & 0xFF;														//モデルチェンジ記入箇所

			if(i_no == img_no && c_no == col_no) {
				ret = kachin_tex_chg_monster[n * 2 + 1];
				break;;
			}
		}
		return ret;
	}

	/// <summary>
	/// The texture is chosen in this order: flg2 bit 0x08000000 uses the kachin value, or 27;
	/// otherwise bit 0x00400000 together with a boss match resets the tint to white and uses 28;
	/// otherwise the fighter's own colour number is used. area - 5 maps areas 5..13 to 0..8.
	/// btl_chr_make calls this before it applies its model-size shift, so area is unshifted here.
	/// </summary>
	private void btl_emy_model_set(GameLib app, int idx, int area, int flg)
	{
		int num;
		//一部モンスターのテクスチャチェンジ兼地獄用
		if((app.btl_chr_flg2[idx] & 0x08000000) != 0) {
			int ret = btl_kachin_tex_chg_emy_chk(app, app.btl_chr_img_no[idx], app.btl_chr_col_no[idx]);
			if(ret != 0) {
				//スペシャルボックスの時テクスチャを変更する処理
				btl_mon_fbx_road(app, app.btl_chr_img_no[idx], ret,
				(idx - app.btl_ply_max),
				area - 5);		//モデル登録チェック
			}
			else {
				//スペシャルボックスの時テクスチャを変更する処理
				//通常のフヨウ３キャラ
				btl_mon_fbx_road(app, app.btl_chr_img_no[idx], 27,
				(idx - app.btl_ply_max),
				area - 5);		//モデル登録チェック
			}
		}
		else if((app.btl_chr_flg2[idx] & 0x00400000) != 0 && btl_boss_tex_chg_emy_chk(app, app.btl_chr_img_no[idx], app.btl_chr_col_no[idx]) != 0) {
			app.btl_chr_col[idx, 0] = 1.0f;								//キャラ色R（通常は１）
			app.btl_chr_col[idx, 1] = 1.0f;								//キャラ色G（通常は１）
			app.btl_chr_col[idx, 2] = 1.0f;								//キャラ色B（通常は１）

			btl_mon_fbx_road(app, app.btl_chr_img_no[idx], 28,
			(idx - app.btl_ply_max),
			area - 5);		//モデル登録チェック
		}
		else {
			btl_mon_fbx_road(app, app.btl_chr_img_no[idx], app.btl_chr_col_no[idx],
			(idx - app.btl_ply_max),
			area - 5);		//モデル登録チェック
		}
		// Applies the slot's colour triple with alpha 1.0.
		g3d_col_set_chr(app, idx, app.btl_chr_col[idx, 0], app.btl_chr_col[idx, 1], app.btl_chr_col[idx, 2], 1.0f, 0);

		// The enemy's object is cobj_data_obj[9 + enemy index]. Automatic play is turned off and
		// clip 0 is stopped, so the layers can be set before the clip is started below.
		if(GSYS.cobj_data_obj[9 + (idx - app.btl_ply_max)] != null) {
			GSYS.cobj_data_obj[9 + (idx - app.btl_ply_max)].GetComponent<Animation>().playAutomatically = false;
			GSYS.cobj_data_obj[9 + (idx - app.btl_ply_max)].GetComponent<Animation>().Stop(anime_name_tbl[0]);
		}

		if(GSYS.cobj_data_obj[9 + (idx - app.btl_ply_max)] != null) {
			//レイヤーのせっと
			//特殊敵
			if(app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999) {
				for(num = 0;num < 22;num++) {
					GSYS.cobj_data_obj[9 + (idx - app.btl_ply_max)].GetComponent<Animation>()[emy_anime_name_tbl[num]].layer = (int)emy_anime_layer_tbl2[num];
				}
			}
			else {
				for(num = 0;num < 2;num++) {
					GSYS.cobj_data_obj[9 + (idx - app.btl_ply_max)].GetComponent<Animation>()[emy_anime_name_tbl[num]].layer = (int)emy_anime_layer_tbl[num];
				}
			}

			//弱点アニメーション登録
			//石化弱点アニメ登録
			if((flg & 0x4100) != 0) {
				GSYS.cobj_data_obj[9 + (idx - app.btl_ply_max)].GetComponent<Animation>()[emy_anime_name_tbl[2]].layer = (int)emy_anime_layer_tbl[1];
				GSYS.cobj_data_obj[9 + (idx - app.btl_ply_max)].GetComponent<Animation>()[emy_anime_name_tbl[3]].layer = (int)emy_anime_layer_tbl[1];
			}
		}

		// Clip 0 is started last, after every layer has been set.
		if(GSYS.cobj_data_obj[9 + (idx - app.btl_ply_max)] != null) {
			//再生
			GSYS.cobj_data_obj[9 + (idx - app.btl_ply_max)].GetComponent<Animation>().Play(emy_anime_name_tbl[0]);
		}
	}
}
