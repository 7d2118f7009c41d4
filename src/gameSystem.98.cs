/**
  制御系
*/
using UnityEngine;
using System;

public partial class gameSystem{
    /** キー入力情報(押されたキー情報)を解析 */
    /// <summary>
    /// Keies the on proc ana.
    /// </summary>
    /// <param name="key_idx">Key index.</param>
    /// <param name="key_mode">Key mode.</param>
    public void key_on_proc_ana(int key_idx, int key_mode)
    {
        // Touch position is compared against button geometry held in sys_button_key columns 4 to 9
        // and against touch points in sys_button_set_move. The method either records a new anchor
        // point or, when w ends up nonzero, turns the offset from the button centre into direction
        // bits in shared_data.analog_key_dir_flg.
        int w;
        int flg;
        int dat_idx;
        int xx;
        int yy;
        int xdif;
        int ydif;
        int in_dif;
        int dist;
        long key_dir;
        int angle;
        int key_len;

        // flg marks that this call just recorded an anchor. w decides whether the direction step
        // below runs (0 skips it), and dat_idx picks which touch entry of sys_button_set_move is
        // measured.
        flg = 0;
        w = 0;
        dat_idx = 0;

        // Soft key 1 opens a 300 ms window in key_start_wait_time. A select press inside that
        // window can set sys_move_key_to_select_flg below, and a mode-768 event is ignored until
        // the window has passed.
        if (key_mode == _KEY_DIR_SOFT1){
            sys_move_key_to_select_flg = 0;
            w = 1;
            dat_idx = 0;
            key_start_wait_time = DateTime.Now;
            key_start_wait_time = key_start_wait_time.AddMilliseconds(300);
            sys_ana_touch_set_chk = 1;
        }
        else if (key_mode == 512 || key_mode == _KEY_DIR_SELECT){		// ゲーム内ボタン・ゲーム内方向No0
                // Button presses and direction slot 0 only clear the direction state and possibly
                // record an anchor. w stays 0, so no direction bits are computed in this call.
                shared_data.analog_key_dir_flg = 0;
                shared_data.analog_key_dir_flg_old = 0;
                shared_data.analog_key_dir_idx_old = 0;
                // Keeps the on-time counter from exceeding KEY_DIR_6 when a button press arrives.
                if( sys_ana_touch_on_time>KEY_DIR_6 )	sys_ana_touch_on_time = KEY_DIR_6;

                // While sys_msg_key_wait is nonzero (sys_touch_ctrl lowers it once per call), no
                // anchor is recorded and the select flag is cleared.
                if( sys_msg_key_wait==0 )
                {
                    // key_start_on_time is set 280 ms ahead whenever an anchor is recorded, so
                    // this branch runs only after that hold-off has expired. Before that, the else
                    // branch records an anchor without the distance test.
                    if( System.DateTime.Compare(key_start_on_time, System.DateTime.Now) < 0 ){
                        // Button centre is the left edge minus column 8 plus half of columns 6 and
                        // 8 combined. With [4]=100, [6]=80 and [8]=20, x is 100-20+50=130; y uses
                        // columns 5, 7 and 9 the same way.
                        xx = (int)(sys_button_key[key_idx, 4] - sys_button_key[key_idx, 8] + (sys_button_key[key_idx, 6] + sys_button_key[key_idx, 8]) / 2);
                        yy = (int)(sys_button_key[key_idx, 5] - sys_button_key[key_idx, 9] + (sys_button_key[key_idx, 7] + sys_button_key[key_idx, 9]) / 2);
                        xdif = sys_button_set_move[key_idx, 1, 0] - xx;
                        if( xdif<0 )	xdif *= -1;
                        ydif = sys_button_set_move[key_idx, 1, 1] - yy;
                        if( ydif<0 )	ydif *= -1;
                        // Straight-line distance from the slot-1 touch point to that centre;
                        // offsets 30 and 40 give 50.
                        in_dif = (int)(Mathf.Sqrt(xdif * xdif + ydif * ydif));
                        // 始めの位置を指定
                        if( (System.DateTime.Compare(key_start_wait_time, System.DateTime.Now) > 0) && (sys_touch_ana_off_time == 0) && (sys_ana_touch_set_flg != 0)){
                            // Inside the open 300 ms soft-key window, with sys_touch_ana_off_time
                            // 0 and an anchor already held, a touch within 200 of the centre marks
                            // the press as a select. The window is then closed by moving it to
                            // now, so this test fires at most once per window.
                            if( in_dif<200 )	sys_move_key_to_select_flg = 1;
                            key_start_wait_time = DateTime.Now;
                        }

                        // A new anchor needs both coordinates above 0 and no anchor already held
                        // (sys_ana_touch_set_flg 1). The anchor is then locked for 280 ms through
                        // key_start_on_time.
                        if( sys_move_key_to_select_flg==0 && sys_button_set_move[key_idx,1,0]>0 && sys_button_set_move[key_idx,1,1]>0 && sys_ana_touch_set_flg!=1 )
                        {
                            sys_ana_touch_set_x = sys_button_set_move[key_idx,1,0];
                            sys_ana_touch_set_y = sys_button_set_move[key_idx,1,1];
                            key_start_on_time = DateTime.Now;
                            key_start_on_time = key_start_on_time.AddMilliseconds(280);
                            sys_ana_touch_set_flg = 1;
                            sys_ana_touch_on_time = 60;
                            flg = 1;
                        }
                    }
                    else{
                        // Same recording as above, but reached before the 280 ms hold-off ends, so
                        // the select-distance test is not applied.
                        if( sys_button_set_move[key_idx,1,0]>0 && sys_button_set_move[key_idx,1,1]>0 && sys_ana_touch_set_flg!=1 ){
                            sys_ana_touch_set_x = sys_button_set_move[key_idx, 1, 0];
                            sys_ana_touch_set_y = sys_button_set_move[key_idx, 1, 1];
                            key_start_on_time = DateTime.Now;
                            key_start_on_time = key_start_on_time.AddMilliseconds(280);
                            sys_ana_touch_set_flg = 1;
                            sys_ana_touch_on_time = 60;
                            flg = 1;
                        }
                    }
                }
                else
                    sys_move_key_to_select_flg = 0;
        }
        else if (key_mode == 768){						// ゲーム内方向No1
                // Direction slot 1 reads touch entry 2. It computes a direction only when no
                // select was flagged and the soft-key window has expired.
                sys_ana_touch_set_chk = 1;
                if(sys_move_key_to_select_flg==0 && System.DateTime.Compare(key_start_wait_time, System.DateTime.Now) < 0 ){
                    w = 2;
                    dat_idx = 2;
                    // key_start_on_time moves to now, so a following mode-512 event takes the
                    // branch with the distance test.
                    key_start_on_time = DateTime.Now;
                }
        }

        if( w!=0 )
        {
            // key_len is set to 4 here, so the first bucketing branch below is the one taken.
            key_len = 4;

            // DATに設定した中心を参照
            if( sys_ana_touch_on_flg!=0 )
            {
                // The centre is computed only when sys_ana_touch_on_flg is set. Otherwise -9999
                // marks no centre, which gives in_dif -1 and leads to the release branch.
                xx = (int)(sys_button_key[key_idx,4] - sys_button_key[key_idx,8] + ( sys_button_key[key_idx,6]+sys_button_key[key_idx,8] ) / 2);
                yy = (int)(sys_button_key[key_idx,5] - sys_button_key[key_idx,9] + ( sys_button_key[key_idx,7]+sys_button_key[key_idx,9] ) / 2);
            }
            else{
                xx = -9999;
                yy = -9999;
            }
            if( xx!=-9999 )
            {
                xdif = sys_button_set_move[key_idx,dat_idx,0] - xx;
                if( xdif<0 )	xdif *= -1;
                ydif = sys_button_set_move[key_idx,dat_idx,1] - yy;
                if( ydif<0 )	ydif *= -1;
                // Distance from the chosen touch entry to the centre. The test below compares it
                // with column 6, which acts as the pad radius.
                in_dif = (int)(Mathf.Sqrt(xdif * xdif + ydif * ydif));
            }
            else
                in_dif = -1;

            // 中心が押されてるかチェック
            if( (in_dif >= 0) && (in_dif <= sys_button_key[key_idx, 6]) ){
                // Starts with no bits; the bits of one sector are ORed in below.
                key_dir = 0;
                // Dead-zone radius is KEY_DIR_1 when japan is set and KEY_DIR_6 otherwise; the
                // KEY_DIR_16 start value is overwritten in both cases.
                int limit = KEY_DIR_16;
                if (japan){
                    limit = KEY_DIR_1;
                }
                else{
                    limit = KEY_DIR_6;
                }
                // get_distance measures between the same two points as in_dif.
                dist = get_distance(xx, yy,
                             sys_button_set_move[key_idx, dat_idx, 0],
                             sys_button_set_move[key_idx, dat_idx, 1]);
                if (japan) {
                    // 中心から一定距離より離れていなければキャンセル
                    if (dist < limit) {
                        // Inside the dead zone, the previous call's direction (old_key) is
                        // published once and then cleared. A second call in the dead zone
                        // therefore yields direction 0.
                        shared_data.analog_key_dir_flg = old_key;
                        shared_data.analog_key_dir_flg_old = old_key;
                        old_key = 0;
                        return;
                    }
                }
                else
                {
                    // 中心から一定距離より離れていなければキャンセル
                    if (dist < limit) {
                        shared_data.analog_key_dir_flg = old_key;
                        shared_data.analog_key_dir_flg_old = old_key;
                        old_key = 0;
                        return;
                    }
                }

                // search_deg4096 gives the angle between centre and touch on a 4096-step circle
                // (0x1000 is one full turn). The wrap loops below keep it in 0 to 4095.
                angle = search_deg4096(xx, yy,
                                        sys_button_set_move[key_idx, dat_idx, 0],
                                        sys_button_set_move[key_idx, dat_idx, 1]);
                // The raw angle is stored in key_deg before bucketing, and key_dis is set to 1000
                // on every direction press.
                shared_data.key_deg = angle;
                gameWork.key_dis = 1000;
                if(key_len==4) {
                    // Shifts by half a sector (512) so each sector is centred on its direction,
                    // wraps into 0..4095, divides by 1024 to get 0..3 and doubles the result. For
                    // example, 3000 becomes 3512, then 3, then 6, which ORs in bit 1.
                    angle += 4096 / key_len / 2;
                    while( angle<0 )	angle += 0x1000;
                    while( angle>=0x1000 )	angle -= 0x1000;
                    angle /= (0x1000 / key_len);
                    if( key_len==4 )	angle *= 2;
                    // The eight cases map to four single bits (64, 8, 128, 1) and the pairs of
                    // neighbours between them (72 = 64|8, 136 = 128|8, 129 = 128|1, 65 = 64|1).
                    switch( angle ){
                        case 0:
                            key_dir |= 64L;
                            break;
                        case 1:
                            key_dir |= 72L;
                            break;
                        case 2:
                            key_dir |= 8L;
                            break;
                        case 3:
                            key_dir |= 136L;
                            break;
                        case 4:
                            key_dir |= 128L;
                            break;
                        case 5:
                            key_dir |= 129L;
                            break;
                        case 6:
                            key_dir |= 1L;
                            break;
                        case 7:
                            key_dir |= 65L;
                            break;
                    }
                }
                else
                {
                    int sukima;
                    int syukei;
                    // Unequal sectors: the four single-bit sectors are E_DIR_4DIR wide, and the
                    // four paired sectors between them are E_DIR_8DIR wide. The angle is walked
                    // through them in order after a shift of half a single-bit width.
                    syukei = E_DIR_4DIR;
                    sukima = E_DIR_8DIR;
                    angle += syukei/2;
                    while( angle<0 )	angle += 0x1000;
                    while( angle>=0x1000 )	angle -= 0x1000;
                    if( angle<syukei ){
                        key_dir |= 64L;
                    }
                    else if( angle<syukei+sukima ){
                        key_dir |= 72L;
                    }
                    else if( angle<syukei+sukima+syukei ){
                        key_dir |= 8L;
                    }
                    else if( angle<syukei+sukima+syukei+sukima ){
                        key_dir |= 136L;
                    }
                    else if( angle<syukei+sukima+syukei+sukima+syukei ){
                        key_dir |= 128L;
                    }
                    else if( angle<syukei+sukima+syukei+sukima+syukei+sukima ){
                        key_dir |= 129L;
                    }
                    else if( angle<syukei+sukima+syukei+sukima+syukei+sukima+syukei ){
                        key_dir |= 1L;
                    }
                    else{
                        key_dir |= 65L;
                    }
                }
                // old_key keeps this direction for the dead-zone path above.
                // analog_key_dir_idx_old receives the sector index, because angle has been
                // overwritten by then.
                old_key = key_dir;
                shared_data.analog_key_dir_flg = key_dir;
                shared_data.analog_key_dir_flg_old = key_dir;
                shared_data.analog_key_dir_idx_old = angle;
            }
            else{
                // Touch outside the pad, or no centre: unless this call recorded an anchor, the
                // anchor is dropped. Direction state is cleared, and analog_key_dir_idx_old = -1
                // marks the release.
                if( flg==0 )	sys_ana_touch_set_flg = 0;
                if( shared_data.analog_key_dir_idx_old!=-1 )	shared_data.analog_key_dir_flg = shared_data.analog_key_dir_flg_old;
                old_key = 0;
                shared_data.analog_key_dir_idx_old = -1;
                shared_data.analog_key_dir_flg = 0;
                shared_data.analog_key_dir_flg_old = 0;
            }
        }
    }

    /// <summary>
    /// Returns 1 if any of the 3 tracked points (a slot is active when old_mv_x is not -1) has its
    /// old_mv_x2/old_mv_y2 position inside the rectangle, and 0 otherwise. The start edge is
    /// inclusive and the end edge exclusive: sx=0 with ex=100 accepts x=0 but not x=100.
    /// </summary>
    private int last_move_chk(int sx, int sy, int ex, int ey){
        int i;
        int ret = 0;
        
        for( i=0;i<3;i++ ){
            if( old_mv_x[i]!=-1 ){
                if( (sx<=old_mv_x2[i]) && (ex>old_mv_x2[i]) ){
                    if( (sy<=old_mv_y2[i]) && (ey>old_mv_y2[i]) ){
                        return 1;
                    }
                }
            }
        }
        return ret;
    }

    /** タッチIDチェック */
    private int getPointerId( int x, int y, int ofs, int ofs_add ){
        // Matches a touch position to one of 3 tracking slots in old_mv_x/old_mv_y and returns a
        // slot index or -1.
        int ret;
        int min_item;
        int i;
        int dif_w;
        int dif_w2;
        int dif;
        int min_none_item;
        int ofs2;
        
        // (0,0) counts as no position.
        if( (x==0) && (y==0) )	return -1;
        
        min_item = 9999;
        ret = -1;
        min_none_item = -1;
        // ofs2 is the per-axis tolerance for an immediate match.
        ofs2 = ofs+ofs_add;
        
        for( i=0;i<3;i++ ){
            // Empty slots (old_mv_x -1) are skipped, and the first one is remembered as a place
            // for a new pointer.
            if( old_mv_x[i]==-1 ){
                if( min_none_item==-1 )	min_none_item = i;
                continue;
            }
            dif_w = old_mv_x[i] - x;
            if( dif_w<0 )	dif_w *= -1;
            dif_w2 = old_mv_y[i] - y;
            if( dif_w2<0 )	dif_w2 *= -1;
            // A slot within ofs2 on both axes wins at once. Otherwise the slot with the smallest
            // Manhattan distance is kept; offsets 10 and 25 give 35.
            if( (dif_w<=ofs2) && (dif_w2<=ofs2) )	return i;
            dif = dif_w + dif_w2;
            if( min_item>dif ){
                ret = i;
                min_item = dif;
            }
        }
        // With ofs 0, the nearest used slot is returned, or -1 if none is used. Otherwise a free
        // slot is preferred, and the nearest slot is the fallback only when all 3 are in use.
        if( ofs==0 )	return ret;
        if( min_none_item==-1 )	return ret;
        return min_none_item;
    }

    

    /// <summary>
    /// Counts down timers, swaps the two touch event buffers and replays the events collected in
    /// the previous buffer. It then clears the analog direction when no tracked point lies on the
    /// move pad.
    /// </summary>
    private void sys_touch_ctrl()
    {
        int i;
        int start_x;
        int start_y;
        int end_x;
        int end_y;
        int clr_flg;

        // sys_msg_key_wait is the countdown that key_on_proc_ana checks before recording an
        // anchor.
        if (sys_msg_key_wait > 0)	sys_msg_key_wait--;
        old_ev_time++;
        key_up_down_flg = 0;
        // key_ctrl_move_flg is 1 only while the buffered events below are replayed, and returns to
        // 0 at the end.
        key_ctrl_move_flg = 1;
        sys_move_key_to_select_set = 0;

        // Double buffer: the buffer that was being filled becomes the one read here, and the other
        // is emptied (counts set to 0) so new events collect there. With sys_touch_swap 0, index 0
        // is read and index 1 receives.
        sys_touch_now_idx = sys_touch_swap;
        sys_touch_swap = (sys_touch_swap + 1) & 1;
        sys_touch_on_cnt[sys_touch_swap] = 0;
        sys_touch_off_cnt[sys_touch_swap] = 0;
        in_key_work = 0;
        out_key_work = 0;
        key_reset_buff_idx = 0;
        // Event type 0, 1 or 2 selects sys_key_button_on, _move or _off, each given x, y and 1.
        // Other types are skipped.
        for( i=0;i<sys_touch_on_cnt[sys_touch_now_idx];i++ ){
            if( sys_touch_on_buff[sys_touch_now_idx,i,0]==0 )	sys_key_button_on(sys_touch_on_buff[sys_touch_now_idx, i, 1], sys_touch_on_buff[sys_touch_now_idx, i, 2], 1);
            else if( sys_touch_on_buff[sys_touch_now_idx,i,0]==1 )	sys_key_button_move(sys_touch_on_buff[sys_touch_now_idx, i, 1], sys_touch_on_buff[sys_touch_now_idx, i, 2], 1);
            else if( sys_touch_on_buff[sys_touch_now_idx,i,0]==2 )	sys_key_button_off(sys_touch_on_buff[sys_touch_now_idx, i, 1], sys_touch_on_buff[sys_touch_now_idx, i, 2], 1);
        }
        // -1 in column 4 means the move pad has no area.
        if( sys_button_key[KEY_DIR_MOVE,4]!=-1 )
        {
            start_x = (int)(sys_button_key[KEY_DIR_MOVE,4]);
            start_y = (int)(sys_button_key[KEY_DIR_MOVE,5]);
            // The pad rectangle extends from its corner by column 6 in width and column 7 in
            // height.
            end_x = start_x + (int)sys_button_key[KEY_DIR_MOVE,6];
            end_y = start_y + (int)sys_button_key[KEY_DIR_MOVE,7];
            clr_flg = last_move_chk(start_x,start_y,end_x,end_y);
            // If no tracked point is on the pad while a direction is still held, the direction and
            // both sys_on_key_buff entries are cleared. This drops a direction whose touch has
            // left the pad.
            if( clr_flg==-1 || ( clr_flg==0 && shared_data.analog_key_dir_flg!=0 ) ){
                shared_data.analog_key_dir_flg = 0;
                shared_data.analog_key_dir_flg_old = 0;
                shared_data.analog_key_dir_idx_old = 0;
                for( i=0;i<2;i++ )	sys_on_key_buff[i] = 0;
            }
        }

        key_ctrl_move_flg = 0;
    }

    /** キー入力関係 */
    private void key_ctrl()
    {
        int buff_num;
        long key_work;
        long up_key_work;

        // キー入力情報の初期化
        shared_data.analog_gage_y = shared_data.analog_gage_y_w[0];
        // Flags are rebuilt from the labels on each call. Slot 0 accepts two Japanese labels or
        // BACK as return, slot 1 one Japanese label or BACK; 終了 or EXIT sets the end flag in
        // either slot.
        gameLibWork.menu_return[0] = gameLibWork.menu_return[1] = 0;
        gameLibWork.menu_end[0] = gameLibWork.menu_end[1] = 0;
        if (gameLibWork.soft_label[0] != null)
        {
            if (gameLibWork.soft_label[0] == "戻る" || gameLibWork.soft_label[0] == "やめる")
            {
                gameLibWork.menu_return[0] = 1;
            }
            if (gameLibWork.soft_label[0] == "終了")
            {
                gameLibWork.menu_end[0] = 1;
            }
            if (gameLibWork.soft_label[0] == "BACK")
            {
                gameLibWork.menu_return[0] = 1;
            }
            if (gameLibWork.soft_label[0] == "EXIT")
            {
                gameLibWork.menu_end[0] = 1;
            }
        }
        if (gameLibWork.soft_label[1] != null)
        {
            if (gameLibWork.soft_label[1] == "戻る")
            {
                gameLibWork.menu_return[1] = 1;
            }
            if (gameLibWork.soft_label[1] == "終了")
            {
                gameLibWork.menu_end[1] = 1;
            }
            if (gameLibWork.soft_label[1] == "BACK")
            {
                gameLibWork.menu_return[1] = 1;
            }
            if (gameLibWork.soft_label[1] == "EXIT")
            {
                gameLibWork.menu_end[1] = 1;
            }
        }

        // タッチ入力用
        buff_num = sys_key_buff_idx_chg();

        // 使用しないキー入力を初期化
        if (chk_key_req_ana() == 0)
        {
            // When chk_key_req_ana reports 0, the analog direction is dropped before it is copied
            // into gameWork.key.
            shared_data.analog_key_dir_flg = 0;
        }

        sys_katamui_sensor_ctrl();

        // キー入力
        gameWork.key = shared_data.analog_key_dir_flg;
        // sys_key_ctrl returns the held bits and, through up_key_work, the released bits. A return
        // of -1 discards this frame's input entirely, trigger masks included.
        key_work = sys_key_ctrl(buff_num, out up_key_work);
        if (key_work == -1)
        {
            shared_data.analog_key_dir_flg = 0;
            gameWork.key = 0;
            gameWork.key_trg = 0;
            gameLibWork.joyTrg = 0;
            gameLibWork.joyNowTrg = 0;
            key_work = 0;
            up_key_work = 0;
        }
        // Analog direction bits and button bits share one mask.
        gameWork.key |= key_work;
        gameWork.up_key = up_key_work;
        // _key_set must run before _key_make, which reads app.joy as set here.
        _key_set(gameLibWork, gameWork.key, gameWork.up_key);
        _key_make(gameLibWork);
        gameWork.key_trg = gameLibWork.joyTrg;
        // not_sel_cnt counts down once per frame until it reaches 0.
        if (shared_data.not_sel_cnt > 0)
            shared_data.not_sel_cnt--;
        // Any DEF_KEY_MOVE bit clears old_key, so the dead-zone path in key_on_proc_ana has
        // nothing to publish.
        if ((gameLibWork.joy & DEF_KEY_MOVE) != 0)
        {
            old_key = 0;
        }
    }

    /** オリジナルの key_set */
    public void _key_set( gameSystem.GameLib app, long now_key, long up_key )
    {
        // The previous joy is kept in joyKeyOld, and joyOffTrg takes the released mask.
        app.joyKeyOld = app.joy;
        app.joy = now_key;
        app.joyOffTrg = up_key;
    }

    /** オリジナルのkey_make */
    public void _key_make( gameSystem.GameLib app )
    {
        long key;

        // key is this frame's raw mask. joyOld is updated from it at the end, not from the
        // suppressed joy, so edges are always computed on raw input.
        key = app.joy;// ここでアナログキーを参照している

        // Press edges are bits set now but not last frame: joyOld 0101 and key 0110 give 0010.
        app.joyTrg = (key ^ app.joyOld) & key;

        // joyAdd merges this frame's and last frame's bits, and joyAddTrg holds the edges of that
        // merged mask.
        app.joyAdd = key | app.joyOld;
        app.joyAddTrg = (app.joyAdd ^ app.joyAddOld) & app.joyAdd;
        // backKeyOnFlg is set only when a back trigger is pending and onKeyEventBack has run since
        // the last call (backKeyPadFlg). The pad flag is consumed here.
        backKeyOnFlg = 0;
        if (backKeyTrg != 0 && backKeyPadFlg != 0)
            backKeyOnFlg = 1;
        backKeyPadFlg = 0;
        // joyNowTrg keeps the press edges. joyTrg becomes released bits still present in joy, plus
        // back and menu triggers, which are cleared once delivered.
        app.joyNowTrg = app.joyTrg;
        app.joyTrg = app.joyOffTrg & app.joy;
        app.joyTrg |= backKeyTrg;
        backKeyTrg = 0;
        app.joyTrg |= menuKeyTrg;
        menuKeyTrg = 0;
        // 左スティックで移動中に、右スティックでジャンプを連続で押したが動作しない現象に対する処置
        if( sys_move_key_to_select_set!=0 ){
            // A pending select request puts _KEY_DIR_SELECT into the held, trigger and press-edge
            // masks for one frame and is then consumed.
            app.joyTrg |= _KEY_DIR_SELECT;
            app.joyNowTrg |= _KEY_DIR_SELECT;
            app.joy |= _KEY_DIR_SELECT;
            sys_move_key_to_select_set = 0;
        }
        // joyJustTrg keeps joyTrg as it was before the suppression below.
        app.joyJustTrg = app.joyTrg;

        // While either not_flip_cnt is nonzero, all masks are zeroed and joy_wait is set to 7.
        // Afterwards joy_wait counts down and input stays zeroed while it is above 0, so 6 more
        // frames are blocked (7→6 through 2→1) and the frame that reaches 0 passes.
        if (gameLibWork.not_flip_cnt != 0 || gameLibWork.not_flip_cnt_w != 0)
        {
            app.joyTrg = 0;
            app.joy = 0;
            app.joy_wait = 7;
            app.joyAdd = 0;
            app.joyAddTrg = 0;
            app.joyNowTrg = 0;
        }
        else if (app.joy_wait > 0)
        {
            app.joy_wait -= 1;
            if (app.joy_wait > 0)
            {
                app.joyTrg = 0;
                app.joy = 0;
                app.joyAdd = 0;
                app.joyAddTrg = 0;
                app.joyNowTrg = 0;
            }
        }
        app.joyAddOld = app.joyAdd;
        app.joyOld = key;
    }

    /** バックキー入力イベントメッソド */
    public void onKeyEventBack(int mode)
    {
        // Turns a back-key event into key triggers, checked in priority order: return on soft key
        // 0, return on soft key 1, an open dialog or return-select, then a pending backKeyChk.
        // Only with mode 0 and none of those does it look at sharing/ad state or the game end
        // flag.
        int flg;
        flg = 0;
        if (gameLibWork.menu_return[0] == 1)
        {
            // The trigger is ORed into backKeyTrg and delivered on the next _key_make call.
            backKeyTrg |= _KEY_DIR_SOFT1;
            flg = 1;
        }
        else
        if (gameLibWork.menu_return[1] == 1)
        {
            backKeyTrg |= 512L;
            flg = 1;
        }
        else
        if (gameLibWork.dialogFlg != 0 || gameLibWork.ret_sel_flg != 0)
        {
            backKeyTrg |= _KEY_DIR_SELECT;
            flg = 1;
        }
        else
        if (backKeyChk != 0)
        {
            // backKeyChk is consumed here.
            backKeyTrg |= backKeyChk;
            backKeyChk = 0;
            flg = 1;
        }
        else if (mode == 0)
        {
            int flg2;
            flg2 = 0;
            // A pending sharing request or a shown interstitial turns the back key into soft key 1
            // instead of an end request.
            if (twitter_req_stat != 0)
            {
                backKeyTrg |= _KEY_DIR_SOFT1;
                flg2 = 1;
            }
            if (admob_show_interstitial_flg != 0 || cb_show_interstitial_flg != 0)
            {
                backKeyTrg |= _KEY_DIR_SOFT1;
                flg2 = 1;
            }
            if (flg2 == 0)
            {
                // Back starts the end sequence only when back_enable_flg is set. That means
                // game_end_flg 1 and joy_wait 3, which blocks input for 2 frames. At end states
                // above 2 other than 5, it moves the state to 4 instead.
                if (gameLibWork.game_end_flg == 0 && back_enable_flg != 0)
                {
	                gameLibWork.game_end_flg = 1;
	                gameLibWork.joy_wait = 3;
                }
                else
                if (gameLibWork.game_end_flg > 2 && gameLibWork.game_end_flg != 5)
                {
	                gameLibWork.game_end_flg = 4;
	                // During phase 7 the key work is reset and the cursor position is set with -1.
	                if (gameLibWork.gamPha == 7)//デモ再生中
	                {
		                sys_key_work_init();
		                check_dem_key_csr_pos_set(gameLibWork.selNum, -1);
	                }
                }
            }
        }
        // Marks that the back event ran; _key_make needs this together with backKeyTrg to set
        // backKeyOnFlg.
        backKeyPadFlg = 1;
    }
    /** メニューキー入力イベントメソッド */
    public void onKeyEventMenu()
    {
        // Moves a pending menuKeyChk into menuKeyTrg and clears it, so each menu request becomes
        // one trigger in _key_make.
        if (shared_data.menuKeyChk != 0)
        {
            menuKeyTrg |= shared_data.menuKeyChk;
            shared_data.menuKeyChk = 0;
        }
    }

    // ドラッグ操作系
    public void drag_area_init()
    {
        // Resets all 3 drag slots. -1 marks unset positions and no owning touch, and drag_wait 5
        // makes drag_ctrl ignore its first 5 calls.
        int i;
        for (i = 0; i < 3; i++){
            drag_set_flg[i] = 0;
            drag_reset_flg[i] = 0;
            drag_start_x[i] = -1;
            drag_start_y[i] = -1;
            drag_end_x[i] = -1;
            drag_end_y[i] = -1;
            drag_idx[i] = -1;
            drag_mode[i] = 0;
            drag_time[i] = 0;
            drag_key_area_max[i] = 0;
            drag_wait[i] = 5;
            drag_sub_dist_x[i] = 0;
            drag_sub_dist_y[i] = 0;
        }
    }
    /** リセットフラグをリセット(リザルト用) */
    public void drag_area_reset()
    {
        int i;
        
        // Marks all 3 slots for clearing. drag_area_set removes the mark, and so does every
        // drag_ctrl call past its wait, so drag_area_clr only clears slots not used since.
        for (i = 0; i < 3; i++)	drag_reset_flg[i] = 1;
    }
    /** フラグチェック(タイトル用) */
    public void drag_area_clr()
    {
        int i;
        
        // Clears only slots that are both set and still marked; the area rectangles are kept.
        for (i = 0; i < 3; i++){
            if (drag_set_flg[i] == 1 && drag_reset_flg[i] == 1){
                drag_set_flg[i] = 0;
                drag_start_x[i] = -1;
                drag_start_y[i] = -1;
                drag_end_x[i] = -1;
                drag_end_y[i] = -1;
                drag_idx[i] = -1;
                drag_mode[i] = 0;
                drag_time[i] = 0;
                drag_key_area_max[i] = 0;
                drag_wait[i] = 5;
                drag_sub_dist_x[i] = 0;
                drag_sub_dist_y[i] = 0;
            }
        }
    }
    /** ドラッグの操作開始時間を設定 */
    public void drag_ctrl_wait_set(int drag_id, int wait)
    {
        // drag_wait counts down once per drag_ctrl call.
        drag_wait[drag_id] = wait;
    }
    /** ドラッグ操作開始位置の指定 */
    public void drag_ctrl_start_pos_set(int drag_id, int ofx, int ofy)
    {
        int i;

        // Nothing happens until the slot has a start point. A touch qualifies only when it is down
        // (touch_pos_x not -1), has no release position (last_touch_pos_x -1), is already owned by
        // this slot and lies strictly inside the first rectangle.
        if (drag_start_x[drag_id] != -1)
        {
            int aria_x,aria_y,aria_wh,aria_ht;
            aria_x=drag_area_x[drag_id]; aria_y=drag_area_y[drag_id]; aria_wh=drag_area_wh[drag_id]; aria_ht=drag_area_ht[drag_id];
            for (i = 0; i < 3; i++){
                if( touch_pos_x[i]==-1 )	continue;
                if( last_touch_pos_x[i]!=-1 )	continue;
                if( drag_idx[drag_id]!=-1 && drag_idx[drag_id]!=i )	continue;
                if( drag_idx[drag_id]!=-1 && touch_pos_x[i]>aria_x && touch_pos_x[i]<(aria_x+aria_wh) && touch_pos_y[i]>aria_y && touch_pos_y[i]<(aria_y+aria_ht) )	break;
            }
            if (i < 3){
                // The start moves to the touch point plus the offset, and the stored offset size
                // is reset.
                drag_start_x[drag_id] = touch_pos_x[i] + ofx;
                drag_start_y[drag_id] = touch_pos_y[i] + ofy;
                drag_sub_dist_x[drag_id] = 0;
                drag_sub_dist_y[drag_id] = 0;

                // An offset of 5 or more switches the slot straight to drag mode and records its
                // absolute size, for example 30 for ofx -30. drag_ctrl subtracts this from the
                // flick distance so the shift is not counted as a flick.
                if (ofx != 0 || ofy != 0){
                    if (get_distance(drag_start_x[drag_id], drag_start_y[drag_id], touch_pos_x[i], touch_pos_y[i]) >= 5){
                        drag_mode[drag_id] = 1;
                        drag_sub_dist_x[drag_id] = ofx;
                        if (drag_sub_dist_x[drag_id] < 0)	drag_sub_dist_x[drag_id] *= -1;
                        drag_sub_dist_y[drag_id] = ofy;
                        if (drag_sub_dist_y[drag_id] < 0)	drag_sub_dist_y[drag_id] *= -1;
                    }
                }
            }
        }
    }
    /** ドラッグ操作領域設定 */
    public void drag_area_set(int drag_id, int x, int y, int wh, int ht,
                              int key_area_ofx, int key_area_ofy, int key_area_max,
                              int key_area_xlen, int key_area_width, int key_area_height,
                              int key_area_addx, int key_area_addy)
    {
        // Uses one rectangle both for starting a drag and for continuing it.
        drag_area_set_sub(drag_id, x, y, wh, ht, x, y, wh, ht, key_area_ofx, key_area_ofy, key_area_max, key_area_xlen, key_area_width, key_area_height, key_area_addx, key_area_addy);
    }

    /** ドラッグ操作領域設定 */
    public void drag_area_set_sub(int drag_id, int x, int y, int wh, int ht,
                                  int x2, int y2, int wh2, int ht2,
                                  int key_area_ofx, int key_area_ofy, int key_area_max,
                                  int key_area_xlen, int key_area_width, int key_area_height,
                                  int key_area_addx, int key_area_addy)
    {
        // Registering an area makes the slot active and cancels a pending reset.
        drag_set_flg[drag_id] = 1;
        drag_reset_flg[drag_id] = 0;
        // Both rectangles are shifted by screen_ofx/screen_ofy. The key-grid values are stored as
        // given; drag_ctrl applies them relative to the first rectangle.
        drag_area_x[drag_id] = x + screen_ofx;
        drag_area_y[drag_id] = y + screen_ofy;
        drag_area_wh[drag_id] = wh;
        drag_area_ht[drag_id] = ht;
        drag_area_x2[drag_id] = x2 + screen_ofx;
        drag_area_y2[drag_id] = y2 + screen_ofy;
        drag_area_wh2[drag_id] = wh2;
        drag_area_ht2[drag_id] = ht2;
        drag_key_area_max[drag_id] = key_area_max;
        drag_key_area_xlen[drag_id] = key_area_xlen;
        drag_key_area_addx[drag_id] = key_area_addx;
        drag_key_area_addy[drag_id] = key_area_addy;
        drag_key_area_width[drag_id] = key_area_width;
        drag_key_area_height[drag_id] = key_area_height;
        drag_key_area_ofx[drag_id] = key_area_ofx;
        drag_key_area_ofy[drag_id] = key_area_ofy;
    }
    /** ドラッグ操作の変化制御 */
    public int drag_ctrl(int drag_id, out int move_add_pos_x, out int move_add_pos_y,
                         out int key_on_area, out int move_ofs_x, out int move_ofs_y, 
                         bool flick_on, int flick_time, int dist)
    {
        // Tracks one drag slot per frame. It returns 0 when idle, waiting or while an interstitial
        // shows, and KEY_DIR_5 when a move key is held. While touched it returns drag_mode (0 or
        // 1); on release it returns KEY_DIR_4 for a tap on a key cell, a flick code, or 0.
        int i;
        int ret;
        int x;
        int y;
        int dist_x;
        int dist_y;
        int area_max;
        int tmp_x;
        int tmp_y;
        int tmp_wh;
        int tmp_ht;
        int tmp_x2;
        int tmp_y2;
        int tmp_wh2;
        int tmp_ht2;

        // Outputs default to no movement and -1 for area and offsets, which is what the early
        // returns leave.
        ret = 0;
        move_add_pos_x = 0;
        move_add_pos_y = 0;
        key_on_area = -1;
        move_ofs_x = -1;
        move_ofs_y = -1;

        if (admob_show_interstitial_flg != 0 || cb_show_interstitial_flg != 0)	return 0;
        if (drag_set_flg[drag_id] == 0)	return 0;
        if (drag_wait[drag_id] > 0){
            drag_wait[drag_id]--;
            return 0;
        }

        tmp_x = drag_area_x[drag_id]; tmp_y = drag_area_y[drag_id]; tmp_wh = drag_area_wh[drag_id]; tmp_ht = drag_area_ht[drag_id];
        tmp_x2 = drag_area_x2[drag_id]; tmp_y2 = drag_area_y2[drag_id]; tmp_wh2 = drag_area_wh2[drag_id]; tmp_ht2 = drag_area_ht2[drag_id];
        drag_reset_flg[drag_id] = 0;

        // A held move key cancels any drag in progress for this slot.
        if ((gameLibWork.joy & DEF_KEY_MOVE) != 0){
            drag_start_x[drag_id] = -1;
            drag_start_y[drag_id] = -1;
            drag_idx[drag_id] = -1;
            drag_mode[drag_id] = 0;
            drag_time[drag_id] = 0;
            return KEY_DIR_5;
        }
        // A touch is a candidate if it is down, not released, and either unowned or owned by this
        // slot. It qualifies when its first contact point was inside the first rectangle or, once
        // owned, when its current point is inside the second rectangle. Bounds are strict.
        for (i = 0; i < 3; i++){
            if (touch_pos_x[i] == -1)	continue;
            if (last_touch_pos_x[i] != -1)	continue;
            if (drag_idx[drag_id] != -1 && drag_idx[drag_id] != i)	continue;
            
            if (first_touch_pos_x[i]>tmp_x && first_touch_pos_x[i]<(tmp_x+tmp_wh) && first_touch_pos_y[i]>tmp_y && first_touch_pos_y[i]<(tmp_y+tmp_ht))	break;
            
            if (drag_idx[drag_id] != -1 && touch_pos_x[i]>tmp_x2 && touch_pos_x[i]<(tmp_x2+tmp_wh2) && touch_pos_y[i]>tmp_y2 && touch_pos_y[i]<(tmp_y2+tmp_ht2))	break;
        }
        if (i < 3){
            drag_idx[drag_id] = i;
            // drag_time counts frames of contact up to 100 and is compared with flick_time on
            // release.
            if (drag_time[drag_id] < 100)	drag_time[drag_id]++;
            x = touch_pos_x[i];
            y = touch_pos_y[i];
            drag_end_x[drag_id] = x;
            drag_end_y[drag_id] = y;

            // move_ofs is measured from the first rectangle's origin.
            move_ofs_x = x - tmp_x;
            move_ofs_y = y - tmp_y;

            if (drag_start_x[drag_id] == -1){
                drag_start_x[drag_id] = x;
                drag_start_y[drag_id] = y;
            }
            else{
                move_add_pos_x = x - drag_start_x[drag_id];
                move_add_pos_y = y - drag_start_y[drag_id];
                // Until the touch is dist or more from its start, move_add is reported as 0. After
                // that, drag_mode 1 holds until release.
                if (drag_mode[drag_id] == 0){
                    if (get_distance(drag_start_x[drag_id], drag_start_y[drag_id], x, y) >= dist){
                        drag_mode[drag_id] = 1;
                    }
                    else{
                        move_add_pos_x = 0;
                        move_add_pos_y = 0;
                    }
                }
            }
            ret = drag_mode[drag_id];
        }
        else{
            // Release of a touch that never became a drag counts as a tap. The last point is
            // tested against a grid of key_area_max cells that starts at the rectangle origin plus
            // key_area_ofx/ofy.
            if (drag_mode[drag_id] == 0 && drag_start_x[drag_id] != -1){
                move_ofs_x = drag_end_x[drag_id] - tmp_x;
                move_ofs_y = drag_end_y[drag_id] - tmp_y;
                if (drag_key_area_max[drag_id] > 0){
                    tmp_x += drag_key_area_ofx[drag_id];
                    tmp_y += drag_key_area_ofy[drag_id];
                    area_max = drag_key_area_max[drag_id];
                    for (i = 0; i < area_max; i++){
                        // Cell i sits at column i % xlen and row i / xlen, stepped by addx and
                        // addy and sized width by height with strict bounds. For example, xlen 3
                        // and i 4 give column 1, row 1. The first matching cell is reported.
                        if (drag_end_x[drag_id]>(tmp_x + i % drag_key_area_xlen[drag_id] * drag_key_area_addx[drag_id])
                            && drag_end_x[drag_id]<(tmp_x + i % drag_key_area_xlen[drag_id] * drag_key_area_addx[drag_id] + drag_key_area_width[drag_id])
                            && drag_end_y[drag_id]>(tmp_y + i / drag_key_area_xlen[drag_id] * drag_key_area_addy[drag_id])
                            && drag_end_y[drag_id]<(tmp_y + i / drag_key_area_xlen[drag_id] * drag_key_area_addy[drag_id] + drag_key_area_height[drag_id])){
                            key_on_area = i;
                            break;
                        }
                    }
                    if (key_on_area >= 0)	ret = KEY_DIR_4;
                }
            }
            else if (flick_on && drag_time[drag_id] < flick_time && drag_mode[drag_id] == 1){
                // On a quick drag release (fewer than flick_time frames, flicks enabled), the
                // released touch is the one with a release position in last_touch_pos that this
                // slot owned.
                for (i = 0; i < 3; i++){
                    if (last_touch_pos_x[i] == -1)	continue;
                    if (drag_idx[drag_id] != i)	continue;
                    break;
                }
                if (i < 3){
                    // Per-axis distance from start to release, minus any offset stored by
                    // drag_ctrl_start_pos_set.
                    dist_x = drag_start_x[drag_id] - last_touch_pos_x[i];
                    if (dist_x < 0)	dist_x *= -1;
                    dist_y = drag_start_y[drag_id] - last_touch_pos_y[i];
                    if (dist_y < 0)	dist_y *= -1;
                    if (drag_sub_dist_x[drag_id] != 0)	dist_x -= drag_sub_dist_x[drag_id];
                    if (drag_sub_dist_y[drag_id] != 0)	dist_y -= drag_sub_dist_y[drag_id];
                    // The larger axis decides, with x winning ties. On x the base is 10 when the
                    // release is at a smaller or equal x and 2 at a larger x; on y it is 6 or 14
                    // the same way. Add 3 above 100, 2 above 70, 1 above KEY_DIR_16: start x 300
                    // to release x 380 gives 2+2=4 if 80 exceeds KEY_DIR_6.
                    if (dist_x > KEY_DIR_6 || dist_y > KEY_DIR_6){
                        if (dist_x >= dist_y){
                            ret = 10;
                            if ((drag_start_x[drag_id] - last_touch_pos_x[i]) < 0)	ret = 2;
                            if (dist_x > 100)	ret += 3;
                            else if (dist_x > 70)	ret += 2;
                            else if (dist_x > KEY_DIR_16)	ret += 1;
                        }
                        else{
                            ret = 6;
                            if ((drag_start_y[drag_id] - last_touch_pos_y[i]) < 0)	ret = 14;
                            if (dist_y > 100)	ret += 3;
                            else if (dist_y > 70)	ret += 2;
                            else if (dist_y > KEY_DIR_16)	ret += 1;
                        }
                    }
                }
                // The whole drag vector is reported on a flick release, whether or not a flick
                // code was found.
                move_add_pos_x = drag_end_x[drag_id] - drag_start_x[drag_id];
                move_add_pos_y = drag_end_y[drag_id] - drag_start_y[drag_id];
            }
            else if (drag_mode[drag_id] == 1){
                move_add_pos_x = drag_end_x[drag_id] - drag_start_x[drag_id];
                move_add_pos_y = drag_end_y[drag_id] - drag_start_y[drag_id];
                move_ofs_x = drag_end_x[drag_id] - tmp_x;
                move_ofs_y = drag_end_y[drag_id] - tmp_y;
            }
            // Any release ends the drag: owner, time, start, offsets and mode are reset.
            drag_idx[drag_id] = -1;
            drag_time[drag_id] = 0;
            drag_start_x[drag_id] = -1;
            drag_start_y[drag_id] = -1;
            drag_sub_dist_x[drag_id] = 0;
            drag_sub_dist_y[drag_id] = 0;
            drag_mode[drag_id] = 0;
        }
        return ret;
    }
    
    private void drag_button_init(int drag_id, int mode, int width, int height, int list_all_num, int dsp_max, int retu, int idx)
    {
        // Stores the layout and zeroes the motion state for a drag button list. dsp_max goes into
        // drag_btn_gyo, retu into drag_btn_retu, and idx is the starting list index.
        drag_btn_mode[drag_id] = mode;
        drag_btn_width[drag_id] = width;
        drag_btn_height[drag_id] = height;
        drag_btn_list_all_num[drag_id] = list_all_num;
        drag_btn_retu[drag_id] = retu;
        drag_btn_gyo[drag_id] = dsp_max;
        drag_btn_stat[drag_id] = 0;
        drag_btn_idx[drag_id] = idx;
        drag_btn_add_idx[drag_id] = 0;
        drag_btn_spdx[drag_id] = 0;
        drag_btn_spdy[drag_id] = 0;
        drag_btn_addx[drag_id] = 0;
        drag_btn_addy[drag_id] = 0;
        drag_btn_hoseix[drag_id] = 0;
        drag_btn_hoseiy[drag_id] = 0;
        drag_btn_hosei_addx[drag_id] = 0;
        drag_btn_hosei_addy[drag_id] = 0;
        drag_btn_add_posx[drag_id] = 0;
        drag_btn_add_posy[drag_id] = 0;
    }
    
    private void drag_button_idx_chk(int drag_id, int list_start)
    {
        // Syncs the button index to list_start only when the slot is active, its status is 0 and
        // both speeds and corrections are 0. An outside index change is therefore not applied
        // during a scroll.
        if (drag_set_flg[drag_id] == 0)	return;
        if (drag_btn_stat[drag_id] == 0 &&
            drag_btn_spdx[drag_id] == 0 &&
            drag_btn_spdy[drag_id] == 0 &&
            drag_btn_hoseix[drag_id] == 0 &&
            drag_btn_hoseiy[drag_id] == 0){
            if (list_start != drag_btn_idx[drag_id])	drag_btn_idx[drag_id] = list_start;
        }
    }
    
    private void drag_button_idx_chk2(int drag_id, int list_start)
    {
        if (drag_set_flg[drag_id] == 0)	return;
        // Also accepts status KEY_DIR_4, and wraps a negative start once by the list size: -1 with
        // 20 items becomes 19.
        if (drag_btn_stat[drag_id] == 0 || drag_btn_stat[drag_id] == KEY_DIR_4)	{
            if (drag_btn_spdx[drag_id] == 0 && drag_btn_spdy[drag_id] == 0 && drag_btn_hoseix[drag_id] == 0 && drag_btn_hoseiy[drag_id] == 0){
                if (list_start < 0)	list_start += drag_btn_list_all_num[drag_id];
                if (list_start != drag_btn_idx[drag_id])	drag_btn_idx[drag_id] = list_start;
            }
        }
    }
}
