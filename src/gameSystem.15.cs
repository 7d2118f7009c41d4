using UnityEngine;
using UnityEngine.UI;
#if UNITY_ADS
using UnityEngine.Advertisements;
#endif



public partial class gameSystem {


//隠し通路フラグチェックに使用
private short[] takara_sousuu_minus_chk	=	{
	40, 6,		//埋蔵金フラグ
	650, 3,		//武器屋金庫
	660, 1,		//潜入以外で入る場合
	130, 4,		//家探しフラグ
};

private short[][] quest_narabi_tbl =	{
	//クエスト一覧画面並び替え(クエスト派生)
	new short[]	{
		299,
		70,
		71,
		73,
		72,
		87,
		343,
	},

	//クエスト一覧表示(ストーリー)
	new short[]	{
		302,
		200,
		201,
		202,
		203,
		204,
		205,
		212,
		86,
		87,
		-1,	//特殊番号は除外する
		309,
		313,
		278,
		279,
		122,
		280,
		281,
		282,
		283,
		282,
		282,
		925,
		927,
		324,
		325,
		-1,	//特殊番号は除外する
		334,
		336,
		341,
		342,
		344,
		349,
		350,
		351,
		352,
		355,
		364,
		366,
		367,
		368,
		374,
		-1,	//特殊番号は除外する
		510,
		512,
		514,
		515,
		516,
		517,
		518,
		519,
		520,
		523,
		534,
		535,
		536,
		537,
		540,
		594,
		596,
		-1,	//特殊番号は除外する
		920,
		931,
		970,
		971,
		1070,
		1071,
		1072,
		1073,
		-1	//特殊番号は除外する
	}
};

/// <summary>
/// Per-slot base offsets into scr_hensu, indexed by slot 3..8.
/// </summary>
// The slots as game_data_init (4.cs) and equipTbl (25.cs) keep them.
private int[] soubi_idx_tbl =	{
	514,	// weapon
	522,	// armour
	3192,	// second armour
	530,	// charm
	466,	// skill
	594,
	1219,
	1227,
	1235,
};

// The item type of each slot of soubi_idx_tbl.
private int[] soubi_type_tbl =	{
	0,	// weapon
	1,	// armour
	1,	// second armour
	2,	// charm
	3,	// skill
	3,
	3,
	3,
	3,
};

// The item_dat_tbl column 0 bit of each item type (the shops sell bits 1..8 as equipment).
private int[] item_type_tbl =	{
	1,	// weapon
	2,	// armour
	4,	// charm
	8,	// skill
};

private short[] wep_str_tbl =	{
	//武器
	4,		//100	こんぼう
	9,		//101	銅の剣
	8,		//102	銀の剣
	12,		//103	ダマスコ剣
	16,		//104	ブロードソード
	18,		//105	ルーンソード
	33,		//106	ハルバード
	55,		//107	カドゥケウス
	70,		//108	カーズ
	80,		//109	王家のつるぎ
	100,	//110	炎の剣
	37,		//111	しゅりけん
	50,		//112	星薙の剣

	26,		//113	グレートアックス
	24,		//114	アイアンランス
	38,		//115	ジャスティス
	102,	//116	飛燕斬
	999,	//117	???

	72,		//118	神槍グングニル
	999,	//119	王家のつるぎ
	10,		//120	毒針
	8,		//121	魔の剣
	0,		//122	呪いの武器
	12,		//123	レブンの剣

	17,		//124	練習刀
	1,		//125	ボロボロの剣
	999,	//126	???
	5,		//127	鉄の剣
	7,		//128	鋼の剣
	8,		//129	銀の剣
	10,		//130	ミスリルソード
	10,		//131	黄金の剣
	5,		//132	銅の槍
	6,		//133	鉄の槍
	7,		//134	鋼の槍
	8,		//135	銀の槍
	9,		//136	ミスリルの槍
	10,		//137	黄金の槍
	3,		//138	銅の斧
	4,		//139	鉄の斧
	5,		//140	鋼の斧
	6,		//141	銀の斧
	7,		//142	ミスリルアックス
	8,		//143	黄金のアックス
	4,		//144	鉄砲
	5,		//145	鋼の銃
	6,		//146	特製鉄砲

	999,	//147	?????
	999,	//148	?????
	999,	//149	?????
};
private short[] amr_def_tbl =	{
	//盾
	1,		//200	木の盾
	3,		//201	銅の盾
	4,		//202	鉄の盾
	7,		//203	銀の盾
	13,		//204	黄金の盾
	20,		//205	神の盾

	//兜
	1,		//206	帽子
	1,		//207	木のかぶと
	2,		//208	銅のかぶと
	3,		//209	鉄のかぶと
	5,		//210	銀のかぶと
	7,		//211	黄金のかぶと

	//アーマー
	3,		//212	木のアーマー
	4,		//213	銅のよろい
	5,		//214	鉄のよろい
	7,		//215	銀のよろい
	10,		//216	黄金のよろい
	12,		//217	神の鎧

	//足
	1,		//218	木のブーツ
	2,		//219	銅のブーツ
	3,		//220	鉄のブーツ
	4,		//221	銀のブーツ
	5,		//222	黄金のブーツ
	7,		//223	神のブーツ

	//手
	1,		//224	木のこてつ
	1,		//225	銅のこてつ
	2,		//226	鉄のこてつ
	3,		//227	銀のこてつ
	5,		//228	黄金のこてつ
	7,		//229	神のこてつ
};

	private short[] tbox_data	=	{
-1,
0,
0,
0,
0,
-1,
-1,
0,
0,
-1,
0,
-1,
-1,
12,
0,
0,
120,
2,
-1,
-1,
0,
0,
120,
3,
-1,
-1,
0,
0,
120,
4,
-1,
-1,
0,
0,
120,
5,
-1,
-1,
13,
0,
0,
122,
1,
-1,
-1,
7,
0,
0,
0,
0,
-1,
-1,
0,
0,
0,
80,
6,
-1,
-1,
0,
0,
0,
100,
44,
-1,
-1,
0,
0,
0,
50,
37,
-1,
-1,
0,
0,
-1,
-1,
-1,
0,
-1,
-1,
0,
0,
-1,
-1,
-1,
0,
-1,
-1,
0,
0,
-1,
-1,
-1,
0,
-1,
-1,
0,
0,
-1,
-1,
-1,
0,
-1,
-1,
0,
0,
-1,
-1,
-1,
0,
-1,
-1,
0,
0,
-1,
-1,
-1,
0,
-1,
-1,
0,
0,
-1,
-1,
-1,
0,
-1,
-1,
0,
0,
-1,
-1,
16,
0,
0,
-1,
-1,
0,
103,
31,
-1,
-1,
0,
0,
118,
104,
31,
-1,
-1,
0,
0,
118,
109,
31,
-1,
-1,
0,
0,
118,
114,
31,
-1,
-1,
0,
0,
118,
119,
31,
-1,
-1,
0,
0,
118,
124,
31,
-1,
-1,
0,
0,
118,
125,
31,
-1,
-1,
1,
0,
0,
-1,
-1,
0,
14,
0,
-1,
-1,
3,
0,
0,
-1,
-1,
0,
0,
6,
-1,
-1,
0,
0,
0,
25,
3,
94,
0,
0,
25,
5,
94,
0,
0,
25,
4,
0,
0,
0,
25,
1,
0,
0,
0,
25,
2,
0,
0,
0,
25,
6,
94,
0,
0,
25,
8,
94,
0,
0,
26,
1,
0,
0,
0,
26,
2,
0,
0,
0,
0,
10,
0,
0,
0,
0,
31,
2,
0,
0,
0,
30,
1,
0,
0,
0,
0,
9,
0,
0,
0,
0,
17,
3,
0,
0,
0,
0,
2,
1,
16,
0,
0,
2,
0,
16,
0,
0,
0,
2,
3,
16,
0,
0,
1,
1,
16,
0,
20,
0,
1,
0,
16,
0,
0,
0,
4,
0,
0,
0,
0,
0,
2,
0,
0,
0,
3,
0,
0,
0,
0,
0,
4,
0,
0,
0,
5,
0,
0,
0,
0,
0,
6,
0,
0,
0,
7,
0,
0,
0,
0,
0,
8,
0,
0,
0,
9,
0,
0,
0,
0,
0,
10,
0,
0,
0,
11,
0,
0,
-1,
-1,
0,
0,
0,
0,
0,
0,
-1,
-1,
0,
12,
0,
0,
0,
0,
-1,
-1,
0,
0,
0,
80,
43,
99,
0,
0,
0,
80,
48,
99,
0,
0,
0,
80,
10,
98,
0,
0,
0,
80,
12,
99,
0,
0,
0,
80,
18,
98,
0,
0,
0,
80,
6,
97,
0,
0,
0,
80,
28,
98,
0,
0,
0,
80,
39,
99,
0,
0,
0,
80,
8,
96,
0,
0,
0,
80,
35,
99,
0,
0,
0,
80,
37,
99,
0,
0,
0,
0,
54,
0,
0,
0,
0,
110,
20,
0,
0,
0,
0,
91,
21,
30,
0,
0,
0,
96,
22,
0,
0,
0,
0,
97,
23,
0,
0,
0,
0,109,
24,
0,
0,
0,
0,111,
25,
0,
0,
0,
0,126,
26,
32,
0,
0,
0,113,
27,
33,
0,
0,
0,114,
28,
0,
0,
0,
0,124,
29,
31,
0,
0,
0,126,
30,
0,
0,
0,
0,107,
31,
0,
0,
0,
0,112,
32,
0,
0,
0,
0,115,
33,
0,
0,
0,
0,116,
34,
0,
0,
0,
0,125,
35,
0,
0,
0,
0,117,
36,
32,
0,
0,
0,118,
37,
32,
0,
0,
0,127,
48,
0,
0,
0,
0,129,
52,
0,
0,
0,
0,138,
53,
0,
0,
0,
0,140,
54,
0,
0,
0,
0,142,
55,
0,
0,
0,
0,144,
56,
0,
0,
0,
0,151,
57,
0,
0,
0,
0,152,
58,
0,
0,
0,
0,153,
59,
0,
0,
0,
0,157,
60,
0,
0,
0,
0,158,
61,
0,
0,
0,
0,159,
62,
0,
0,
0,
0,160,
63,
33,
0,
0,
0,162,
38,
32,
0,
0,
0,164,
64,
32,
0,
0,
0,166,
65,
33,
0,
0,
0,168,
66,
34,
0,
0,
0,169,
67,
0,
0,
0,
0,170,
68,
33,
0,
0,
0,171,
69,
0,
0,
0,
0,172,
70,
33,
0,
0,
0,173,
71,
0,
0,
0,
0,110,
72,
33,
0,
0,
0,176,
73,
0,
0,
0,
0,196,
75,
0,
0,
0,
0,178,
76,
32,
0,
0,
0,179,
77,
0,
0,
0,
0,180,
78,
33,
0,
0,
0,180,
79,
0,
0,
0,
0,181,
80,
0,
0,
0,
0,181,
81,
0,
0,
0,
0,182,
82,
0,
0,
0,
0,183,
83,
0,
0,
0,
0,185,
84,
0,
0,
0,
0,186,
85,
32,
0,
0,
0,186,
86,
0,
0,
0,
0,187,
87,
0,
0,
0,
0,189,
88,
32,
0,
0,
0,190,
89,
0,
0,
0,
0,190,
90,
32,
0,
0,
0,191,
91,
0,
0,
0,
0,192,
92,
0,
0,
0,
0,194,
93,
33,
0,
0,
0,101,
41,
80,
0,
0,
3,
39,
0,
0,
0,
0,
115,121,
94,
0,
0,0,
115,140,
94,
0,
0,0,
115,146,
94,
0,
0,0,
115,152,
94,
0,
0,0,
115,152,
94,
0,
0,0,
115,152,
94,
0,
0,0,
13,	//幻の大陸、死海の宮殿B2F、西の関所隠し部屋、樹海周辺、山村発掘場
0,
3,
3,
3,
3,
3,
13,	//神殿地下、牧場、鉱山１F周辺、樹海周辺
0,
2,
3,
3,
3,
3,
115,153,
94,
0,
0,0,
115,158,
94,
0,
0,0,
115,163,
94,
0,
0,0,
117,	//女神の村隠し通路(城後)、北の通路(城後)、王家の神殿地下、死海の宮殿周辺
0,
3,
3,
3,
3,
3,
115,177,
94,
0,
0,0,
117,	//女神の村隠し通路(城後)、北の通路(城後)、王家の神殿地下、死海の宮殿周辺
0,
3,
3,
3,
3,
3,
115,195,
94,
0,
0,0,
115,198,
94,
0,
0,0,
115,216,
94,
0,
0,0,
115,231,
94,
0,
0,0,
92,
0,
0,0,
115,232,
94,
0,
0,0,
115,239,
94,
0,
0,0,
115,244,
94,
0,
0,0,
82,	//カゴの村交易所、戦火5周辺、城下戦火2周辺、城下戦火4周辺
0,
3,
3,
3,
3,
3,
115,253,
94,
0,
0,0,
82,	//カゴの村交易所、戦火5周辺、城下戦火2周辺、城下戦火4周辺
0,
3,
3,
3,
3,
3,
115,265,
94,
0,
0,0,
115,273,
94,
0,
0,0,
115,281,
94,
0,
0,0,
92,
0,
0,0,
115,302,
94,
0,
0,0,
115,305,
94,
0,
0,0,
115,306,
94,
0,
0,0,
115,307,
94,
0,
0,0,
115,318,
94,
0,
0,0,
115,319,
94,
0,
0,0,
115,323,
94,
0,
0,0,
115,326,
94,
0,
0,0,
115,329,
94,
0,
0,0,
82,	//カゴの村交易所、戦火5周辺、城下戦火2周辺、城下戦火4周辺
0,
3,
3,
3,
3,
3,
115,330,
94,
0,
0,0,
115,332,
94,
0,
0,0,
115,334,
94,
0,
0,0,
115,336,
94,
0,
0,0,
115,338,
94,
0,
0,0,
115,340,
94,
0,
0,0,
82,	//カゴの村交易所、戦火5周辺、城下戦火2周辺、城下戦火4周辺
0,
3,
3,
3,
3,
3,
115,341,
94,
0,
0,0,
115,342,
94,
0,
0,0,
115,343,
94,
0,
0,0,
115,344,
94,
0,
0,0,
115,345,
94,
0,
0,0,
115,346,
94,
0,
0,0,
115,347,
94,
0,
0,0,
115,348,
94,
0,
0,0,
82,	//カゴの村交易所、戦火5周辺、城下戦火2周辺、城下戦火4周辺
0,
3,
3,
3,
3,
3,
115,349,
94,
0,
0,0,
115,350,
94,
0,
0,0,
115,351,
94,
0,
0,0,
115,384,
94,
0,
0,0,
115,395,
94,
0,
0,0,
115,426,
94,
0,
0,0,
115,428,
94,
0,
0,0,
115,430,
94,
0,
0,0,
115,438,
94,
0,
0,0,
115,439,
94,
0,
0,0,
115,441,
94,
0,
0,0,
115,453,
94,
0,
0,0,
115,455,
94,
0,
0,0,
115,461,
94,
0,
0,0,
115,473,
94,
0,
0,0,
115,474,
94,
0,
0,0,
115,477,
94,
0,
0,0,
115,478,
94,
0,
0,0,
115,479,
94,
0,
0,0,
115,481,
94,
0,
0,0,
115,485,
94,
0,
0,0,
115,489,
94,
0,
0,0,
115,493,
94,
0,
0,0,
115,495,
94,
0,
0,0,
115,496,
94,
0,
0,0,
115,499,
94,
0,
0,0,
115,500,
94,
0,
0,0,
115,502,
94,
0,
0,0,
115,503,
94,
0,
0,0,
115,504,
94,
0,
0,0,
115,506,
94,
0,
0,0,
115,512,
94,
0,
0,0,
115,516,
94,
0,
0,0,
115,519,
94,
0,
0,0,
115,520,
94,
0,
0,0,
115,521,
94,
0,
0,0,
115,522,
94,
0,
0,0,
115,523,
94,
0,
0,0,
115,532,
94,
0,
0,0,
115,536,
94,
0,
0,0,
115,537,
94,
0,
0,0,
115,538,
94,
0,
0,0,
115,543,
94,
0,
0,0,
115,548,
94,
0,
0,0,
115,549,
94,
0,
0,0,
115,552,
94,
0,
0,0,
115,553,
94,
0,
0,0,
115,554,
94,
0,
0,0,
115,555,
94,
0,
0,0,
115,564,
94,
0,
0,0,
115,565,
94,
0,
0,0,
115,568,
94,
0,
0,0,
115,569,
94,
0,
0,0,
115,577,
94,
0,
0,0,
115,581,
94,
0,
0,0,
115,592,
94,
0,
0,0,
25,2,
94,
0,
0,0,
47,
0,
3,
5,
0,
0,
34,3,
94,
0,
0,0,
37,
0,
0,0,
38,
0,
3,2,
5,3,0,
47,1,
94,	//山小屋下
0,
0,0,
47,
0,
3,1,
5,1,0,
47,2,
94,
0,
0,0,
37,
0,
0,
2,5,0,1,
38,
0,
0,0,
47,9,
94,
0,
0,0,
47,10,
94,
0,
0,0,
47,8,
94,
0,
0,0,
47,
0,
3,2,
5,1,0,
47,6,
94,
0,
0,0,
47,7,
94,
0,
0,0,
47,3,
94,
0,
0,0,
38,
0,
2,3,5,
3,1,0,
38,
1,
2,2,
3,7,
5,0,1,0,
13,
0,
2,3,5,
3,3,0,13,
1,
2,2,
3,6,
5,0,
1,0,
47,0,
94,
0,
0,0,
34,2,
94,
0,
0,0,
34,1,
94,
0,
0,0,
34,6,
94,
0,
0,0,
35,1,
94,
0,
0,0,
35,4,
94,
0,
0,0,
35,7,
94,
0,
0,0,
37,
0,
0,
2,5,0,0,
34,7,
94,
0,
0,0,
34,8,
94,
0,
0,0,
34,0,
94,
0,
0,0,
34,1,
94,
0,
0,0,
34,2,
94,
0,
0,0,
37,
0,
0,0,
34,3,
94,
0,
0,0,
34,9,
94,
0,
0,0,
34,5,
94,
0,
0,0,
34,6,
94,
0,
0,0,
35,4,
94,
0,
0,0,
35,2,
94,
0,
0,0,
35,3,
94,
0,
0,0,
35,7,
94,
0,
0,0,
14,
0,
0,0,
35,9,
94,
0,
0,0,
35,10,
94,
0,
0,0,
35,6,
94,
0,
0,0,
35,8,
94,
0,
0,0,
35,5,
94,
0,
0,0,
35,1,
94,
0,
0,0,
35,11,
94,
0,
0,0,
37,
0,
0,
2,5,0,2,
34,2,
94,
0,
0,0,
14,
0,
0,0,
34,4,
94,
0,
0,0,
36,
0,
0,0,
-1,-1,-1,-1,
	};
	private int[] map_item_max_sum				=	new int[100];
	private int[] map_item_max_tbl	=	new int[100];

bool disp_efe_ctrl_sub(GameLib app){
	bool ret = false;
	if(app.efe_draw_time == app.efe_draw_st_time){
		if( app.efe_draw_flg == 2 || app.efe_draw_flg == 4 || app.efe_draw_flg == 8 || app.efe_draw_flg == 11 ||
			app.efe_draw_flg == gameSystem.KEY_DIR_SC_DN || app.efe_draw_flg == gameSystem.KEY_DIR_1 || app.efe_draw_flg == gameSystem.KEY_DIR_5)
		{
			app.scr_flg[59] = 0;
			if(app.scr_flg[177] == 2)
				app.scr_flg[177] = 0;
		}
	}
	if(app.efe_draw_time == 0)
		return ret;
	app.efe_draw_time--;

	if(app.efe_draw_time == 0){

		ret = true;
		if( app.efe_draw_flg == 3 || app.efe_draw_flg == 6 || app.efe_draw_flg == 5 || app.efe_draw_flg == 9 ||
			app.efe_draw_flg == gameSystem.KEY_DIR_SC_UP || app.efe_draw_flg == 14 || app.efe_draw_flg == gameSystem.KEY_DIR_2 || app.efe_draw_flg == gameSystem.KEY_DIR_6 || app.efe_draw_flg == gameSystem.KEY_DIR_8)
		{
			app.not_flip_cnt = 1;
			if(app.efe_draw_flg != gameSystem.KEY_DIR_2)
				app.scr_flg[59] = 1;
			else
				app.scr_flg[59] = 3;
		}
		else if( app.efe_draw_flg == gameSystem.KEY_DIR_7){
			layer_zoom[1] = (float)app.efe_draw_spd / 100;

			if(app.efe_draw_spd == 100)
				zoom_normal_flg = 1;
		}
    	app.efe_draw_flg |= 128;

		if(app.game_end_flg <= 1){
			if(app.efe_wait_pha == 1){
				app.efe_wait_pha = 2;
				if(app.efe_wait_worp_x != -1){
					chara_worp( app, app.efe_wait_worp_x, app.efe_wait_worp_y, app.efe_wait_worp_muki );
					app.efe_wait_worp_x = -1;
				}
				if(app.scr_hensu[6] == 0)
					efe_wait_set(app, 3);
			}
			else if(app.efe_wait_pha == 3){
				app.efe_wait_pha = 0;
				app.efe_draw_flg = 0;
			}

			if(app.efe_end_next_pha != 0){
				app.gamPha = app.efe_end_next_pha;
				app.efe_end_next_pha = -1;

				if((app.efe_draw_flg & 127) == 14){	//リザレ系エフェクト表示
					efe_set(app, gameSystem.KEY_DIR_SC_DN, 5, 0, 0, 0);
				}
			}
		}
	}
	return ret;
}
void	efe_wait_set(GameLib app, int pha) {
	int	dsp_x, dsp_y;

	if(app.scr_hensu[290] > 0) {//v2視点移動系シーンが動作中なら
		int	v2_num, v2_now, plyIdx;

		plyIdx = app.plyIdx;
		v2_now = app.scr_hensu[290];
		for(v2_num = v2_now; v2_num >= 0; v2_num--) {
			if(app.scr_hensu[291 + v2_num] == plyIdx) {
				break;
			}
		}
		dsp_x = app.gchr_x[plyIdx] - app.v2_scr_x[v2_num] + gameSystem.KEY_DIR_18 + app.v2_scr_ofs_x[v2_num];
		dsp_y = app.gchr_y[plyIdx] - app.v2_scr_y[v2_num] + gameSystem.KEY_DIR_18 + app.v2_scr_ofs_y[v2_num];
	} else {
		dsp_x = (app.gchr_x[app.v2_scr_chr] - app.scr_now_x) + gameSystem.KEY_DIR_18;
		dsp_y = (app.gchr_y[app.v2_scr_chr] - app.scr_now_y) + gameSystem.KEY_DIR_18;
	}

	switch(pha) {
	case 1:
		efe_set(app, gameSystem.KEY_DIR_SC_UP, 4, dsp_x, dsp_y, 0);
		app.efe_wait_pha = 1;
		break;
	case 3:
		efe_set(app, 11, 4, dsp_x, dsp_y, 0);
		app.efe_wait_pha = 3;
		break;
	case 4:
		efe_set(app, gameSystem.KEY_DIR_SC_UP, 4, dsp_x, dsp_y, 0);
		break;
	}
}

bool	isScrLabelData(GameLib app, int idx) {
	bool	ret = false;

	if(idx >= 0 && idx < 171238) {
        if ((app.scr_data[idx] & 0x00ff) == 0xff && (app.scr_data[idx+1] & 0x00ff) == 0xfc) {
			ret = true;
        }
	}
	return ret;
}

int		getScrShortData(GameLib app, int idx) {
	int	ret = 0;

	if(idx >= 0 && idx < 171238) {
		ret = app.scr_data[idx] & 0x00ff;
		ret |= (app.scr_data[idx+1] & 0x00ff) << 8;
	}
	return ret;
}
void	init_eve_field_map_tbl(GameLib app)
{
	eve_field_map_tbl = null;
}

void	delete_eve_field_map_tbl(GameLib app)
{
	if(eve_field_map_tbl != null)
		eve_field_map_tbl = null;
}

void	calc_eve_field_map_tbl(GameLib app, int idx, ref int itemMax, ref int [] paraMax, int mapNum) {
	int	data, item_no, para_no, i, j;

	i = j = 0;
    for (; !isScrLabelData(app, idx); idx += 2) {
		data = getScrShortData(app, idx);

		if(data == 42405) {	//0xA5A5
			if(paraMax != null) {
				if(i < itemMax) {
					paraMax[i] = j;
				}
			}
			j = 0;
			i++;
			continue;
		}

		if((data & 0xfe00) == 0) {
			if(mapNum != -1) {
				eve_field_map_tbl[mapNum][i][j] = (short)data;
			}
			j++;
			continue;
		}

		if((data & 0xfe00) != 0) {
			idx += 2;
			para_no = getScrShortData(app, idx);

			data |= 	para_no;

			if(mapNum != -1) {
				eve_field_map_tbl[mapNum][i][j] = (short)data;
			}
			j++;
			// A variable or item condition keeps its compare value in the next word.
			if((data & 0x4e00) != 0) {
				idx += 2;
				item_no = getScrShortData(app, idx);
				if(mapNum != -1) {
					eve_field_map_tbl[mapNum][i][j] = (short)item_no;
				}
				j++;
			}
		}
	}

	if(itemMax < i) {
		itemMax = i;
	}
	i = 0;
}

void	make_eve_field_map_tbl(GameLib app, int idx)
{
	if(eve_field_map_tbl == null)
		eve_field_map_tbl = new short[gameSystem.KEY_DIR_25][][];

	if(eve_field_map_tbl != null) {
		int	cate = app.scr_hensu[299];
		int	itemMax = 0;

		if(eve_field_map_tbl[cate] == null) {
			int	[]	paraMax = null;

			calc_eve_field_map_tbl(app, idx, ref itemMax, ref paraMax, -1);
			if(itemMax > 0) {
				paraMax = new int[itemMax];
				if(paraMax != null) {
					calc_eve_field_map_tbl(app, idx, ref itemMax, ref paraMax, -1);
					eve_field_map_tbl[cate] = new short[itemMax][];
					if(eve_field_map_tbl[cate] != null) {
						int	k;
						bool	flg = true;

						for(k = 0; k < itemMax; k++) {
							if(paraMax[k]>0)
								eve_field_map_tbl[cate][k] = new short[paraMax[k]];
							else{
								flg = false;
								break;
							}
						}
						if(flg)
							calc_eve_field_map_tbl(app, idx, ref itemMax, ref paraMax, cate);
					}
				}
			}
		}
	}
}

short	chk_event(GameLib app, int place, int chk_num) {
	if(eve_field_map_tbl == null || eve_field_map_tbl[chk_num] == null) {
		return (9999);
	}

short	[][][]	p = eve_field_map_tbl;
short	eff_cnt, eff_max, dt_max;
short	sw_no, dt, comp, item_no, flg, pattern_no = 0;

	eff_max = (short)p[chk_num].Length;
	for(eff_cnt = 0; eff_cnt < eff_max; eff_cnt++) {
		// フラグ　空き＝ー１
		pattern_no = (p[chk_num][eff_cnt][0]);
		if(pattern_no < 0)break;

		if(app.scr_flg[ 230 + pattern_no] == 0) {

			flg = 0;
			if(p[chk_num][eff_cnt].Length > 1) {	//１項目目
				for(dt = 1, dt_max=(short)p[chk_num][eff_cnt].Length; dt < dt_max ; dt++) {
					// 条件比較
					comp   = (short)((p[chk_num][eff_cnt][dt] & 0xfe00));
					sw_no  = (short)((p[chk_num][eff_cnt][dt] & 0x01ff));
					item_no= 0;
					if((comp & 0x4e00) != 0) {
						dt++;
						item_no = p[chk_num][eff_cnt][dt];
					}
					switch(comp){
	 					case 0x2000:  // if SW[x]==ON
							if(app.scr_flg[sw_no] == 0) flg = 1;
							break;
	 					case 0x1000:  // if SW[x]==OFF
							if(app.scr_flg[sw_no] != 0) flg = 1;
							break;
	 					case 0x0200:  // if 変数>=値
							if(app.scr_hensu[sw_no] < item_no) flg = 1;
							break;
	 					case 0x0400:  // if 変数==値
							if(app.scr_hensu[sw_no] != item_no) flg = 1;
							break;
	 					case 0x0800:  // if 変数<=値
							if(app.scr_hensu[sw_no] > item_no) flg = 1;
							break;
	 					case 0x4000:  //if アイテムを持っている
	 					{
                            int dt1 = get_have_item_num( app, sw_no,0,0 );
                            if( dt1 < item_no ) flg = 1;
							break;
						}
					}
					if(flg != 0)break;
				}
			}
			if(flg == 0){	//条件すべてクリアならシナリオへ
						return(pattern_no);
			}
		}
	}
		return (9999);
}

//装備して持ち物が減る処理
void		item_soubi(GameLib app, int mode, int item_no, int soubi_chr,int ini_soubi,int hp_mode)
{
	item_soubi_sub(app, mode, item_no, soubi_chr, ini_soubi, hp_mode, 0);
}

//装備して持ち物が減る処理
void		item_soubi_sub(GameLib app, int mode, int item_no, int soubi_chr,int ini_soubi,int hp_mode, int list_mode, bool isCheck = false)
{
	int		i,j;
	int		item_type = item_type_tbl[soubi_type_tbl[mode]];
	int		item_soubi, soubi_set;
	int		item_cnt = 0;
	int []	dat_ptn = {864, 865, 866, 867};


	if(ini_soubi < 0)
		soubi_set = item_no;
	else
		soubi_set = ini_soubi;

	item_soubi	=	app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr];

	if(soubi_set == 9999)
		app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] = -1;
	else
		app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] = (short)soubi_set;
	soubi_set	=	app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr];

	if(item_type == 8){
		for(j = 0; j < 6; j++) {
			i = app.scr_hensu[soubi_idx_tbl[3 + j] + soubi_chr];
		}
		ace_soubi_hensu_chk(app);
	}
	all_stat_add(app, soubi_chr, hp_mode);

	if(list_mode == 0){
		if(item_soubi >= 0)
			item_add(app,item_soubi,1);
		if(ini_soubi < 0 && soubi_set >= 0)
			item_add(app,soubi_set,-1);
	}
}

//装備の情報を取得
int		get_soubi_dat(GameLib app, int item_no)
{
	int	dat = 0;	//戻り値
	if(item_no >= 100 && item_no < 200){	//武器
		//武器の場合は威力を返す
		dat = wep_str_tbl[item_no - 100];
	} else if(item_no >= 200 && item_no < 300){	//防具
		//防具の場合は防御力を返す
		dat = amr_def_tbl[item_no - 200];
	}
	return dat;
}

int		get_soubi_dat_chr(GameLib app, int chr, int item_no)
{
	int	dat = 0;	//戻り値

	if(item_no >= 100 && item_no < 200) {	//武器
		//武器の場合は威力を返す
		dat = wep_str_tbl[item_no - 100];
		item_soubi_sub(app, 0, item_no, chr, -1, 1, 1);
        dat += app.scr_hensu[474+chr] + app.scr_hensu[562+chr] + app.scr_hensu[936+chr] + app.scr_hensu[968+chr];
	} else if(item_no >= 200 && item_no < 300) {	//防御力
		//防御力の場合は防御力を返す
		dat = amr_def_tbl[item_no - 200];
		item_soubi_sub(app, 1, item_no, chr, -1, 1, 1);
        dat += app.scr_hensu[490+chr] + app.scr_hensu[570+chr] + app.scr_hensu[944+chr] + app.scr_hensu[976+chr];
	}
	return dat;
}

//項目選択系
void		opt_csr_ctrl(GameLib app, int dsp_max, int max)
{
	int []	csr_cur = new int[] {app.selOpt - app.selOptSta, 			//s_opt[0]	現在指していて、移動中の項目
										app.selOptSta - app.selOptSta};	//s_opt[1]	項目リストでいま表示しているスタート位置 

	app.item_csr_mode = 0;
	item_csr_move_sub(app, csr_cur, dsp_max, max, 1);
	app.selOpt = csr_cur[0] + app.selOptSta;
	app.selOptSta = csr_cur[1] + app.selOptSta;
}

//項目選択系
void		item_csr_ctrl(GameLib app, int dsp_max, int max, int retu)
{
	int []	csr_cur = new int[] {app.itemIdx, app.itemIdxSta};

	if(retu == 1)//1列
		app.item_csr_mode = 0;
	else
		app.item_csr_mode = 1;

	item_csr_move_sub(app, csr_cur, dsp_max, max, retu);
	app.itemIdx = csr_cur[0];
	app.itemIdxSta = csr_cur[1];
}
//項目選択系2	at_rank,eq_rank,have_music
void		item_csr_ctrl2(GameLib app, int dsp_max, int max, int retu)
{
	int []	csr_cur = new int[] {app.itemIdx, app.itemIdxSta};
	if(retu == 1)//1列
		app.item_csr_mode = 0;
	else
		app.item_csr_mode = 2;

	item_csr_move_sub(app, csr_cur, dsp_max, max, retu);
	app.itemIdx = csr_cur[0];
	app.itemIdxSta = csr_cur[1];
}
//番外編（項目選択系）
void		item_csr_ctrl3(GameLib app, int dsp_max, int max, int retu, ref int csr_idx, ref int csr_start)
{
	int []	csr_cur = new int[] {csr_idx , csr_start};
	if(retu == 1)	//１列
		app.item_csr_mode = 0;
	else if(app.item_csr_mode != 3)
		app.item_csr_mode = 2;

	item_csr_move_sub(app, csr_cur, dsp_max, max, retu);
	if(csr_start != csr_cur[1])	//スタートポジションが更新された場合
	{
		if((app.joyCnt & 128) != 0)	//←
		{
			if(csr_start / (dsp_max*retu) > 0){
				app.menu_pos_add_x  = 0;										//位置更新
				app.menu_pos_spd_x  = 1;
				csr_idx = csr_idx + (retu-1);
			}else{
				menu_flick_set(app, (max - 1)	  /(dsp_max*retu), csr_idx, (dsp_max*retu), 1);	
				app.menu_flick_jump_csr = app.menu_flick_jump_idx + csr_idx + (retu-1);
			}
		}else if((app.joyCnt & 64) != 0)	//→
		{
			if(csr_start / (dsp_max*retu) < (max - 1)/(dsp_max*retu)){
				app.menu_pos_add_x  =  0;										//位置更新
				app.menu_pos_spd_x  = -1;
				csr_idx = csr_idx - (retu-1);
			}else{
				menu_flick_set(app,0, csr_idx, (dsp_max*retu), 1);		//位置更新
				app.menu_flick_jump_csr = csr_idx%(dsp_max*retu) - (retu-1);
			}
		}
	}else{
		if((app.joyTrg & gameSystem._KEY_DIR_SC_UP) != 0){//↑
			snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
			if(csr_start / (dsp_max*retu) > 0){
				app.menu_pos_add_x  =  0;
				app.menu_pos_spd_x  =  1;
			}else{
				menu_flick_set(app, (max - 1) / (dsp_max*retu), csr_idx, (dsp_max  * retu),  1);
			}
		}else if((app.joyTrg & gameSystem._KEY_DIR_SC_DN) != 0){//↓
			snd_req_sub(app, gameSystem.KEY_DIR_8, 1);
			if(csr_start / (dsp_max*retu) < (max - 1)/(dsp_max*retu)){
				app.menu_pos_add_x  =  0;
				app.menu_pos_spd_x  = -1;
			}else{
				menu_flick_set(app, 0, csr_idx, (dsp_max  * retu),  1);
			}
		}else{
			csr_idx   = csr_cur[0];
			csr_start = csr_cur[1];
		}
	}
}


//項目選択系
void		item_csr_ctrl4(GameLib app, int dsp_max, int max, int retu)
{
	int []	csr_cur = new int[] {app.itemIdx, app.itemIdxSta};
	if(retu == 1)
		app.item_csr_mode = 0;
	else
		app.item_csr_mode = 4;

	item_csr_move_sub(app, csr_cur, dsp_max, max, retu);
	app.itemIdx = csr_cur[0];
	app.itemIdxSta = csr_cur[1];
}


//項目選択系
void		item_csr_move_sub(GameLib app, int [] csr, int dsp_max, int max, int retu)
{
	int	i;
	int	csr_cr = csr[0];
	int	row;
	int	keyCnt;

	if(max <= 0) return;

	if(retu == 1){//1列目の場合、maxとトリガー同じ
		row = max;
		keyCnt = (int)app.joyTrg;
	}
	else{
		row = (max + (retu - 1))/ retu * retu;
		keyCnt = (int)app.joyCnt;
	}
	if((app.joyCnt & 1) != 0){//↑
		if(app.item_csr_mode == 2 || app.item_csr_mode == 3){
			csr[0] -= retu;
			if(csr[0] < csr[1]){//位置が調整される
				if(app.item_csr_mode == 2){
					csr[0] += retu;
					}else{
					csr[0] += dsp_max*retu;
					while(csr[0] >= max){
						csr[0] -= retu;
					}
				}
			}
		}else{//通常タイプ
			csr[0] -= retu;
			if(csr[0] < csr[1]){
				csr[1] -= retu;
				if(csr[1] < 0){//表だったらリストも最後に行く
					if(max <= dsp_max * retu) {
						csr[1] = 0;
					} else {
						csr[1] = (row - (dsp_max * retu));
					}
					if(app.item_csr_mode == 0){
						csr[0] = max - 1;
					} else {
						csr[0] += row;	//リストの最後
						if(csr[0] >= max){
							csr[0] -= retu;
						}
					}
				}
			}
		}
	}else if((app.joyCnt & 8) != 0){	//↓
		csr[0] += retu;
		if(csr[0] >= csr[1] + dsp_max * retu){
			if(app.item_csr_mode == 2 || app.item_csr_mode == 3){
				if(app.item_csr_mode == 2){
					csr[0] -= retu;
				} else {
					csr[0] = csr[1] + (csr[0] % retu);
				}
			}else if(max <= dsp_max * retu) {
				if(csr[0] >= max){
					if(app.item_csr_mode == 0){
						csr[0] = 0;
					} else {
						csr[0] %= retu;
					}
				} else {
					csr[0] %= max;
				}
			}else{
				csr[1] += retu;
				if(csr[1] > row - (dsp_max * retu) || csr[0] >= max){
					csr[1] = 0;
					if(app.item_csr_mode == 0){
						csr[0] = 0;
					} else {
						csr[0] %= retu;
					}
				}
			}
		}else if(app.item_csr_mode == 2 || app.item_csr_mode == 3){//行き過ぎたら戻す
			if(csr[0] >= max){
				if(app.item_csr_mode == 2){
					csr[0] -= retu;
				} else {
					csr[0] = csr[1] + (csr[0] % retu);
				}
			}
		}else{
			if(csr[0] >= max){
				if(app.item_csr_mode == 0){
					csr[0] = 0;
				} else {
					csr[0] %= retu;
				}
				csr[1] = 0;
			}else{
				csr[0] %= max;
			}
		}
	}else if((keyCnt & 128) != 0){	//←
		if(retu == 1){
			if(max > dsp_max){
				i = csr[1];
				csr[1] -= dsp_max;
				if(csr[1] < 0){
					csr[1] += row;
					csr[0] += csr[1];
				}
			}
		}
		else if(app.item_csr_mode == 0){
			csr[0]--;
			if(csr[0] < csr[1]){
				csr[1] -= retu;	//スクロールする
				if(csr[1] < 0){
					if(row <= dsp_max * retu) {
						csr[1] = 0;
					} else {
						csr[1] = (row - (dsp_max * retu));
					}
					csr[0] = max - 1;
				}
			}
		}
		else if(app.item_csr_mode == 1){
			i = csr[0] / retu;
			csr[0]--;
			if(csr[0] < 0 || (csr[0] / retu) != i){
				csr[0] += retu;
				while(csr[0] >= max){
					csr[0]--;
				}
			}
		}else if(app.item_csr_mode == 4){
			csr[0] --;//ひとつ上
			if(csr[0] < csr[1]){//画面外にカーソルが行くなら
				csr[1] --;
			}
			if(csr[1] < 0){
				if(max <= dsp_max) {
					csr[1] = 0;
				} else {
					csr[1] = max - dsp_max;
				}
				csr[0] = max - 1;
			}
		} else {
			i = csr[0] / retu;
			csr[0]--;
			if(csr[0] < 0 || (csr[0] / retu) != i){
				csr[0]++;
				if(max <= dsp_max * retu) {
					csr[0] += (retu - 1);
					if(csr[0] >= max) {
						csr[0] = max - 1;
					}
				} else if((csr[1] - (dsp_max * retu)) < 0){
					csr[1] = (max / (dsp_max * retu)) * (dsp_max * retu);
					if(csr[1] == max){
						csr[1] = max - (dsp_max * retu);
						csr[0] += ((max - (dsp_max * retu))/(dsp_max * retu))*(dsp_max * retu);
					}else{
						csr[0] += (max / (dsp_max * retu))*(dsp_max * retu);
					}
					csr[0] += (retu - 1);
					if(csr[0] >= max) {
						csr[0] = max - 1;
					}
				} else {
					csr[1] -= (dsp_max * retu);
					csr[0] -= (dsp_max * retu);
					csr[0] += (retu - 1);
				}
			}
		}
	}else if((keyCnt & 64) != 0){	//→
		if(retu == 1){
			if(max > dsp_max){
				i = csr[1];
				csr[1] += dsp_max;
				if(csr[1] > max){
					csr[1] = 0;
					csr[0] = csr[0] %	dsp_max;
				}
			}
		}
		else if(app.item_csr_mode == 0){
			csr[0]++;
			if(csr[0] >= csr[1] + (dsp_max * retu)){//1行下げたい場合
				if(max < dsp_max * retu) {
					csr[0] %= max;
				} else {
					csr[1] += retu;
					if(csr[1] > row - (dsp_max * retu)) {
						csr[1] = 0;
						csr[0] = 0;
					}
				}
			} else {
				if(csr[0] == max){
					csr[0] = 0;
					csr[1] = 0;
				} else {
					csr[0] %= max;
				}
			}
		}
		else if(app.item_csr_mode == 1){
			i = csr[0] / retu;
			csr[0]++;
			if((csr[0] / retu) != i){
				csr[0] -= retu;
			}else if(csr[0] >= max){
				csr[0] = (i * retu);
			}
		}else if(app.item_csr_mode == 4){
			csr[0] ++;
			if(max < dsp_max) {
				if(csr[0] >= max) {
					csr[0] = 0;
				}
			} else if(csr[0] >= (csr[1] + dsp_max)) {
				csr[1] ++;
				if(csr[1] + dsp_max > max) {
					csr[1] = 0;
					csr[0] = 0;
				}
			}
		} else {
			i = (csr[0] / retu);
			csr[0]++;
			if((csr[0] / retu) != i){
				csr[0] --;
				if(max <= dsp_max * retu) {
					csr[0] -= (retu - 1);
					if(csr[0] >= max) {
						csr[0] = max - 1;
					}
				} else if(csr[1] + (dsp_max * retu) >= max) {
					csr[1] = 0;
					csr[0] %= dsp_max * retu;
					csr[0] -= (retu - 1);
				} else {
					csr[1] += (dsp_max * retu);
					csr[0] += dsp_max * retu;
					csr[0] -= (retu - 1);
					if(csr[0] >= max) {
						csr[0] = ((max - 1) / retu) * retu;//カーソルを最後尾に配置している
					}
				}
			}else if(csr[0] >= max){
				if(max <= dsp_max * retu) {
					csr[0] = (i * retu);
				} else {
					csr[1] = 0;
					csr[0] = (i * retu);
					csr[0] %= dsp_max * retu;
				}
			}
		}
	}
	if(csr_cr != csr[0]){	//カーソルの移動値が更新された場合
		snd_req_sub(app,gameSystem.KEY_DIR_8,1);//	カーソル移動の効果音を再生する
	}
}
//クエスト
void		set_quest_list(GameLib app, int mode)
{
	int	i, j;
	int	w;
	short []	tmp = new short [5];
	int flg = 0;
	int	cate = 0;
	int	max = quest_narabi_tbl[0].Length;
	if(mode != 0){
		cate = 0;
		max = quest_narabi_tbl[1].Length;
	}
	for(i = cate; i < max; i++) {
		if(app.scr_flg[400 + quest_narabi_tbl[mode][i]] != 0){
			if(mode == 0 || app.scr_flg[400 + quest_narabi_tbl[mode][i]] >= 1)
				flg = i;
		}
	}
	app.have_item_list_max	=	0;
	if(flg >= 0){
		for(i = cate; i < flg + 1; i++) {
			if(app.scr_flg[400 + quest_narabi_tbl[mode][i]] != 0){
				app.have_item_list[app.have_item_list_max++]	=	(quest_narabi_tbl[mode][i]);
			}
		}
	}
}

short		get_quest_num(GameLib app, int flg, int mode)
{
	int	i;
	int	cate = 0;
	int	max = quest_narabi_tbl[0].Length;
	short	num=0;

	if(mode != 0){
		cate = 0;
		max = quest_narabi_tbl[1].Length;
	}
	for(i = cate; i < max; i++) {
		if(flg == 0){
			if(app.scr_flg[400 + quest_narabi_tbl[mode][i]] == 2)
				num++;
		}else{
			if(app.scr_flg[400 + quest_narabi_tbl[mode][i]] != 0)
				num++;
		}
	}
	return num;
}
//クエスト
short		get_quest_no_end_num(GameLib app, int flg, int now_csr, int vec)
{
	short	num = -1;
	int	i;
	if(vec == 0){
		// 進行していないクエストを検索
		for(i = now_csr - 1;  i >= 0 ; i--) {
			if(app.have_item_list[i] >=  9000 || app.scr_flg[400 + app.have_item_list[i]] == 1){
				num = (short)i;
				break;
			}
		}
		if(i < 0){	//見つからなかったら
			for(i = app.have_item_list_max -1;  i >= 0 ; i--) {
				if(app.have_item_list[i] >=  9000 || app.scr_flg[400 + app.have_item_list[i]] == 1){
					num = (short)i;
					break;
				}
			}
		}
	}else{
		for(i = now_csr + 1;  i < app.have_item_list_max ; i++) {
			if(app.have_item_list[i] >=  9000 || app.scr_flg[400 + app.have_item_list[i]] == 1){
				num = (short)i;
				break;
			}
		}
		if(i  >=  app.have_item_list_max){
			for(i = 0;  i < app.have_item_list_max ; i++) {
				if(app.have_item_list[i] >=  9000 || app.scr_flg[400 + app.have_item_list[i]] == 1){
					num = (short)i;
					break;
				}
			}
		}
	}
	return num;
}

void	get_map_item_init(GameLib app)
{
	int i;
	int j = 0;
	int	num = 0;
	if (map_item_max_tbl_cnt == 0) {
		tbox_all_box_cnt	=	0;
		for(i = 0; i < 100; i++){
			map_item_max_sum[i]	=	-1;
		}
		for(i = 0; i < 100; i++){
			map_item_max_tbl[i]	=	0;
		}
		for(i = 0; i < tbox_data.Length && (tbox_data[i] != -1 || i + 1 < tbox_data.Length); ){
			int pla_num = tbox_data[ i    ];
		    int o_num	= tbox_data[ i + 1];
		    int o_hensu	= tbox_data[ i + 2];
		    int status	= tbox_data[ i + 3];
		    int hensu	= tbox_data[ i + 4];
			if(o_num != 0 || o_hensu != 0){	//−１で検索して表示しないものがある
				if(pla_num != -1)
					tbox_all_box_cnt++;
			}
			if(pla_num >= 0 && pla_num < map_item_max_sum.Length && map_item_max_sum[pla_num] == -1){
				num = (num + 7)/8*8;
				map_item_max_sum[pla_num]  = num;
			}
			if(pla_num >= 0 && pla_num < map_item_max_tbl.Length)
				map_item_max_tbl[pla_num]++;
			i += 14;
			j++;
			num++;
		}
		map_item_max_tbl_cnt  =  j;
		if(j == 0)
			map_item_max_tbl_cnt  =  -1;
	}
}
int	get_box_data_cnt(GameLib app)
{
	get_map_item_init(app);
	int i,tcnt=0;
	for(i=0;i<takara_sousuu_minus_chk.Length/2;i++) if(app.scr_hensu[takara_sousuu_minus_chk[i*2]]==0) tcnt+=takara_sousuu_minus_chk[i*2+1];
	return tbox_all_box_cnt - tcnt;
}

int	get_map_item_num(GameLib app, int map, int pla)
{
   int	num=0;

	get_map_item_init(app);
	num = map_item_max_tbl[map];
	return map_item_max_tbl[map];
}

int	get_map_item_cnt(GameLib app, int map, int pla)
{
	get_map_item_init(app);
	int num = map_item_max_tbl[map];
	return num;
}

int		party_dmg(GameLib app, int idx, int dmg)
{
	int	i,num,d;
	int	ret = 0;
	for(i = 0; i < 6; i++){
		num = app.scr_hensu[269+i];
		if(num >= 0){
			if(idx == num || idx < 0){
				if((app.scr_hensu[1040 + num] & 0x4000) == 0 ){
					d = chr_para_get(app, num, 8);
					d = d * dmg / 100;
					if(d == 0) {
						d = 1;
					}
					sint_add2(app, app.scr_hensu, 394+num, 1115+num, (d  *  -1));
					if(sint_get2(app, app.scr_hensu, 394+num, 1115+num) <= 0){
						sint_set2(app, app.scr_hensu, 394+num, 1115+num,1);
					}
					ret++;
				}
			}
		}
	}
	return ret;
}

void chr_bskill_gauge_add(GameLib app, int chr, int num)
{
	// キャラ装備効果
	if(num > 0){
		int idx, soukouka;

		idx = btl_narabi_idx_get2(app, chr);

		if(idx != -1) {
			soukouka = soubi_kouka_chk(app, idx, 58);
			if(soukouka != 0)
				num +=  num * soukouka / 100;
		}
	}

	app.scr_hensu[800+chr] +=  (short)num;

	if(app.scr_hensu[800+chr] > 100){
		app.scr_hensu[800+chr] = 100;
	} else if(app.scr_hensu[800+chr] < 0){
		app.scr_hensu[800+chr] = 0;
	}
}


void	stat_gage_draw(GameLib app, long num, long num_max, int x, int y, int col)
{
	stat_gage_draw_sub(app, num, num_max, x, y, col, 100, 100);
}

void	stat_gage_draw_sub(GameLib app, long num, long num_max, int x, int y, int col, int f_scale, int b_scale)
{
	long	n;
	int		pha, pt00;
	int		pt = 0;
	int	[,]	stat_tbl	=	{
		{ 161,192,	0 },	//hp
		{ 161,193,	1 },	//mp
		{  -1, -1,	2 },	//水色ゲージ（未使用）
		{ 161,194,	3 },	//経験値
		{ 217,218,  4 },	//BSK
	};

	draw_ptn_sub(app, stat_tbl[col,0], x, y, f_scale, 100, 0);

	if(num_max > 0){
		if(col != 4){
			n = (num * b_scale)/num_max;
			if(num > 0 && n <= 1){
				n = 2;
			}else if(num_max == num){
				n = b_scale;
			}
			draw_ptn_sub(app, stat_tbl[col,1], x + (3  *  b_scale / 100), y, (int)n, 100, 0);
		} else {
			pha = stat_tbl[col,1] * 4;
			pt00 = app.all_ptn[pha + 2];
			n = ((pt00 << 16)/num_max);
			n *= (num);
			n /= 65536;
			if(num > 0 && n < 8){
				n = 8;
			}else if(num_max == num){
				n = pt00;
			}
			if(num != 0) {
	            SprReq(shared_data.all_img[(int)app.all_idx[stat_tbl[col,1]]],x, y, app.all_ptn[pha],app.all_ptn[pha + 1],(int)n,app.all_ptn[pha + 3], 0,0,100,100, 0, -1, 0);
	        }
		}

	}
}

}
