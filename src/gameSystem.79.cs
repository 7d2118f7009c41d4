/*
 * Draws the battle screen's interactive overlays and advances the battle message timer, reading
 * and updating the shared GameLib battle state each frame. btl_cock_draw draws the two command
 * rows, then whichever panel the battle phase calls for (flee confirmation, ally targets or enemy
 * targets), then the auto-off button and the mission banner. Each enabled window also registers a
 * touch region through sys_key_req, so what can be pressed follows the same enabled and disabled
 * rules as the drawing. The tables below supply mission text, reward values and skill names,
 * indexed by the mission fields held in app. btl_moji_disp draws and updates the message log,
 * counts down the on-screen text time and clears the message flags when it runs out.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Diagnostics;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

public partial class gameSystem
{

/// <summary>
/// Mission reward values, indexed [btl_mission_type][sub index]. Rows differ in length: the last
/// row has five entries and the others four.
/// </summary>
int[][] btl_mission_point = new int[][] {
    new int[] {5, 3, 4, 10}, 
    new int[] {9, 7, 9, 11}, 
    new int[] {10, 12, 11, 19}, 
    new int[] {16, 14, 12, 20}, 
    new int[] {18, 12, 11, 30}, 
    new int[] {23, 20, 16, 32, 23}
};


/// <summary>
/// Touch key ids for the three slots of each command row, indexed [row][slot j]. The drawing loops
/// read only the first three entries of each row.
/// </summary>
int[][]	b_key_tbl	= new int[][] {
    new int[] {40, 41, 42}, 
    new int[] {43, 44, 45, 3}
};

/// <summary>
/// Enemy area numbers checked by the enemy target panel, one per slot. Each area also sets that
/// slot's key id as KEY_DIR_5 + (area - 5), giving offsets 0, 2, 4 and 6.
/// </summary>
int[] b_chk_area = new int[] {5, 7, 9, 11};

/// <summary>
/// Japanese mission text templates, indexed [mission type][sub index]. Placeholders are filled by
/// string.Format in btl_cock_draw, and only for the mission types it handles there.
/// </summary>
string[][] btl_mission_str = new string[][] {
    new string[] {"勝利するまでに\\n指定回数を超えないで下さい。"}, 
    new string[] {"{0}回行動と防御を\\n繰り返しながら戦闘に勝利してください。", "{0}以内に２回攻撃コマンドを\\n行い戦闘に勝利してください。", "{0}以内に行動コマンドを４回\\n発行して戦闘に勝利してください。"}, 
    new string[] {"{0}以内にヒノキの棒の\\n行動コマンドを{1}回発行して\\n戦闘に勝利してください。", "{0}以内に自分でマックスまで\\nパワーアップを行い\\n戦闘に勝利してください。", "{0}以内に自分以外にデバフを行い\\n戦闘に勝利してください。"}, 
    new string[] {"{0}以内にスキル「{1}{2}」を\\n行動コマンドで\\n{3}回発行して戦闘に勝利してください。", "{0}以内にスキル「デュアル{1}{2}」を行動コマンドで{3}回発行して戦闘に勝利してください。", "{0}以内にスキル「{1}」を\\n一回発行して戦闘に勝利してください。", "{0}以内に自分で\\n２つ以上パワーアップを行い\\n戦闘に勝利してください。"}, 
    new string[] {"{0}以内に\\n{1}のステータスコマンドを\\n行い戦闘に勝利してください。", "{0}以内に\\n{1}のスキル「{2}」を3回\\n使用し戦闘に勝利してください。", "{0}以内に\\n{1}で２つ以上パワーアップを\\n行い戦闘に勝利してください。"}, 
    new string[] {"{0}以内に1度もダメージを受けずに\\n行動コマンドを4回発行して戦闘に勝利してください", "{0}以内に\\n5人にパワーアップを行い戦闘に\\n勝利してください(防御を除く)"}
};

/// <summary>
/// English mission templates, indexed the same way as btl_mission_str. Row 4 has one more entry
/// than its Japanese counterpart.
/// </summary>
string[][] e_btl_mission_str = new string[][] {
    new string[] {"Without exceeding the\nset Turns, win the battle."}, 
    new string[] {"Win the battle, while alternating\nbetween {0} Turns of actions\nand Guarding.", "Win the battle, using 2 rounds of\nattacks within {0} Turns.", "Win the battle, issuing a total of 4 Turns of\nactions within the first {0} Turns."}, 
    new string[] {"Win the battle, issuing {1} commands\nfor the “Cypress Rod” within the first {0}\nTurns.", "Win the battle, using “Power Boosts” on\nyourself to their maximum strength within the\nfirst {0} Turns.", "Win the battle by using debilitating skills on\nyour foes by the end of {0} Turns."}, 
    new string[] {"Win the battle by issuing 3 commands\nto use the skill “{1}{2}” within the first\n{0} Turns.", "Win the battle by issuing 3 commands to use the skill “Twin {1}{2}” within the first {0} Turns.", "Win the battle by issuing the command to use\nthe skill “{1}” within the first {0} Turns.", "Win the battle, using 2 or more “Power\nBoosts” on yourself within {0} Turns."}, 
    new string[] {"Win the battle, using the Status command\non “{1}” within {0} Turns.", "Win the battle, using the skill “{2}”\nwith “{1}” 3 times within {0} Turns.", "Win the battle, using 2 or more “Power\nBoosts” on yourself within {0} Turns.", ""}, 
    new string[] {"Within {0} Turns, win the battle, issuing a total\nof 4 actions, without anybody suffering\nany damage at all.", "Within {0} Turns, win the battle, using “Power\nBoosts” on all 5 members of your party (and\nexcluding “Guarding”)."}
};

	/// <summary>
	/// Japanese skill names. btl_cock_draw indexes this table with btl_mission_jyoken_tbl[0] to
	/// fill type 4, sub type 3 mission text.
	/// </summary>
	private static readonly string[] skill_name_tbl = new string[] {
		"スイング", "ランダムライン", "デルタアタック", "Ｔアタック", "弱攻撃", 
		"一発くらわす", "一発豪快に", "カール兄弟", "ブラッシング", "ノーマルタワー", 
		"全体ステ(攻)", "全体ステ(守)", "デバフ準備", "スピードテラ", "テラ準備", 
		"ねこ準備", "ひっく準備", "ひっくスコール", "ブラインドピンク", "ブラインドブルー", 
		"ブラインドグリーン", "ブラインドイエロー", "ティシュー掃討", "開眼テラ", "ブラインドホワイト", 
		"あばれぎつね潰し", "デバフギャラクシー", "デバフ＆オール", "佐々木そまなぼやの法術", "えの兄弟のbv", 
		"ブラインドレッドカップ", "もんじぃえーじぇんとスキル２", "じれったいじらし", "兄弟の集合知ラッシュ", "ターボライオット", 
		"ねこずにゃ＝バハムート", "ガチャ?F", "ブラッシング'", "ひっくデュアルスコール", "ブラインド君ホワイト2", "手裏剣投げ", 
		"ライオット…なの！？", "アクエリアス", "ブラインドＤＤＭ", "フラワーシャワー", "光を持つもの", "埋めなの", 
		"フォトンクランチ", "バッファローシングリ", "スコール", "デュアルスコール", "イリュージョン", "ヒノキの棒武器スキル", 
		"頓知", "なの粒子", "ソフトクリーム", "ハムスターブレイク", "人形コウタ", "ヤマトタケル・魂", 
		"尻叩き", "ホワイトペッパー", "チキンパンチ", "萌暴走", "雪だるま", "ラシックセイバー", 
		"一刀撃破", "猫背", "猫閃呼弾破", "Ｈアタック", "Ｆアタック", 
		"全体ステ(攻)2", "全体ステ(守)2", "デバフ＆オール2", "カムイ兄弟", "道化絶命", 
		"Ｒアタック", "Ｃアタック", "エアーアタック", "値切り成功", "全体ライン", 
		"こないだのワイ", "ビームトンファー", "ジャンプ", "Ｍバスター", "こない先輩のおごりや…", 
		"ソロアタック", "カスガトンファー", "１P2Pdeダッキー", "貫通撃", "横薙一閃", 
		"粉砕の打突", "ファランクス", "ランダム集中砲火", "シールドバッシュ", "ダッキー"
	};
	/// <summary>
	/// English skill names, looked up with the same index as skill_name_tbl.
	/// </summary>
	private static readonly string[] e_skill_name_tbl = new string[] {
		"Swing", "Random Lines", "Delta Attack", "T-Attack", "Weak Attack", 
		"One-shot Attack", "Powerful Attack", "Cole Brothers", "Brushing", "Head Tower", 
		"All Attack+", "All Defence+", "Full Body's", "Speed Terra", "Terra Circle", 
		"Neco Circle", "Hikku Circle", "Hikku Scholl", "Blind Pink", "Blind Blue", 
		"Blind Green", "Blind Yellow", "Tissue Sweep", "Enlightened", "Blind White", 
		"Berserker Sup", "Cosmic Debuff", "Full Debuff", "Sasaki's Fighting", "Eno's Brothers", 
		"Blind Cup Red", "No. 2 Agent", "Prudish Moonshine", "Brother's Gathering", "Turbo Riot", 
		"Necozu's Bahamut", "Gacha…?", "Brushing'", "Hikku's Dual Skill", "Blind Kun White 2", 
		"Throw Shuriken", "What's a Riot!?", "Aquarius", "Blind DDM", "Flow Shower", 
		"A One and Only.", "Bury!", "Photon Crunch", "Buffalo Shingli", "Skill", 
		"Dual Skill", "Illusion", "Cypress Rod Skill", "On the Whim", "Na Particle", 
		"Soft Cream", "Hamster Break", "Dallkita", "Yamato Takeru・Spirit", "Spanking", 
		"White Pepper", "De dont-give-a-fuck Punch", "Moe Rush", "Snowman", "Lasixer Saber", 
		"Isshin Gekiha", "Hunch", "Neko Dodge Hit", "H-Attack", "F-Attack", 
		"All Attack+2", "All Defence+2", "Blind & Cosmic Debuff 2", "Kamuy Brothers", "Brilliant Death Jester", 
		"R-Attack", "C-Attack", "Air Attack", "Bargaining Supremacy", "Full Row", 
		"Last Weekend's Wai", "Windblaze", "Jump", "Mega Buster", "Last Sempai Treated Us to Dinner...", 
		"Solo Attack", "Kasuga Tonfa", "1P or 2P?", "Penetration Blow", "One Sweep Strike", 
		"Pulverizing Assault", "Phalanx", "Random Focused Strike", "Shield Bash", "Deadly Dasher"
	};

	/// <summary>
	/// Choices for the flee confirmation dialog, Japanese and English. The order matches what
	/// sel_window_draw reports as the selection.
	/// </summary>
	static string[] esc_ask_str = new string[] {"はい", "いいえ"};
	static string[] e_esc_ask_str = new string[] {"Yes", "No"};


	/// <summary>
	/// Draws the battle command panel and the panels that depend on the phase. While app.btl_pha
	/// holds an input phase it also registers the touch keys for those panels. It updates
	/// btl_menu_move_time, and it clears pre_action_chk_tbl whenever the current actor is not a
	/// player or the phase is not an input phase.
	/// </summary>
	void btl_cock_draw( GameLib app) {
		int	i, j, k, l, m;
		int	x,x2;
		
		int	chrID;
		string	p_str;
		
		int	f, pp, r;
		int	ofy;
		
		// Per command row, three triples of (sprite id, x, y), one per slot. Position comes from
		// slot j through m = 3j. The icon is read with the command index l instead, so a command
		// keeps its icon wherever it is placed.
		int[][]	b_win_tbl = new int[][] {
            new int[] {482, KEY_DIR_10, 674
            , 452, 234, 674, 483, 444, 674}, 
            new int[] {484, KEY_DIR_10, 766
            , 447, 234, 766, 485, 444, 766}
        };
		
		// Command labels, indexed [row][command index]; row 1 is indexed with l - 3. Command index
		// 5 maps to the Flee label in row 1.
		string[][] com_mat_tbl = new string[][] {new string[] {"戦う", "スキル", "防御"
		}, new string[] {"オート", "アイテム", "逃げる", "セミオート"}};
		
		string[][] com_mat2_tbl = new string[][] {new string[] {"Attack", "Skill", "Guard"
		}, new string[] {"Auto", "Item", "Flee", "Semiauto"}};
		
		int	auto_fg;
		int	px, py;
		
		// Bit 0x0800 of cptDrw turns off the whole panel, including touch-key registration.
		if((app.cptDrw & 0x0800)!=0	)	return;

		// auto_fg = 1 means the commands are greyed and get no touch keys. The flag becomes 0 only
		// on a manual input turn: phase 2, no combo playback or start movement, an actor that is a
		// non-berserker player with flag bit 0x04 clear, and no trans change under way.
		auto_fg = 1;
		
		if(!app.btl_auto_flg && app.btl_pha == 2 && !app.bcombo_ply_flg && !app.btl_start_mov &&
					berserker_chk(app, app.btl_act_que_tbl[0]) == 0 && 
					app.btl_act_que_tbl[0] <app.btl_ply_max && 
					( app.btl_chr_flg[app.btl_act_que_tbl[0]] & 0x04) == 0 && 
						!app.trans_chg_flg) {
			auto_fg = 0;
		}
		
		set_font_type2(KEY_DIR_16);
		if( app.btl_msg_log_time == 0 && app.btl_msg_log_time2 == 0 ) {
		}
		
		i=0;
		setHutiColor(app, 0);
		// Row 0 (Attack, Skill, Guard). i steps by 3, so m always points at slot j's triple.
		for( j=0; j<3; j++, i+=3) {
			r	= 100;
			k = l = m = ( i);
			// r = KEY_DIR_ANA_ALL marks a disabled command, and r = 100 an enabled one. These
			// checks compare the slot's sprite id: most slots are disabled when bit 0x40000000 of
			// the actor's btl_chr_flg2 is set. Slot id 452 also has script-flag and status-bit
			// conditions.
			if(b_win_tbl[0][k] != '\u003a'&& b_win_tbl[0][k] != 484&& b_win_tbl[0][k] != '\u0044' && (app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 0x40000000) != 0) {
				r = KEY_DIR_ANA_ALL;
			} else if(b_win_tbl[0][k] == 452&& app.scr_flg[142] == 1 && app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 5) {
				r = KEY_DIR_ANA_ALL;
			} else if(b_win_tbl[0][k] == 452&& (app.btl_chr_stat[app.btl_act_que_tbl[0]] & 0x8000) != 0) {
				r = KEY_DIR_ANA_ALL;
			}
			// Text colour starts at 0xFFFFFF and becomes grey 0x949494 for disabled or auto
			// states. The highlighted slot uses yellow 0xFFFF00.
			__setColor(app, 16777215);
			if (auto_fg != 0) {
				r = KEY_DIR_ANA_ALL;
				__setColor(app, 9737364);
			}
			
			// Only the cursor slot of the row currently active (btl_com_pha 0) gets the highlight
			// frame (f = 3, pp | 0x4000). If sys_save[KEY_DIR_17] and taihou_enable_flg are both
			// nonzero, it keeps the plain frame.
			if(app.selBtlBk == j && app.btl_com_pha == 0) {
				f = 2;
				pp = KEY_DIR_2;
				__setColor(app, 16777215);
				
				if(app.sys_save[KEY_DIR_17] == 0 || app.taihou_enable_flg == 0) {
					f = 3;
					pp |= 0x4000;
					__setColor(app, 16776960);
				}
				
				// A disabled command under the cursor stays grey. If input is also locked by
				// auto_fg, the frame falls back to the plain style as well.
				if (r == KEY_DIR_ANA_ALL) {
					__setColor(app, 9737364);
					
					if (auto_fg != 0) {
						f	= 2;
						pp	= KEY_DIR_2;
					}
				}
				
				// The selected slot asks get_btl_idx_to_com with mode 0 and the others with mode
				// 1. The returned command index picks both the icon and the label.
				l = get_btl_idx_to_com(app, j, 0);
				chrID	= b_win_tbl[0][0 + ( l) * 3];
				
				// Each command window is 176x80 (0xb0 x 0x50). The icon is drawn 60 px right and 8
				// px down from the window's corner, and the label starts 88 px in.
				window_draw( app, b_win_tbl[0][1 + m], b_win_tbl[0][2 + m], 0xb0, 0x50, pp, f, r);
				SprReqSub( shared_data.all_img[app.all_idx[chrID]]
				, 0 + ( b_win_tbl[0][1 + m]) + 60
				, 0 + ( b_win_tbl[0][2 + m]) + 8, app.all_ptn[ 0 + ( chrID) * 4]
				, app.all_ptn[ 1 + ( chrID) * 4]
				, app.all_ptn[ 2 + ( chrID) * 4]
				, app.all_ptn[ 3 + ( chrID) * 4]
				, 0, 0, 100, 100, 0, -1, 0, 100, r);
				
				if( japan) {
					drawString_sub( app, com_mat_tbl[0][l], b_win_tbl[0][1 + m] + 88, b_win_tbl[0][2 + m] + KEY_DIR_26, 5);
				} else {
					drawString_sub( app, com_mat2_tbl[0][l], b_win_tbl[0][1 + m] + 88, b_win_tbl[0][2 + m] + KEY_DIR_26, 5);
				}
			} else {
				l = get_btl_idx_to_com(app, j, 1);
				chrID	= b_win_tbl[0][0 + ( l) * 3];
				
				if (r == KEY_DIR_ANA_ALL) {
					__setColor(app, 9737364);
				}
				window_draw( app, b_win_tbl[0][1 + m], b_win_tbl[0][2 + m], 0xb0, 0x50, KEY_DIR_2, 2, r);
				
				SprReqSub( shared_data.all_img[app.all_idx[chrID]]
				, 0 + ( b_win_tbl[0][1 + m]) + 60
				, 0 + ( b_win_tbl[0][2 + m]) + 8, app.all_ptn[ 0 + ( chrID) * 4]
				, app.all_ptn[ 1 + ( chrID) * 4]
				, app.all_ptn[ 2 + ( chrID) * 4]
				, app.all_ptn[ 3 + ( chrID) * 4]
				, 0, 0, 100, 100, 0, -1, 0, 100, r);
				
				if( japan) {
					drawString_sub( app, com_mat_tbl[0][l], b_win_tbl[0][1 + m] + 88, b_win_tbl[0][2 + m] + KEY_DIR_26, 5);
				} else {
					drawString_sub( app, com_mat2_tbl[0][l], b_win_tbl[0][1 + m] + 88, b_win_tbl[0][2 + m] + KEY_DIR_26, 5);
				}
			}
			
			// Touch keys are registered only while commands accept input. A greyed panel therefore
			// cannot be pressed.
			if (auto_fg == 0) {
				sys_key_req( b_key_tbl[0][j], 0 + ( b_win_tbl[0][1 + m])
						, 0 + ( b_win_tbl[0][2 + m]), 0xb0, 0x50, 1, 2);
			}
		}		
		
		i=0;
		setHutiColor(app, 0);
		// Row 1 (Auto, Item, Flee, Semiauto). Its command indices start at 3, so the icon and
		// label lookups subtract 3.
		for( j=0; j<3; j++, i+=3) {
			m = k = ( i);
			
			if (app.sys_save[150] != 0)	k = ( 2-j)*3;
			
			// Skips the slot for command 5 (Flee) when escape is not allowed, unless scr_flg[142]
			// is 2. The slot then draws nothing and registers no key.
			if (!app.btl_esc_flg && get_btl_idx_to_com(app, j, 2) == 5 && app.scr_flg[142] != 2)	continue;
			
			r	= 100;
			__setColor(app, 16777215);
			if (auto_fg != 0) {
				r = KEY_DIR_ANA_ALL;
				__setColor(app, 9737364);
			}
			
			// Same highlight rules as row 0, applied when btl_com_pha is 1. This selected window
			// always draws at r = 100, while its icon still uses r.
			if(app.selBtlBk == j && app.btl_com_pha == 1) {
				f = 2;
				pp = KEY_DIR_2;
				__setColor(app, 16777215);
				
				if(app.sys_save[KEY_DIR_17] == 0 || app.taihou_enable_flg == 0) {
					f = 3;
					pp |= 0x4000;
					__setColor(app, 16776960);
				}
				
				if (r == KEY_DIR_ANA_ALL) {
					__setColor(app, 9737364);
					
					if (auto_fg != 0) {
						f	= 2;
						pp	= KEY_DIR_2;
					}
				}
				
				l = get_btl_idx_to_com(app, j, 0);
				chrID	= b_win_tbl[1][0 + ( ( l-3)) * 3];
				window_draw( app, b_win_tbl[1][1 + m], b_win_tbl[1][2 + m], 0xb0, 0x50, pp, f, 100);
				
				
				SprReqSub( shared_data.all_img[app.all_idx[chrID]]
				, 0 + ( b_win_tbl[1][1 + m]) + 60
				, 0 + ( b_win_tbl[1][2 + m]) + 8, app.all_ptn[ 0 + ( chrID) * 4]
				, app.all_ptn[ 1 + ( chrID) * 4]
				, app.all_ptn[ 2 + ( chrID) * 4]
				, app.all_ptn[ 3 + ( chrID) * 4]
				, 0, 0, 100, 100, 0, -1, 0, 100, r);
				
				if( japan) {
					drawString_sub( app, com_mat_tbl[1][l-3], b_win_tbl[1][1 + m] + 88, b_win_tbl[1][2 + m] + KEY_DIR_26, 5);
				} else {
					drawString_sub( app, com_mat2_tbl[1][l-3], b_win_tbl[1][1 + m] + 88, b_win_tbl[1][2 + m] + KEY_DIR_26, 5);
				}
				
			} else {
				// Unselected slots in this row pass j + 3 to get_btl_idx_to_com, where row 0
				// passes j.
				l = get_btl_idx_to_com(app, j+3, 1);
				
				if (r == KEY_DIR_ANA_ALL) {
					__setColor(app, 9737364);
				}
				chrID	= b_win_tbl[1][0 + ( ( l-3)) * 3];
				window_draw( app, b_win_tbl[1][1 + m], b_win_tbl[1][2 + m], 0xb0, 0x50, KEY_DIR_2, 2, r);
				SprReqSub( shared_data.all_img[app.all_idx[chrID]]
				, 0 + ( b_win_tbl[1][1 + m]) + 60
				, 0 + ( b_win_tbl[1][2 + m]) + 8, app.all_ptn[ 0 + ( chrID) * 4]
				, app.all_ptn[ 1 + ( chrID) * 4]
				, app.all_ptn[ 2 + ( chrID) * 4]
				, app.all_ptn[ 3 + ( chrID) * 4]
				, 0, 0, 100, 100, 0, -1, 0, 100, r);
				if( japan) {
					drawString_sub( app, com_mat_tbl[1][l - 3], b_win_tbl[1][1 + m] + 88, b_win_tbl[1][2 + m] + KEY_DIR_26, 5);
				} else {
					drawString_sub( app, com_mat2_tbl[1][l - 3], b_win_tbl[1][1 + m] + 88, b_win_tbl[1][2 + m] + KEY_DIR_26, 5);
				}
			}
			
			if (auto_fg == 0) {
				sys_key_req( b_key_tbl[1][j], 0 + ( b_win_tbl[1][1 + m]), 0 + ( b_win_tbl[1][2 + m]), 0xb0, 0x50, 1, 2);
			}
		}
		
		// Slide timer for the menu: it rises toward 3 while btl_menu_move_set_flg is set and falls
		// toward 0 otherwise. A berserker actor forces it to 0.
		if(!app.btl_menu_move_set_flg) {
			if(app.btl_menu_move_time != 0) app.btl_menu_move_time--;
		} else {
			if(app.btl_menu_move_time <3) app.btl_menu_move_time++;
		}

		if(berserker_chk(app, app.btl_act_que_tbl[0]) != 0	) app.btl_menu_move_time = 0;

		set_font_type2(KEY_DIR_10);

		// The flee confirmation phase shows a yes/no dialog. The low bit of genFlg is passed to
		// sel_window_draw alongside the choices.
		if(app.btl_pha == KEY_DIR_MOVE) {
			
			string[] m_str = new string[2];
			if(japan) {
				m_str[0] = "戦闘から離脱しますか？";
				m_str[1] = "";
			} else {
				m_str[0] = "Flee from battle?";
				m_str[1] = "";
			}
			
			set_font_type2(KEY_DIR_10);
		
			if(japan) {
				sel_window_draw( app, 0, 0x000000CD, m_str, esc_ask_str, 2, app.genFlg & 1, KEY_DIR_4, 0, 0);
			} else {
				sel_window_draw( app, 0, 0x000000CD, m_str, e_esc_ask_str, 2, app.genFlg & 1, KEY_DIR_4, 0, 0);
			}
		} else if(app.btl_pha == 6	) {
			// Ally target phase: one window per player, in two columns. Player i sits at x = 0x4C
			// + (i % 2) * 249 and y = 0x2B6 + (i / 2) * 96, so i = 3 gives (325, 790).
			x	= app.skillIdxSta;
			setFont(0, KEY_DIR_13);
			for( i=0; i < app.btl_ply_max; i++) {
				r	= 100;
				k	= i;
				
				// Item types KEY_DIR_31 and 0x4F disable only targets with btl_chr_flg bit
				// 0x00080000. Every other item or skill goes through the chain of HP and
				// skill-column checks.
				if (!(app.btl_com_dat == 3 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_31
				 || app.btl_com_dat == 3 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 0x4F)) {
					// Item types KEY_DIR_19/KEY_DIR_20, or a skill with column 8 equal to
					// KEY_DIR_8, allow only targets at 0 HP whose flag bit 0x00080000 is clear.
					if(app.btl_com_dat == 3 && (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_19 
					 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_20)
					 || app.btl_com_dat != 3 && skill_data_tbl[x][8] == KEY_DIR_8
					 ) {
						if(app.btl_chr_hp[k] >0 || (app.btl_chr_flg[k] &0x00080000) != 0	) {
							r	= KEY_DIR_ANA_ALL;
						}
					} else if(app.btl_chr_hp[k] <= 0 && skill_data_tbl[x][8] != 0x5C) {
						r	= KEY_DIR_ANA_ALL;
					} else if(skill_data_tbl[x][11] == -106&& k == app.btl_act_que_tbl[0]) {
						r	= KEY_DIR_ANA_ALL;
					}
				} else if((app.btl_chr_flg[k] &0x00080000) != 0) {
					r	= KEY_DIR_ANA_ALL;
				}
				
				// An enabled window with target_set_chk nonzero is drawn with the yellow highlight
				// frame. The name shown comes from scr_hensu[269 + i].
				if(r == 100&& target_set_chk(app, k) != 0) {
					__setColor(app, 16776960);
					window_draw( app, 0 + ( 0x004C + ( i % 2) * 249), 0x02B6 + i / 2 * 96, 0x00F4
					, 0x48, 0x4010, 3, r);
					px	= 0 + ( 0x004C + ( i % 2) * 249);
					drawString_sub( app, get_chr_name(app, app.scr_hensu[269 + i]), 0 + ( 0x0048 + ( i % 2) * 249) + 129, 0x02B6 + i / 2 * 96 + KEY_DIR_2 + 6, 9);
				} else {
					__setColor(app, 16777215);
					if(r != 100	)	__setColor(app, 9737364);
					window_draw( app, 0 + ( 0x004C + ( i % 2) * 249), 0x02B6 + i / 2 * 96, 0x00F4
					, 0x48, KEY_DIR_2, 2, 100);
					px	= 0 + ( 0x004C + ( i % 2) * 249);
					drawString_sub( app, get_chr_name(app, app.scr_hensu[269 + i]), 0 + ( 0x0048 + ( i % 2) * 249) + 129, 0x02B6 + i / 2 * 96 + KEY_DIR_2 + 6, 9);
				}
				
				if (r == 100) {
					// The key id is 14 + player index. The key area is 0x102 wide, 14 px wider
					// than the 0xF4 window.
					sys_key_req(14 + k, px, 0 + ( 0x02B6 + i / 2 * 96)
							, 0x102, 0x48, 1, 2);
				}
			}
			setFont(0, KEY_DIR_10);

		} else if(app.btl_pha == 7	) {
			x	= app.skillIdxSta;
			setFont(0, KEY_DIR_13);
			// Enemy target phase: four slots, one per area in b_chk_area. Slot i is at x = 0x116 -
			// (i / 2) * 249 + KEY_DIR_MENU and y = 0x2B6 + (i % 2) * 96, so slots 0 and 1 form the
			// right column.
			for( i=0; i < 4; i++) {
				k	= area_emy_idx_get(app, b_chk_area[i]);
				// A missing enemy (index -1) or one at 0 HP gets a dashed placeholder and no touch
				// key.
				if (k == -1 || app.btl_chr_hp[k] <= 0) {
					__setColor(app, 16777215);
					window_draw( app, 0 + ( 0x0116 - i / 2 * 249) + KEY_DIR_MENU, 0x02B6 + i % 2 * 96, 0x00F4, 0x48, KEY_DIR_2, 2, 100);
					drawString_sub( app, "－－－－", 0 + ( 0x0116 - i / 2 * 249) + KEY_DIR_28 + 129, 0x02B6 + i % 2 * 96 + KEY_DIR_2 + 6, 9);
					continue;
				}
				
				r	= 100;x2	= 100;
				
				if(r == 100&& target_set_chk(app, k) != 0) {
					__setColor(app, 16776960);
					window_draw( app, 0 + ( 0x0116 - i / 2 * 249) + KEY_DIR_MENU, 0x02B6 + i % 2 * 96, 0x00F4, 0x48, 0x4010,
					 3, r);
					px	= 0 + ( 0x0116 - i / 2 * 249) + KEY_DIR_MENU;
					py	= 0x02B6 + i % 2 * 96;
					ofy	= 0;
					
					// When btl_chr_flg2 has a bit of 0x01400000 set, a prefix is drawn 13 px
					// higher and the name is shifted 13 px down.
					if((app.btl_chr_flg2[k] &0x01400000) != 0) {
						drawString_sub( app, get_emy_prefix(app, k), 0 + ( 0x0116 - i / 2 * 249) + KEY_DIR_28 + 129, 0x02B6 + i % 2 * 96 + KEY_DIR_2 + 6-13, 9);
						ofy	= 13;
					}
					drawString_sub( app, emy_name_get_sub(app, k, 2), 0 + ( 0x0116 - i / 2 * 249) + KEY_DIR_28 + 129, 0x02B6 + i % 2 * 96 + KEY_DIR_2 + 6 + ofy, 9);
				} else {
					__setColor(app, 16777215);
					if(r != 100	)	__setColor(app, 9737364);
					window_draw( app, 0 + ( 0x0116 - i / 2 * 249) + KEY_DIR_MENU, 0x02B6 + i % 2 * 96, 0x00F4, 0x48, KEY_DIR_2, 2, r);
					px	= 0 + ( 0x0116 - i / 2 * 249) + KEY_DIR_MENU;
					py	= 0x02B6 + i % 2 * 96;
					ofy	= 0;
					
					if((app.btl_chr_flg2[k] &0x01400000) != 0) {
						drawString_sub( app, get_emy_prefix(app, k), 0 + ( 0x0116 - i / 2 * 249) + KEY_DIR_28 + 129, 0x02B6 + i % 2 * 96 + KEY_DIR_2 + 6-13, 9);
						ofy	= 13;
					}
					drawString_sub( app, emy_name_get_sub(app, k, 2), 0 + ( 0x0116 - i / 2 * 249) + KEY_DIR_28 + 129, 0x02B6 + i % 2 * 96 + KEY_DIR_2 + 6 + ofy, 9);
				}
				
				if (r == 100) {
					sys_key_req( KEY_DIR_5 + ( b_chk_area[i] - 5), px, py, 0x102, 0x48, 1, 2);
				}
			}
			setFont(0, KEY_DIR_10);

		} else if(app.btl_pha == 1	) {
		}
		
		// pre_action_chk_tbl is cleared whenever an enemy is acting or the phase is not one of the
		// input phases (2, 6, 7, KEY_DIR_MOVE).
		if(app.btl_act_que_tbl[0] >= app.btl_ply_max || (app.btl_pha != 2 && app.btl_pha != 7 &&
				app.btl_pha != 6 && app.btl_pha != KEY_DIR_MOVE)) {
			i = 0;
			for (; i < app.pre_action_chk_tbl.Length; i++) {
				app.pre_action_chk_tbl[i]	= 0;
			}
		}
		
		// Auto-off button, drawn during auto battle or while btl_moji_flg bit 0x00020000 is set,
		// and only if btl_auto_flg_keep holds.
		if(app.btl_auto_flg || (app.btl_moji_flg & 0x00020000) != 0) {
			if(app.btl_auto_flg_keep) {
				set_font_type2(KEY_DIR_16);
				
				auto_fg = 0;
				// Here auto_fg = 1 means a manual input turn, the reverse of its meaning above.
				// The button appears only when it is not such a turn.
				if(app.btl_pha == 2 && !app.bcombo_ply_flg && !app.btl_start_mov && berserker_chk(app, app.btl_act_que_tbl[0]) == 0 && app.btl_act_que_tbl[0] <app.btl_ply_max && ( app.btl_chr_flg[app.btl_act_que_tbl[0]] & 0x04) == 0 && !app.trans_chg_flg) {
					auto_fg = 1;
				}
				
				if (auto_fg == 0) {
					x	= ( KEY_DIR_10);
					// The button takes the position of row 1's first slot, or of its third slot (x
					// 444) when sys_save[150] is set. It uses the Auto icon, sprite 484, and key
					// KEY_DIR_4.
					if (app.sys_save[150] != 0) x=(444);
					window_draw( app, x, 766, 176, 80, 0x4010, 3, 100);
					SprReqSub( shared_data.all_img[app.all_idx[484]]
					, 0 + ( x) + 60
					, 774, app.all_ptn[ 0 + ( 484) * 4]
					, app.all_ptn[ 1 + ( 484) * 4]
					, app.all_ptn[ 2 + ( 484) * 4]
					, app.all_ptn[ 3 + ( 484) * 4]
					, 0, 0, 100, 100, 0, -1, 0, 100, 100);
					__setColor(app, 16776960);
					
					if( japan) {
						drawString_sub( app, "オート解除", 0 + ( x) + 88, 806, 9);
					}else {
						drawString_sub( app, "Auto Off", 0 + ( x) + 88, 806, 9);
					}
					
					sys_key_req( KEY_DIR_4, 0 + ( x), 766, 0xb0, 0x50, 1, 2);
				}
				set_font_type2(KEY_DIR_10);
			}
		}
		
		if(app.btl_mission_flg == 1
		|| app.btl_mission_flg == 3) {
			
			// Opening animation for the mission banner, shown while btlaniTime is below 5.
			if(app.btl_mission_flg == 1 && app.btlaniTime < 5) {
				// The window grows around the fixed centre (320, 350) at scale s = btlaniTime *
				// KEY_DIR_6 / 100. At s = 1 it is 640x144 at (0, 278), the same as the final
				// window at (0, 0x116).
				window_draw( app, ( 0x0140 - 0x0140 * app.btlaniTime * KEY_DIR_6 / 0x64) + 0
						, ( 0x015E - 0x0048 * app.btlaniTime * KEY_DIR_6 / 0x64) + 0
						, ( 0x0280 * app.btlaniTime * KEY_DIR_6 / 0x64)
					, ( 0x0090 * app.btlaniTime * KEY_DIR_6 / 0x64), 1, 0, 100 );
			} else {
				// After the animation: a title window with the heading, then the mission text
				// window and the reward lines.
				window_draw( app, 0x0058, 0x00E4, 0x01D0
					, 0x3A, 1, 0, 100 );
				
				__setColor(app, 16776960);
				if( japan) {
					drawString_sub(app, "ミッション発生！", 0x0140, 0x00F2, 9);
				}else {
					drawString_sub(app, "Mission started!", 0x0140, 0x00F2, 9);
				}
				
				window_draw( app, 0, 0x0116, 0x0280, 0x90, 1, 0, 100);
				__setColor(app, 16777215);
				
				// Text lookup: row = mission type, column = btl_mission_sub_idx. A column of -1 is
				// replaced by 0.
				l=app.btl_mission_type;
				x=0;
				if(app.btl_mission_sub_idx != -1	) x	= app.btl_mission_sub_idx;
				
				if( japan) {
                    p_str = btl_mission_str[l][x];
                } else {
					p_str = e_btl_mission_str[l][x];
				}
				
				// Types 1 to 3 fill {0} with btl_mission_jyoken_tbl[0]. Type 4 with sub type 3
				// fills {0} with the skill name at that index. All other cases draw the template
				// exactly as stored.
				if( app.btl_mission_type >= 1 && app.btl_mission_type <= 3) {
					if( japan) {
						p_str = string.Format(btl_mission_str[l][x], app.btl_mission_jyoken_tbl[0]);
					} else {
						p_str = string.Format(e_btl_mission_str[l][x], app.btl_mission_jyoken_tbl[0]);
					}
				} else if(app.btl_mission_type == 4 && app.btl_mission_sub_type == 3) {
					if( japan) {
						p_str = string.Format(btl_mission_str[l][x], skill_name_tbl[app.btl_mission_jyoken_tbl[0]]);
					} else {
						p_str = string.Format(e_btl_mission_str[l][x], e_skill_name_tbl[app.btl_mission_jyoken_tbl[0]]);
					}
				}
				
				drawString_sub( app, p_str, 0x0140, 0x0130, 9);
				
				if(japan) {
					drawString_sub( app, "■報酬■", 0x0140, 0x015A, 9);
				}else {
					drawString_sub( app, "■Reward■", 0x0140, 0x015A, 9);
				}
				
				l	= app.btl_mission_type;
				x	= 0;
				if(app.btl_mission_sub_idx != -1	) x	= app.btl_mission_sub_idx;

				string bidasu;
				
				if(japan) {
                    // The reward uses the same row and column as the text. If the lookup throws,
                    // for example because the column is past the end of its row, the reward shown
                    // is 1. For example, type 0 with sub index 3 shows 10.
                    try
                    {
                        bidasu = string.Format("{0}マナ", btl_mission_point[l][x]);
                    }
                    catch (System.Exception)
                    {
                        bidasu = string.Format("{0}マナ", 1);
                    }
					drawString_sub( app, bidasu, 0x0140, 0x176, 9);
				}else {
                    try
                    {
                        bidasu = string.Format("{0} EP", btl_mission_point[l][x]);
                    }
                    catch (System.Exception)
                    {
                        bidasu = string.Format("{0} EP", 1);
                    }

					drawString_sub( app, bidasu, 0x0140, 0x176, 9);
				}
				
				// Registers key 14 over the whole screen, from (-screen_ofx, -screen_ofy), while
				// the banner is up. Key 14 is also the id of the first ally target key.
				sys_key_req( 14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			}
		}
}
	
	
	/// <summary>
	/// Per-frame battle text handler. It does nothing once result_start_flg is set.
	/// </summary>
	void btl_moji_disp( GameLib app ) {
		
		if(!app.result_start_flg) {
			set_font_type2(KEY_DIR_10);

			// The message log is drawn first, then updated.
			btl_msg_log_draw(app);
			btl_msg_log_ctrl(app);
			
			if(app.moji_time != 0) {
				setFont(0, KEY_DIR_10);
				// The skill target label is drawn only while bit SYS_KEY_BUTTON_OFF of
				// btl_moji_flg is set and bit 0x01000000 is clear. Items pass item_effect_no_tbl
				// column 1 to skill_target_name_draw. An actor with flag 0x00200000 in a target
				// phase passes 0. Otherwise the value is skill column 3.
				if((app.btl_moji_flg & SYS_KEY_BUTTON_OFF) != 0 && (app.btl_moji_flg & 0x01000000) == 0) {
					if(app.btl_com_dat == 3) {
						skill_target_name_draw(app, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
					} else if((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 0x00200000) != 0
							&& (app.btl_pha == 7 || app.btl_pha == 6	)) {
						skill_target_name_draw( app, 0);
					} else {
						skill_target_name_draw(app, skill_data_tbl[app.skillIdxSta][3]);
					}
				}
				
				// The text time runs down one per call. On reaching 0 it also clears btl_moji_flg,
				// which ends the label shown above.
				app.moji_time--;
				if(app.moji_time <= 0	) {
					app.moji_time	= 0;
					app.btl_moji_flg	= 0;
				}
				
				// In auto battle outside conversations, the remaining time is capped at 4 unless
				// auto_moji_non_kasoku_flg is set. For example, 30 counts down to 29 and is then
				// cut to 4.
				if(app.btl_auto_flg && !app.kaiwa_flg && !app.auto_moji_non_kasoku_flg && app.moji_time >4	) {
					app.moji_time	= 4;
				}
			}
		}
	}
	}
