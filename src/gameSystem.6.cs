/*
 * Packs and unpacks numbers and bit flags held in short and sbyte arrays, picks the current map's
 * background music, and places map characters into the app.gchr_* slot arrays. The packing helpers
 * split a value into 16-bit words or 8-bit bytes, lowest part first, and setters have matching
 * getters of the same width. gchr_init clears per-map state and must run before the map's
 * gchr_Chara calls, which fill slots 0 to 199 and record the player, chests and special slots in
 * shared app fields. Opened chests are one bit each in scr_hensu from word 320. gchr_Chara asks
 * tbox_open_chk whether a chest is open, and tbox_open, tbox_close and tbox_all_close change those
 * bits.
 */
using UnityEngine;

public partial class gameSystem
{
    // music of each map (map 0, the world map, plays 5 or 9 instead)
    short[] map_bgm_tbl = { 5, 1, 1, 1 };
    
    
    /// <summary>
    /// Reads one bit from a run of 16-bit words starting at sdat[idx], returning 1 or 0. bit /
    /// KEY_DIR_2 picks the word and the remainder picks the bit inside it.
    /// </summary>
    int sint_bit_get3(GameLib app, short[] sdat, int idx, int len, int bit )
    {
      int a;
      
      len-=1;
      
      a = bit / KEY_DIR_2;
      bit %= KEY_DIR_2;
      
      // After len-=1, len is the last allowed word offset, so a bit whose word lies past the run
      // or past the end of sdat reads as 0 instead of throwing.
      if( len < a || idx+a >= sdat.Length )return 0;
      if((sdat[idx+a] & (1 << bit)) != 0)return 1;
      else              return 0;
    }
    
    /// <summary>
    /// Joins sdat[idx] as the low half (masked to 0..65535) with sdat[idx+1] as the signed high
    /// half. Example: words -1 and 0 give 65535, while words 0 and -1 give -65536. A pair written
    /// by sint_set reads back as the same int.
    /// </summary>
    int sint_get( GameLib app, short[] sdat, int idx )
    {
      int val;
      
      val = (sdat[idx+0] & 0xFFFF) + (sdat[idx+1]*0x10000);
      return val;
    }
    
    /// <summary>
    /// Inverse of sint_get: the low 16 bits go to sdat[idx] and the high 16 bits to sdat[idx+1],
    /// and the short cast keeps the bit pattern. Example: 70000 stores 4464 and 1.
    /// </summary>
    void sint_set( GameLib app, short[] sdat, int idx, int dat )
    {
      sdat[idx+0] = (short)((dat   ) & 0xFFFF);
      sdat[idx+1] = (short)((dat>>16) & 0xFFFF);
      return;
    }
    
    /// <summary>
    /// Read-add-write on the same pair, so a carry out of the low word lands in the high word.
    /// Example: 65535 + 1 stores words 0 and 1. A sum beyond int range is not clamped.
    /// </summary>
    void sint_add( GameLib app, short[] sdat, int idx, int add )
    {
      int val;
      
      val = (sdat[idx+0] & 0xFFFF) + (sdat[idx+1]*0x10000);
      val += add;
      
      sdat[idx+0] = (short)((val   ) & 0xFFFF);
      sdat[idx+1] = (short)((val>>16) & 0xFFFF);
      return;
    }
    
    /// <summary>
    /// Returns the stored value minus chk, so the sign gives the order. Example: stored 100 and chk
    /// 30 give 70, which is positive because the stored value is larger.
    /// </summary>
    int sint_cmp( GameLib app, short[] sdat, int idx, int chk )
    {
      int val;
      
      val = (sdat[idx+0] & 0xFFFF) + (sdat[idx+1]*0x10000);
      val -= chk;
      
      return val;
    }
    
    /// <summary>
    /// Four-word form with free indices, so the words need not be adjacent. Each word is masked to
    /// 16 bits before shifting, but the top word shifted by 48 fills the sign bit. A top word of
    /// 0x8000 or more therefore yields a negative long.
    /// </summary>
    long sint_get2( GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4 )
    {
      long val;
      
      long[] datt = new long[4];
      datt[0] = sdat[idx];
      datt[1] = sdat[idx2];
      datt[2] = sdat[idx3];
      datt[3] = sdat[idx4];
      val = (datt[0] & 65535)
          + ((datt[1] & 65535) << 16)
          + ((datt[2] & 65535) << 32)
          + ((datt[3] & 65535) << 48);
        
      return val;
    }
    
    /// <summary>
    /// Three-word form: the top bit lands at bit 47, so the result is always 0 to 2^48-1 and never
    /// negative.
    /// </summary>
    long sint_get2( GameLib app, short[] sdat, int idx, int idx2, int idx3 )
    {
      long val;
      
      long[] datt = new long[3];
      datt[0] = sdat[idx];
      datt[1] = sdat[idx2];
      datt[2] = sdat[idx3];
      val = (datt[0] & 65535)
          + ((datt[1] & 65535) << 16)
          + ((datt[2] & 65535) << 32);
        
      return val;
    }
    
    /// <summary>
    /// Masks the high word too, unlike sint_get. The shift by 16 still moves its top bit into the
    /// int sign bit, so both methods read the same pair as the same value.
    /// </summary>
    int sint_get2( GameLib app, short[] sdat, int idx, int idx2 )
    {
      int val;
      
      val = (sdat[idx] & 65535) + ((sdat[idx2] & 65535)<<16);
        
      return val;
    }
    
    /// <summary>
    /// Writes the four 16-bit slices of dat, lowest first, to the four given indices. The four-word
    /// sint_get2 with the same indices returns dat unchanged.
    /// </summary>
    void sint_set2( GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4, long dat )
    {
      sdat[idx]  = (short)((dat      ) & 65535);
      sdat[idx2] = (short)((dat >>16 ) & 65535);
      sdat[idx3] = (short)((dat >>32 ) & 65535);
      sdat[idx4] = (short)((dat >>48 ) & 65535);
      return;
    }
    
    /// <summary>
    /// Keeps only the low 48 bits of dat. A negative dat reads back through the three-word
    /// sint_get2 as dat + 2^48; for example, -1 reads as 281474976710655.
    /// </summary>
    void sint_set2( GameLib app, short[] sdat, int idx, int idx2, int idx3, long dat )
    {
      sdat[idx]  = (short)((dat      ) & 65535);
      sdat[idx2] = (short)((dat >>16 ) & 65535);
      sdat[idx3] = (short)((dat >>32 ) & 65535);
      return;
    }
    
    void sint_set2( GameLib app, short[] sdat, int idx, int idx2, int dat )
    {
      sdat[idx]  = (short)((dat      ) & 65535);
      sdat[idx2] = (short)((dat >>16 ) & 65535);
      return;
    }
    
    /// <summary>
    /// Same read-add-write as sint_add but over four scattered words. Because add is an int, one
    /// call moves the value by at most the int range.
    /// </summary>
    void sint_add2( GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4, int add )
    {
      long val;
      
      long[] datt = new long[4];
      datt[0] = sdat[idx];
      datt[1] = sdat[idx2];
      datt[2] = sdat[idx3];
      datt[3] = sdat[idx4];
      val = (datt[0] & 65535)
          + ((datt[1] & 65535) << 16)
          + ((datt[2] & 65535) << 32)
          + ((datt[3] & 65535) << 48);
      val += add;
      
      sdat[idx]  = (short)((val     ) & 65535);
      sdat[idx2] = (short)((val>>16 ) & 65535);
      sdat[idx3] = (short)((val>>32 ) & 65535);
      sdat[idx4] = (short)((val>>48 ) & 65535);
      return;
    }
    
    /// <summary>
    /// The three-word total wraps modulo 2^48. Example: stored 5 plus add -10 stores 0xFFFB, 0xFFFF
    /// and 0xFFFF, which the three-word getter reads as 2^48-5.
    /// </summary>
    void sint_add2( GameLib app, short[] sdat, int idx, int idx2, int idx3, int add )
    {
      long val;
      
      long[] datt = new long[3];
      datt[0] = sdat[idx];
      datt[1] = sdat[idx2];
      datt[2] = sdat[idx3];
      val = (datt[0] & 65535)
          + ((datt[1] & 65535) << 16)
          + ((datt[2] & 65535) << 32);
      val += add;
      
      sdat[idx]  = (short)((val     ) & 65535);
      sdat[idx2] = (short)((val>>16 ) & 65535);
      sdat[idx3] = (short)((val>>32 ) & 65535);
    }
    
    void sint_add2( GameLib app, short[] sdat, int idx, int idx2, int add )
    {
      long val;
      
      // The high word is shifted as an int before widening, so a high word of 0x8000 or more makes
      // val negative. This matches the int two-word getter.
      val = (sdat[idx] & 65535) + (long)((sdat[idx2] & 65535)<<16);
      val += add;
      
      sdat[idx]  = (short)(val      & 65535);
      sdat[idx2] = (short)(val >>16 & 65535);
    }
    
    /// <summary>
    /// Four-word version of sint_cmp: it returns the stored value minus chk as a long, and the sign
    /// gives the order.
    /// </summary>
    long sint_cmp2( GameLib app, short[] sdat, int idx, int idx2, int idx3, int idx4, long chk )
    {
      long val;
      
      long[] datt = new long[4];
      datt[0] = sdat[idx];
      datt[1] = sdat[idx2];
      datt[2] = sdat[idx3];
      datt[3] = sdat[idx4];
      val = (datt[0] & 65535)
          + ((datt[1] & 65535) << 16)
          + ((datt[2] & 65535) << 32)
          + ((datt[3] & 65535) << 48);
      val -= chk;
      
      return val;
    }
    
    long sint_cmp2( GameLib app, short[] sdat, int idx, int idx2, int idx3, long chk )
    {
      long val;
      
      long[] datt = new long[3];
      datt[0] = sdat[idx];
      datt[1] = sdat[idx2];
      datt[2] = sdat[idx3];
      val = (datt[0] & 65535)
          + ((datt[1] & 65535) << 16)
          + ((datt[2] & 65535) << 32);
      val -= chk;
      
      return val;
    }
    
    int sint_cmp2( GameLib app, short[] sdat, int idx, int idx2, int chk )
    {
      int val;
      
      val = (sdat[idx] & 65535) + ((sdat[idx2] & 65535)<<16);
      val -= chk;
      
      return val;
    }
    
    /// <summary>
    /// Reads siz bytes as a little-endian number. The loop starts at the highest byte and shifts
    /// each lower byte in below it. Example: bytes 0x34, 0x12 with siz 2 give 0x1234. A siz of 0
    /// gives 0, and with siz 4 a top byte of 0x80 or more yields a negative int.
    /// </summary>
    int bdat_get( GameLib app, sbyte[] bdat, int idx, int siz )
    {
      int point, val;
      point = siz;
      val = 0;
      
      for( point -= 1 ; point >=0 ; point -= 1 )
      {
        val <<= 8;
        val |= bdat[idx+point] & 0xFF;
      }
      
      return val;
    }
    
    /// <summary>
    /// Writes the low siz bytes of dat, lowest byte first, in the order bdat_get reads them. The
    /// right shift keeps the sign, so a negative dat fills extra bytes with 0xFF. Example: 0x1234
    /// with siz 2 stores 0x34 and then 0x12.
    /// </summary>
    void bdat_set( GameLib app, sbyte[] bdat, int idx, int dat, int siz )
    {
      for( int i = 0 ; i < siz ; i++ )
      {
        bdat[idx] = (sbyte)(dat & 0xFF);
        idx++;
        dat >>= 8;
      }
    }
    
    /// <summary>
    /// Treats app.scr_flg from idx onward as one long bit string: num / 8 picks the byte and num %
    /// 8 picks the bit. Example: idx 10 and num 13 address bit 5 of scr_flg[11]. Any nonzero bit
    /// sets the flag, and zero clears it.
    /// </summary>
    void bflg_set( GameLib app, int idx, int num, int bit )
    {
      int siz = num / 8;
      num = num % 8;
      if( bit != 0 )
        app.scr_flg[idx+siz] |= (sbyte)(1 << num);
      else
        app.scr_flg[idx+siz] &= (sbyte)~(1 << num);
    }
    
    /// <summary>
    /// Uses the same byte and bit addressing as bflg_set and returns 1 when the bit is set,
    /// otherwise 0.
    /// </summary>
    int bflg_chk( GameLib app, int idx, int num )
    {
      int siz = num / 8;
      num = num % 8;
      if((app.scr_flg[idx+siz] & (1 << num)) != 0)return 1;
      return 0;
    }
    
    /// <summary>
    /// Reads three adjacent words from sdat[idx] as a 48-bit value from 0 to 2^48-1, the same
    /// layout as the three-word sint_get2 with idx, idx+1 and idx+2.
    /// </summary>
    long slong_get( GameLib app, short[] sdat, int idx )
    {
      long[] datt = new long[3];
      
      datt[0] = sdat[idx+0];
      datt[1] = sdat[idx+1];
      datt[2] = sdat[idx+2];
      
      long val = (datt[0] & 65535)
               + ((datt[1] & 65535) << 16)
               + ((datt[2] & 65535) << 32);
      
      return val;
    }
    
    /// <summary>
    /// Stores the low 48 bits of dat across three adjacent words; higher bits are dropped.
    /// </summary>
    void slong_set( GameLib app, short[] sdat, int idx, long dat )
    {
      sdat[idx+0] = (short)((dat    ) & 65535);
      sdat[idx+1] = (short)((dat>>16) & 65535);
      sdat[idx+2] = (short)((dat>>32) & 65535);
    }
    
    
    /// <summary>
    /// Read-add-write over the three adjacent words. A result below zero or at 2^48 or above wraps
    /// modulo 2^48.
    /// </summary>
    void slong_add( GameLib app, short[] sdat, int idx, int add )
    {
      long val;
      
      long[] datt = new long[3];
      
      datt[0] = sdat[idx+0];
      datt[1] = sdat[idx+1];
      datt[2] = sdat[idx+2];
      
      val = (datt[0] & 65535)
          + ((datt[1] & 65535) << 16)
          + ((datt[2] & 65535) << 32);
      
      val += add;
      
      sdat[idx+0] = (short)((val    ) & 65535);
      sdat[idx+1] = (short)((val>>16) & 65535);
      sdat[idx+2] = (short)((val>>32) & 65535);
    }
    
    /// <summary>
    /// Treats two bytes as an unsigned 16-bit value from 0 to 65535, with the low byte at idx, and
    /// returns it minus chk.
    /// </summary>
    int bdat_cmp2( GameLib app, sbyte[] sdat, int idx, int idx2, int chk )
    {
      int val;
      
      val = (sdat[idx] & 255) + ((sdat[idx2] & 255)<<8);
      val -= chk;
      
      return val;
    }
    
    /// <summary>
    /// Uses the same byte order as bdat_cmp2; the value is 0 to 65535.
    /// </summary>
    int bdat_get2( GameLib app, sbyte[] bdat, int idx, int idx2 )
    {
      int val;
      
      val = bdat[idx] & 255;
      val |= (bdat[idx2] & 255) << 8;
      return val;
    }
    
    /// <summary>
    /// Keeps only the low 16 bits of dat. Example: 0x12345 stores 0x45 at idx and 0x23 at idx2.
    /// </summary>
    void bdat_set2( GameLib app, sbyte[] bdat, int idx, int idx2, int dat )
    {
      bdat[idx]  = (sbyte)((dat   ) & 255);
      bdat[idx2] = (sbyte)((dat>>8) & 255);
    }
    
    void vib_time_set( GameLib app, int time )
    {
    	// Vibrates only when app.sys_save[3] is nonzero and time is not 99. time has no other
    	// effect, since vib_set is called with no argument.
    	if( app.sys_save[3] != 0 && time != 99 )
    	{
        	vib_set();
    	}
    }
    
    int warp_use_chk( GameLib app, int chr )
    {
      int ret = 0;
      return ret;
    }
    
    int all_warp_use_chk( GameLib app )
    {
      int ret = 0;
      return ret;
    }
    
    /// <summary>
    /// A nonnegative app.scr_hensu[89] is a one-shot request: 99 stops the music, and any other
    /// value is passed to bgm_req. Otherwise the map decides, with the branches tested in order.
    /// Because scr_flg[103] is tested first, it overrides every map-based choice.
    /// </summary>
    void map_bgm_req_set( GameLib app )
    {
      if( app.scr_hensu[89] < 0 )
      {
        if( app.scr_flg[103] != 0 )
        {
          bgm_req( app, 1, 0, 0 );
        }
        else if( app.scr_hensu[299] == KEY_DIR_13 && app.scr_flg[104] >= 1 )
        {
          bgm_req( app, 4, 0, 0 );
        }
        else if( app.scr_hensu[299] == 3 && app.scr_flg[418] == 1 )
        {
          bgm_req( app, 1, 0, 0 );
        }
        else if( app.scr_hensu[299] <= 0 )
        {
          if( app.air_ship_ofy > 0 )
            bgm_req( app, 9, 1, 2 );
          else
            bgm_req( app, 5, 1, 2 );
        }
        else
        {
          // map_bgm_tbl has four entries, so map numbers 1 to 3 index it here. Entry 0 is not read
          // by this method because 0 and below take the branch above.
          bgm_req( app, map_bgm_tbl[app.scr_hensu[299]], 0, 0 );
        }
      }
      else
      {
        if( app.scr_hensu[89] == 99 )
          bgm_stop( app );
        else
          bgm_req( app, app.scr_hensu[89], 0, 0 );
        // Resetting to -1 limits the request to one call; the next call falls back to map music.
        app.scr_hensu[89] = -1;
      }
    }
    
    /// <summary>
    /// Resets per-map character and field state. It must run before the map's gchr_Chara calls,
    /// because gchr_Chara takes the first chest slot only while tboxIdx is -1 and lowers
    /// mst_chr_idx and obj_chr_idx from their start value.
    /// </summary>
    void gchr_init( GameLib app )
    {
      itemNumTbxTblMax = 0;
      gchr_tbox_flg = 0;
      gchr_rinsetu_idx = -1;
      app.mag_atk_cnt = 0;
      app.ply_atr_now_eve = -1;
      app.quick_save_flg = 0;
      app.magTrg = app.movKey = 0;
      app.scr_flg[KEY_DIR_1] = 0;
      app.iniMesFlg = 0;
      app.selSys = app.selMnu = app.selItm = 0;
      app.cptDrw = 0;
      app.mnuFlg = 0;
      
      // 200 matches the slot limit that gchr_Chara enforces with num >= 200.
      for( int i = 0 ; i < 200 ; i++ )
      {
        app.gchr_flg[i] = 0;
        app.gchr_flg2[i] = 0;
      }
      
      for( int i = 0 ; i < 4 ; i++ )
      {
        app.map_item_max_keep_tbl[i][0] = 0;
        app.map_item_max_keep_tbl[i][1] = 0;
      }
      
      for( int i = 0 ; i < USER_KEY_BUTTON_MAX ; i++ )
      {
        app.tbox_map_idx_tbl[i] = 0;
      }
      
      app.pshChr = -1;
      app.player_walk_end_flg = 0;
      app.eveChrCnt = 0;
      app.tboxIdx = -1;
      app.map_tbox_idx = -1;
      app.mov_vec = app.mov_joy_old = 0;
      move_chr_init( app );
      
      for( int i = 0 ; i < KEY_ALL_WORK_IDX ; i++ )
      {
        app.worp_flg[i] = 0;
      }
      app.worp_chr_idx = -1;
      app.worp_snd_flg = 0;
      
      // 200 is one past the last valid slot, so any slot that gchr_Chara registers is lower and
      // replaces it.
      app.mst_chr_idx = app.obj_chr_idx = 200;
      
      fukidasi_ctrl( app, -1 );
      
      for( int i = 0 ; i < 8 ; i++ )
        app.mimic_idx_tbl[i] = -1;
        
      kakoi_init( app );
      kotei_flo_init( app );
      ship_btn_ctrl_init( app );
      app.jidou_muki = -1;
      app.heal_auto_pha = 0;
      app.libra_mode_flg = 0;
      app.world_map_ret_flg = 0;
      app.map_trap_menu_flg = 0;
      eat_data_init( app ); 
      
      app.tbox_wep_param[0] = 0;
      
      app.ply_next_move_not_cnt = 0;
      app.zenmetu_bonus_item_cnt = 0;
      app.map_full_flg = 0;
      app.efe_end_next_pha = 0;
      app.scr_flg[66] = 0;
    }
    
    /// <summary>
    /// Sets up character slot num from one map entry. It copies position, facing and parameters
    /// into the app.gchr_* arrays, then runs one branch for the player, the two world-map ride
    /// slots, chests or special types. Coordinates arrive in grid units and are multiplied by
    /// USER_KEY_BUTTON_MAX.
    /// </summary>
    void gchr_Chara(
        GameLib app,
      int num,
      short x, short y,
      sbyte image_num,
      sbyte muki,
      sbyte char_type,  // ０=プレイヤー １＝ＮＰＣ ２＝敵 ３＝機械 ４=特殊A ５=特殊B
      sbyte move_type, // 動作パターン
      short char_hp,   // 耐久度
      short char_str,  // 攻撃力
      short char_def1, // 防御力
      short char_def2, // トルク力
      short char_spd,  // 機動力
      sbyte char_think,  // 思考
      sbyte char_dam,  // ダメージモーション
      sbyte char_alp,  // 半透明パーセント
      short char_eve,  // イベント番号
      sbyte char_ang   // キャラ回転角度
    )
    {
      int i;
      
      // Slots run from 0 to 199, the same range gchr_init clears.
      if( num >= 200 )return;
      
      short x2, y2;

      int cnt;
      {
        x = (short)(x * USER_KEY_BUTTON_MAX);
        y = (short)(y * USER_KEY_BUTTON_MAX);
        
      
        /* ワープの場合 */
        if( num == app.plyIdx && app.worpFlg != 0 )
        {
        	// When the player is placed during a warp, the map's own spawn point and facing are
        	// saved in scr_hensu[1111], [1112] and [316]. A warp target (worpPosX 0 or more) then
        	// replaces them.
        	app.scr_hensu[1111] = x;
        	app.scr_hensu[1112] = y;
        	app.scr_hensu[316] = muki;
        	if( app.worpPosX >= 0 )
        	{
          	x = (short)app.worpPosX;
          	y = (short)app.worpPosY;
          	muki = app.worpMuki;
        	}
        	// worpFlg 2 also clears worpWalk, so the step-in offset in the player branch is
        	// skipped, and it sets quick_save_flg to 2.
        	if( app.worpFlg == 2 )
        	{
            app.worpWalk = 0;
            app.quick_save_flg = 2;
          }
        	
          // Clearing worpFlg limits the warp handling to the first player placement after it was
          // set.
          app.worpFlg = 0;
        }
      
        app.gchr_spc[num] = -1;
        
        // Type 5 keeps its move_type in gchr_spc. Move types 5 and 6 are turned into type 4 with
        // move type 1, so the type tests below handle them as type 4.
        if( char_type == 5 )
        {
          app.gchr_spc[num] = move_type;
          switch( move_type ){
            case 0x05: // ダウンロードイベントカウント用の特殊型
            case 0x06: // ダウンロードイベントカウント用の特殊型
              char_type = 4;
              move_type = 1;
              break;
            default:
              break;
          }
        }
        
        /* 共通パラメータセット */
          app.gchr_eve[num] = (sbyte)char_eve;
          app.gchr_flg[num] |= 0x0001;
          
        app.gchr_image_num[num] = image_num;
        
        app.gchr_ofs_x[num] = 0;
        app.gchr_ofs_y[num] = 0;
        
          // For this image, char_hp is kept in gchr_para1 and no offsets apply. Otherwise
          // char_def2 and char_spd act as position tweaks, whatever their labels. Above 100 the
          // value becomes a stored offset: 104 gives offset 4 and leaves the position unchanged.
          // At 100 or less it is added to the scaled position: 8 moves it by 8.
          if(image_num == KEY_DIR_ANA_ALL4)
          {
            app.gchr_para1[num] = char_hp;
          }
          else
          {
            if( char_def2 > 100 )
            {
              app.gchr_ofs_x[num] = (sbyte)(char_def2-100);
            }
            else
            {
              x += char_def2;
            }
            if( char_spd > 100 )
            {
              app.gchr_ofs_y[num] = (sbyte)(char_spd-100);
            }
            else
            {
              y += char_spd;
            }
          }
        
        app.gchr_ofy[num] = app.gchr_ofy_tim[num] = 0;
        
        // x2 and y2 hold this spawn point; the player branch saves them in scr_hensu[296] and
        // [297] even if x and y move later.
        app.gchr_make_x[num] = x2 = app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = x;
        app.gchr_make_y[num] = y2 = app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = y;
        
        app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = muki;
        app.gchr_make_ang[num] = app.gchr_ang[num] = char_ang;
        
        app.gchr_move_type[num] = move_type;
        
        app.gchr_ptn_cnt[num] = 0;
        
        app.gchr_think_cnt[num] = 0;
        app.gchr_muki_chg[num] = app.gchr_act_cnt[num] = app.gchr_stp_cnt[num] = 0;
        
        app.gchr_char_type[num] = char_type;
        
        app.gchr_atr_type[num] = 1;
        // Collision size is one USER_KEY_BUTTON_MAX square for this image, and otherwise char_str
        // by char_def1 grid units.
        if(image_num == KEY_DIR_ANA_ALL4)
        {
          app.gchr_atr_size_x[num] = USER_KEY_BUTTON_MAX;
          app.gchr_atr_size_y[num] = USER_KEY_BUTTON_MAX;
        }
        else
        {
          app.gchr_atr_size_x[num] = (char_str * USER_KEY_BUTTON_MAX);
          app.gchr_atr_size_y[num] = (char_def1 * USER_KEY_BUTTON_MAX);
        }

        // char_think from 1 to 8 selects a row. The row's first value is ORed into gchr_flg and
        // its second into gchr_flg2; a char_think of 0 adds no flags.
        if( char_think != 0 )
        {
          int[][] tbl = new int[][]{
            new int[]{0x00000040, 0x00000000},
            new int[]{0x00000100, 0x00000000},
            new int[]{0x00000080, 0x00000000},
            new int[]{0x00000080, 0x00000008},
            new int[]{0x000000C0, 0x00000008},
            new int[]{0x00200000, 0x00000000},
            new int[]{0x00400000, 0x00000000},
            new int[]{0x00800000, 0x00000000},
          };
          app.gchr_flg[num]  |= tbl[char_think-1][0];
          app.gchr_flg2[num] |= tbl[char_think-1][1];
        }

        // char_alp is read as an unsigned byte; above 100 it loses 100 and sets flag 0x40000000.
        // Example: -106 reads as 150, giving alpha 50 with the flag set.
        if( char_alp != 0 )
        {
          int value;
          value = char_alp & 0xFF;
          if( value > 100 )
          {
            char_alp = (sbyte)(value-100);
            app.gchr_flg[num] |= 0x40000000;
          }
        }
        // Zero, negative and over-100 values become 100, and 1 becomes 0. Example: byte 230 turns
        // into 130, which wraps negative as an sbyte, so alpha ends at 100 while the flag stays
        // set.
        if( char_alp <= 0 || char_alp > 100 ) char_alp = 100;
        else if( char_alp == 1 )char_alp = 0;
        app.gchr_alpha[num] = char_alp;
        
        // This image gets HP 1 and special type 0. Any other character uses char_hp as
        // gchr_spc_type and starts with HP 0, which the player and move types 0x0A to 0x0D raise
        // to 1 below.
        if(image_num == KEY_DIR_ANA_ALL4)
        {
          app.gchr_spc_type[num] 
                  = 0;
          app.gchr_hp[num] 
                  = app.gchr_hp_max[num] 
                  = 1;
        }
        else
        {
          app.gchr_spc_type[num] 
                  = (sbyte)char_hp;
          app.gchr_hp[num] 
                  = app.gchr_hp_max[num] 
                  = 0;
        }
        
        app.gchr_spd[num] = KEY_DIR_SC_UP;
        app.gchr_bas_spd[num] = 8;
        
        app.gchr_make_z[num] = app.gchr_old_z[num]
                             = app.gchr_object_z[num] = app.gchr_z[num]
                             = app.gchr_bef_z[num] = 0;
        
        app.gchr_add_pru[num] = 0;
        app.gchr_add_pru_cnt[num] = app.gchr_rot_add[num] = app.gchr_rot_add_frame[num] = 0;
        
        app.gchr_talk_flg[num] = -1;
        app.gchr_ang_idx[num] = 0;
        app.gchr_blend_add_cnt[num] = 0;
        
        /* proc */
        if( num == app.plyIdx )
        {
          app.con_mst_flg = 0;
          // On continue, position, spawn point and facing come from scr_hensu[294] to [297] and
          // [1110], which an earlier player placement saved. continue_flg is cleared so the
          // restore happens once.
          if( app.continue_flg != 0 )
          {
            app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = x = app.scr_hensu[294];
            app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = y = app.scr_hensu[295];
            app.gchr_make_x[num] = x2 = app.scr_hensu[296];
            app.gchr_make_y[num] = y2 = app.scr_hensu[297];
            app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = muki = (sbyte)app.scr_hensu[1110];
            app.gchr_make_ang[num] = app.gchr_ang[num] = char_ang = 0;
            app.con_mst_flg = 1;
            app.continue_flg = 0;
            app.quick_save_cansel = 0;
            app.continue_pos_chk_flg = 1;
            app.ply_old_x = x;
            app.ply_old_y = y;
          }
          else
          {
            // Moves the player worpWalk / 4 grid units, in a direction set by muki. Even muki move
            // x by muki-1 (0 gives -1, 2 gives +1), and odd muki move y by 2-muki (1 gives +1, 3
            // gives -1). Example: muki 2 and worpWalk 8 add 2 units to x. A worpWalk below 4 moves
            // nothing.
            if( app.worpWalk != 0 )
            {
              if( ( muki & 1 ) == 0 )
              {
                x += (short)((muki-1) * (app.worpWalk/4) * USER_KEY_BUTTON_MAX);
                app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = x;
              }
              else
              {
                y += (short)((2-muki) * (app.worpWalk/4) * USER_KEY_BUTTON_MAX);
                app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = y;
              }
            }
          }
          
          // On map 0 or below, the player's position is also copied to scr_hensu[251] and [252].
          if( app.scr_hensu[299] <= 0 )
          {
            app.scr_hensu[251] = app.gchr_x[app.plyIdx];
            app.scr_hensu[252] = app.gchr_y[app.plyIdx];
          }
          app.gchr_hp[num] = app.gchr_hp_max[num] = 1;
          // These saves are what the continue branch above restores from.
          app.scr_hensu[294] = x;
          app.scr_hensu[295] = y;
          app.scr_hensu[296] = app.gchr_make_x[app.plyIdx] = x2;
          app.scr_hensu[297] = app.gchr_make_y[app.plyIdx] = y2;
          app.scr_hensu[1110] = muki;
          chara_worp(app, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
          app.gchr_flg[num] |= 0x6000;
          app.gchr_atr_type[num] = 1;
          
          app.scr_hensu[92] = app.gchr_muki[app.plyIdx];
          
          gctrl_play_make(app, num);
        }
        else if( num == 1 && image_num == 93 )
        {
          app.gchr_make_x[num] = app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = x = world_ride_pos_get( app, 0, 0 );
          app.gchr_make_y[num] = app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = y = world_ride_pos_get( app, 0, 1 );
          app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = muki = (sbyte)world_ride_pos_get( app, 0, 2 );
          app.gchr_make_ang[num] = app.gchr_ang[num] = char_ang = 0;
        }
        else if( num == 2 && image_num == 94 )
        {
          app.gchr_make_x[num] = app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = x = world_ride_pos_get( app, 1, 0 );
          app.gchr_make_y[num] = app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = y = world_ride_pos_get( app, 1, 1 );
          app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = muki = (sbyte)world_ride_pos_get( app, 1, 2 );
          app.gchr_make_ang[num] = app.gchr_ang[num] = char_ang = 0;
          app.gchr_flg[num] |= 0x40;
        }

        else if( image_num == KEY_DIR_ANA_ALL4 || image_num == KEY_DIR_ALL || image_num == 57 )
        {
          // The first chest placed after gchr_init fixes tboxIdx. A chest's number i is therefore
          // its slot distance from that first chest, so chest numbering depends on slot order.
          if( app.tboxIdx == (-1) )
            app.tboxIdx = num;
          i = num - app.tboxIdx;
          cnt = get_map_item_cnt( app, app.scr_hensu[299], app.scr_hensu[300] );

          // An opened chest switches to its open image through tbx_open_set and gets mini-map mark
          // -1. Any other chest may swap to a replacement closed image and gets mark 3.
          if( i < USER_KEY_BUTTON_MAX && i < cnt && tbox_open_chk( app, app.scr_hensu[299], i ) != 0 )
          {
            tbx_open_set( app, num );
            mini_map_point_set( app, x, y, app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], -1 );
          }
          else
          {
            ItemTbxPicChangeTbl chgTp = getClassItemTbxPicChangeTbl( app, num, 0 );
            if(chgTp!=null)
            {
				app.gchr_image_num[num] = (sbyte)chgTp.picCl;
            }

            mini_map_point_set( app, x, y, app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], 3 );
          }
          map_item_max_add( app, char_dam-1, i );
        }
        else if( char_type == KEY_DIR_SC_UP )
        {
          // Chest images are tested before char_type, so a chest never reaches the type branches
          // below.
          mini_map_point_set( app, app.gchr_x[num], app.gchr_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], 2 );
        }
        else if( char_type == KEY_DIR_SC_DN )
        {
          app.gchr_flg2[num] = 2; // no_wall_check
          // Move types 0 to 2 all become type 2 with move type 1 and flag 0x10. Type 0 stores the
          // slot in worp_chr_idx, and a later slot replaces it. Types 1 and 2 keep the lowest slot
          // in mst_chr_idx and obj_chr_idx. Type 3 keeps only the gchr_flg2 value set above.
          switch( move_type )
          {
            case 0:
              app.worp_chr_idx = num;
              app.gchr_flg[num] |= 0x0010;
              app.gchr_char_type[num] = 2;
              app.gchr_move_type[num] = 1;
              break;
            case 1:
              if( app.mst_chr_idx > num ) app.mst_chr_idx = num;
              app.gchr_flg[num] |= 0x0010;
              app.gchr_char_type[num] = 2;
              app.gchr_move_type[num] = 1;
              break;
            case 2:
              if( app.obj_chr_idx > num ) app.obj_chr_idx = num;
              app.gchr_flg[num] |= 0x0010;
              app.gchr_char_type[num] = 2;
              app.gchr_move_type[num] = 1;
              break;
            case 3:
              break;
          }
        }
        else if( char_type == 4 )
        {
          sp_chr_req( app, num );
        }
        else if( move_type == 5 )
        {
          mov_flor_init( app, num );
        }
        else if( move_type >= 0x0A && move_type <= 0x0D )
        {
          app.gchr_hp[num] = 1;
          app.gchr_spd[num] = app.gchr_bas_spd[num] = 6;
        }
        
        // Runs after every branch, using the final stored position.
        gchr_hig_get( app, num, app.gchr_x[num], app.gchr_y[num] );
      }
    }
    
    /// <summary>
    /// Switches a chest slot to its open picture. A change-table entry's picOp wins; otherwise the
    /// itbl rows map each closed image to its open one, and the -1 row ends the search. An image
    /// with no match gets 0, and bit 29 is always set.
    /// </summary>
    void tbx_open_set( GameLib app, int num )
    {
      int i;
      sbyte img = 0;
      
      sbyte[,] itbl = new sbyte[,]{
        { KEY_DIR_ANA_ALL4, KEY_SENSOR_INIT},
        { KEY_DIR_ALL, KEY_DIR_MAX},
        { 57, 58},
        { -1, 0},
      };
      
      i=0;

      ItemTbxPicChangeTbl chgTp = getClassItemTbxPicChangeTbl( app, num, 0 );
      if(chgTp!=null)
      {
        img = (sbyte)chgTp.picOp;
      }
      else
      {
        for(; itbl[i,0]!=-1; i+=1 )
        {
          if(app.gchr_image_num[num]==itbl[i,0])
          {
            img = itbl[i,1];
            break;
          }
        }
      }
      
      app.gchr_image_num[num] = img;
      /* eventmap index参照フラグ */
      app.gchr_flg[num] |= (1 << 29);
    }
    
    /// <summary>
    /// Marks chest cnt of map map_num as opened. The chests of all maps share one bit string from
    /// scr_hensu[320], 16 per word, and map_item_max_sum gives each map's first bit. Example: sum
    /// 20 and cnt 3 give bit 23, which is bit 7 of scr_hensu[321]. A sum of -1, or a cnt at or past
    /// map_item_max_tbl[map_num], changes nothing.
    /// </summary>
    void tbox_open( GameLib app, int map_num, int cnt )
    {
      if( map_item_max_sum[map_num] == (-1) )return;

      if( map_item_max_tbl[map_num] <= cnt )return;

      int work = 320;
      
      int num = cnt + map_item_max_sum[map_num];
      int bit = num % 16;
      int idx = num / 16;

      // Masking to 0xFFFF before the cast keeps the bit pattern when bit 15 is set.
      app.scr_hensu[work + idx] = (short)((((app.scr_hensu[work + idx] & 0xFFFF) | (1 << bit)) & 0xFFFF));
}

    /// <summary>
    /// Closes every chest of maps 0 to 99. get_map_item_init runs first, before the loops read each
    /// map's count from map_item_max_tbl.
    /// </summary>
    void tbox_all_close( GameLib app )
    {
      get_map_item_init( app );

      int i, j;
      
      for( i = 0 ; i < 100 ; i++ )
      {
        for( j = 0 ; j < map_item_max_tbl[i] ; j++ )
        {
          tbox_close( app, i, j );
        }
      }

      return;
    }
    
    /// <summary>
    /// Clears chest cnt's bit in the word array from scr_hensu[320], splitting the chest number by
    /// KEY_DIR_2 into word and bit. The same guards as in tbox_open leave maps with sum -1, and an
    /// out-of-range cnt, untouched.
    /// </summary>
    void tbox_close( GameLib app, int map_num, int cnt ){
      if( map_item_max_sum[map_num] == (-1) )return;

      if( map_item_max_tbl[map_num] <= cnt )return;

      int work = 320;
      
      int num = cnt + map_item_max_sum[map_num];
      int bit = num % KEY_DIR_2;
      int idx = num / KEY_DIR_2;
      
      app.scr_hensu[work + idx] = (short)((((app.scr_hensu[work + idx] & 0xFFFF) & ~(1 << bit))& 0xFFFF));
    }
}
