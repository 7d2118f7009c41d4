/*
 * Declares the data holders nested in gameSystem: pattern and cobweb tables, map points, window
 * descriptions, image controls, layout items, footprints, shared state, key positions and per-game
 * input work. The holders link up as follows: COBWEB_TBL holds arrays of COBWEB_DAT, GCHR_PTN_CTRL
 * holds a PTN_DRAW table, ImgCtrl stores Pos2Int instances and SHARED_DATA holds a KeyOfs array.
 * ImgCtrl is the one type with a lifecycle. Req creates or animates its GameObject, MoveCalc reads
 * the animated values back into its fields, and Exit destroys the object so the next Req builds a
 * fresh one. FootPrint instances share a static list and a static count across the whole class.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class gameSystem
{
	/// <summary>
	/// Pairs a frame count with two pattern numbers. The constructor narrows each int to short, so
	/// values outside -32768..32767 wrap around.
	/// </summary>
	private class PTN_DRAW
	{
		public short cnt;
		/// <summary>
		/// Always holds exactly two entries, and the constructor fills both of them.
		/// </summary>
		public short[] ptn = new short[2];

		public PTN_DRAW(int _cnt, int ptn1, int ptn2)
		{
			this.cnt = (short)_cnt;
			this.ptn[0] = (short)ptn1;
			this.ptn[1] = (short)ptn2;
		}
	}

	/// <summary>
	/// Has no initializers, so tbl and cut stay null until a caller assigns them.
	/// </summary>
	private class GCHR_PTN_CTRL
	{
		public gameSystem.PTN_DRAW[] tbl;
		public short[] cut;
		public short num;
		public short img;
		public short ptn_idx;
		public short ptn_cnt;
	}

	/// <summary>
	/// The constructor casts typ and ini to sbyte (range -128..127) and every other argument to
	/// short, so larger values wrap.
	/// </summary>
	private class COBWEB_DAT
	{
		public sbyte typ;
		public sbyte ini;
		public short posX;
		public short posY;
		public short sizX;
		public short sizY;
		public short ptntyp;

		public COBWEB_DAT(int _typ, int _ini, int _posX, int _posY, int _sizX, int _sizY, int _ptntyp)
		{
			this.typ = (sbyte)_typ;
			this.ini = (sbyte)_ini;
			this.posX = (short)_posX;
			this.posY = (short)_posY;
			this.sizX = (short)_sizX;
			this.sizY = (short)_sizY;
			this.ptntyp = (short)_ptntyp;
		}
	}

	/// <summary>
	/// Keeps the caller's COBWEB_DAT array reference as given, so later changes to that array show
	/// through this table.
	/// </summary>
	private class COBWEB_TBL
	{
		public gameSystem.COBWEB_DAT[] adr;
		public short mapNum;

		public COBWEB_TBL(gameSystem.COBWEB_DAT[] _adr, int _mapNum)
		{
			this.adr = _adr;
			this.mapNum = (short)_mapNum;
		}
	}

	/// <summary>
	/// Has only default values, so act, ptn, ptn_mem, par and timer all start at zero.
	/// </summary>
	private class COBWEB_TCB
	{
		public sbyte act;
		public sbyte ptn;
		public sbyte ptn_mem;
		public sbyte par;
		public short timer;
	}

	/// <summary>
	/// Repeats the COBWEB_DAT fields and adds map and count fields. The tcb array is left null
	/// here.
	/// </summary>
	private class COBWEB_CTRL
	{
		public gameSystem.COBWEB_TCB[] tcb;
		public sbyte typ;
		public sbyte ini;
		public short ptntyp;
		public short posX;
		public short posY;
		public short sizX;
		public short sizY;
		public short mapX;
		public short mapY;
		public short cntX;
		public short cntY;
	}

	/// <summary>
	/// Reads tbl as x, y, id at indexes 0, 1 and 2, so tbl needs at least three elements or the
	/// constructor throws.
	/// </summary>
	public struct MapPointParam
	{
		public int id;
		public Vector2 pos;
		public Vector2 textPos;
		public string text;
		public MapPointParam(string text, int[] tbl, int offset_x, int offset_y)
		{
			this.id = tbl[2];
			// Negates y and then scales both axes by 1.2. For example, tbl {100, 50, 7} gives pos
			// (120, -60) and id 7.
			this.pos = new Vector2((float)tbl[0], (float)(-(float)tbl[1])) * 1.2f;
			// Adds offset_x to x and subtracts offset_y from y, in line with the flipped y. With
			// pos (120, -60) and offsets (10, 5), textPos is (130, -65).
			this.textPos = new Vector2(this.pos.x + (float)offset_x, this.pos.y - (float)offset_y);
			this.text = text;
		}
	}

	public struct MapTextParam
	{
		public Vector3 pos;
		public string text;
		public MapTextParam(Vector3 pos, string text)
		{
			this.pos = pos;
			this.text = text;
		}
	}

	/// <summary>
	/// Holds two titles and eight item/rnd pairs in fixed-length arrays. Each item and the rnd at
	/// the same index belong together.
	/// </summary>
	public class SetumeiWinTbl
	{
		public string[] title = new string[2];

		public int[] item = new int[8];

		public int[] rnd = new int[8];

		public SetumeiWinTbl()
		{
		}

		/// <summary>
		/// Takes each pair as item then rnd and stores the two values at the same index of the
		/// parallel item and rnd arrays.
		/// </summary>
		public SetumeiWinTbl(string title0, string title1, int item0, int rnd0, int item1, int rnd1, int item2, int rnd2, int item3, int rnd3, int item4, int rnd4, int item5, int rnd5, int item6, int rnd6, int item7, int rnd7)
		{
			this.title[0] = title0;
			this.title[1] = title1;
			this.item[0] = item0;
			this.item[1] = item1;
			this.item[2] = item2;
			this.item[3] = item3;
			this.item[4] = item4;
			this.item[5] = item5;
			this.item[6] = item6;
			this.item[7] = item7;
			this.rnd[0] = rnd0;
			this.rnd[1] = rnd1;
			this.rnd[2] = rnd2;
			this.rnd[3] = rnd3;
			this.rnd[4] = rnd4;
			this.rnd[5] = rnd5;
			this.rnd[6] = rnd6;
			this.rnd[7] = rnd7;
		}

		/// <summary>
		/// Builds a new instance with its own arrays and copies every element, so later writes to
		/// the clone's arrays leave this table unchanged. The title strings are shared references,
		/// but strings cannot be altered.
		/// </summary>
		public gameSystem.SetumeiWinTbl CloneWinTbl()
		{
			gameSystem.SetumeiWinTbl setumeiWinTbl = new gameSystem.SetumeiWinTbl();
			setumeiWinTbl.title[0] = this.title[0];
			setumeiWinTbl.title[1] = this.title[1];
			setumeiWinTbl.item[0] = this.item[0];
			setumeiWinTbl.item[1] = this.item[1];
			setumeiWinTbl.item[2] = this.item[2];
			setumeiWinTbl.item[3] = this.item[3];
			setumeiWinTbl.item[4] = this.item[4];
			setumeiWinTbl.item[5] = this.item[5];
			setumeiWinTbl.item[5] = this.item[5];
			setumeiWinTbl.item[5] = this.item[5];
			setumeiWinTbl.item[6] = this.item[6];
			setumeiWinTbl.item[7] = this.item[7];
			setumeiWinTbl.rnd[0] = this.rnd[0];
			setumeiWinTbl.rnd[1] = this.rnd[1];
			setumeiWinTbl.rnd[2] = this.rnd[2];
			setumeiWinTbl.rnd[3] = this.rnd[3];
			setumeiWinTbl.rnd[4] = this.rnd[4];
			setumeiWinTbl.rnd[5] = this.rnd[5];
			setumeiWinTbl.rnd[5] = this.rnd[5];
			setumeiWinTbl.rnd[5] = this.rnd[5];
			setumeiWinTbl.rnd[6] = this.rnd[6];
			setumeiWinTbl.rnd[7] = this.rnd[7];
			return setumeiWinTbl;
		}
	}

	/// <summary>
	/// Holds a window's placement, size, text spacing, font size and colors. After init or clear,
	/// num is -1.
	/// </summary>
	public class SetumeiWinCtrl
	{
		public int type;

		public int num;

		public int pos;

		public int x;

		public int y;

		public int w;

		public int h;

		public int tofy;

		public int tady;

		public int iofy;

		public int iady;

		public int fsize;

		public int fcol;

		public int tcol;

		public SetumeiWinCtrl()
		{
		}

		/// <summary>
		/// Only delegates to clear, so the two calls have the same effect.
		/// </summary>
		public void init()
		{
			this.clear();
		}

		/// <summary>
		/// Resets only num. Every other field keeps whatever the last set wrote.
		/// </summary>
		public void clear()
		{
			this.num = -1;
		}

		/// <summary>
		/// Reads up to six values from para, in the order num, pos, y, w, h, type. cnt says how
		/// many are valid, and any field past cnt keeps its default. para therefore needs at least
		/// min(cnt, 6) elements, and entries past index 5 are ignored.
		/// </summary>
		public void set(int[] para, int cnt, int ofx)
		{
			int winNum = -1;
			this.pos = -1;
			int winX = 0;
			int winY = 88;
			int winW = 362;
			int winH = 392;
			int winType = 0;
			int titleOfsY = 14;
			int titleAddY = KEY_DIR_22;
			int itemOfsY = 92;
			int itemAddY = KEY_DIR_22;
			int fontSize = KEY_DIR_18;
			int fontColor = 16777215;
			int titleColor = 65535;
			// With cnt 0, num stays -1, the same value clear leaves.
			if (cnt > 0)
			{
				winNum = para[0];
			}
			if (cnt > 1)
			{
				this.pos = para[1];
			}
			if (cnt > 2)
			{
				winY = para[2];
			}
			if (cnt > 3)
			{
				winW = para[3];
			}
			if (cnt > 4)
			{
				winH = para[4];
			}
			if (cnt > 5)
			{
				winType = para[5];
			}
			// pos 10000 and 10001 place the window relative to ofx; any other value is used as x
			// directly. With ofx 20, pos 10000 gives x -20 and pos 10001 gives x 298. When cnt is
			// below 2, the default pos of -1 becomes x -1.
			if (this.pos == 10000)
			{
				winX = -ofx;
			}
			else if (this.pos == 10001)
			{
				winX = 278 + ofx;
			}
			else
			{
				winX = this.pos;
			}
			this.type = winType;
			this.num = winNum;
			// pos keeps the raw request, including 10000 or 10001. The resolved horizontal
			// position lives only in x.
			this.pos = this.pos;
			this.x = winX;
			this.y = winY;
			this.w = winW;
			this.h = winH;
			this.tofy = titleOfsY;
			this.tady = titleAddY;
			this.iofy = itemOfsY;
			this.iady = itemAddY;
			this.fsize = fontSize;
			this.fcol = fontColor;
			this.tcol = titleColor;
		}
	}

	/// <summary>
	/// The three-argument constructor sets itemEd to 0. The four-argument one takes itemEd from the
	/// caller.
	/// </summary>
	private class ItemTbxPicChangeTbl
	{
		public int picCl;

		public int picOp;

		public int itemSt;

		public int itemEd;

		public ItemTbxPicChangeTbl()
		{
		}

		public ItemTbxPicChangeTbl(int picCl, int picOp, int itemSt)
		{
			this.picCl = picCl;
			this.picOp = picOp;
			this.itemSt = itemSt;
			this.itemEd = 0;
		}

		public ItemTbxPicChangeTbl(int picCl, int picOp, int itemSt, int itemEd)
		{
			this.picCl = picCl;
			this.picOp = picOp;
			this.itemSt = itemSt;
			this.itemEd = itemEd;
		}
	}

	/// <summary>
	/// Bundles a command string with an index and a data value. All three are stored as given.
	/// </summary>
	public class MessageGameWaitPara
	{
		public string cmd;
		public int idx;
		public int dat;
		public MessageGameWaitPara(string cmd, int idx, int dat)
		{
			this.cmd = cmd;
			this.idx = idx;
			this.dat = dat;
		}
	}

	/// <summary>
	/// Is a mutable class, so every holder of the same instance sees a change made through any one
	/// of them.
	/// </summary>
	private class Pos2Int
	{
		public int x;
		public int y;
		public Pos2Int()
		{
			x = 0;
			y = 0;
		}
		public Pos2Int(int _x, int _y)
		{
			x = _x;
			y = _y;
		}
	}

	/// <summary>
	/// Is a nested class with the same name as UnityEngine.RectInt. Inside gameSystem this nested
	/// type takes precedence for the unqualified name.
	/// </summary>
	private class RectInt
	{
		public int x;
		public int y;
		public int width;
		public int height;
		public RectInt()
		{
			x = 0;
			y = 0;
			width = 0;
			height = 0;
		}
		public RectInt(int _x, int _y, int _width, int _height)
		{
			x = _x;
			y = _y;
			width = _width;
			height = _height;
		}
	}

	/// <summary>
	/// Tracks one GameObject that carries a GUITexture. The fields hold current and destination
	/// position, scale, alpha percent and packed color, plus the tween time and ease type.
	/// </summary>
	private class ImgCtrl
	{
		// 状態
		public bool act;
		public string name;

		public gameSystem.Pos2Int pos;
		public gameSystem.Pos2Int sca;
		public int alp;
		public int rgb;
		public Color color;

		public gameSystem.Pos2Int posDst;
		public gameSystem.Pos2Int scaDst;
		public int alpDst;
		public int rgbDst;
		public float time;
		public string easeType;

		public GameObject gobj;

		public ImgCtrl()
		{
			act = false;
			name = string.Empty;
			pos = new gameSystem.Pos2Int(0, 0);
			sca = new gameSystem.Pos2Int(0, 0);
			// alp is a percentage where 100 means opaque, and it maps to Color.a as alp / 100. rgb
			// starts at -1, the same as rgbDst.
			alp = 100;
			rgb = -1;
			color = new Color(1, 1, 1, 1);
			posDst = new gameSystem.Pos2Int(0, 0);
			scaDst = new gameSystem.Pos2Int(0, 0);
			alpDst = 100;
			rgbDst = -1;
			time = 0f;
			easeType = "easeOutExpo";

			gobj = null;
		}

		/// <summary>
		/// Unpacks rgb into red, green and blue bytes, each divided by 255, with red shifted down
		/// by KEY_DIR_2. alp is turned into an alpha from 0 to 1. For example, alp 50 gives a 0.5,
		/// and a green byte of 0x80 gives g about 0.502.
		/// </summary>
		public void Req(string name, Pos2Int pos, Pos2Int sca, int alp, int rgb, float time, string easeType)
		{
			// Ｒ・Ｇ・Ｂ成分を別々にfloat化
			float r;
			float g;
			float b;
			float a;
			r = ((float)((rgb >> KEY_DIR_2) & 0xff)) / 0xff;
			g = ((float)((rgb >> 8) & 0xff)) / 0xff;;
			b = ((float)((rgb >> 0) & 0xff)) / 0xff;;
			a = ((float)alp / 100.0f);
			Color cl;
			cl = new Color(r, g, b, a);
			// A null sca becomes 100 by 100 before any use, so both the current and destination
			// scale get this default.
			if(sca == null)
			{
				sca = new gameSystem.Pos2Int(100, 100);
			}
	
			this.act = true;
			this.name = name;

			// A time of zero or less updates the current fields at once. A positive time leaves
			// them unchanged until MoveCalc reads back the tweened values.
			if (time <= 0f)
			{
				this.pos = pos;
				this.sca = sca;
				this.alp = alp;
				this.rgb = rgb;
				this.color = cl;
			}

			// pos and sca are Pos2Int references, so the fields share the caller's objects rather
			// than copies. When time is zero or less, pos and posDst are even the same object.
			this.posDst = pos;
			this.scaDst = sca;
			this.alpDst = alp;
			this.rgbDst = rgb;
			this.time = time;
			this.easeType = easeType;

			// An existing object with a positive time is animated by iTween over time seconds,
			// while a time of zero or less sets its values at once. A new object is always set at
			// once, with no tween, even when time is positive.
			if(this.gobj != null)
			{
				if(time > 0f)
				{
					iTween.MoveTo(gobj, iTween.Hash("x", pos.x, "y", pos.y, "easetype", easeType,  "time", time));
					iTween.ScaleTo(gobj, iTween.Hash("x", sca.x, "y", sca.y, "easetype", easeType,  "time", time));
					iTween.ColorTo(gobj, iTween.Hash("color", cl, "easetype", easeType, "time", time));
				}
				else
				{
					gobj.transform.position = new Vector3(pos.x, pos.y, 0f);
					gobj.transform.localScale = new Vector3(sca.x, sca.y, 0f);
					gobj.GetComponent<GUITexture>().color = cl;
				}
			}
			else
			{
				this.gobj = new GameObject();
				this.gobj.AddComponent<GUITexture>();
				this.gobj.transform.position = new Vector3(pos.x, pos.y, 0f);
				this.gobj.transform.localScale = new Vector3(sca.x, sca.y, 0f);
				gobj.GetComponent<GUITexture>().color = cl;
			}
			// Renames the object on every call, so a later Req under a new name renames the same
			// object.
			this.gobj.name = "ImgCtrl_" + this.name;
		}

		/// <summary>
		/// Packs blue into the low byte, green shifted left by 8, red shifted by KEY_DIR_2 and
		/// alpha shifted by KEY_DIR_10. Each channel is scaled by 255 and truncated.
		/// </summary>
		public int GetRGBA()
		{
			return ((int)(color.b * 255f) & 0xff) + (((int)(color.g * 255f) & 0xff) << 8) + (((int)(color.r * 255f) & 0xff) << KEY_DIR_2) + ((((int)(color.a * 255f)) & 0xff) << KEY_DIR_10);
		
		}

		/// <summary>
		/// Packs the channels the same way as GetRGBA but fixes the top byte at 0xff. For example,
		/// color (1, 0.5, 0) gives red 255, green 127 (127.5 truncated) and blue 0.
		/// </summary>
		public int GetRGB()
		{
			return ((int)(color.b * 255f) & 0xff) + (((int)(color.g * 255f) & 0xff) << 8) + (((int)(color.r * 255f) & 0xff) << KEY_DIR_2) + (0xff << 24);
		}

		/// <summary>
		/// Converts Color.a back to a percentage by truncation. For example, a 0.5 gives 50.
		/// </summary>
		public int GetAlpha()
		{
			return (int)(color.a * 100);
		}

		/// <summary>
		/// Copies the object's current position, scale and color into the fields, truncating floats
		/// to ints. This is how values animated by iTween reach pos, sca, alp and rgb. Without a
		/// GameObject nothing changes.
		/// </summary>
		public void MoveCalc()
		{
			if(gobj != null)
			{
				this.pos.x = (int)gobj.transform.position.x;
				this.pos.y = (int)gobj.transform.position.y;
				this.sca.x = (int)gobj.transform.localScale.x;
				this.sca.y = (int)gobj.transform.localScale.y;
				this.color = gobj.GetComponent<GUITexture>().color;
				this.alp = this.GetAlpha();
				// After this call, rgb carries 0xff in its top byte because GetRGB sets it. The
				// value Req stored may differ there.
				this.rgb = this.GetRGB();
			}
		}

		/// <summary>
		/// Destroys the object and clears gobj, so the next Req creates a new GameObject instead of
		/// tweening the old one.
		/// </summary>
		public void Exit()
		{
			if(gobj != null)
			{
				UnityEngine.GameObject.Destroy(gobj);
				gobj = null;
			}
		}
	}

	/// <summary>
	/// type picks which fields matter: position and scale for TYPE_POS, a pattern for TYPE_PTN,
	/// text for TYPE_STR, and window values for TYPE_WIN. Each constructor sets its own type.
	/// </summary>
	private class LayoutItem
	{
		public const int TYPE_POS = 1;
		public const int TYPE_PTN = 2;
		public const int TYPE_STR = 3;
		public const int TYPE_WIN = 4;
		public int type;
		public int ptn;
		public string str;
		public int x;
		public int y;
		public int scax;
		public int scay;
		public int alp;
		public int rgb;
		public int fsize;
		public int col;
		public int dtype;
		public int cols;
		public int key;
		public LayoutItem()
		{
			type = 0;
			ptn = 0;
			str = string.Empty;
			x = 0;
			y = 0;
			scax = 100;
			scay = 100;
			alp = 100;
			// rgb defaults to 100 here and in the string constructor, while the position
			// constructors take it from the caller.
			rgb = 100;
			fsize = 0;
			col = 0;
			dtype = 0;
			cols = 0;
			key = 0;
		}
		/// <summary>
		/// Builds a TYPE_POS item with no pattern or text.
		/// </summary>
		public LayoutItem(int _x, int _y, int _scax, int _scay, int _alp, int _rgb)
		{
			type = 1;
			ptn = 0;
			str = string.Empty;
			x = _x;
			y = _y;
			scax = _scax;
			scay = _scay;
			alp = _alp;
			rgb = _rgb;
			fsize = 0;
			col = 0;
			dtype = 0;
			cols = 0;
			key = 0;
		}
		/// <summary>
		/// Builds a TYPE_PTN item. A negative _ptn turns it into TYPE_WIN with ptn KEY_DIR_2, col 2
		/// and cols 3, while the position, scale, alpha, rgb and key still come from the arguments.
		/// </summary>
		public LayoutItem(int _ptn, int _x, int _y, int _scax, int _scay, int _alp, int _rgb, int _key)
		{
			type = 2;
			ptn = _ptn;
			str = string.Empty;
			x = _x;
			y = _y;
			scax = _scax;
			scay = _scay;
			alp = _alp;
			rgb = _rgb;
			fsize = 0;
			col = 0;
			dtype = 0;
			cols = 0;
			key = _key;
			
			if(_ptn < 0)
			{
				type = 4;
				ptn = KEY_DIR_2;
				col = 2;
				cols = 3;
			}
		}
		/// <summary>
		/// Builds a TYPE_STR item. The scale, alpha and rgb fields are fixed at their defaults.
		/// </summary>
		public LayoutItem(string _str, int _x, int _y, int _fsize, int _col, int _cols, int _dtype)
		{
			type = 3;
			ptn = 0;
			str = _str;
			x = _x;
			y = _y;
			scax = 100;
			scay = 100;
			alp = 100;
			rgb = 100;
			fsize = _fsize;
			col = _col;
			dtype = _dtype;
			cols = _cols;
			key = 0;
		}
	}

	/// <summary>
	/// Each footprint fades over 60 calls to Run. The static _list holds the footprints, but the
	/// constructor does not add itself to it. The static count goes up on every construction and is
	/// never lowered here.
	/// </summary>
	public class FootPrint
	{
		public int x;	
		public int y;
		public int image;	
		public int alpha;
		public bool endFlag;
		private int time;

		public static int count;
		public static bool cnt;

		public static List<FootPrint> _list = new List<FootPrint>();

		public FootPrint(int image, int x, int y)
		{
			this.image = image;
			this.x = x;
			this.y = y;
			this.time = 60;
			this.alpha = 60;
			this.endFlag = false;

			count++;
		}

		/// <summary>
		/// time and alpha both start at 60 and drop together. After 60 calls time reaches 0, and
		/// the 61st call sets endFlag with alpha at 0.
		/// </summary>
		public void Run()
		{
			if( this.time <= 0)
			{
				this.endFlag = true;
			}
			else
			{
				this.time--;
				alpha --;
			}
		}

		/// <summary>
		/// Walks the list from the end, so RemoveAt does not shift entries that have not been
		/// visited yet.
		/// </summary>
		public static void Remove()
		{
			for(int i = _list.Count - 1; i >= 0; i--)
			{
				if(_list[i].endFlag == true)
				{
					_list.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Empties _list one entry at a time but leaves the static count unchanged.
		/// </summary>
		public static void Clear()
		{
			for(int i = _list.Count - 1; i >= 0; i--)
			{
				_list.RemoveAt(i);
			}
		}
	}

	// バージョン情報保存用の構造体（闘技場対戦情報を保存するものです）
	public class VersionData
	{
		/// <summary>
		/// value always has 16 slots, and value_cnt tells how many of them are in use.
		/// </summary>
		public string label;
		public int value_cnt;
		public int[] value = new int[16];

		public VersionData()
		{
			this.clear();
		}

		/// <summary>
		/// Resets only label and value_cnt. The values stored in the array stay as they were.
		/// </summary>
		public void clear()
		{
			label = string.Empty;
			value_cnt = 0;
		}
	}

	/// <summary>
	/// Only the array fields, bgm_no and err_code have initializers. Every other field starts at
	/// zero or false.
	/// </summary>
	private class SHARED_DATA
	{
		public long menuKeyChk;						// シェアドで確保してたvoidポインターの箱

		/*----------------------------------------------------------*/
		//	キーを６角形にしたときの方向管理とか。。。
		/*----------------------------------------------------------*/

		public long analog_key_dir_flg;
		public long analog_key_dir_flg_old;
		public int[] analog_gage_x_w = new int[4];
		public int[] analog_gage_y_w = new int[4];

		/*----------------------------------------------------------*/
		//	システム周りのＳＥとか・サウンドのＯＮ／ＯＦＦ処理系
		/*----------------------------------------------------------*/

		public float sound_main_vol;
		public int sound_init_flg;
		public int se_not_req;
		public int sound_all_stop_flg;
		public int _soundFlg;
		public sbyte alpha_mode;

		/*----------------------------------------------------------*/
		//	ＢＧＭ
		/*----------------------------------------------------------*/

		// -1: no BGM (bgm_stop sets it back).
		public int bgm_no = -1;
		public int bgm_wait;

		/*----------------------------------------------------------*/
		//	画面表示情報
		/*----------------------------------------------------------*/

		public int offwidth;
		public int offheight;

		/*----------------------------------------------------------*/
		//	セーブエラー
		/*----------------------------------------------------------*/

		public int err_code = 0;

		/*----------------------------------------------------------*/
		//	ポーズメニュー系
		/*----------------------------------------------------------*/

		public int enable_vol;

		/*----------------------------------------------------------*/
		//	下画面テキスト系
		/*----------------------------------------------------------*/

		public int dialog_put_flg;

		/*----------------------------------------------------------*/
		//	ステージクラッシュ演出
		/*----------------------------------------------------------*/

		public int crack_flg;

		/*----------------------------------------------------------*/
		//	SPC当時の状態保存用
		/*----------------------------------------------------------*/

		public int spc_record_flg;

		/*----------------------------------------------------------*/
		//	ポーズ関連
		/*----------------------------------------------------------*/

		public sbyte precious_menu_flg;

		/*----------------------------------------------------------*/
		//	バックシェーク関連
		/*----------------------------------------------------------*/

		public sbyte back_shake;

		/*----------------------------------------------------------*/
		//	リザルト管理用フラグ
		/*----------------------------------------------------------*/

		public sbyte result_menu_flg;

		/*----------------------------------------------------------*/
		//	タッチ関係
		/*----------------------------------------------------------*/

		public int touch_sensor_flg;

		/*----------------------------------------------------------*/
		//	選択肢を４択にしたときの送り待ち
		/*----------------------------------------------------------*/

		public int sys_key_req_wait;

		/*----------------------------------------------------------*/
		//	ゲージ用データ
		/*----------------------------------------------------------*/

		public int analog_gage_y;
		public int analog_key_dir_idx_old;

		/// <summary>
		/// KeyOfs is a class, so these 11 slots are null until each one is assigned.
		/// </summary>
		public KeyOfs[] key_disp_ofs = new KeyOfs[11];

		/*----------------------------------------------------------*/
		//	キーを削除するかどうか
		/*----------------------------------------------------------*/

		public int spr_req_cnt;

		/*----------------------------------------------------------*/
		//	Ｆ６０を６０にコントロール
		/*----------------------------------------------------------*/

		public sbyte pause_flg;
		public int frate_high;

		/*----------------------------------------------------------*/
		//	フォントデータセット用
		/*----------------------------------------------------------*/

		public int system_nor_font;
		public int system_small_font;
		public int system_font;

		public int sys_window_flg;
		public int syswindow_key_on_wait;
		public int chr_key_icon_flg;
		public int key_spr_not_draw;
		public int not_chg_bgm;
		public int menu_select_flg;
  		public int StringEdgeFlg;

		/*----------------------------------------------------------*/
		// スプライト・・・ズーム
		/*----------------------------------------------------------*/

		public int texture_spr_zoom;
		public int main_menu_flg;

		public int menu_str_num;

    // メニュースプライト描画関連
		public int menu_spr_start_no;
		public short menu_ply_idx;

		public int sys_spc_col_flg;
		public int sys_2d_ofs_x;
		public int sys_2d_ofs_y;


		public int fill_tex_no;

		// マップを書きこむテクスチャＩＤ番号
		public int map_write_texture;


		public int old_color_r;
		public int old_color_g;
		public int old_color_b;
		public int old_color_a;
		public int now_col;

/*----------------------------------------------------------*/
// 文字列表示関連
/*----------------------------------------------------------*/

		public int draw_string_add_x;
		public int code_string_add_x_w;

		public int sys_flag_3gs;
		public int dl_file_per;
		public int dl_file_mode;
		public sbyte sprite_hanten_flg;

		// システム文字用スプライト定義
		public int[] sys_tex_font = new int[12];
/*----------------------------------------------------------*/
// ＢＧＭ変更フラグ
/*----------------------------------------------------------*/
		public int chg_bgm;
		public int scr_bgm_stop;
		public sbyte scr_bgm_set_flg;
		public sbyte system_key_wait;

		// メニューピッカー
		public int menu_one_select;
		public int _cur_sel_wait;
		public int _selNum;
		public int _cur_next;
		public int _cur;
		public int not_sel_cnt;
		public int key_off_stop_cnt;
		public int menu_timer;
		public int key_deg;

/*------------------------------------------------------------------------------*/
//	拡張メモリ内情報
/*------------------------------------------------------------------------------*/

		public short cut_cen_idx;

    // メニュースプライト描画関連
    public short[,] menu_spr_ptn = new short[4,4];

		//タイマー
		public short draw_counter;

		public bool gamIniFlg;

/*------------------------------------------------------------------------------*/
//	エフェクト描画優先度
/*------------------------------------------------------------------------------*/

		public int efe_pri;
		public short[] efe_tex_center = new short[436];

/*------------------------------------------------------------------------------*/
//	エフェクト再生バッファ
/*------------------------------------------------------------------------------*/

		public short[] efe_buff_data_x = new short[200];
		public short[] efe_buff_data_y = new short[200];
		public short[] efe_buff_data_z = new short[200];
		public short[] efe_buff_data_flg = new short[200];

		public sbyte effect_data_num;
		public short efe_req_idx_start;
		public sbyte now_effect_draw_flg;
		public int eve_skip_adr;

/*------------------------------------------------------------------------------*/
//	１回毎描画エフェクトのバッファ
/*------------------------------------------------------------------------------*/

		public short[] one_draw_efe_idx = new short[35];

/*------------------------------------------------------------------------------*/
//	エフェクト中のキャラ非表示フラグ
/*------------------------------------------------------------------------------*/

		public sbyte efe_chr_draw_flg;

/*------------------------------------------------------------------------------*/
//	救済ダメージ表示用のタイマー
/*------------------------------------------------------------------------------*/

		public int kyu_timer;

/*------------------------------------------------------------------------------*/
//	すぷらいと描画順変更用ワーク
/*------------------------------------------------------------------------------*/

		public short[] efe_buff_data_efe_no = new short[200];
		public sbyte wait_ofs;

		public sbyte draw_3d_flg;

/*------------------------------------------------------------------------------*/
//	エフェクト削減ようカウンター
/*------------------------------------------------------------------------------*/

		public sbyte effect_req_cnt;


/*------------------------------------------------------------------------------*/
//	戦闘の画面の横揺れオフセット
/*------------------------------------------------------------------------------*/
		
		public int btl_scr_ofs_x;
		public int btl_scr_ofs_x_sub;
		public int btl_scr_ofs_spd;


/*------------------------------------------------------------------------------*/
//	闘技場の非同期読み込みで使用する
/*------------------------------------------------------------------------------*/

		public int[] all_img = new int[256];
	}

	/// <summary>
	/// Holds a short x and y offset. Both start at zero.
	/// </summary>
	private class KeyOfs
	{
		public short ofsX;
		public short ofsY;
	}

	/// <summary>
	/// The constructor narrows every int to short, so out-of-range values wrap. rendou is stored as
	/// the caller's array reference.
	/// </summary>
	private class KeyPos
	{
		public short posX;
		public short posY;
		public short sizX;
		public short sizY;
		public short ofsX;
		public short ofsY;
		public short hitX;
		public short hitY;
		public short minX;
		public short minY;
		public short maxX;
		public short maxY;
		public short areaL;
		public short areaR;
		public short areaU;
		public short areaD;
		public short[] rendou;

		public KeyPos(int posX, int posY, int sizX, int sizY, int ofsX,int ofsY, int hitX, int hitY,
									int minX, int minY, int maxX, int maxY, int areaL, int areaR, int areaU,
									int areaD, short[] rendou)
		{
			this.posX = (short)posX;
			this.posY = (short)posY;
			this.sizX = (short)sizX;
			this.sizY = (short)sizY;
			this.ofsX = (short)ofsX;
			this.ofsY = (short)ofsY;
			this.hitX = (short)hitX;
			this.hitY = (short)hitY;
			this.minX = (short)minX;
			this.minY = (short)minY;
			this.maxX = (short)maxX;
			this.maxY = (short)maxY;
			this.areaL = (short)areaL;
			this.areaR = (short)areaR;
			this.areaU = (short)areaU;
			this.areaD = (short)areaD;
			this.rendou = rendou;
		}
	}

	/// <summary>
	/// Has no constructor, so col starts as a zero Color and str starts as null.
	/// </summary>
	private class FontStrReqPos {
		public float x;
		public float y;
		public float r;
		public float b;
		public Color col;
		public int flg;
		public string str;
		public int cx;
		public int cy;
		public int cw;
		public int ch;
		public int font_idx;
	}
	/*########################################*/
	// 一括カメラ読み込み・画面トランジション用
	/*########################################*/
	public class KATAMUKI{
		/// <summary>
		/// All three axes and init_wait start at zero.
		/// </summary>
		public float x,y,z;
		public int init_wait;

		public KATAMUKI(){
			x = y = z = 0f;
			init_wait = 0;
		}

	}

	/// <summary>
	/// The constructor zeroes only the analog fields. msg stays null and the key fields and
	/// gameMode stay at 0.
	/// </summary>
	public class GameWork
	{
		public long analog_key_dir_flg;
		public long analog_key_dir_flg_old;
		public int analog_key_dir_idx;
		public int analog_key_dir_idx_old;
		
		public int key_deg;
		public int key_dis;
		public int analog_gage_x;
		public int analog_gage_y;
		public int analog_gage_x_w;
		public int analog_gage_y_w;

		public string msg;

		// キーバッファ
		public long key_buff;
		// 今回押されたキー
		public long key;
		// 現在押されているキー
		public long key_trg;
		// 今離されたキー
		public long key_cnter;
		// キー繰り返し状態
		public long key_cnt;
		
		// 現在のゲームのモード(小走り、リフレッシュ等)
		public int gameMode;

		// 方向キー入力
		public long up_key;

		public GameWork()
		{
			this.analog_key_dir_flg			= 0L;		// シェアドで確保してたvoidポインターの箱
			this.analog_key_dir_flg_old		= 0L;
			this.analog_key_dir_idx			= 0;
			this.analog_key_dir_idx_old		= 0;
			this.analog_gage_x				= 0;
			this.analog_gage_y				= 0;
			this.analog_gage_x_w			= 0;
			this.analog_gage_y_w			= 0;
		}
	}

	/// <summary>
	/// Has no constructor, so ani_name starts as null and every number starts at zero.
	/// </summary>
	public class ObjAniReq
	{
		public int obj_idx;
		public int mode;
		public int wait;
		public float fade_time;
		public string ani_name;
	}
}
