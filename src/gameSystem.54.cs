/*
 * Builds and runs the party status screen. One menu_stat_init overload opens a uGUI menu with a
 * CharaParam per party member; the other sets up a hand-drawn screen and pushes menu_stat_ctrl,
 * menu_stat_draw and menu_stat_ret as the active menu. Each frame the control step moves focus
 * between the character row (selOptSta 0) and the button and page area (selOptSta nonzero), and
 * the draw step renders the shown character's two pages, sliding between them while menu_pos_add_x
 * is nonzero. Picking the button calls menu_stat_skill_init, which fills have_item_list and
 * use_zoku_tbl and pushes the skill menu. These steps share their state only through fields of
 * app.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Linq;

public partial class gameSystem
{

	/* 味方データ */
	/* プロフィール項目のラベル（日本語） */
	private string[] personal_data_idx;
	/* プロフィール項目のラベル（英語） */
	private string[] e_personal_data_idx;
	/* プロフィール項目の値（多次元配列で、[プレイヤーID, 項目インデックス]で保持） */
	private string[,] personal_data;

	//----------------------------------------------------------------------
  // uGUIメニュー初期化
  //----------------------------------------------------------------------
  private void menu_stat_init(GameLib app)
  {
    this.GrowthBoardInit(app);
    uGUIObject.Create<uGUIMenu>(PrefabData.uGUIMenu);
    uGUIMenu.KeyMode = app.sys_save[31] == 0;
    // One CharaParam per party member, built from the character id stored at scr_hensu[269 +
    // slot]; with three members this reads slots 269, 270 and 271.
    uGUIMenu.CharaParam = Enumerable.Range(0, player_num_get(app))
                            .Select(x => new CharaParam(app.scr_hensu[269 + x])).ToList();
    uGUIMenu.ModeChange(MenuMode.Status_Main);
    // Pushes the uGUI menu's own control, draw and return handlers; the dmy overload pushes the
    // hand-drawn ones instead.
    this.add_menu(new Delegate(menu_uGUIMenu_ctrl), new Delegate(menu_uGUIMenu_draw), new Delegate(menu_uGUIMenu_ret));
  }

//----------------------------------------------------------------------
//  メニュー「ステータス」　初期化
//----------------------------------------------------------------------
 private   void menu_stat_init(GameLib app,int dmy)
{
    app.sftKeyChg=3;
    app.sftKeyChg2=0;

    // show_chr starts at slot 0, so the first party member is shown on open.
    app.show_chr_sel=1;
  	app.show_chr=0;   /* 表示キャラ */

    // gr is the character id in slot 0, used to load that character's portrait below.
    int gr = app.scr_hensu[269+app.show_chr];/* 表示キャラ画像 */
    app.selGrp = 0;
    app.selSys=0;
    app.selOpt=0;
    app.selOptSta=1;

   // genCnt decides when genFlg next advances in menu_stat_draw: one less than the last digit of
   // the current second, wrapped into 0..9; opening at second 40 gives 0 - 1 = -1, corrected to 9.
   app.genCnt=(System.DateTime.Now.Second%10)-1;//画像を表示するカウントを合わせる
 if(app.genCnt<0)
 {
  app.genCnt+=10;//1-9の場合、−して負の値にならないように調整
 }

    app.genFlg=0;

    sel_ctrl_init(app,0,app.selSys,1);/* 一覧用標準配置設定 */

    app.sub_cock_draw_cancel_flg=1;/* 戻る矢印の表示非表示指定　非表示 */

    // menu_stat_draw shows loading text instead of the portrait while menu_stat_img_set_flg is
    // nonzero.
    menu_stat_img_set(app,gr);		/* キャラ画像読込み */

       if(japan){
	    app.menu_title="ステータス";	/* タイトル */
      } else {
	    app.menu_title="Status";	/* タイトル */
      }

   menu_flick_init( app );
   page_window_touch_init( app );

    // menu_stat_ret undoes the selection, title and image settings made here.
    add_menu(new Delegate(menu_stat_ctrl),new Delegate(menu_stat_draw),new Delegate(menu_stat_ret));
}

  //----------------------------------------------------------------------
  //  メニュー「ステータス」　操作 
  //----------------------------------------------------------------------
 private   void menu_stat_ctrl(GameLib app)
{
  int old,b;
  int opt_chg_flg=0;
  int skill_init_flg=0;

	/* 逃げ中のとき操作を行わない */
	if(app.scr_hensu[305]!=1){
    int x;
    int opt_max=2;/* ステータスとその他 */
    int cur_grp;
    int cur_idx;
    int sc_key_idx;

    // cur_grp records the shown slot before any input so that a change made this frame, by direct
    // key or by left/right, is detected below and triggers a portrait reload.
    cur_grp = app.show_chr;

    // Direct-pick keys are read only when none of the joyCnt bits in this mask are held.
    if((app.joyCnt&1225L)==0){
      if((app.joyTrg&29360128L)!=0){/* キー指定 */
        // A button key picks selSys as its index minus 8; opt_chg_flg 1 makes the button branch
        // below open the skill menu this same frame, because selOptSta is forced to 1.
        sc_key_idx = get_sc_key_idx(app.joyTrg&29360128L);
        cur_idx = sc_key_idx - 8;

        app.selSys = cur_idx;
        sel_ctrl_init(app,0,app.selSys,1);

        opt_chg_flg=1;
	app.selOptSta=1;
      }else {
	if((app.joyTrg&4063232L)!=0){
	// A character key picks the slot as its index minus 3; opt_chg_flg 2 forces the character-row
	// branch so the reload runs even though focus has moved to the buttons.
	cur_idx = get_sc_key_idx(app.joyTrg&4063232L) - 3;
          if(cur_idx!=app.show_chr){
            app.show_chr=(sbyte)cur_idx;
            opt_chg_flg=2;
          }
	app.selOptSta=1;
	}
      }
    }

    // Character-row input runs while focus is on the row, or right after a direct character pick.
    if((app.selOptSta==0)||(opt_chg_flg == 2)){
      if((app.joyTrg&128L)!=0){/* 左 */
        app.show_chr--;
        if(app.show_chr<0){
          // Wraps around the party: with player_max 3, left from slot 0 gives -1 + 3 = 2.
          app.show_chr+=app.player_max;
        }
      }else 
      if((app.joyTrg&64L)!=0){/* 右 */
        app.show_chr++;
        if(app.show_chr>=app.player_max){
          app.show_chr=0;
        }
      }else
      if((app.joyTrg&1L)!=0){/* 上 */
          // Up and down both move focus to the button area and reset selSys to the first button.
          snd_req_sub(app,KEY_DIR_8,1);
      	  app.selOptSta=1;
	  app.selSys=0;
        sel_ctrl_init(app,0,app.selSys,1);
      }else
      if((app.joyTrg&8L)!=0){/* 下 */
          snd_req_sub(app,KEY_DIR_8,1);
      	  app.selOptSta=1;
	  app.selSys=0;
        sel_ctrl_init(app,0,app.selSys,1);
      }
        // Any slot change resets selOpt and reloads the portrait, flick and touch state for the
        // new character.
        if(cur_grp!=app.show_chr){/* キャラ変更 */
	  snd_req_sub(app,KEY_DIR_8,1);
          old = app.scr_hensu[269+app.show_chr];
          app.selOpt=0;
          menu_stat_img_set(app, old);		/* キャラ画像読込み */
       	  menu_flick_init( app );
       	  page_window_touch_init( app );
        }
    } else {
      int rt;
        // rt 0 means no flick; 2 and 3 jump to the first and last page respectively.
        rt = menu_flick_chk( app,app.selGrp,opt_max-1 );
        if( rt == 0 )
        {
          // A tap on page indicator rt - 1 slides there, or resets touch state if it is already
          // the current page. Since rt is reassigned here, key input below is read only when
          // neither a flick nor a tap acted.
          rt = page_window_touch_ctrl( app, 320, KEY_DIR_4,KEY_DIR_14,KEY_DIR_22,opt_max,app.selGrp );
          if( rt > 0 ){
            if((rt-1)!=app.selGrp){
              snd_req_sub(app,KEY_DIR_9,1);
              menu_flick_set( app,rt-1,app.selGrp,1,0 );
            } else {
              page_window_touch_init( app );
            }
          }
        }
        else if( rt == 2 ){
            menu_flick_set( app, 0, app.selGrp,1 ,1);
        }
        else if( rt == 3 ){
            menu_flick_set( app, opt_max-1, app.selGrp,1 ,1);
        }

        if( rt == 0 )
        {
          // The select key, or a button key picked this frame, opens the skill menu for the
          // current selSys.
          if((app.joyTrg&_KEY_DIR_SELECT)!=0 || (opt_chg_flg == 1)){/* スキル・魔法 */
            snd_req_sub(app,KEY_DIR_9,1);
            menu_stat_skill_init(app);
            skill_init_flg=1;
          } else {
            old=app.selSys;
            app.selSys = sel_ctrl(app);

            if((app.joyTrg&1L)!=0){/* 上 */
              snd_req_sub(app,KEY_DIR_8,1);
	      // Up or down returns focus to the character row.
	      app.selOptSta=0;
            } else 
            if((app.joyTrg&8L)!=0){/* 下 */
              snd_req_sub(app,KEY_DIR_8,1);
	      app.selOptSta=0;
            } else 
            if(	(((app.joyCnt&128L)!=0) || (app.joyTrg&_KEY_DIR_SC_UP)!=0)
            ){/* 左 */
                snd_req_sub(app,KEY_DIR_8,1);
                // Held left or the on-screen left arrow starts a slide to the previous page by
                // setting the scroll speed; on the first page it wraps to the last page with
                // menu_flick_set instead. Right mirrors this toward the next page.
                if(app.selGrp>0){
                  app.menu_pos_add_x=0;
                  app.menu_pos_spd_x=1;
                } else {
                  menu_flick_set( app,opt_max-1,app.selGrp,1 ,1);
                }
            } else 
            if(	(((app.joyCnt&64L)!=0) || (app.joyTrg&_KEY_DIR_SC_DN)!=0)
            ){/* 右 */
                snd_req_sub(app,KEY_DIR_8,1);
                if(app.selGrp<opt_max-1){
                  app.menu_pos_add_x=0;
                  app.menu_pos_spd_x=-1;
                } else {
                  menu_flick_set( app, 0, app.selGrp,1 ,1);
                }
            }
          }
        }
        // Advances any running slide or flick; when it reports a change and a jump target is
        // pending, selGrp takes that page and the target is cleared to -1, which the draw step
        // reads as no jump.
        x = menu_flick_ctrl( app,ref app.selGrp,1 );
        if(x!=0 && app.menu_flick_jump_idx >= 0) {
        app.selGrp=app.menu_flick_jump_idx;
        app.menu_flick_jump_idx=-1;
	}
    }
  }
}

  //----------------------------------------------------------------------
  //
  //----------------------------------------------------------------------
 private   void menu_stat_draw(GameLib app)
{
    // k is a fixed 60-pixel upward shift applied to most text rows.
    int j,k=60,y,i,x,min,w,h,l;

    int b;
    int idx = 1;
    int basey;
    int basex=0;
    int dir=1;
    int opt_max=2;
    int max_width = 456;

    int gLayer=100;

	/* 味方一覧 */

    int dst_bottom;
    int btn_paddingx=0;
    int btn_paddingy=0;
	int [] dsta = new int[]{ 966,1020,1074,1128,1182 };
    // Each row holds the three scr_hensu bases summed for one stat, in the order STR, VIT, INT,
    // SPD; a stat's total is scr_hensu[base + j] over the three bases.
    int [,] baseya = new int[4,3]{{474,562,936},{490,570,944},{498,586,960},{506,578,952}};
    // Portrait offsets added to the base position, one row per character id j.
    int [,] opt = new int[,] {
        {    0,     0 },
        {  -45 +  0 ,     0 },
        {  -32,     -2 },
        {     0,   -90 },
        {   46,     0 }
    };
    string [] st = new string[]{"ＳＴＲ","ＶＩＴ","ＩＮＴ","ＳＰＤ" };
    string [] eg = new string[]{"STR","VIT","INT","SPD" };
	int [] sta_bg_dat_idx = new int[] { 896,904,912,920,928 };
	int [] but = new int[]{ 426,434,442,450,458 };
    // Label colors for the three profile entries on page 1, in entry order.
    int [] tbl = new int[] { 0xfffc00, 0xff8caf, 0xfff0 };/*以下の順*/
	int[] bg_pic = new int[] {      59 };
    int[] but_pic = new int[] {      -1 };/* 表示なし */

    i = app.scr_hensu[ 269+app.show_chr ];

    // A pending flick jump draws the target page with no slide offset; otherwise the current page
    // is drawn at the slide offset.
    if( app.menu_flick_jump_idx >= 0 )
    {
      page_window_draw( app, 320, KEY_DIR_4,KEY_DIR_14,KEY_DIR_22,opt_max,app.menu_flick_jump_idx,0,640 );
    }
    else
    {
      page_window_draw( app, 320, KEY_DIR_4,KEY_DIR_14,KEY_DIR_22,opt_max,app.selGrp,app.menu_pos_add_x,640 );
    }

	basey =0;
    i = app.scr_hensu[269+app.show_chr];

  	System.DateTime dt=System.DateTime.Now;
 
    // genFlg cycles 0, 1, 2, 3 and selects the portrait variant. Each match resets genCnt to one
    // below the current digit, so the next match is 9 seconds later: a match at second 49 sets
    // genCnt 8, and the next match is at 58.
    if((dt.Second%10)==app.genCnt)
 {
  app.genFlg+=1;
  if(app.genFlg>3)
  app.genFlg=0;
  
  app.genCnt=(System.DateTime.Now.Second%10)-1;//画像を表示するカウントを合わせる
 if(app.genCnt<0)
 {
  app.genCnt+=10;//1-9の場合、−して負の値にならないように調整
 }
 }

      j=i;
      if(menu_stat_img_set_flg!=0){
	__setColor(app,0xffffff);
	setHutiColor(app,0);/* 影の色 */
      if(japan){
	drawString_sub(app,"Ｎｏｗ Ｌｏａｄｉｎｇ",664,300,9);
      } else {
	drawString_sub(app,"Now loading...",664,300,9);
      }
      } else {
	 idx=0;
	 menu_bup_draw( app,432 + opt[j,0],8 + opt[j,1],j,app.genFlg,idx,100 );
      }

        min = h = 0;
        l = y = 0;
        drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);

    setFont( 0, KEY_DIR_16 );
    __setColor(app,0xffffff);
    setShadowColor(app,0x000000);
    drawString_sub(app,get_chr_name(app,j),199,72-k+10,9);

    idx=0;
    // Only the first button is drawn; it is highlighted when selected with focus on the buttons
    // and sys_save[31] nonzero.
    for(idx=0;idx<1;idx++){
    dst_bottom=100;
    gLayer=100;
//ボタンの大きさ//
	btn_paddingx=0;
	btn_paddingy=0;
  	if((idx == app.selSys)&&(app.selOptSta!=0)){
        if(app.sys_save[31]!=0){
		dst_bottom = icade_col_par_get();
        }
	}
		// While its key is held the button shrinks to KEY_ALL_WORK_IDX percent and is padded to
		// stay centered: a 100-pixel pattern at 90 percent gets (100 - 90) / 2 = 5 pixels of
		// padding.
		if(((app.joy & key_idx_flg_tbl[KEY_DIR_8+idx]) != 0))
		{
			gLayer =KEY_ALL_WORK_IDX;

			w=get_ptn_width(app,bg_pic[idx]);
			h=get_ptn_height(app,bg_pic[idx]);

			btn_paddingx=(w - (w*gLayer/100))/2;
			btn_paddingy=(h - (h*gLayer/100))/2;
		}
        draw_ptn_sub2( app, bg_pic[idx], 868+btn_paddingx, KEY_DIR_MENU+(idx*70)+btn_paddingy,
          gLayer, gLayer, 0, 100,
          dst_bottom,0,0,0,0,0,0);
        if(  but_pic[idx]!=-1 ){
        draw_ptn_sub2( app, but_pic[idx], 868+btn_paddingx + 6,
        KEY_DIR_MENU + (idx * 70) + btn_paddingy+KEY_DIR_ANA_ALL,
        gLayer,  gLayer, 0, 100,
          dst_bottom,0,0,0,0,0,0);

        }
        // Registers the button's unscaled area as the touch region for key KEY_DIR_8 + idx.
        sys_key_req(KEY_DIR_8 + idx, 868, KEY_DIR_MENU + (idx * 70),
          get_ptn_width(app,bg_pic[idx]) , get_ptn_height(app,bg_pic[idx]),1,2);
	}

    /* 味方誰を見るか切り替える */
    for(idx=0;idx<app.player_max;idx++){
      // Places portraits 90 pixels apart and shifts the start left as the party grows.
      x= 190-( (app.player_max-1)*KEY_DIR_31) + ( idx * 90);
      y= 564;
      dst_bottom=0;
      // dst_bottom 2 highlights the shown character only while focus is on the row and
      // sys_save[31] is nonzero.
      if((idx == app.show_chr)&&(app.selOptSta==0)){
        if(app.sys_save[31]!=0){
	  dst_bottom=2;
        }
      }
      menu_bup_draw_sub( app, x, y, app.scr_hensu[269+idx], 0 ,0, dst_bottom, 0, -1);
      sys_key_req(KEY_DIR_3 + idx, x, 564, 90, 66,1,2);
      if(idx == app.show_chr){
	window_draw( app, x, y, 90, 66,0x100,11,100);
      }
    }

    // During a slide, drawing is clipped to the page area and origins become relative to the clip;
    // two pages are drawn, the current one and its neighbor.
    if( app.menu_pos_add_x != 0 )
    {
      req_flush( 1 );
      g2d_req_init( layer_zoom[cam_layer], KEY_DIR_12+screen_ofx, basey-screen_ofy, 400, 960, 200, 480 );
      clip_enable_flg=false;
      basex -= KEY_DIR_12 + screen_ofx;
      basey -= screen_ofy;
      y=2;
    }
    else
    {
      y=1;
    }
    w=app.selGrp;

    for(int k_1=0; k_1<y; k_1++){
      min = basex+KEY_DIR_MAX+app.menu_pos_add_x;
      // A positive offset means the previous page slides in, so the neighbor is one page lower and
      // 640 pixels to the left; otherwise it is the next page 640 pixels right. With selGrp 0 and
      // a negative offset, page 0 is drawn at min and page 1 at min + 640.
      if((k_1!=0)&&(app.menu_pos_add_x>0)){
        dir=-1;
      }
      if((app.menu_flick_jump_idx >= 0)&&(k_1 > 0)) w=app.menu_flick_jump_idx;
      else w=w+(k_1*dir);
      min=min+(640*(k_1*dir));
      switch(w){
      case 0:
        if(japan){//日本語
          drawString_sub(app,"ＬＶ",min+4,basey+161-k,8);
          drawString_sub(app,"ＮＥＸＴ",min+8,basey+161+KEY_DIR_26-k,8);
        } else {
          drawString_sub(app,"Lv",min+4,basey+161-k,8);
          drawString_sub(app,"Next",min+8,basey+161+KEY_DIR_26-k,8);
	}
        // Level is stored zero-based, so a stored 0 shows as 1.
        draw_kazu_str_sub( app,app.scr_hensu[738+j]+1,1, min+266, basey+161-k,1,8,22);
        // Experience to next level, read through sint_get from two scr_hensu slots per character,
        // is shown only below stored level 98; otherwise a placeholder string is drawn.
        if(app.scr_hensu[738+j]<98){
          draw_kazu_str_sub( app,sint_get(app,app.scr_hensu,746+j*2),1, min+266, basey+161+KEY_DIR_26-k,1,8,22);
        } else {
          minus_draw_str( app,min+266, basey+161+KEY_DIR_26-k,7,1,8,22 );
        }

        if(japan){
          drawString_sub(app,"ＨＰ",min+8,basey+161+80-k,8);//HP
        } else {
          drawString_sub(app,"HP",min+8,basey+161+80-k,8);//HP
	}
        x=chr_para_get(app,j,8);
        i=0xffffff;
        // HP turns red when current HP is below a fifth of parameter 8: 500 gives 100, so a
        // current 99 is red.
        if((int)(x/5)>chr_para_get(app,j,6)){
          i=0xff432e;
        }
        __setColor(app,i);
        stat_gage_draw(app,chr_para_get(app,j,6),x,min+177+20,basey+161+105-k,0);
        draw_kazu_str_sub( app,chr_para_get(app,j,6),1, min+266, basey+161+80-k,1,8,22);
        __setColor(app,0xffffff);

        for(l=0; l<4; l++){
          if(japan){
            drawString_sub(app,st[l],min+8,basey+161+200+(l*KEY_DIR_26)-k,8);//STR,VIT,INT,SPD
          } else {
            drawString_sub(app,eg[l],min+8,basey+161+200+(l*KEY_DIR_26)-k,8);//STR,VIT,INT,SPD
          }
          // Totals over 9999 are capped: 5000 + 4000 + 1500 = 10500 shows as 9999.
          x=app.scr_hensu[baseya[l,0]+j]+app.scr_hensu[baseya[l,1]+j]+app.scr_hensu[baseya[l,2]+j];
          if(x>9999){
            x=9999;
          }
          draw_kazu_str_sub( app,x,1, min+266, basey+161+200+(l*KEY_DIR_26)-k,1,8,22);
        }

//攻撃
        if(japan){
          drawString_sub(app,"ＡＴＫ",min+8,basey+161+360-k,8);//ATK
        } else {
          drawString_sub(app,"ATK",min+8,basey+161+360-k,8);//ATK
	}
        x=get_equ_wep_atk(app,j,0);
        draw_kazu_str_sub( app,x,1, min+266, basey+161+360-k,1,8,22);

//防御
        if(japan){
          drawString_sub(app,"ＤＥＦ",min+8,basey+161+400-k,8);//DEF
        } else {
          drawString_sub(app,"DEF",min+8,basey+161+400-k,8);//DEF
	}
        // Defense sums the same three bases as VIT, then adds amr_def_tbl bonuses for two
        // equipment slots whose ids pass their thresholds, indexed by id minus 200.
        x=app.scr_hensu[490+j]+app.scr_hensu[570+j]+app.scr_hensu[944+j];
        if(app.scr_hensu[3192+j]>=280){
          x += amr_def_tbl[app.scr_hensu[3192+j]-200];
        }
        if(app.scr_hensu[522+j]>=200){
          x += amr_def_tbl[app.scr_hensu[522+j]-200];
        }
        draw_kazu_str_sub( app,x,1, min+266, basey+161+400-k,1,8,22);
        break;

      case 1:
        if(japan){
          drawString_sub(app,"身長",min+8,basey+211-k+10,8);
          // Page 1: height and weight come from personal_data columns 3 and 4.
          drawString_sub(app,personal_data[j,3]+"ｃｍ",min+8+81,basey+211-k+10,8);
          drawString_sub(app,"体重",min+8,basey+211+KEY_DIR_26-k+10,8);
          drawString_sub(app,personal_data[j,4],min+8+81,basey+211+KEY_DIR_26-k+10,8);
        } else{
          drawString_sub(app,"Height: ",min+8,basey+211-k+10,8);
          drawString_sub(app,personal_data[j,3]+"ｃｍ",min+8+81,basey+211-k+10,8);
          drawString_sub(app,"Weight: ",min+8,basey+211+KEY_DIR_26-k+10,8);
          drawString_sub(app,personal_data[j,4],min+8+81,basey+211+KEY_DIR_26-k+10,8);
	}
        for(l=0; l<3; l++){
          __setColor(app,tbl[l]);
          if(japan){
            drawString_sub(app,personal_data_idx[l],min+8,basey+343+l*88-k,8);
          } else {
            drawString_sub(app,e_personal_data_idx[l],min+8,basey+343+l*88-k,8);
	  }
          __setColor(app,0xffffff);
          // Columns 0 to 2 are labeled entries, each text passed through get_quest_setumei_chg
          // before drawing.
          drawString_sub(app,get_quest_setumei_chg(app,personal_data[j,l]),min+8,basey+343+KEY_DIR_30+l*88-k,8);
        }
        break;
      }
    }
    setFont( 0, KEY_DIR_10 );

    // Ends the clipped slide drawing and restores full-screen output.
    if(app.menu_pos_add_x!=0){
      req_flush( 1 );
      g2d_req_init( layer_zoom[cam_layer] );
      clip_enable_flg=true;
    }


    // Page arrows appear only while focus is on the buttons; they bob by sysTim / 4 % 4 pixels and
    // register as the SC_UP and SC_DN keys that the control step reads as left and right.
    if(app.selOptSta!=0){
      draw_ptn_sub2( app, 244, 10 - ( app.sysTim / 4 % 4 ), 288, 100, 100, 0, 70,  100,0,0,0,0,0,0 );
      sys_key_req( KEY_DIR_SC_UP, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2 );
      draw_ptn_sub2( app, 245, 580 + ( app.sysTim / 4 % 4 ), 288, 100, 100, 0, 70,  100,0,0,0,0,0,0 );
      sys_key_req( KEY_DIR_SC_DN, 575, 290, KEY_DIR_ANA_ALL, 60, 1, 2 );
    }
}


  //----------------------------------------------------------------------
  // 
  //----------------------------------------------------------------------
 private   void menu_stat_ret(GameLib app)
{
  app.sftKeyChg2=0;
  app.selOpt=0;
  app.show_chr_sel=0;
  // Restores the standard selection layout for the main menu list at selMnu.
  sel_ctrl_sub_init(app,2,app.selMnu,KEY_DIR_SC_UP,3,1);/* 標準配置設定 */
  // Frees image slot 4, which held the portrait.
  image_delete(app,4);/* 味方の顔画像 */
	app.sub_cock_draw_cancel_flg=0;
	 app.genFlg=0;
    if(japan){
	app.menu_title="MENU";
    } else {
	app.menu_title="Menu";
    }
  kill_menu();
}



  //----------------------------------------------------------------------
  // 道具・スキル　初期化
  //----------------------------------------------------------------------
 private   void menu_stat_skill_init(GameLib app)
{
  // For selSys 1 or 3 and up, the list position and the item id under it are saved into the keep
  // fields and bcombo_work_bk first, because have_item_list is reset and overwritten below.
  if((app.selSys==1)||(app.selSys>=3)){
    app.itemIdxKeep=app.itemIdx;/* 一時退避 */
    app.itemIdxStaKeep=app.itemIdxSta;
    app.bcombo_work_bk[0]=app.selEqu;
    app.bcombo_work_bk[1]=app.have_item_list[ app.itemIdxKeep ];
  }
    app.itemIdx=0;
    app.itemIdxSta=0;
    app.have_item_list_max=0;/* 所有リストの数 */
    app.selUse=0;

    app.selPos=1;
    // selEqu takes the current status page; selGrp restarts at 0 for the skill menu.
    app.selEqu=app.selGrp;
    app.selGrp=0;


    app.selOpt=app.show_chr;   /* 共用変数に表示キャラクターのIDを入れる */
    app.bcombo_list_show=0;

    if(japan){
      app.menu_title = "魔法・スキル";
    } else {
      app.menu_title = "Magic/Skill";
    }

    menu_flick_init(app);
    page_window_touch_init(app);

    app.selPos=0;

    // selSys 0 lists the character's weapon attributes and skills and sets up selection over
    // use_zoku_max rows.
    if(app.selSys==0){/* 魔法・スキル */
      use_zoku_set(app,app.scr_hensu[269+app.show_chr],1);/* 武器属性表示最新化 */
      use_skill_list_set(app,0,app.scr_hensu[269+app.show_chr],4);/* スキルに必要な武器と個人用 */
      sel_ctrl_init(app,1,app.selGrp,app.use_zoku_max);
    }else if((app.selSys==1)||(app.selSys>=3)){/* 各装備欄 進化・能力値 */
        int sl,k,cnt;
        int item_off=app.bcombo_work_bk[1];
	bool ok_flg=false;
	bool bok_flg=false;

        // The ace_use_skill_type_tbl row for item id minus 300 holds triples of source, required
        // skill_data_tbl column-6 value and skill type. Source 0 searches the weapon attribute's
        // skill range; source 1 searches the character's own range at skl_start_tbl[5 + character
        // id].
        for(cnt=ace_use_skill_type_tbl[item_off-300].Length/3, k=0; k < cnt; k++)
        {

            if(ace_use_skill_type_tbl[item_off-300][k*3]==0){/* 武器の場合 */
              sl=skl_start_tbl[item_dat_tbl[item_off][1]];/* 武器属性の1つ目のスキル番号取得 */
              for(;sl<skl_start_tbl[item_dat_tbl[item_off][1]]+
              skl_max_tbl[item_dat_tbl[item_off][1]];sl++){ /* 検索 */
                if((skill_type_tbl[sl]==ace_use_skill_type_tbl[item_off-300][k*3+2])
                   &&(skill_data_tbl[sl][6]==ace_use_skill_type_tbl[item_off-300][k*3+1])/* スキル編集できるもの */
                ){
			app.have_item_list[ app.have_item_list_max ]=(short)sl;
			app.have_item_list_max++;
			ok_flg=true;
                }
              }
            }else if(ace_use_skill_type_tbl[item_off-300][k*3]==1){          
              sl=skl_start_tbl[5+app.scr_hensu[269+app.show_chr]];/* 個別スキル属性の1つ目のスキル番号取得 */
              for(;sl<skl_start_tbl[5+app.scr_hensu[269+app.show_chr]]+
              skl_max_tbl[5+app.scr_hensu[269+app.show_chr]];sl++){ /* 検索 */
                if((skill_type_tbl[sl]==ace_use_skill_type_tbl[item_off-300][k*3+2])
                   &&(skill_data_tbl[sl][6]==ace_use_skill_type_tbl[item_off-300][k*3+1])/* スキル編集できるもの */
                ){
			// Personal skills are appended only when no weapon skill matched in an earlier triple,
			// but bok_flg is set either way so the personal row still appears.
			if(!ok_flg){
				app.have_item_list[ app.have_item_list_max ]=(short)sl;
				app.have_item_list_max++;
			}
			bok_flg=true;
                }
              }
            }
        }
            // use_zoku_tbl gets the weapon attribute row first when weapon skills matched, then
            // row 5 for personal skills.
            app.use_zoku_max=0;
  
            if(ok_flg){
              app.use_zoku_tbl[app.use_zoku_max]=(short)item_dat_tbl[item_off][1];/* 属性行追加 */
              app.use_zoku_max++;
            }
            if(bok_flg){
              app.use_zoku_tbl[ app.use_zoku_max ]=5;
              app.use_zoku_max++;
            }


    }

     // selPos 1 starts on the equip skill list when any skill was found; otherwise it stays 0. For
     // selSys 2 neither branch runs, so the list stays empty.
     if(app.have_item_list_max>0){
        app.selPos=1;/* 装備スキル欄 */
     }

    add_menu(new Delegate(menu_stat_skill_ctrl),new Delegate(menu_stat_skill_draw),new Delegate(menu_stat_skill_ret));
}
}
