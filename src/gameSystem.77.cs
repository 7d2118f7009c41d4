/*
 * Battle-screen helpers on the partial gameSystem class, all reading and writing battle state held
 * on a shared GameLib instance. They draw the two-line battle message log. They pick a default
 * target when a command starts (fast_tag_set, then fast_tag_set_sub, then fast_area_tag_get), and
 * show target arrows and dimming by battle phase (tag_sel_draw, then the per-phase setters, then
 * tag_area_draw_sub and tag_area_draw). They draw enemy HP bars (emy_hp_bar_draw,
 * stat_emy_hp_draw, btl_hp_gage_draw), choose the actor's activation animation, and hold small
 * helpers for berserk checks, a countdown screen flash and a skill-to-model lookup. Indices below
 * btl_ply_max are allies and enemies follow, so enemy-relative tables are read at idx-btl_ply_max.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Advertisements;

//////////////////////////    戦闘処理系   ////////////////////////////

public partial class gameSystem {

    // tap area of each monster model (img number): x, y offset, width, height
    short[][]	btl_mon_tap_aera_ofs_tbl = {
        new short[] { 0, 0, 128, 128 },
        new short[] { 0, 0, 128, 128 },
        new short[] { 0, 0, 128, 128 }
    };	// キャラのタッチエリア

    // 敵の大きさにあわせた、実際にタップしてもいい範囲(縦横）
    // width and height by size class 0..8
    short[,]	btl_mon_size_tap_area = {
        { 128, 128 }, { 128, 128 }, { 128, 128 }, { 128, 128 }, { 128, 128 },
        { 128, 128 }, { 128, 128 }, { 128, 128 }, { 128, 128 }
    };

    // 発動モーション指定フラグ
    // one per skill_data_tbl row (366); 0 for all
    short[]		skl_hatudou_motion_type = new short[366];

    // 敵の変身（スキル発動）させるスキル
    // (skill, model) pairs; none
    short[]		emy_skill_chg_model = { };



    /////////////////////////////////////
    // 戦闘時ログ
    /////////////////////////////////////

    void btl_msg_log_draw( GameLib app ){

        // size accumulates the log window height, and ofsf moves the second line up 3 pixels
        // unless the first line is also shown.
        int		size=0;
        int		ofy=12;
        int		tbl_ofs=0;
        int		color=0;
        Color	col;
        int		log_num=0;
        int		ofsf=-3;

        // The window is drawn only while at least one line has a nonzero timer. Its height is
        // 48+42=90 for both lines, 48+1=49 for the first line alone and 42+1=43 for the second
        // line alone.
        if( app.btl_msg_log_time!=0 || app.btl_msg_log_time2!=0 ){

            if( app.btl_msg_log_time!=0 ){
                size+=48;		// 2行目
                ofsf=0;
                log_num++;
            }
            if( app.btl_msg_log_time2!=0 ){
                size+=42;
                log_num++;
            }
            if( log_num==1 ){
                size++;
            }
            // req_col2 is saved and put back around window_draw, so any change window_draw makes
            // to it does not carry into later drawing.
            col=req_col2;
            window_draw( app, ofy, 472, 616, size, 1, 0, 100 );
            req_col2=col;
        }
        setFont( 0, 24 );
        // The first line uses color 6 while btl_skl_msg_flg is set and color 0 otherwise, at y
        // 484.
        if( app.btl_msg_log_time!=0 ){
            color=0;
            if( app.btl_skl_msg_flg==true ){
                color=6;
            }

            tbl_ofs=0;

            _code_drawString2( app, app.btl_msg_log_tbl, 320, 484+tbl_ofs, color, 1, 0 );
        }
        if( app.btl_msg_log_time2!=0 ){
            tbl_ofs=0;
            if( app.btl_msg_log_time!=0 ){
                tbl_ofs=38;
            }
            color=0;

            // The second line is always color 0. Alone it sits at 484+0-3=481; under a first line
            // it sits at 484+38+0=522.
            _code_drawString2( app, app.btl_msg_log_tbl2, 320, 484+tbl_ofs+ofsf, 0, 1, 0 );
        }
        setFont( 0, 24 );
    }
    /// <summary>
    /// Empties both log lines and zeroes both timers, so btl_msg_log_draw draws nothing until a
    /// timer is set again; it also clears the skill, code-message and no-speedup flags.
    /// </summary>
    void btl_msg_log_clear( GameLib app ){

        app.btl_msg_log_tbl="";
        app.btl_msg_log_time=0;
        app.btl_msg_log_tbl2="";
        app.btl_msg_log_time2=0;
        app.btl_skl_msg_flg=false;
        app.btl_code_msg_draw_flg=false;
        app.auto_moji_non_kasoku_flg=false;

    }

    /////////////////////////////////////
    // 味方をアタッチ優先で弾く
    /////////////////////////////////////
    // mode				0	敵
    //					1	味方
    // hp_chk_mode		0	殺してしまう　1・・・復活
    // forward_chk_flg	0	前衛の敵を優先

    int fast_area_tag_get( GameLib app, int mode, int hp_chk_mode, int forward_chk_flg ){

        // Mode 0 returns -1 because its branch is empty. Mode 1 scans area slots 5 through 17
        // through area_emy_idx_get, skips empty slots and characters with flag bit 0x00020000, and
        // takes the first whose HP fits hp_chk_mode (0 means alive, 1 means HP at or below 0).
        // When forward_chk_flg is nonzero, the character must also have position 0.
        int		m=0,n;
        int		flg=-1;

        if( mode==0 ){
        }else{
            // With no match the result stays btl_ply_max, so callers that subtract btl_ply_max get
            // enemy 0.
            flg=app.btl_ply_max;
            for( m=5; m<24-6; m++ ){
                n=area_emy_idx_get( app, m );
                // 消えてます
                if( n!=-1 ){
                    if( (app.btl_chr_flg[n]&0x00020000)==0 ){
                        if( (hp_chk_mode==0 && app.btl_chr_hp[n]>0) || (hp_chk_mode==1 && app.btl_chr_hp[n]<=0 )){
                            if( forward_chk_flg==0 || app.btl_chr_pos[n]==0 ){
                                flg=n;
                                break;
                            }
                        }
                    }
                }
            }
        }
        return( flg );

    }

    /////////////////////////////////////
    // タグセット
    /////////////////////////////////////

    void fast_tag_set( GameLib app, int mode ){
        // The target type is column 3 of the current skill row, and sel_mode 0 lets
        // fast_tag_set_sub choose the default character itself.
        fast_tag_set_sub( app, mode, 0, skill_data_tbl[app.skillIdxSta][3] );
    }
    void fast_tag_set_sub( GameLib app, int mode, int sel_mode, int target ){

        int	m=0;

        // Old targets are reset before any new one is set, and area_check starts from 0 on both
        // sides.
        btl_target_reset( app );
        app.area_check=0;
        if( mode==0 ){
            if( sel_mode==0 ){
                // Scans allies from index 0 and breaks as soon as selUse is set. Characters with
                // any of flag bits 0x01080000 are skipped.
                for(;;){
                    // 自分単体時は自分自身が選択される
                    if( target==2 || skill_data_tbl[app.skillIdxSta][11]==-102 ){
                        // Target type 2, or skill column 11 equal to -102, selects the acting
                        // character at the head of btl_act_que_tbl.
                        app.selUse=(sbyte)app.btl_act_que_tbl[0];
                        break;
                    }
                    // 順番に見て生きてるもの or ステータスがあるやつを対象にする->消えてなくて復活対象優先
                    if( m>=0 && (app.btl_chr_flg[m]&0x01080000)==0 ){
                        // 守護天使のみえみえ対策
                        if( app.btl_com_dat==3 && (item_dat_tbl[(int)app.have_item_list[app.itemIdx]][0x2]==45 || item_dat_tbl[(int)app.have_item_list[app.itemIdx]][0x2]==79 ) ){
                            // Items whose column 2 is 45 or 79 take the first unflagged ally
                            // regardless of HP.
                            app.selUse=(sbyte)m;
                            break;
                        }
                        // Items 33/34, and commands 2 or 10 whose skill column 8 is 22, accept
                        // only a downed ally without flag bit 0x00080000. All other cases need HP
                        // above 0, and target types 4 to 6 also need position 0.
                        if(
                                // いんちき・・・　答え合わせのため・・・　再チェックの必要有り
                                ( app.btl_com_dat==3 && (item_dat_tbl[(int)app.have_item_list[app.itemIdx]][0x2]==33 || item_dat_tbl[(int)app.have_item_list[app.itemIdx]][0x2]==34 ) ) ||
                                  ( ( app.btl_com_dat==2 || app.btl_com_dat==10 ) && skill_data_tbl[app.skillIdxSta][8]==22 )
                            ){
                                // 死んだやつを残す・・・レイズの強制選択
                                if( app.btl_chr_hp[m]<=0 && (app.btl_chr_flg[m]&0x00080000)==0 ){
                                    app.selUse=(sbyte)m;
                                    break;
                                }

                            }else if( app.btl_chr_hp[m]>0 ){
                                // その他の場合
                                if( target==4 || target==5 || target==6 ){
                                    // 前衛？
                                    if( app.btl_chr_pos[m]==0 ){
                                        app.selUse=(sbyte)m;
                                        break;
                                    }

                                }else{
                                    app.selUse=(sbyte)m;
                                    break;
                                }

                            }
                    }
                    m++;
                    // After the last ally fails, the fallback picks the first living unflagged
                    // ally. For example, a revive with nobody down lands on that ally; with no
                    // living ally either, selUse keeps its previous value.
                    if( m>=app.btl_ply_max ){
                        // もう一度味方を順に見る
                        m=0;
                        m=0;
                        for(; m<app.btl_ply_max; m++ ){
                            if( app.btl_chr_hp[m]>0 && (app.btl_chr_flg[m]&0x01080000)==0 ){
                                app.selUse=(sbyte)m;
                                break;
                            }
                        }
                        break;
                    }
                }

            }

            // アイテムも弾く
            if( app.btl_com_dat==3 && (item_dat_tbl[(int)app.have_item_list[app.itemIdx]][0x2]==45 ||
                                item_dat_tbl[(int)app.have_item_list[app.itemIdx]][0x2]==79 ) ){
                // The item 45/79 and revive cases mark exactly selUse through btl_target_set.
                // Every other case passes the target type to skl_target_set.
                btl_target_set( app, app.selUse );

                // いんちきスキル・・・　答え合わせのため・・・ 再チェックの必要
            }else if( app.btl_com_dat==3 && (item_dat_tbl[(int)app.have_item_list[app.itemIdx]][0x2]==33 || item_dat_tbl[(int)app.have_item_list[app.itemIdx]][0x2]==34 ) ||
                    // レイズ、復活個別処理
                    ( (app.btl_com_dat==2||app.btl_com_dat==10) && skill_data_tbl[app.skillIdxSta][8]==22 )
                    ){
                btl_target_set( app, app.selUse );

            }else{
                skl_target_set( app, app.selUse, target );
            }
            // Runs for any sel_mode, so with sel_mode nonzero the area comes from whatever selUse
            // already held.
            app.area_check=(sbyte)app.btl_chr_area[app.selUse];

        }else{
            // A preset com_set_selUse and its area override the default search.
            if( app.com_set_selUse!=-1 ){
                app.selUse=app.com_set_selUse;
                app.area_check=app.com_set_area_check;
            }else{
                if( sel_mode==0 ){
                    // Target types 4 and 6 ask fast_area_tag_get for a living enemy in position 0;
                    // other types accept any living enemy. The result is turned into an
                    // enemy-relative index.
                    if( target==4 || target==6 ){
                        app.selUse=(sbyte)(fast_area_tag_get( app, 1, 0, 1 )-app.btl_ply_max );
                    }else{
                        app.selUse=(sbyte)(fast_area_tag_get( app, 1, 0, 0 )-app.btl_ply_max );
                    }
                }
                if( app.selUse>=0 ){
                    // Enemy areas start at slot 5, so area_check is made relative: an enemy in
                    // area 7 gives 2. A negative selUse falls back to enemy 0, area 0.
                    app.area_check=(sbyte)(app.btl_chr_area[app.selUse+app.btl_ply_max]-5);
                }else{
                    app.selUse=0;
                    app.area_check=0;
                }
            }
            // skl_target_set takes an absolute character index, hence adding btl_ply_max back.
            skl_target_set( app, app.selUse+app.btl_ply_max, target );
        }
    }

    /////////////////////////////////////
    // サポート？とか使ったときに表示するタグ（仲間）
    /////////////////////////////////////
    void tag_sel_draw( GameLib app ){

        // 選択フェイズ
        switch( app.btl_pha ){
        // Phase 6 selects among allies, phase 7 among enemies, and phases 4 and 23 redraw the
        // current tag list.
        case 6:
            btl_pha_com_sel_chr_set( app );
            break;

        case 7:
            btl_pha_com_sel_emy_set( app );
            break;

        case 4:
        case 23:
            tag_area_draw_sub( app );
            break;

        // Phase 2 shows the preset enemy only when the actor lacks flag bit 0x4. tag_set_flg is
        // raised after every phase, including unlisted ones.
        case 2:
            if( app.com_set_selUse!=-1 ){
                if( (app.btl_chr_flg[app.btl_act_que_tbl[0]]&0x4 )==0 ){
                    btl_chr_icade_reset( app );
                    tag_area_draw( app, app.com_set_selUse+app.btl_ply_max );
                }
            }
            break;
        }
        app.tag_set_flg=true;
    }
    /// <summary>
    /// Clears targets and restores brightness, then takes the target type from item_effect_no_tbl
    /// column 1 for item commands (3) or from skill column 3 otherwise, and draws the marks.
    /// </summary>
    void btl_pha_com_sel_chr_set( GameLib app ){


        btl_target_reset( app );
        btl_chr_icade_reset( app );

        if( app.btl_com_dat==3 ){
            skl_target_set( app, app.selUse, item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1] );
            tag_area_draw_sub( app );
        }else{
            skl_target_set( app, app.selUse, skill_data_tbl[app.skillIdxSta][3] );
            tag_area_draw_sub( app );
        }

    }
    void btl_pha_com_sel_emy_set( GameLib app ){

        btl_target_reset( app );
        btl_chr_icade_reset( app );

        int m;

        // 全体アイテムは普通じゃ選択カーソル表示できないから
        if( app.btl_com_dat==3 ){
            // For items of target type 4 to 6, enemies that are not size 2 and not in position 0
            // are dimmed to half color. Dimming comes before the marks, because tag_area_draw
            // restores full color on each marked enemy.
            for( m=app.btl_ply_max; m<app.btl_chr_max; m++ ){
                if( app.btl_chr_size[m]!=2 && (item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1]>=4 && item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1]<=6) ){
                    if( app.btl_chr_pos[m]!=0 ){
                        // 暗めに表示
                        g3d_col_set_chr( app, m,	app.btl_chr_col[m,0]*0.5f, app.btl_chr_col[m,1]*0.5f, app.btl_chr_col[m,2]*0.5f, app.btl_chr_alpha_now[m], 0 );
                    }
                }
            }
            skl_target_set( app, app.selUse+app.btl_ply_max, item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1] );
        }else{

            // For other commands, an enemy is dimmed when command 1 or target type 5 finds
            // btl_atk_chk returning 0. It is also dimmed when a non-1 command of type 4 or 6 meets
            // a non-size-2 enemy outside position 0.
            for( m=app.btl_ply_max; m<app.btl_chr_max; m++ ){
                // 1キャラ＝水の精霊とか守護天使とか。。。
                // 全体攻撃なんだから・・・引っかけて選択できない状態だからって仕様おかしー
                // 前衛射程は後衛が暗くなる
                if( ( ( app.btl_com_dat==1 || skill_data_tbl[app.skillIdxSta][3]==5 ) && btl_atk_chk(app,m )==0 ) ||
                    ( app.btl_com_dat!=1 && app.btl_chr_size[m]!=2 && (skill_data_tbl[app.skillIdxSta][3]==4 || skill_data_tbl[app.skillIdxSta][3]==6 ) && app.btl_chr_pos[m]!=0 ) ){
                    // 暗めに表示
                    g3d_col_set_chr( app, m,	app.btl_chr_col[m,0]*0.5f, app.btl_chr_col[m,1]*0.5f, app.btl_chr_col[m,2]*0.5f, app.btl_chr_alpha_now[m], 0 );
                }
            }
            skl_target_set( app, app.selUse+app.btl_ply_max, skill_data_tbl[app.skillIdxSta][3] );
        }
        tag_area_draw_sub( app );
    }

    /// <summary>
    /// Draws a mark for each of the first tag_set_idx_max entries of btl_tag_set_tbl, skipping
    /// entries of -1.
    /// </summary>
    void tag_area_draw_sub( GameLib app ){

        // たぐせっと
        for( int m=0; m<app.tag_set_idx_max; m++ ){
            if( app.btl_tag_set_tbl[m]!=-1 ){
                tag_area_draw( app, app.btl_tag_set_tbl[m] );
            }
        }
    }

    // アニメーションで明るさ元に戻っちゃうらしい
    // ので
    void btl_chr_icade_reset( GameLib app ){
        // Restores each character's base color while keeping its current alpha. Once
        // btl_short_cut_num reaches KEY_DIR_2, only allies are restored and enemies keep their
        // present color.
        for( int m=0; m<app.btl_chr_max; m++ ){
            if( app.btl_short_cut_num<KEY_DIR_2 || m<app.btl_ply_max ){
                g3d_col_set_chr( app, m,	app.btl_chr_col[m,0], app.btl_chr_col[m,1], app.btl_chr_col[m,2], app.btl_chr_alpha_now[m], 0 );
            }
        }
    }

    /// <summary>
    /// Allies are drawn with a zero draw offset, and the screen offset is put back at the end, so
    /// both set_draw_ofs calls must stay paired.
    /// </summary>
    void tag_area_draw( GameLib app, int idx ){

        if( idx<app.btl_ply_max ){
            set_draw_ofs( 0, 0 );
        }

        // 敵選択カーソルチェック
        if( app.btl_pha==7 || app.btl_pha==23 ||
                app.btl_pha==2 || ( (app.btl_pha==6 && skill_data_tbl[app.skillIdxSta][11]!=-102 && skill_data_tbl[app.skillIdxSta][3]!=2) ||
                               (app.btl_pha==4 && (app.btl_moji_flg&0x00000800)!=0) ) ){

            // ターゲットマーク
            int		pos_x=pos_x_get( app, idx, app.btl_chr_down_x[idx] );
            // Marks are drawn in phases 7, 23 and 2. Phase 6 draws one only for skills that do not
            // target the user, and phase 4 only while btl_moji_flg bit 0x800 is set.
            int		pos_y=pos_y_get( app, idx, app.btl_chr_down_y[idx] );

            app.Attack_Target=(sbyte)idx;

            // ターゲットマーク
            if( app.btl_pha==7 || app.btl_pha==23 ||
                    app.btl_pha==6 || app.btl_pha==2 ){

                // Unless phase 23 or btl_moji_flg bits 0x01002000 are set, SYS_KEY_BUTTON_OFF is
                // raised and moji_time set to 1.
                if( (app.btl_moji_flg&0x01002000)==0 && app.btl_pha!=23 ){

                    // ターゲット矢印
                    app.btl_moji_flg|=SYS_KEY_BUTTON_OFF;
                    app.moji_time=1;
                }

                // ↓ターゲット矢印
                if( idx<app.btl_ply_max ){
                    pos_x=pos_x_get( app, idx, app.btl_chr_down_x[idx] );
                    pos_y=pos_y_get( app, idx, app.btl_chr_down_y[idx] );
                    // An ally's arrow rises by half the extra height from vertical scaling. For
                    // height 100 at scale 1.5, it rises (int)(100*0.5)/2=25 pixels.
                    pos_y-=((int)(app.btl_chr_height[idx]*(app.btl_chr_scale[idx,1]-1) )/2 );
                }else{
                    // An enemy's arrow sits half the size-class tap width right and half its
                    // height above the down point: +64 and -64 with the 128 entries.
                    pos_x=((short)app.btl_chr_down_x[idx] )+btl_mon_size_tap_area[(int)app.btl_chr_size[idx],0]/2;
                    pos_y=((short)app.btl_chr_down_y[idx] )-btl_mon_size_tap_area[(int)app.btl_chr_size[idx],1]/2;
                }
                // 簡易対応
                if( pos_y<0 ){
                    pos_y=0;
                }

                // 半分しか見えんから四分の１移動してみたｗ

                if( idx<app.btl_ply_max ){
                    // sysTim%20/10*4 is 0 for ticks 0 to 9 and 4 for ticks 10 to 19, so the arrow
                    // bobs 4 pixels. Ally pattern 379 moves right and enemy pattern 378 moves
                    // left.
                    draw_ptn( app, 379, pos_x-KEY_DIR_ANA_ALL+app.sysTim%20/10*4, pos_y-KEY_DIR_10 );
                }else{
                    draw_ptn( app, 378, pos_x+14-app.sysTim %20/10*4, pos_y );
                }

            }

            // その他
            float	hoge=1.0f;
            // With factor 1.0 the marked character gets its full base color back, undoing any
            // earlier dimming.
            g3d_col_set_chr( app, idx,	app.btl_chr_col[idx,0]*hoge, app.btl_chr_col[idx,1]*hoge, app.btl_chr_col[idx,2]*hoge, app.btl_chr_alpha_now[idx], 0 );
        }
        if( idx<app.btl_ply_max ){
            set_draw_ofs( screen_ofx, screen_ofy );
        }
    }

    /// <summary>
    /// x is clamped to 0. A nonzero zoku draws only the gauge; zoku 0 first draws an icon chosen
    /// from monster_dat_tbl column 0x15, testing bits 0x00010000, 0x00020000 and 0x400 in that
    /// order, with 118 when none is set.
    /// </summary>
    void stat_emy_hp_draw( GameLib app, int num, int num_max, int zoku, int x, int y, int idx ){

        int		size;
        int		col=100,col2=100;
        int		icon_flg;

        size=18;
        if( (int)x<0 ){
            x=0;
        }
        // HPゲージ
        if( zoku!=0 ){
            btl_hp_gage_draw( app, num, num_max, x, y );
        }else{

            if( (app.monster_dat_tbl[idx-app.btl_ply_max][0x15]&0x00010000)!=0 ){
                icon_flg=119;
            }else if( (app.monster_dat_tbl[idx-app.btl_ply_max][0x15]&0x00020000)!=0 ){
                icon_flg=117;
            }else if( (app.monster_dat_tbl[idx-app.btl_ply_max][0x15]&0x00000400)!=0 ){
                icon_flg=107;
            }else{
                icon_flg=118;
            }

            // アイコン表示
            draw_ptn_sub( app, icon_flg, (short)x-KEY_DIR_6, (short)y, 100, 100, 0 );

            // HPゲージ
            btl_hp_gage_draw( app, num, num_max, x, y );
        }
    }

    /// <summary>
    /// Draws a 27x27 icon, taken from mon_zoku_icon_tbl by zoku or pattern 74 for zoku 0, left of
    /// x, then a gauge through stat_gage_draw2 to its right.
    /// </summary>
    void stat_emy_hp_draw2( GameLib app, int num, int num_max, int zoku, int x, int y, int idx ){

        int		col=100,col2=100;

        if( zoku!=0 ){
            draw_ptn_sub( app, mon_zoku_icon_tbl[zoku], (short)x-KEY_DIR_6-KEY_DIR_6, (short)y-4, 27, 27, 0 );
            stat_gage_draw2( app, num, num_max, x+KEY_DIR_26+10, y, 0, 100 );
        }else{
            draw_ptn_sub( app, 74, (short)x-KEY_DIR_6-KEY_DIR_6, (short)y-4, 27, 27, 0 );
            stat_gage_draw2( app, num, num_max, x+KEY_DIR_26+10, y, 0, 100 );

        }
    }

    // HPの枠を書く
    void emy_hp_bar_draw( GameLib app, int idx ){

        // HPゲージ幅
        int		gage_width=10;
        int		pos_x,pos_y;
        int	moji_width;

        // モンスターのの表示位置
        pos_x=app.btl_chr_down_x[idx]+2;
        // The bar is anchored to the character's down point, moved left by KEY_DIR_28 and up by
        // KEY_DIR_10 minus 3.
        pos_y=app.btl_chr_down_y[idx]-KEY_DIR_10+3;

        pos_x-=KEY_DIR_28;		// 敵長さ
        moji_width=btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][2];

        int		moji_height=btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][3];

        // Only characters with x scale up to 1.0 are lifted by pos_ofsz*90 pixels, so 0.5 lifts
        // 45. flag2 bit 0x02000000 lowers the bar 40 again.
        if( app.btl_chr_scale[idx,0]<=1.0f ){
            pos_y-=(int)((float)(app.btl_chr_pos_ofsz[idx]*90));
            if( (app.btl_chr_flg2[idx]&0x02000000)!=0 ){
                pos_y+=40;
            }
        }

        // 画面からでないように
        if( pos_x<0 ){
            // x is kept at 0 or more and y between 0 and screen_ofy+500; the size-class lifts for
            // sizes 4 and 8 are applied after this clamp.
            pos_x=0;
        }
        if( pos_y<0 ){
            pos_y=0;
        }else if( pos_y>(screen_ofy+500) ){
            pos_y=screen_ofy+500;
        }

        if( app.btl_chr_size[idx]==4 ){
            pos_y-=40;
        }else if( app.btl_chr_size[idx]==8 ){
            pos_y-=76;
        }

        // ＨＰ
        // スキル使用ポーズ中はHPを止める
        if( ( (app.btl_chr_flg2[idx]&0x00200000 )!=0 || (app.btl_chr_flg[idx]&0x00020000 )!=0 ) && app.bcombo_ply_flg==false ){
            // In the paused state the gauge is drawn with 0 HP. Otherwise it shows
            // btl_chr_hp_write, and zoku is read at the enemy-relative index.
            stat_emy_hp_draw( app, 0, app.btl_chr_hp_max[idx],
                              app.btl_mst_zoku[idx-app.btl_ply_max],
                              pos_x, pos_y, idx );
        }else{
            // Status icons follow at 46 pixels right and 25 down from the bar origin (-20+66,
            // 30-5).
            stat_emy_hp_draw( app, app.btl_chr_hp_write[idx], app.btl_chr_hp_max[idx],
                              app.btl_mst_zoku[idx-app.btl_ply_max],
                              pos_x, pos_y, idx );
        }

        // 状態異常
        btl_stat_ptn_draw( app, idx, pos_x-20+66, pos_y+30-5, app.btl_chr_stat[idx] );

    }

    // HPゲージ
    void btl_hp_gage_draw( GameLib app, int num, int num_max, int x, int y ){

        float	siz2;
        float	size=76;
        int		col=0x00ff9900;

        // Nothing is drawn when num_max is 0 or below, which also avoids dividing by zero.
        if( num_max>0 ){

            if( num>0 ){
                // The fill is num/num_max of 76 pixels: 30 of 100 gives 22.8, drawn as 22.
                siz2=((float)num/num_max);
                siz2=siz2*size;

                // Ｈ９減退
                if( num_max*20/100>num ){
                    col=0x00ff0000;
                }

            }else{
                siz2=0;
            }
            // The black background covers the full 76 by 8 pixels first, so the fill drawn after
            // it lies on top.
            fillRectRGB( x+4, y+12, (int)size, 8, unchecked((int)0xff000000), 0 ,1 );

            // ここをオレンジ
            if( num>0 && siz2<=1.0f ){
                // A living character whose fill rounds to 1 pixel or less still gets a 2-pixel
                // sliver, so 1 of 200 HP does not look empty.
                fillRectRGB( x+4, y+12, 2, 8, unchecked((int)0xff000000)|col, 0 ,1 );
            }else{
                if( num_max==num ){
                    // Full HP is forced to exactly 76 pixels, and frame pattern 194 is drawn last,
                    // over the bar.
                    siz2=size;
                }
                fillRectRGB( x+4, y+12, (int)siz2, 8, unchecked((int)0xff000000)|col, 0 ,1 );
            }

            draw_ptn( app, 194, x, y );
        }
    }

    /////////////////////////////////////
    // 発動モーション
    /////////////////////////////////////

    void btl_skl_motion_reset( GameLib app ){

        // Applies only when the actor is an ally and other_flg bit 0x10 is clear. The animation
        // slot is scr_hensu[269+actor], and skillIdxSta must stay below 366 for the table lookup.
        if( app.btl_act_que_tbl[0]<app.btl_ply_max && (app.other_flg&0x10)==0 ){

            // スキルで発動モーション指定するものがあった場合
            if( skl_hatudou_motion_type[app.skillIdxSta]==0 ){

                // こちらをかぶせたんだけど
                // HPが0になった時とか瀕死の時はそちらを優先する
                if( (app.btl_chr_stat[app.btl_act_que_tbl[0]]&0xBF00)!=0 ||
                        app.btl_chr_hp_write[app.btl_act_que_tbl[0]]<app.btl_chr_hp_max[app.btl_act_que_tbl[0]]/5 ){
                    // Any status bit in 0xBF00, or HP below a fifth of max in integer math (max 99
                    // means below 19), picks motion 7.
                    btl_animation_req( app.scr_hensu[269+app.btl_act_que_tbl[0]], 7, 0, 0 );
                }else if( app.skillIdxSta!=106 && app.skillIdxSta!=110 ){
                    btl_animation_req( app.scr_hensu[269+app.btl_act_que_tbl[0]], motion_chg_chk( app, app.btl_act_que_tbl[0], 0 ), 0,0 );
                }

            }else{
                if( (app.btl_chr_stat[app.btl_act_que_tbl[0]]&0xBF00)!=0 ||
                        app.btl_chr_hp_write[app.btl_act_que_tbl[0]]<app.btl_chr_hp_max[app.btl_act_que_tbl[0]]/5 ){
                    btl_animation_req( app.scr_hensu[269+app.btl_act_que_tbl[0]], 7, 0, 0 );
                }else{
                    btl_animation_req( app.scr_hensu[269+app.btl_act_que_tbl[0]], motion_chg_chk( app, app.btl_act_que_tbl[0], 0 ), 0,0 );
                }

            }
        }
    }

    ///////////////////////////////////
    //////  形態変化（スキル）・・・もう使わない？
    ///////////////////////////////////

    void cha_btl_trans_obj_reset( GameLib app, int chr ){
    }

    ///////////////////////////////////別cs
    ///////////////////////////////////
    ////// 汎用的な関数
    ///////////////////////////////////

    // バーサク判定
    // バーサークの場合もうあがんね
    int berserker_chk( GameLib app, int idx ){

        int		mode=0;

        // Returns 1 when flag2 has either bit of 0x900 set or soubi_kouka_chk reports effect 22
        // for the character, and 0 otherwise.
        if( (app.btl_chr_flg2[idx]&(0x00000900)) !=0 || soubi_kouka_chk( app, idx, 22 )!=0 ){
            mode=1;
        }

        return( mode );
    }

    // 乱数による イレーサー画面フラッシュ
    void ran_critical_flash_req( GameLib app, int wait ){
        // The byte cast keeps only the low 8 bits in an unchecked context, so 300 becomes 44. A
        // wait of 0 never flashes.
        app.ran_critical_flash_wait=(byte)wait;
    }

    // ウェイトあればフラッシュ
    void ran_critical_flash_chk( GameLib app ){
        // Counts down one per call. On the call that reaches 0 it sets other_flg bit 0x200 and a
        // vibration time of 3; a wait of 1 fires on the first call.
        if( app.ran_critical_flash_wait!=0 ){
            app.ran_critical_flash_wait--;
            if( app.ran_critical_flash_wait==0 ){

                app.other_flg|=0x200;
                vib_time_set( app, 3 );
            }
        }
    }

    // 大統領変身チェック
    int rupi_emy_model_chg_skl_chk( GameLib app, int skl_no ){

        int		m,loop;
        int		ret=-1;

        // The table holds (skill, model) pairs, so an odd trailing element is ignored. The first
        // matching skill returns its model, otherwise -1; the empty table always gives -1.
        loop=emy_skill_chg_model.Length/2;
        for( m=0; m<loop; m++ ){
            if( emy_skill_chg_model[m*2]==skl_no ){
                ret=emy_skill_chg_model[m*2+1];
                break;
            }
        }
        return( ret );
    }

}
