/*
 * Helper routines for a script-driven game, all sharing state through fields of this partial
 * class. Two explanation windows are kept in the slots of workSetumeiWinCtrl: they are claimed by
 * number, drawn every frame, and freed again, and their open state also sets the bounds of the
 * selection frame. Portrait positions are tracked per character in charBusupPosion, with
 * updateBustupPosion as the fallback for the next character that has no position. Most features
 * follow an init, set, per-frame proc, and clear cycle, and initScrSub resets several of them
 * together. The file also holds timed window hiding, conditional message waits, named image
 * controllers, layout drawing, input locking, footprints, and fixed-point arctangent math.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine.UI;

public partial class gameSystem
{
	//----------------------------------------
	// 説明ウィンドウ制御関連
	//----------------------------------------
	private SetumeiWinCtrl getClassSetumeiWinCtrl(GameLib app, int num, bool make)
	{
		// Searches both slots for one whose num matches. When make is true, the first free slot
		// (num -1) is remembered as a fallback, but a later exact match still replaces it, because
		// the loop only breaks on a match. Example: slots {-1, 5} with num 5 and make true first
		// pick slot 0, then settle on slot 1. Returns null when nothing matches and no free slot
		// may be claimed.
		SetumeiWinCtrl wCtrl = null;
		int i;
		int useId = -1;
		for(i=0; i<2; i++){
			wCtrl = workSetumeiWinCtrl[i];
			if(wCtrl == null) continue;
			if(make == true && useId == -1 && wCtrl.num == -1){
				useId = i;
			}else if(wCtrl.num == num){
				useId = i;
				break;
			}
		}
		wCtrl = null;
		if(useId != -1)wCtrl = workSetumeiWinCtrl[useId];
		return wCtrl;
	}
	private void setSetumeiWinCtrl(GameLib app, int[] para, int cnt, int ofx=0)
	{
		// para[0] is the window number used to find or claim a slot. The whole array, count and
		// offset then go to wCtrl.set. Fewer than two entries changes nothing.
		if(cnt < 2) return;
		SetumeiWinCtrl wCtrl = getClassSetumeiWinCtrl(app, para[0], true);
		if(wCtrl != null){
			wCtrl.set(para, cnt, ofx);
		}
	}
	private void clearSetumeiWinCtrl(GameLib app, int num)
	{
		// make is false, so a number with no open window claims nothing and the call does nothing.
		SetumeiWinCtrl wCtrl = getClassSetumeiWinCtrl(app, num, false);
		if(wCtrl != null){
			wCtrl.clear();
		}
	}
	private void checkClearSetumeiWinCtrl(GameLib app)
	{
		int i;
		for(i=0; i<2; i++){
			SetumeiWinCtrl wCtrl = workSetumeiWinCtrl[i];
			if(wCtrl == null) continue;
			bool isClear = false;
			// Only slots of type 0 are cleared here; other types stay open until
			// clearSetumeiWinCtrl names their number.
			switch(wCtrl.type){
				case 0:
					isClear = true;
					break;
			}
			if(isClear == true){
				wCtrl.clear();
			}
		}
	}
	private void procSetumeiWinCtrl(GameLib app)
	{
		int i;
		for(i=0; i<2; i++){
			SetumeiWinCtrl wCtrl = workSetumeiWinCtrl[i];
			if(wCtrl == null) continue;
			// Every non-null slot is passed on, free or not; drawSetumeiWinCtrl itself returns
			// when the slot's num yields no table.
			drawSetumeiWinCtrl(app, wCtrl);
		}
	}
	private void getSetumeiWinItem(GameLib app, int item_tbl_no)
	{
		// Each of the eight entries in the cloned table is rolled once. An entry with chance rnd
		// is kept when srnd mod 100 is below rnd, so rnd 30 passes for rolls 0 to 29. Kept entries
		// are packed to the front of result_battle_get_item with chance 100.
		battle_get_item = null;
		battle_get_item = cloneSetumeiTbl(item_tbl_no);

		int usi, di;
		result_battle_get_item = null;
		result_battle_get_item = new SetumeiWinTbl();
		for(di=usi=0; usi<8; usi++){
			int rnd = battle_get_item.rnd[usi];
			if(rnd > 0 && (srnd(app)%100) < rnd){
				result_battle_get_item.rnd[di] = 100;
				result_battle_get_item.item[di] = battle_get_item.item[usi];
				++di;
			}
		}
		// The unused tail gets chance 0, so setResultSetumeiWinItem grants exactly the packed
		// entries.
		for(; di<8; di++){
			result_battle_get_item.rnd[di] = 0;
		}
	}
	private void setResultSetumeiWinItem(GameLib app)
	{
		int usi, di = 0;
		// Needs getSetumeiWinItem to have filled result_battle_get_item first; each entry with a
		// positive chance is passed to item_chk with 1.
		for(usi=0; usi<8; usi++){
			int rnd = result_battle_get_item.rnd[usi];
			if(rnd > 0){
				item_chk(app, result_battle_get_item.item[usi], 1);
			}
		}
	}
	private void drawSetumeiWinCtrl(GameLib app, SetumeiWinCtrl wCtrl)
	{
		SetumeiWinTbl wTbl = getSetumeiWinTbl(wCtrl.num);
		if(wTbl == null) return;
		int i, x, y, w, h, ofy, ady;
		int wsiz = font_size;
		string[] nam_tbl = item_nam_tbl;
	 	x = wCtrl.x;
		y = wCtrl.y;
		w = wCtrl.w;
		h = wCtrl.h;
		// The frame covers the slot's stored rectangle. The title lines are drawn at fsize-4 and
		// the item lines at fsize-8.
		window_draw(app, x, y, w, h, 1, 10, 100);
		setFont(0, (wCtrl.fsize - 4));
		__setColor(app, wCtrl.tcol);
		ofy = wCtrl.tofy;
		ady = wCtrl.tady;
		// Titles are centred on x + w/2 (alignment 1), and each line moves down by tady.
		for(i=0; i<wTbl.title.Length; i++){
			drawString_sub(app, wTbl.title[i], (x + w / 2), y + ofy, 1);
			ofy += ady;
		}
		setFont(0, (wCtrl.fsize - 8));
		__setColor(app, wCtrl.fcol);
		ofy = wCtrl.iofy;
		ady = wCtrl.iady;
		int num = 0;
		// Only entries with an index from 0 to 699 and a positive chance take a line, so the lines
		// stay packed. The name starts KEY_DIR_12 in from the left edge. The percentage is
		// right-aligned so it ends KEY_DIR_12 before the right edge; "{0,3}%" pads it, so 5
		// becomes "  5%".
		for(i=0; i<wTbl.item.Length; i++){
			int iIdx = wTbl.item[i];
			if(iIdx >= 0 && iIdx < 700 && wTbl.rnd[i] > 0){
				string str = string.Format("{0,3}%",wTbl.rnd[i]);
				int wid = get_str_width(str);
				drawString_sub(app, nam_tbl[iIdx], x + KEY_DIR_12, y + ofy, 0);
				drawString_sub(app, str, x + (w - (wid + KEY_DIR_12) ), y + ofy, 0);
				ofy += ady;
			}
		}
		
		// Puts back the font size saved in wsiz, so drawing done after this uses the size it had
		// before.
		setFont(0, wsiz);
	}
	private int getScrSelWakuX()
	{
		// The left edge starts at -screen_ofx and moves right to the right edge of window 0 while
		// that window is open. Example: screen_ofx 0 with window 0 at x 10, w 200 gives 210.
		int x = -screen_ofx;

		if(workSetumeiWinCtrl != null && workSetumeiWinCtrl.Length >= 2){
			SetumeiWinCtrl wCtrl = workSetumeiWinCtrl[0];
			if(wCtrl != null && wCtrl.num != -1){
				if(x < (wCtrl.x + wCtrl.w)){
					x = (wCtrl.x + wCtrl.w);
				}
			}
		}

		return x;
	}
	private int getScrSelWakuW()
	{
		// While window 1 is open, the width runs from getScrSelWakuX to window 1's left edge.
		// Otherwise the width is the full screen_width, even if the left edge has moved.
		int w = screen_width;

		if(workSetumeiWinCtrl != null && workSetumeiWinCtrl.Length >= 2){
			SetumeiWinCtrl wCtrl = workSetumeiWinCtrl[1];
			if(wCtrl != null && wCtrl.num != -1){
				int x = getScrSelWakuX();
				w = wCtrl.x - x;
			}
		}

		return w;
	}

	private void initBustupPosition(GameLib app)
	{
		clearUpdateBustupPosition();
	}
	private void clearCharBustupPosition(int chrNum)
	{
		// -1 marks a character as having no remembered position.
		charBusupPosion[chrNum] = -1;
	}
	private void clearUpdateBustupPosition()
	{
		for(int i=0; i<charBusupPosion.Length; i++) {
			clearCharBustupPosition(i);
		}
		updateBustupPosion = -1;
	}
	private void setUpdateBustupPosition(GameLib app, int chrNum, int pos)
	{
		charBusupPosion[chrNum] = pos;
		if(pos > 0) {
			// The next fallback alternates by parity: pos 1 gives 2, pos 2 gives 1, and pos 3
			// gives 2. A pos of 0 or less is stored but leaves the fallback as it is.
			int posx = 1 + ((pos - 1 + 1) % 2);
			updateBustupPosion = posx;
		}
	}
	private int getUpdateBustupPosition(GameLib app, int chrNum)
	{
		int posx;
		// Returns the character's remembered position. Otherwise it returns the fallback, using 2
		// when none is set, and records it. Recording it flips the fallback, so the next unplaced
		// character goes to the other side.
		if(charBusupPosion[chrNum] != -1) {
			posx = charBusupPosion[chrNum];
		}else {
			posx = (updateBustupPosion <= 0) ? 2 : updateBustupPosion;
			setUpdateBustupPosition(app, chrNum, posx);
		}
		return posx;
	}
	private bool isUseCharBustupPosition(int chrNum, int pos)
	{
		bool isUse = false;
		// A position is usable if this character already owns it or if no character has it
		// recorded.
		if(charBusupPosion[chrNum] == pos) {
			isUse = true;
		}else {
			isUse = true;
			for(int i=0; i<charBusupPosion.Length; i++) {
				if(charBusupPosion[i] == pos) {
					isUse = false;
					break;
				}
			}
		}
		return isUse;
	}
	private int getBustupPosition(GameLib app, int chrNum, bool make)
	{
		int i;
		int ret = -1;	//見つからなかった場合
		int emptyId = -1;	//何も使用をしていない
		int emptyId2 = -1;	//他キャラの最終ポジション
		// Scans bupImg from the highest index down to 1; index 0 is never chosen. emptyId ends up
		// as the highest empty slot, and emptyId2 as the highest empty slot that no other
		// character has recorded. A slot that already shows chrNum ends the scan with ret set.
		for(i=app.bupImg.Length-1; i>=1; i--) {
			if(emptyId == -1 && app.bupImg[i] == 0){
				emptyId = i;
			}
			if(emptyId2 == -1 && app.bupImg[i] == 0) {
				if(isUseCharBustupPosition(chrNum, i) == true) {
					emptyId2 = i;
				}
			}else if(app.bupImg[i] == chrNum) {
				ret = i;
				break;
			}
		}

		// Only when claiming and chrNum is not already shown. An unreserved empty slot allows the
		// character's recorded position to be used if it has one; otherwise that slot is used and
		// recorded. Failing that, any empty slot is used, and failing that, the alternating
		// fallback. Example: with slots 3 and 2 empty and 3 recorded for another character, a new
		// character gets 2.
		if(make == true && ret == -1){
			if(emptyId2 != -1){
				if(charBusupPosion[chrNum] != -1){
					ret = charBusupPosion[chrNum];
				}else{
					ret = emptyId2;
					setUpdateBustupPosition(app, chrNum, ret);
				}
			}else if(emptyId != -1){
				ret = emptyId;
				setUpdateBustupPosition(app, chrNum, ret);
			}else{
				ret = getUpdateBustupPosition(app, chrNum);
			}
		}

		return ret;
	}
	private void changeBustupPosition(GameLib app, string str, int idx, ref int pos, ref int chr)
	{
		int[] WORK_ID_IDX = {0, 4, 7};	//主人公用
		int wki;
		// str[idx] is a one-character position code, followed by a two-digit character number.
		// int.Parse throws if those two characters are not digits.
		char ch = str[idx];
		chr = int.Parse(str.Substring(idx+1, 2));
		pos = -1;
		// A digit gives its position directly as ch - KEY_DIR_SHARP. Position 3 with character 0
		// also wipes every recorded position while a fallback is set.
		if(ch >= '0' && ch <= '9'){
			pos = ch - KEY_DIR_SHARP;
			if(pos == 3 && chr == 0 && updateBustupPosion != -1){
				clearUpdateBustupPosition();
			}
		}else if(ch == 'w'){
			pos = getBustupPosition(app, chr, false);
			if(pos != -1) {
				clearCharBustupPosition(chr);
				if(app.bupImg[pos] == chr) {
					chr = 0;
				}
			}
		}else{
			// Any other letter claims or finds a slot and adds (ch - KEY_ALL_WORK_IDX) mod 3 to it
			// as an offset.
			wki = (ch-KEY_ALL_WORK_IDX) % WORK_ID_IDX.Length;
			pos = getBustupPosition(app, chr, true);
			pos = (pos) + wki;
		}
	}

	private void initHideScrWindow()
	{
		clearHideScrWindow();

		// The default hide length is 10 calls of procHideScrWindow.
		setMaxTimeHideScrWindow(10);
	}
	private void clearHideScrWindow()
	{
		cntTimeHideScrWindow = 0;
		isSetTimeHideScrWindow = false;
	}
	private void setMaxTimeHideScrWindow(int max)
	{
		maxTimeHideScrWindow = max;
	}
	private void checkHideScrWindow()
	{
		// Arms the hide. Nothing is hidden until setHideScrWindow loads the counter.
		if(isSetTimeHideScrWindow == false) {
			isSetTimeHideScrWindow = true;
		}
	}
	private void setHideScrWindow()
	{
		// An armed hide loads the counter from the maximum and disarms, so each arming hides the
		// window once. A maximum of 0 or below clears both instead.
		if(maxTimeHideScrWindow > 0) {
			if(isSetTimeHideScrWindow == true) {
				cntTimeHideScrWindow = maxTimeHideScrWindow;
				isSetTimeHideScrWindow = false;
			}
		}else {
			clearHideScrWindow();
		}
	}
	private bool isHideScrWindow()
	{
		return ((cntTimeHideScrWindow > 0)? true : false);
	}
	private void procHideScrWindow()
	{
		if(maxTimeHideScrWindow > 0) {
			// Counts down once per call. isHideScrWindow stays true until the count reaches 0.
			if(cntTimeHideScrWindow > 0) {
				cntTimeHideScrWindow--;
			}
		}
	}

	private void initTbxPicChange(GameLib app)
	{
		clearTbxPicChange();
	}
	private void clearTbxPicChange()
	{
		for(int i=0; i<USER_KEY_BUTTON_MAX; i++) {
			itemNumTbxTbl[i] = 0;
		}
		itemNumTbxTblMax = 0;
	}
	private void makeItemNumTbxTbl(GameLib app)
	{
		int hed, cntId, num, i;
		bool isBreak = false;
		cntId = 0;
		// Starts at the low 16 bits of scr_hensu[KEY_DIR_1] and jumps from one 0xff prefix byte to
		// the next. When the byte after a prefix is KEY_DIR_SC_DN, the item number that follows
		// the next 0xec byte is recorded. The scan ends at the 254 end marker; once
		// USER_KEY_BUTTON_MAX entries are stored, later ones are passed over.
		hed = app.scr_hensu[KEY_DIR_1] & 0xffff;
		while(true) {
			hed = getIdxScrCode(app, hed, 0xff);	//前置文字
			if(hed == -1) break;
			num = get_byte_code(app, hed);
			if(num == KEY_DIR_SC_DN) {
				hed = getIdxScrCode(app, hed, 0xec);
				if(hed == -1) break;
				if(cntId < USER_KEY_BUTTON_MAX) {
					num = getItemNumScrData(app, hed);
					itemNumTbxTbl[cntId] = num;
					++cntId;
					itemNumTbxTblMax = cntId;
				}
			}
		}
	}
	private int getItemNumScrData(GameLib app, int scrIdx)
	{
		int num;
		int cat = get_byte_code(app, scrIdx);
		int id = get_byte_code(app, scrIdx+1);
		// The three bytes after the marker are category, id and a third value. Category 5 always
		// maps to 10000; any other category adds id to that category's base. For example, a base
		// of 100 with id 3 gives 103.
		int nm = get_byte_code(app, scrIdx+2);
		if(cat == 5)
			num = 10000;
		else
			num = item_base_tbl[cat] + id;
		return num;
	}
	private ItemTbxPicChangeTbl getClassItemTbxPicChangeTbl(GameLib app, int num, int mode=0)
	{
		ItemTbxPicChangeTbl itc;
		ItemTbxPicChangeTbl tgt = null;
		if(mode == 0){
			// Mode 0 treats num as an absolute index and makes it relative to app.tboxIdx before
			// reading itemNumTbxTbl.
			num = num - app.tboxIdx;
		}
		int i, itemNum;
		itemNum = itemNumTbxTbl[num];
		for(i=0; i<itemTbxPicChangeTbl.Length; i++) {
			bool isFind = false;
			itc = itemTbxPicChangeTbl[i];
			// An itemEd of 0 means the entry matches itemSt exactly; otherwise it matches the
			// half-open range from itemSt up to but not including itemEd. The first matching entry
			// wins, and null means no match.
			if(itc.itemEd == 0) {
				if(itemNum == itc.itemSt) {
					isFind = true;
				}
			}else {
				if(itemNum >= itc.itemSt && itemNum < itc.itemEd) {
					isFind = true;
				}
			}
			if(isFind == true) {
				tgt = itc;
				break;
			}
		}
		return tgt;
	}

	private void initScrSub(GameLib app)
	{
		initSetumeiWinCtrl(app);
		initBustupPosition(app);
		initHideScrWindow();
		initTbxPicChange(app);

		initMessageGameWait(app);
	}
	private int int_Parse(string numStr){
		// Any parse failure, including null or text that is not a number, yields 0 instead of
		// throwing.
		int ret = 0;
		try{
			ret = int.Parse(numStr);
		}catch(System.Exception){
			;
		}
		return ret;
	}
	private int getIdxScrCode(GameLib app, int scrIdx, int code)
	{
		// Scanning starts at scrIdx itself. Returns the index just past the first byte equal to
		// code, or -1 if the 254 end byte comes first.
		while(true) {
			int ch = get_byte_code(app, scrIdx);
			scrIdx++;
			if(ch == code) {
				break;
			}else if(ch == 254) {
				scrIdx = -1;
				break;
			}
		}
		return scrIdx;
	}

	//画面ゲームウェイト
	private void initMessageGameWait(GameLib app)
	{
		// The two parameter records are allocated once and reused; each init only resets the count
		// and the flags.
		for(int i=0; i<2; i++) {
			if(messageGameWaitPara[i] == null) messageGameWaitPara[i] = new MessageGameWaitPara(string.Empty, 0, 0);
		}
		messageGameWaitParaCnt = 0;
		actMessageGameWait = false;
		isHideWindowMessageGameWait = false;
	}
	private void setParaMessageGameWait(GameLib app, string cmd, int dat)
	{
		// A condition command appends a record, with dat as its index. "WIN" with 0 hides the
		// message window during the wait. Any other command sets the value of the last appended
		// record, so a condition is written as a command followed by its value.
		if(cmd == "FON" || cmd == "FOF" ||
			cmd == "FEQ" || cmd == "FDE" || cmd == "FSE" ||
			cmd == "HEQ" || cmd == "HNE" || cmd == "HDE" || cmd == "HSE") {
			int wIdx = messageGameWaitParaCnt;
			messageGameWaitPara[wIdx].cmd = cmd;
			messageGameWaitPara[wIdx].idx = dat;
			messageGameWaitParaCnt++;
		}else if(cmd == "WIN") {
			isHideWindowMessageGameWait = (dat == 0)? true : false;
		}else {
			int wIdx = messageGameWaitParaCnt - 1;
			messageGameWaitPara[wIdx].dat = dat;
		}
	}
	private void procMessageGameWait(GameLib app)
	{
		actMessageGameWait = true;
		int i, wi, wd;
		string wc;
		bool IS_NEXT = true;
		// Every recorded condition is checked. If any fails, scr_hensu[276] is set to 1; when all
		// pass it is left as it was.
		for(i=0; i<messageGameWaitParaCnt; i++) {
			wc = messageGameWaitPara[i].cmd;
			wi = messageGameWaitPara[i].idx;
			wd = messageGameWaitPara[i].dat;
			if(checkScrFlgScrHensu(app, wc, wi, wd) == false) {
				IS_NEXT = false;
			}
		}
		if(IS_NEXT == false){
			app.scr_hensu[276] = 1;
		}
	}
	private void exitMessageGameWait(GameLib app)
	{
		// Only runs if procMessageGameWait ran. Bit 8 of cptDrw is set unless the window was
		// hidden, and then all wait state is reset.
		if(actMessageGameWait == true){
			if(isHideWindowMessageGameWait == false){
				app.cptDrw |= 8;
			}
			initMessageGameWait(app);
		}
	}
	private bool isHideMessageWindow(GameLib app)
	{
		bool isHide = false;
		if(actMessageGameWait == true){
			isHide = isHideWindowMessageGameWait;
		}
		return isHide;
	}
	private bool checkScrFlgScrHensu(GameLib app, string cmd, int idx, int dat)
	{
		// Commands starting with F read through flg_chk_data_get, and those starting with H
		// through hensu_chk_data_get. FON needs bit 0 set and FOF needs it clear. FEQ and HEQ need
		// equality and HNE inequality. FDE and HDE need at least dat, and FSE and HSE at most dat.
		// Unknown commands pass.
		bool pass = true;
		if(cmd == "FON") {
			if((flg_chk_data_get(app, idx, dat) & 1) == 0) {
				pass = false;
			}
		}else if(cmd == "FOF") {
			if((flg_chk_data_get(app, idx, dat) & 1) != 0) {
				pass = false;
			}
		}else if(cmd == "FEQ") {
			if(flg_chk_data_get(app, idx, dat) != dat) {
				pass = false;
			}
		}else if(cmd == "FDE") {
			if(flg_chk_data_get(app, idx, dat) < dat) {
				pass = false;
			}
		}else if(cmd == "FSE") {
			if(flg_chk_data_get(app, idx, dat) > dat) {
				pass = false;
			}
		}else if(cmd == "HEQ") {
			if(hensu_chk_data_get(app, idx, dat) != dat) {
				pass = false;
			}
		}else if(cmd == "HNE") {
			if(hensu_chk_data_get(app, idx, dat) == dat) {
				pass = false;
			}
		}else if(cmd == "HDE") {
			if(hensu_chk_data_get(app, idx, dat) < dat) {
				pass = false;
			}
		}else if(cmd == "HSE") {
			if(hensu_chk_data_get(app, idx, dat) > dat) {
				pass = false;
			}
		}
		return pass;
	}

	//タイマー（共通）
	private void setTimer(ref float tim, float sec)
	{
		// Negative durations are clamped to 0, which counts as already complete.
		if(sec < 0) sec = 0;
		tim = sec;
	}
	private void countdownTimer(ref float tim)
	{
		if(tim > 0) {
			// Subtracts the last frame's duration in seconds, clamped at 0. Calling the countdown
			// more than once per frame makes the timer run faster.
			tim -= Time.deltaTime;
			if(tim < 0) tim = 0;
		}
	}
	private bool isCompletedCountdownTimer(ref float tim)
	{
		countdownTimer(ref tim);
		return isCompletedTimer(ref tim);
	}
	private bool isCompletedTimer(ref float tim)
	{
		return ((tim <= 0)? true : false);
	}

	//レイアウト（共通）
	private void getPosision(ref Pos2Int[] pos, Pos2Int[] ptbl)
	{
		// Copies only as many entries as the shorter array holds; the rest of pos is left
		// untouched.
		for(int i=0; i<pos.Length && i<ptbl.Length; i++) {
			pos[i] = ptbl[i];
		}
	}
	private void getRect(ref RectInt[] rect, RectInt[] rtbl)
	{
		for(int i=0; i<rect.Length && i<rtbl.Length; i++) {
			rect[i] = rtbl[i];
		}
	}

	//画像制御（共通）
	private void initImgCtrl()
	{
		// Each existing controller is exited before its slot is replaced, so the pool holds only
		// fresh, inactive controllers.
		for(int i=0; i<imgCtrl.Length; i++) {
			if(imgCtrl[i] != null) imgCtrl[i].Exit();
			imgCtrl[i] = new ImgCtrl();
		}
	}
	private int getIdxImgCtrl(string name, int mode)
	{
		ImgCtrl ctrl;
		int i, idx = -1;
		// Mode 0 returns the active controller with this name, or else the first inactive slot.
		// Mode 1 returns only a name match. Otherwise the result is -1. Example: with slot 0
		// inactive and slot 1 active as "a", mode 0 gives 1 for "a" and 0 for "b".
		for(i=0; i<imgCtrl.Length; i++) {
			ctrl = imgCtrl[i];
			if(mode == 0 && idx == -1 && ctrl.act == false) {
				idx = i;
			}else if(ctrl.act == true && ctrl.name.Equals(name)) {
				idx = i;
				break;
			}
		}
		return idx;
	}
	private ImgCtrl getClassImgCtrl(string name)
	{
		ImgCtrl ctrl = null;
		int idx = getIdxImgCtrl(name, 1);
		if(idx != -1) {
			ctrl = imgCtrl[idx];
		}
		return ctrl;
	}
	private void reqImgCtrl(string name, Pos2Int pos, Pos2Int sca=null, int alp=100, int rgb=0xffffff, float time=0, string easeType="easeOutExpo")
	{
		// A request for a name already active reuses its slot rather than adding a second one. A
		// request is ignored when the pool has no free slot.
		int idx = getIdxImgCtrl(name, 0);
		if(idx != -1) {
			imgCtrl[idx].Req(name, pos, sca, alp, rgb, time, easeType);
		}
	}
	private void offImgCtrl(string name)
	{
		int idx = getIdxImgCtrl(name, 1);
		if(idx != -1) {
			imgCtrl[idx].Exit();
			imgCtrl[idx] = new ImgCtrl();
		}
	}
	private void execImgCtrl()
	{
		// Advances every active controller by one step; meant to be called once per frame.
		for(int i=0; i<imgCtrl.Length; i++) {
			ImgCtrl ctrl = imgCtrl[i];
			if(ctrl.act == true) {
				calcImgCtrl(i);
			}
		}
	}
	private void calcImgCtrl(string name)
	{
		int idx = getIdxImgCtrl(name, 1);
		if(idx != -1) {
			calcImgCtrl(idx);
		}
	}
	private void calcImgCtrl(int idx)
	{
		ImgCtrl ctrl = imgCtrl[idx];
		if(ctrl.act == true) {
			ctrl.MoveCalc();
		}
	}

	//Lib共通
	private int getRGBColorCalc(int col, int rgb)
	{
		// Each channel is scaled by rgb as a percent and masked to 8 bits, and alpha is forced to
		// 0xff. Example: rgb 50 turns a green channel of 0x80 into 0x40. The red channel sits at
		// the shift KEY_DIR_2.
		int r = ((col >> KEY_DIR_2) & 0xff) * rgb / 100;
		int g = ((col >> 8) & 0xff) * rgb / 100;
		int b = ((col >> 0) & 0xff) * rgb / 100;
		return ((b<<0) & 0xff) | ((g & 0xff) << 8) | ((r & 0xff) << KEY_DIR_2) | (0xff<<24);
	}

	//レイアウトアイテム共通
	private void drawLayoutItem(GameLib app, LayoutItem[] layout, bool act=true, int sca=100, int alp=100, int rgb=100, int col=0xffffff, int cols=0, int dtype=0)
	{
		int i;
		LayoutItem li;
		LayoutItem lir = new LayoutItem();
		RectInt rect = new RectInt(0, 0, 0, 0);
		// Items are handled in order. A TYPE_POS item becomes the base lir for the items after it.
		// rect holds the area of the last keyed pattern or window, so a later item placed at
		// -99999 centres on it.
		for(i=0; i<layout.Length; i++) {
			li = layout[i];
			switch(li.type) {
			case LayoutItem.TYPE_POS:
				lir = li;
				break;

			case LayoutItem.TYPE_PTN:
				drawLayoutPtn(app, li, lir, ref rect, act, sca, alp, rgb);
				break;
				
			case LayoutItem.TYPE_STR:
				// The item's own colours stand in for the defaults before rgb scales them; col and
				// cols stay as given for the items after it.
				drawLayoutStr(app, li, lir, ref rect, sca, getRGBColorCalc(( col != 0xffffff )? col : li.col, rgb), getRGBColorCalc(( cols != 0 ) ? cols : li.cols, rgb), dtype);
				break;
				
			case LayoutItem.TYPE_WIN:
				int sel = 0;
				// A col of 0xffff00 draws the window in its selected style.
				if(col == 0xffff00) sel = 1;
				drawLayoutWin(app, li, lir, ref rect, act, sca, alp, rgb, sel);
				break;
			}
		}
	}
	private void drawLayoutPtn(GameLib app, LayoutItem li, LayoutItem lir, ref RectInt rect, bool act=true, int sca=100, int alp=100, int rgb=100)
	{
		int x, y, w, h;
		// Scale percentages multiply together. Example: base 100, item 50 and sca 200 give
		// 100*50*200/10000 = 100.
		int scax = (lir.scax * li.scax * sca) / 10000;
		int scay = (lir.scay * li.scay * sca) / 10000;
		w = get_ptn_width(app, li.ptn) * scax / 100;
		h = get_ptn_height(app, li.ptn) * scay / 100;
		// An x of -99999 centres the pattern in rect when rect has a width, or else on lir.x.
		// Other offsets are scaled by scax. The y coordinate follows the same rule.
		if(li.x == -99999){
			if(rect.width > 0)x = rect.x + (rect.width - w)/2;
			else x = lir.x - w/2;
		}else{
			x = lir.x + li.x * scax / 100;	
		}
		if(li.y == -99999){
			if(rect.height > 0)y = rect.y + (rect.height - h)/2;
			else y = lir.y - h/2;
		}else{
			y = lir.y + li.y * scay / 100;	
		}
		int alpx = (lir.alp * li.alp * alp) / 10000;
		int rgbx = (lir.rgb * li.rgb * rgb) / 10000;
		draw_ptn_sub2(app, li.ptn, x, y, scax, scay, 0, alpx, rgbx, 0,0,0,0,0,0);
		// A keyed item records its area for later centred items, and it registers a touch area
		// only when act is true.
		if(li.key != 0){
			rect = new RectInt(x, y, w, h);
			if(act == true){
				sys_key_req(li.key, x, y, w, h, 1, 2);
			}
		}
	}
	private void drawLayoutStr(GameLib app, LayoutItem li, LayoutItem lir, ref RectInt rect, int sca=100, int col=0xffffff, int cols=0, int dtype=0)
	{
		int x, y, fx, fy, fsz, wsiz, c, d;
		wsiz = font_size;
		// The font size uses only the base scale and sca; the item's own scale does not apply to
		// text.
		fx = (lir.scax * sca) / 100;
		fy = (lir.scay * sca) / 100;
		fsz = (li.fsize * fx) / 100;
		setFont(0, fsz);

		// With -99999, x is rect's middle, and y centres the current font height in rect's height.
		if(li.x == -99999){
			x = rect.x + rect.width/2;
		}else{
			x = lir.x + li.x * fx/100;	
		}

		if(li.y == -99999){
			y = rect.y + (rect.height - font_size) / 2;
		}else{
			y = lir.y + li.y * fy/100;	
		}

		// col overrides the item colour unless it is 0xffffff. cols and dtype override the item's
		// values unless they are 0.
		c = ( col != 0xffffff )? col : li.col;
		__setColor(app, c);
		c = ( cols != 0 ) ? cols : li.cols;
		setShadowColor(app, c);
		d = ( dtype != 0 ) ? dtype : li.dtype;
		drawString_sub(app, li.str, x, y, d);

		setFont(0, wsiz);
	}
	private void drawLayoutWin(GameLib app, LayoutItem li, LayoutItem lir, ref RectInt rect, bool act=true, int sca=100, int alp=100, int rgb=100, int sel=0)
	{
		int x, y, w, h;
		// A window's scale product is its size in pixels, not a percent of an image. Example:
		// 100*320*100/10000 gives a width of 320. Offsets, unlike those of patterns, are not
		// scaled.
		int scax = (lir.scax * li.scax * sca);
		int scay = (lir.scay * li.scay * sca);
		w = scax / 10000;
		h = scay / 10000;

		if(li.x == -99999){
			if(rect.width > 0)x = rect.x + (rect.width - w)/2;
			else x = lir.x - w/2;
		}else{
			x = lir.x + li.x;	
		}
		if(li.y == -99999){
			if(rect.height > 0)y = rect.y + (rect.height - h)/2;
			else y = lir.y - h/2;
		}else{
			y = lir.y + li.y;	
		}
		int alpx = (lir.alp * li.alp * alp) / 10000;
		int rgbx = (lir.rgb * li.rgb * rgb) / 10000;
		int col, ptn;
		col = li.col;
		ptn = li.ptn;
		
		// The selected style sets bit 0x4000 in ptn, uses the cols colour and full rgb. When act
		// is false, the bit is cleared and rgb is set to KEY_DIR_ANA_ALL.
		if(sel != 0) {
			ptn |= 0x4000;
			col = li.cols;
			rgbx = 100;
			if(act == false){
				ptn &= ~0x4000;
				rgbx = KEY_DIR_ANA_ALL;
			}
		}
		window_draw(app, x, y, w, h, ptn, col, rgbx);
		if(li.key != 0){
			rect = new RectInt(x, y, w, h);
			if(act == true){
				sys_key_req(li.key, x, y, w, h, 1, 2);
			}
		}
	}
	private int getKeyLayoutItem(LayoutItem[] layout)
	{
		int i, key=0;
		// Returns the key of the first pattern or window item whose key is non-zero, or 0 if there
		// is none.
		for(i=0; i<layout.Length; i++) {
			LayoutItem li = layout[i];
			switch(li.type) {
			case LayoutItem.TYPE_PTN:
			case LayoutItem.TYPE_WIN:
				key = li.key;
				break;
			}
			if(key != 0) break;
		}
		return key;
	}

	private bool isKeyOnLayoutItem(long keyOn, LayoutItem[] layout)
	{
		bool isKeyOn = false;
		int key = getKeyLayoutItem(layout);
		// Only a key above 0 is tested, as bit number key of keyOn.
		if(key > 0) {
			if((keyOn & (1L<<key)) != 0) {
				isKeyOn = true;
			}
		}
		return isKeyOn;
	}
	
	//操作を固定する
	private void initLockJoy()
	{
		isJoyLock = false;
		memJoy = 0;
		memJoyTrg = 0;
		memJoyCnt = 0;
	}
	private void checkLockJoy(GameLib app, bool isLock)
	{
		isJoyLock = isLock;
		// Saves the current input and then zeroes it, so code running while locked sees no input.
		// Call returnLockJoy before locking again, because a second lock would save the zeroed
		// values.
		if(isLock == true) {
			memJoy = app.joy;
			memJoyTrg = app.joyTrg;
			memJoyCnt = app.joyCnt;
			app.joy = 0;
			app.joyTrg = 0;
			app.joyCnt = 0;
		}
	}
	private void returnLockJoy(GameLib app)
	{
		// Restores the saved input only while locked, so a call without a lock leaves the input
		// alone.
		if(isJoyLock == true) {
			isJoyLock = false;
			app.joy = memJoy;
			app.joyTrg = memJoyTrg;
			app.joyCnt = memJoyCnt;
		}
	}

	//文字列共通
	private int getStringsWidth(string[] str)
	{
		int wid, i;
		wid = 0;
		// Returns the widest string's width, or 0 for an empty array.
		for(i=0; i<str.Length; i++) {
			int w = get_str_width(str[i]);
			if(wid < w) {
				wid = w;
			}
		}
		return wid;
	}
	
	
	//足跡 ----
	private bool CanFootPrint(GameLib app, int idx)
	{
		int image = app.gchr_image_num[idx];
		
		//奇数パターンは除外
		if(app.gchr_ptn_cnt[idx]%2 != 0) return false;
		
		//加速パターン付帯は除外
		if(app.gchr_add_pru_cnt[idx] != 0) return false;

		// The character must have an even pattern count, no added pattern count,
		// scr_flg[KEY_DIR_23] not equal to 5, an image from 1 to KEY_DIR_6, and bit 0x40000000 of
		// its flags clear.
		if(app.scr_flg[KEY_DIR_23] == 5) return false;

		if(image >= 1 && image <= KEY_DIR_6){
			if((app.gchr_flg[idx] & 0x40000000) == 0){
				//地形マッチに変更
				int mapIdx = gctrl_map_png_idx_get(app);
				bool isCanFoot = false;
				// A first entry of -1 turns footprints off for this map. Otherwise, map patterns
				// are sampled at four points in a 2x2 grid, KEY_DIR_15 apart horizontally and
				// KEY_DIR_6 apart vertically. Each pair in the table gives an inclusive minimum
				// and maximum, and any sample inside any pair allows a footprint.
				if(ashiato_pt_tbl[mapIdx][0] != -1){
					int i, ofxy, len;
					int[] ptn = new int[4];
					for(ofxy=0; ofxy<ptn.Length; ofxy++){
						ptn[ofxy] = map_ptn_no_get(app, app.gchr_x[idx]+KEY_DIR_18-KEY_DIR_2+(ofxy%2)*KEY_DIR_15, app.gchr_y[idx]+KEY_DIR_ANA_ALL-KEY_DIR_2+(ofxy>>1)*KEY_DIR_6, 0);
					}
					for(len=(ashiato_pt_tbl[mapIdx].Length>>1), i=0; i<len; i++){
						for(ofxy=0; ofxy<ptn.Length; ofxy++){
							if( (ptn[ofxy] >= ashiato_pt_tbl[mapIdx][(i<<1)]) && (ptn[ofxy] <= ashiato_pt_tbl[mapIdx][(i<<1)+1])) {
								isCanFoot = true;
								break;
							}
						}
						if(isCanFoot == true) break;
					}
				}
				return isCanFoot;
			}
		}
		return false;
	}
	
	private int GetFootPrintImage(GameLib app, int idx)
	{
		int image = app.gchr_image_num[idx];
		image = 338;
		//横歩き
		if( app.gchr_muki[idx] == 1 || app.gchr_muki[idx] == 3){
			// Facing 1 or 3 adds 2 for the sideways image, and FootPrint.cnt adds 1 more, so the
			// same facing alternates between two images.
			image += 2;
		}
		//左足
		if( FootPrint.cnt ) image++;
		
		return image;
	}
	
	private void RunFootPrint()
	{
		bool rm = false;
		foreach(FootPrint c in FootPrint._list){
			c.Run ();
			rm |= c.endFlag;
		}
		// Each footprint runs once, and ended ones are removed in a single pass afterwards.
		if(rm) FootPrint.Remove ();
		
		// When the count is above zero, cnt flips, so the next footprint uses the other image of
		// the pair. The count is reset on every call.
		if(FootPrint.count > 0){
			if(FootPrint.cnt){
				FootPrint.cnt = false;
			}else{
				FootPrint.cnt = true;
			}
		}
		
		FootPrint.count = 0;
	}
	
	private void DrawFootPrint(GameLib app)
	{
		int x, y;
		foreach(FootPrint c in FootPrint._list){
			// Converts map coordinates to screen coordinates by removing the scroll and adding the
			// map drawing offsets.
			x = c.x - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
			y = c.y - app.scr_y + app.map_write_ofy - screen_ofy;
			draw_ptn_sub2(app, c.image, x+KEY_DIR_SC_UP, y+KEY_DIR_18, 100, 100, 0, c.alpha, 100, 0, 0, 0, 0, 0, 0);
		}
	}
	//足跡終了 ----
	
	//バージョン情報ここから ----
	
	//バージョンデータ初期化
	private void version_data_init() {
		for (int i = 0; i < ver_data.Length; i++) {
			ver_data [i] = new VersionData ();
		}
	}
	
	//バージョンデータクリア
	private void version_data_clear() {
		for (int i = 0; i < ver_data.Length; i++) {
			ver_data [i].clear ();
		}
	}
	
	/// <summary>
	/// ラベル名で、バージョン情報の取得
	/// </summary>
	/// <param name="label">Label.</param>
	public VersionData get_VersionData(string label) {
		for (int i = 0; i < ver_data.Length; ++i) {
			// Returns the first entry whose label equals label by string value, or null if none
			// matches.
			if(label != ver_data[i].label) continue;
			return ver_data [i];
		}
		return null;
	}
	
	//バージョン情報ここまで ----

	/******************************************************
	* fix_div       : 固定小数点除算
	* int x         : 被除数
	* int y         : 除数
	******************************************************/
	public int fix_div(int x, int y)
	{
		// x is multiplied by _KEY_DIR_SC_UP before the division, so the quotient keeps that
		// fixed-point scale.
		return (int)(x * _KEY_DIR_SC_UP / y);
	}
	
	/******************************************************
	* fix_mul       : 固定小数点乗算
	* int x         : 被乗数
	* int y         : 乗数
	******************************************************/
	public int fix_mul(int x, int y)
	{
		// The product is taken in long so it cannot overflow before being divided by BFIXED.
		return (int)(((long)x * y) / (long)(BFIXED));
	}
	
	/******************************************************
	* _atan         : 逆正接
	* int x         : ｔａｎ（θ）
	******************************************************/
	public int _atan(int x)
	{
		int i, sum, ret;
		int atan_base = 12867;
		int atan_thr  = 4096;
		
		// An input whose magnitude is above atan_thr is replaced by fix_div(atan_thr, x). This
		// keeps the series argument within range, and ret records which side to correct on at the
		// end.
		if (x > atan_thr) {
			ret = 1;
			x = fix_div(atan_thr, x);
		}
		else if (x < -atan_thr) {
			ret = -1;
			x = fix_div(atan_thr, x);
		}
		else {
			ret = 0;
		}
		
		// Builds a three-level nested fraction from the innermost term outward. Each level's sum
		// goes into the next level's denominator, and the final result divides x by atan_thr +
		// sum.
		for (sum = 0, i = 3; i >= 1; i--) {
			int ii    = fix_mul(i << KEY_DIR_SC_UP, i << KEY_DIR_SC_UP);
			int x2med = fix_mul(ii, x);
			int x2    = fix_mul(x2med, x);
			int k     = fix_mul(8192, i << KEY_DIR_SC_UP) + 4096 + sum;
			sum = fix_div(x2, k);
		}
		
		if (ret > 0) {
			return fix_div(atan_base, 8192) - fix_div(x, atan_thr + sum); 
		}
		else if (ret < 0) {
			return -fix_div(atan_base, 8192) - fix_div(x, atan_thr + sum); 
		}
		else {
			return fix_div(x, atan_thr + sum); 
		}
	}
	/******************************************************
	* _atan2        : 逆正接
	* int y         : 分子
	* int x         : 分母
	******************************************************/
	public int _atan2(int y, int x)
	{
		int ret = 0;
		int atan_base = 12867;
		
		// The origin gives 0. Points on the vertical axis give plus or minus half of atan_base by
		// the sign of y, and the negative horizontal axis gives atan_base.
		if (x == 0 && y == 0) {
			ret = 0;
		}
		else if (x == 0) {
			if (y > 0) {
				ret = atan_base/2; 
			}
			else {
				ret = -atan_base/2; 
			}
		}
		else if (y == 0 && x < 0) {
			ret = atan_base;
		}
		else {
			// The angle is taken from y/x and then moved by atan_base according to the signs of y
			// and x. The positive horizontal axis reaches the last branch with pyx 0 and returns
			// 0.
			int pyx = fix_div(y, x);
			if (y > 0 && x > 0) {
				ret = _atan(pyx);
			}
			else if (y > 0 && x < 0) {
				ret = _atan(pyx) + atan_base; 
			}
			else if (y < 0 && x < 0) {
				ret = -(_atan(-pyx) + atan_base);
			}
			else {
				ret = -_atan(-pyx); 
			}
		}
		
		return ret;
	}
}
