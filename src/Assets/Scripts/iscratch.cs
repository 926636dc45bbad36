using System;
using System.Collections.Generic;
using UnityEngine;
using AltSDK2.Runtime.Drawing;
using AltSDK2.Runtime.Drawing.Drawing2D;

public class iscratch : MonoBehaviour
{
	private static class K
	{
		public const int VOIDVALUEWIDTH   = 5;       // En dizaine de pixel
		public const int HEIGHT          = 80;
		public const int VALUEHEIGHT     = 60;
                
		public const uint FILLCOLORBUTTON = 0xFFFFFBF7u;  // #FFFBF7
		public const uint PENCOLORBUTTON  = 0xFFC0C0C0u;  // #C0C0C0
		public const uint PALETTEBACKGROUNDCOLOR = 0x00FFFBF7u;
		public const uint PALETTELIMITLINECOLOR  = 0x00FFEBCDu;
		public const uint CATHEIGHT       = 80;
		public const uint SCROLLBARCOLOR  = 0x80FFFFFFu;
	}

	// Structure
	public static class su
	{
		public const int String = 1;	// Texte normal
		public const int String2 = 2;   // Texte standard pas modifiable par l'utilisateur en bleu
		public const int Value = 3;     // Texte en blanc dans une boite noire permet de representer une valeur
		public const int Bvalue = 4;    // Valeur de type bool&enne
	}

	// Blocks types
	public static class bt
	{
		public const int unknow = 0;
		public const int starter = 1;


		public const int regular = 2;
		public const int value = 3;
		public const int bvalue = 4;
		public const int If = 5;
		public const int ifelse = 6;
		public const int forever = 7;
		public const int loop = 8;  
	}

	// Mêmes types sous les noms de l'éditeur (iseditor) et du dessin (display)
	public enum BLOCKTYPE { hat = bt.starter, action = bt.regular, valueint = bt.value, valueblock = bt.bvalue, evt = bt.If, statement = bt.ifelse, loop = bt.forever, comment = bt.loop }
	public enum blocktypes { NAME = bt.starter, WHILE = bt.regular, IF = bt.value, SWITCH = bt.bvalue, INPUT = bt.If, INPUTBOX = bt.ifelse, FORFROMTO = bt.forever, FORRANGE = bt.loop }
	public enum BLOCKISYPE { input = su.Value, inputblock = su.Bvalue }
	public enum blockelemtypes { TXT = su.String, VALUELIST = su.String2, OPTIONS = su.Value, BLOCK = su.Bvalue }

	// Identifiants des blocs de base (définitions dans language, _i 10001); VAR et au-delà: les variables
	public const uint BEHAVIOR = 0x6000001, KEYR = 0x6000002, KEYW = 0x6000003;
	public const uint TIMER = 0x7000001, REPEAT = 0x7000002, IF = 0x7000003, WHILE = 0x7000004, WAIT = 0x7000005, XVARS = 0x7000007;
	public const uint PLUS = 0x8000002, MINUS = 0x8000003, MUL = 0x8000004, DIV = 0x8000005, BOOLLT = 0x8000006, BOOLEQ = 0x8000007, BOOLGT = 0x8000008;
	public const uint BOOLAND = 0x8000009, BOOLOR = 0x800000a, BOOLNOT = 0x800000b, GENRANDOMINT = 0x800000c;
	public const uint CONSOLEON = 0xfff0001, CONSOLEOFF = 0xfff0002, PRINT = 0xfff0003, COMMENT = 0xfff0004;
	public const uint VAR = 0x10000000;

	public struct _iSc
	{
		public uint id;
		public string name;
		public uint color;
		public int x, y;
		public uint cx, cy;
		public GameObject obj;
	}

	public struct _iSu
	{
		public int type;					// su.String, su.string, su.Value, su.Bvalue
		public string str;					// pour texte String & String2 & value
		public string options;			// pour value & bvalue
		public string initvalue;		// pour value
		public uint x, y;
		public uint width, height;
		public int editx, edity;
		public uint editcx, editcy;
	}


	// Structures

	public struct _iSi
	{

		public uint id;
		public string name;
		public uint pcolor;
		public uint fcolor;
		public int type;
		public int cat;
		public int before;
		public int beforearea;
		public int after;
		public int after2;
		public int after3;
		public int valueof;
		public int posvalueof;
		public int x, y;
		public List<string> values;
		public List<int> valuesblock;   // -1 ou l'index du block associé
		public int valueoflevel;
		public int enclosedlevel;
		public uint cx, cy;
		public int area2x, area3x;
		public int area2y, area3y;
		public int dontdraw;
		public int preview;
		public int stat;
		public int next;
		public double time;
		public double curtime;
		public List<double> pcvalues;
		public List<int> isnum;
		public List<int> pccvalues;
		public List<int> varindex;
		public int extrastatus;
		public int extradata;
		public GameObject obj;
		public string lastdebuginfos;
	}

	public struct _iPi
	{
		public uint index;
		public int x, y;
		public int cx, cy;
		public int area2y, area3y;
		public List<_iSu> iSus;
	}

	public struct _iUi
	{
		public int id;
		public int type;    // 0: clickable rectangle,  1: generated button clickable
		public int x;
		public int y;
		public uint cx;
		public uint cy;
	}

	public struct _iVi
	{
		public string name;
		public double value;
		public string svalue;
		public int isnum;
	}

	public struct _iS
	{
		public List<_iSi> _iSis;
		public List<_iVi> _iVis;
		public int modified;
		public int runing;
		public int stopped;
		public int pause;
		public int step;
		public double cycletime;
		public uint cycles;
		public int optionlangfixed;
	}

	public bool python;

	public static interpretor INTER;

	public static int curpalette = -1;          // Utilisé entre le dessin et les clicks de la palette pour faire le lien de maniere unifier

	public static List<_iSc> _iScs     = new List<_iSc>();
	public static List<_iSi> iSis   = new List<_iSi>();

	public static int drawruncount = 0;
	public static float globalscale = 1;
	public static Matrix initialmat;
	public static int beforedrawcount;

	public static void iS_parseblockname(string name, ref List<iscratch._iSu> iSus)
	{
		int i=0;
		for(;;)
		{
			int pdeb, pfin;

			pdeb = name.IndexOf('{',i);
			if(pdeb<0)
				break;

			pfin = name.IndexOf('}',pdeb+1);
			if(pfin<0)
				break;

			// string avant pdeb
			if((pdeb-i)>0)
			{
				_iSu is1 = new _iSu();
				is1.type = su.String;
				is1.str = "";
				is1.options = "";
				is1.initvalue = "";
				is1.x=is1.y = 0;
				is1.width=is1.height = 0;
				is1.editx = is1.edity = 0;
				is1.editcx=is1.editcy = 0;
				
				for(;i<pdeb;i++)
					is1.str += name[i].ToString();

				iSus.Add(is1);

				i++;
			}

			pdeb++;

			if(name[pdeb] == 'B')
			{
				_iSu is1 = new _iSu();
				is1.type = su.Bvalue;
				is1.str = "";
				is1.options = "";
				is1.initvalue = "";
				is1.x=is1.y = 0;
				is1.width=is1.height = 0;
				is1.editx = is1.edity = 0;
				is1.editcx=is1.editcy = 0;

				iSus.Add(is1);
			}
			else if(name[pdeb] == 'V')
			{
				_iSu is1 = new _iSu();
				is1.type = su.Value;
				is1.str = "";
				is1.options = "";
				is1.initvalue = "";
				is1.x=is1.y = 0;
				is1.width=is1.height = 0;
				is1.editx = is1.edity = 0;
				is1.editcx=is1.editcy = 0;

				pdeb++;
				if(name[pdeb]=='[')
				{
					pdeb++;
				
					for(;name[pdeb]!=']' && name[pdeb]!='}';pdeb++)
						is1.options += name[pdeb].ToString();

					if(name[pdeb]==']')
						pdeb++;
				}	

				if(name[pdeb]==':')
				{
					pdeb++;
					for(;name[pdeb]!='}';pdeb++)
						is1.initvalue += name[pdeb].ToString();
				}	

				iSus.Add(is1);					
			}
			else if(name[pdeb] == '2')
			{
				// Texte blue
				_iSu is1 = new _iSu();
				is1.type = su.String2;
				is1.str = "";
				is1.options = "";
				is1.initvalue = "";
				is1.x=is1.y = 0;
				is1.width=is1.height = 0;
				is1.editx = is1.edity = 0;
				is1.editcx=is1.editcy = 0;

				pdeb++;
				if(name[pdeb]==':')
				{
					pdeb++;
					for(;name[pdeb]!='}';pdeb++)
						is1.str += name[pdeb].ToString();
				}	

				iSus.Add(is1);	
			}
													
			i = pfin+1;
		}

		if(i<name.Length)
		{
			_iSu is1 = new _iSu();
			is1.type = su.String;
			is1.str = name.Substring(i);
			is1.options = "";
			is1.initvalue = "";
			is1.x=is1.y = 0;
			is1.width=is1.height = 0;
			is1.editx = is1.edity = 0;
			is1.editcx=is1.editcy = 0;

			iSus.Add(is1);
		}
	}

	public static int is_deleteblock(ref _iS iS,int item)
	{
		for(int i = 0;i<iS._iSis.Count;i++)
		{
			_iSi f = iS._iSis[i];

			if(f.after == item)
				f.after = -1;

			if(f.after2 == item)
				f.after2 = -1;

			if(f.after3 == item)
				f.after3 = -1;

			if(f.before== item)
				f.before = -1;

			if(f.valueof == item)
				f.valueof = -1;

			if(f.after > item)
				f.after--;

			if(f.after2 > item)
				f.after2--;

			if(f.after3 > item)
				f.after3--;

			if(f.before > item)
				f.before--;

			if(f.valueof > item)
				f.valueof--;

			for(int j=0;j<f.valuesblock.Count;j++)
			{
				if(f.valuesblock[j]!=-1)
				{
					if(f.valuesblock[j] == item)
					{
						f.valuesblock[j] = -1;
					}
					
					if(f.valuesblock[j] > item)
					{
						f.valuesblock[j]--;
					}
				
				}
			}
			iS._iSis[i] = f;
		}

		iS._iSis.RemoveAt(item);

		return 0;
	}
	private static int iS_parseblockdef(string def)
	{
		int p1,p=0;

		_iSi iSi_blockdef = new _iSi();

		iSis.Clear();

		do
		{
			p1 = def.Substring(p).IndexOf("\r\n");

			int pstop;
			if(p1>=0)
				pstop = p+p1;
			else
				pstop = p + def.Substring(p).Length;


			// Find fields
			uint numfield = 0;
			string stype = "";
			string scat = "";
			string spcolor = "";
			string sfcolor = "";
			string sid = "";

			iSi_blockdef.id = 0;
			iSi_blockdef.name = "";
			iSi_blockdef.pcolor = 0;
			iSi_blockdef.fcolor = 0;
			iSi_blockdef.type = bt.unknow;
			iSi_blockdef.cat = -1;
			iSi_blockdef.before = -1;
			iSi_blockdef.beforearea = 0;
			iSi_blockdef.after = -1;
			iSi_blockdef.after2 = -1;
			iSi_blockdef.after3 = -1;
			iSi_blockdef.valueof = -1;
			iSi_blockdef.posvalueof = -1;
			iSi_blockdef.x = 0;
			iSi_blockdef.y = 0;
			iSi_blockdef.values = new List<string>();
			iSi_blockdef.valuesblock = new List<int>();
			iSi_blockdef.valueoflevel = -1;
			iSi_blockdef.enclosedlevel = -1;
			iSi_blockdef.cx = 0;
			iSi_blockdef.cy = 0;
			iSi_blockdef.area2x = 0;
			iSi_blockdef.area2y = 0;
			iSi_blockdef.area3x = 0;
			iSi_blockdef.area3y = 0;
			iSi_blockdef.dontdraw = 0;
			iSi_blockdef.preview = 0;
			iSi_blockdef.stat = 0;
			iSi_blockdef.next = 0;
			iSi_blockdef.time = 0;
			iSi_blockdef.curtime = 0;
			iSi_blockdef.pcvalues = new List<double>();
			iSi_blockdef.isnum = new List<int>();
			iSi_blockdef.pccvalues = new List<int>();
			iSi_blockdef.varindex = new List<int>();
			iSi_blockdef.obj = null;

			while(p<pstop)
			{
				int pstop2;

				int p2= def.Substring(p).IndexOf('#');

				if(p2>=0)
					pstop2 = p2+p;
				else
					pstop2 = p + def.Substring(p).Length;

				if(pstop2>pstop)
					pstop2 = pstop;

				for(;p<pstop2;p++)
				{
					if(numfield==0)
					{
						// Type
						stype = stype + def[p].ToString();
					}
					else if(numfield==1)
					{
						// Categorie
						scat = scat + def[p].ToString();
					}
					else if(numfield == 2)
					{
						// Id
						sid = sid + def[p].ToString();
					}
					else if(numfield == 3)
					{
						// Titre
						iSi_blockdef.name += def[p].ToString();
					}
					else if(numfield == 4)
					{
						// Pencolor
						spcolor = spcolor + def[p].ToString();
					}
					else if(numfield == 5)
					{
						// Fillcolor
						sfcolor = sfcolor+def[p].ToString();
					}
				}
				p++;
				numfield++;
			}

			if(numfield<6)
			{
				return -4;
			}

			// Type of block
			if(stype=="starter")				iSi_blockdef.type = bt.starter;
			else if(stype=="regular")			iSi_blockdef.type = bt.regular;
			else if(stype=="value")			iSi_blockdef.type = bt.value;
			else if(stype=="bvalue")			iSi_blockdef.type = bt.bvalue;
			else if(stype=="if")				iSi_blockdef.type = bt.If;
			else if(stype=="ifelse")			iSi_blockdef.type = bt.ifelse;
			else if(stype=="forever")			iSi_blockdef.type = bt.forever;
			else if(stype=="loop")				iSi_blockdef.type = bt.loop;
			else
			{
				return -3;
			}

			uint i;

			// Search palette index from name
			int id = 0;
			id = Convert.ToInt32(scat,16);

			int l;

			int n2 = _iScs.Count;
			for(l=0;l<n2;l++)
			{
				if(_iScs[l].id == id)
					break;
			}

			if(l==n2)
			{
				return -5;
			}

			iSi_blockdef.cat = l+1;


			// Pen color
			iSi_blockdef.pcolor = Convert.ToUInt32(spcolor,16);

			// Fill color
			iSi_blockdef.fcolor = Convert.ToUInt32(sfcolor,16);

			// Unique Id of block
			iSi_blockdef.id = Convert.ToUInt32(sid,16);

			iSi_blockdef.lastdebuginfos = "";

			// Verifier si il n'existe pas deja
			int n = iSis.Count;
			for(i=0;i<n;i++)
			{
				if(iSis[(int)i].id == iSi_blockdef.id)
				{
					return -6;
				}
			}

			iSi_blockdef.extradata = 0;
			iSi_blockdef.extrastatus = 0;

			iSis.Add(iSi_blockdef);

			p++;
		} while(p1>=0);

		return 0;
	}

	private static int iS_parsecatsdef(string def)
	{
		int p1,p=0;

		_iScs.Clear();

		do
		{
			p1 = def.Substring(p).IndexOf("\r\n");

			int pstop;
			if(p1>=0)
				pstop = p+p1;
			else
				pstop = p + def.Substring(p).Length;


			// Find fields
			uint numfield = 0;

			string sid = "";
			string scolor = "";


			_iSc categorie = new _iSc();
			categorie.color = 0;
			categorie.id = 0;
			categorie.name = "";
			categorie.x = 0;
			categorie.y = 0;
			categorie.cx = 0;
			categorie.cy = 0;
			categorie.obj = null;

			while(p<pstop)
			{
				int pstop2;

				int p2= def.Substring(p).IndexOf('#');

				if(p2>=0)
					pstop2 = p2+p;
				else
					pstop2 = p + def.Substring(p).Length;

				if(pstop2>pstop)
					pstop2 = pstop;

				for(;p<pstop2;p++)
				{
					if(numfield==0)
					{
						// Name
						categorie.name = categorie.name + def[p].ToString();
					}
					else if(numfield==1)
					{
						// Id
						sid = sid + def[p].ToString();
					}
					else if(numfield == 2)
					{
						// Fillcolor
						scolor = scolor + def[p].ToString();
					}
				}
				p++;
				numfield++;
			}

			if(numfield<3)
			{
				return -4;
			}

			categorie.color = Convert.ToUInt32(scolor,16);
			categorie.id = Convert.ToUInt32(sid,16);

			uint i,n;

			// Verifier si il n'existe pas deja
			n = (uint)_iScs.Count;
			for(i=0;i<n;i++)
			{
				if(_iScs[(int)i].id == categorie.id)
				{
					return -5;
				}
			}

			_iScs.Add(categorie);

			p++;
		} while(p1>=0);

		return 0;
	}

	public static int iS_renderblock(int palette,int handle,int calconly,uint curpos,int xref,int yref,
														int x,int y,int i,ref uint getcx,ref uint getcy,int highligth,int drawshadow,int ghost,
														ref List<_iPi> piPis,ref List<_iSi> iSis,int run,ref List<_iVi> piVis,uint offsetx,uint offsety)
	{
		int grenew = 0;
		int cx0 = x;
		int cy0 = y;

		int curblock = i;

		if(drawshadow!=0 && iSis[curblock].enclosedlevel==-1)
		{
			List<_iSu> sd = new List<_iSu>();
			int a2 = 0, a3 = 0;
			display.drawblock(palette,calconly,
 												iSis[curblock].type, iSis[curblock].name,
 												x+10, y+10,
 												0xC0404040,0xC0404040,
 												0xC0808080,
 												1,
 												ref getcx,ref getcy,
												ref sd,
 												curpos,ref iSis,ref a2,ref a3);
 		}

		uint cx = 0, cy = 0;
		int area2y = 0, area3y = 0;

		List<_iSu> iSus = new List<_iSu>();

		float scale;

		if(run!=0)
			scale = iSis[(int)curpos].stat!=0 ? 10 : 1;
		else
			scale = highligth==curpos ? 5 : 1;

		display.drawblock(palette,calconly,
 											iSis[curblock].type, iSis[curblock].name,
 											x, y,
												ghost!=0||iSis[curblock].preview!=0 ? (uint)0xC0C0C0C0 : iSis[curblock].pcolor,
 											ghost!=0||iSis[curblock].preview!=0 ? (uint)0xC0C0C0C0 : iSis[curblock].fcolor,
 											0xFFFFFF,
 											scale,
 											ref cx,ref cy,
											ref iSus,
											curpos,ref iSis,
											ref area2y, ref area3y);

		if(run!=0 && INTER!=null)
		{
			string infos = INTER.is_getdebuginfo(ref iSis,ref piVis,(int)curpos);
			if(infos.Length>0)
			{	
				if(infos!=iSis[(int)curpos].lastdebuginfos)
				{
					_iSi tic = iSis[(int)curpos];
					tic.lastdebuginfos = infos;
					iSis[(int)curpos] = tic;
				}
				display.displayinfos(x+(int)cx,y,infos);
			}
		}

		_iSi tis = iSis[curblock];
		tis.cx = cx; tis.cy = cy;
		iSis[curblock] = tis;

		if(iSus.Count != iSis[curblock].values.Count)
		{
			grenew = 1;
			iSis[curblock].values.Clear();
			for(i=0;i<iSus.Count;i++)
			{
				iSis[curblock].values.Add(iSus[i].initvalue);
				iSis[curblock].valuesblock.Add(-1);
			}
		}

		getcx = cx;
		getcy = cy;

		if(iSis[curblock].preview==0)
		{
			_iPi rp = new _iPi();
			rp.x = x;
			rp.y = y;
			rp.cx = (int)cx;
			rp.cy = (int)cy;
			rp.index = curpos;
			rp.iSus = iSus;
			rp.area2y = area2y;
			rp.area3y = area3y;

			piPis.Add(rp);
		}

		int nvb = iSis[(int)curpos].valuesblock.Count;
		for(i=0;i<nvb;i++)
		{
			int vbi = iSis[(int)curpos].valuesblock[i];

			if(vbi!=-1)
			{
				uint cx1 = 0, cy1 = 0;

				if(iSis[vbi].dontdraw==0 || iSis[vbi].preview!=0)
				{
					iS_renderblock(palette,
													handle,calconly,
													(uint)vbi,
													xref,yref,
													iSis[vbi].x,
													iSis[vbi].y,
													vbi,
													ref cx1,ref cy1,
													highligth,0,ghost,
													ref piPis,
													ref iSis,run,ref piVis,offsetx,offsety);

					_iSi csi = iSis[vbi];
					csi.x += (int)offsetx;
					csi.y += (int)offsety;
					iSis[vbi] = csi;
				}
			}
		}

		if(iSis[curblock].after!=-1)
		{
			int x0 = cx0;
			int y0 = cy0;

			y0 += (int)iSis[curblock].cy-14;

			uint afternext = (uint)iSis[curblock].after;

			curblock = (int)afternext;

			_iSi rsi = iSis[curblock];
			rsi.x = (int)(x0-xref+offsetx);
			rsi.y = (int)(y0-yref+offsety);
			iSis[curblock] = rsi;

			if(iSis[curblock].dontdraw==0 || iSis[curblock].preview!=0)
			{
				uint cx2=0,cy2=0;
				iS_renderblock(palette,
												handle,calconly,
												afternext,
												xref,yref,
												x0,y0,
												curblock,
												ref cx2,ref cy2,
												highligth,
												drawshadow,
												ghost,
												ref piPis,ref iSis,run,ref piVis,offsetx,offsety);
			}
		}

		curblock = (int)curpos;

		// Gestion du after2

		if(iSis[curblock].after2!=-1)
		{
			int x0 = cx0;
			int y0 = cy0;

			x0 += iSis[curblock].area2x;
			y0 += iSis[curblock].area2y;

			uint afternext = (uint)iSis[curblock].after2;

			int curblock2 = (int)afternext;

			_iSi rsi = iSis[curblock2];
			rsi.x = (int)(x0-xref+offsetx);
			rsi.y = (int)(y0-yref+offsety);
			iSis[curblock2] = rsi;

			if(iSis[curblock2].dontdraw==0 || iSis[curblock2].preview==1)
			{
				uint cx2=0,cy2=0;
				iS_renderblock(palette,
												handle,calconly,
												afternext,
												xref,yref,
												x0,y0,
												curblock2,
												ref cx2,ref cy2,
												highligth,
												drawshadow,
												ghost,
												ref piPis,ref iSis,run,ref piVis,offsetx,offsety);
			}
		}

		if(iSis[curblock].after3!=-1)
		{
			int x0 = cx0;
			int y0 = cy0;

			x0 += iSis[curblock].area3x;
			y0 += iSis[curblock].area3y;

			uint afternext = (uint)iSis[curblock].after3;

			int curblock2 = (int)afternext;

			_iSi rsi = iSis[curblock2];
			rsi.x = (int)(x0-xref+offsetx);
			rsi.y = (int)(y0-yref+offsety);
			iSis[curblock2] = rsi;

			if(iSis[curblock2].dontdraw==0 || iSis[curblock2].preview!=0)
			{
				uint cx2=0,cy2=0;
				iS_renderblock(palette,
												handle,calconly,
												afternext,
												xref,yref,
												x0,y0,
												curblock2,
												ref cx2,ref cy2,
												highligth,
												drawshadow,
												ghost,
												ref piPis,ref iSis,run,ref piVis,offsetx,offsety);
			}
		}

		return grenew;
	}



	public static int iS_render(int handle,
															int calconly,
															_iS s,
															int x,int y, uint cx,uint cy,
															float scale, int drawback,
															ref List<_iPi> iPis,
															int highlight,int run,List<_iVi> piVis,
															ref uint maxx,ref uint maxy,
															uint offsetx,uint offsety)
	
	{
		if(drawruncount++ < 10)
			run = 0;

		int i;
		uint maxcx = 0, maxcy = 0;

		if(calconly==0)
		{
			beforedraw(scale);

			display.setclip(x,y,cx,cy,scale);
		}

		int laberror = 0;

		iPis.Clear();

		if(drawback!=0)
		{
			cx = (uint)((float)cx / (float)scale);
			cy = (uint)((float)cy / (float)scale);
			display.fill(x,y, cx, cy , talsaromain.playermode ? 0x00FFFFFFu : 0xC0FFFFFFu);
		}

		int n = s._iSis.Count;
		for(i=0;i<n;i++)
		{
			if(s._iSis[i].before == -1 && s._iSis[i].valueof == -1)
			{
				uint cx0 = 0,cy0=0;

				if(s._iSis[i].dontdraw==0 || s._iSis[i].preview!=0)
				{
					if(1==iS_renderblock(0,
													handle,calconly,
													(uint)i,x,y,
													s._iSis[i].x+x-(int)((float)offsetx/scale),
													s._iSis[i].y+y-(int)((float)offsety/scale),
													i,ref cx0,ref cy0,
													highlight,0,0,ref iPis,ref s._iSis,run,ref piVis,(uint)((float)offsetx/scale),(uint)((float)offsety/scale)))
						laberror = 1;
				}
			}
		}

		n = iPis.Count;
		for(i=0;i<n;i++)
		{
			_iPi p = iPis[i];
			p.x -= x;
			p.y -= y;
			iPis[i] = p;
		}

		maxx = maxcx;
		maxy = maxcy;

		return laberror;
	}

	private static void beforedraw(float scale)
	{
		beforedrawcount++;
		globalscale = scale;
		#if UNITY_EDITOR
		// 1:1 OK
		#else
 		Matrix m = new Matrix();
		if(beforedrawcount==1)
		{
		 	initialmat = display.ge.Graphics.Transform;
		 	m.Scale(scale,scale);
	 		display.ge.Graphics.Transform = m;
		}
	 	((IGraphics)display.ge.Graphics).ResetClip();
		#endif
	}

	public static void iS_drawverticalscrollbar(int handle,int x,int y,uint cx,uint cy,float scale,
																							uint maxcy,uint offset)
	{
		uint nbombrecy = (uint)((float)cy*(float)cy / (float)maxcy);
		uint posyombre = (uint)((float)offset/(float)maxcy *(float)cy) ;
 		display.fill((int)(x+(float)cx-15),(int)(y+(uint)((float)posyombre/scale)),10,(uint)((float)nbombrecy/scale),K.SCROLLBARCOLOR);
	}

	public static void iS_drawhorizontalscrollbar(int handle,int x,int y,uint cx,uint cy,float scale,
																								uint maxcx,uint offset)
	{
		uint nbombrecx = (uint)((float)cx*(float)cx / (float)maxcx);
		uint posxombre = (uint)((float)offset/(float)maxcx *(float)cx) ;
 		display.fill((int)(x+(uint)((float)posxombre/scale)),(int)(y+(float)cy-15),(uint)((float)nbombrecx/scale),10,K.SCROLLBARCOLOR);
	}

	private static int lastcat = 0;
	private static int lastnvars = 0;

	public static int iS_renderpalette(int handle,int calconly,int cat,
																			ref List<_iSi> iSis,
																			int x, int y, uint cx, uint cy,float scale,
																			ref List<_iPi> iPis,
																			int highlight, int drawback,
																			ref List<_iUi> piUis,
																			ref _iS piS, int forceupdate, ref uint maxcy,
																			int offsetscrollpalettey,
																			int curlang)
	{
		int laberror = 0;
		int i;

		iPis.Clear();

		beforedraw(scale);

		if(drawback!=0)
		{
		 	display.fill(x,
		 											y,
		 											cx,
		 											cy,
		 											K.PALETTEBACKGROUNDCOLOR);


		 	display.line(x+(int)cx,y,
		 											x+(int)cx,y+(int)cy,
		 											K.PALETTELIMITLINECOLOR,1.0f);

		 	if(cat>1)
		 	{
			 	display.fill(x,
			 											y,
			 											cx / 3,
			 											(uint)(cat-1)*K.HEIGHT,
			 											0xFFFFFF);

			 	display.line(x,y+(int)((cat-1)*K.HEIGHT),
			 											x+(int)(cx / 3),y+(int)((cat-1)*K.HEIGHT),
			 											K.PALETTELIMITLINECOLOR,1.0f);

			 	display.line(x+(int)(cx / 3),y+(int)((cat-1)*K.HEIGHT),
			 											x+(int)(cx / 3),y,
			 											K.PALETTELIMITLINECOLOR,1.0f);
			 }

		 	if((cy-cat*K.HEIGHT) > 0)
		 	{
			 	display.fill(x,
			 											y+(int)(cat*K.HEIGHT),
			 											cx / 3,
			 											(uint)(cy-(cat*K.HEIGHT)),
			 											0xFFFFFF);

			 	display.line(x,y+(int)(cat*K.HEIGHT),
			 											x+(int)(cx / 3),y+(int)(cat*K.HEIGHT),
			 											K.PALETTELIMITLINECOLOR,1.0f);

			 	display.line(x+(int)(cx / 3),y+(int)(cat*K.HEIGHT),
			 											x+(int)(cx / 3),y+(int)cy,
			 											K.PALETTELIMITLINECOLOR,1.0f);
			}
		}

		int n = _iScs.Count;
		uint starty = 0;
		uint cx2 = 0, cy2 = 0,curcx,curcy;
		for(i=0;i<n;i++)
		{
			curcx = curcy = 0;
			cx2 = cy2=0;
			int x2 = 0, y2 = 0;
			display.rendercatname(0,
												y+(int)starty,
												_iScs[i].name,
												_iScs[i].color,
												ref x2, ref y2,
												ref cx2, ref cy2,
												ref curcx, ref curcy,
												i+1==cat ? 1 : 0);

			_iSc tc = _iScs[i];
			tc.x = x2;
			tc.y = y2;
			tc.cx = cx2;
			tc.cy = cy2;
			_iScs[i] = tc;

			starty += curcy;
		}

		x += (int)(cx / 3);

		n = iSis.Count;
		int curdy = (int)(-offsetscrollpalettey/scale);
		if(cat==_iScs.Count && _iScs.Count>0 && _iScs[cat-1].id==0x1000)
			y += (int)K.CATHEIGHT+10;	// les variables sous le bouton "+"

		piUis.Clear();
		for(i=0;i<n;i++)
		{
			uint cx1 = 0, cy1 = 0;

			if(cat==-1 || iSis[(int)i].cat == cat)
			{
				List<_iVi> vi = new List<_iVi>();

				if(1==iS_renderblock(1,handle,calconly,
												(uint)i,

 												10+x,10+y+curdy,

 												10+x,10+y+curdy,
 												i,ref cx1,ref cy1,
												highlight,0,0,ref iPis,ref iSis,0,ref vi,0,0))
					laberror = 1;

				// Detection des blocs variables qui dev&enneont muter
				if(iSis[i].id>VAR)
				{
					int x_2dot = (int)(cx - cx / 3);
					display.drawbutton(x+x_2dot*9/10,y+10+curdy,(uint)x_2dot/10,K.CATHEIGHT,"...");

					_iUi ui;
					ui.id = 0x1000+(int)iSis[i].id-(int)VAR;
					ui.type = 1;	// bouton virtuel
					ui.x = x + x_2dot*9/10;
					ui.y = y+10+curdy;
					ui.cx = (uint)(x_2dot/10);
					ui.cy = K.CATHEIGHT;
					piUis.Add(ui);
				}

				y += (int)cy1+10;
			}
		}

		maxcy = (uint)y;

		if(cat==_iScs.Count && _iScs.Count>0 && _iScs[cat-1].id==0x1000)
		{
			int x_2dot = (int)(cx - cx / 3);
			display.drawbutton(x+x_2dot/4,10+curdy,(uint)x_2dot/2,K.CATHEIGHT,"+");

			_iUi ui;
			ui.id = 0x1000;
			ui.type = 1;	// bouton virtuel
			ui.x = x + x_2dot/4;
			ui.y = 10+curdy;
			ui.cx = (uint)x_2dot/2;
			ui.cy = K.CATHEIGHT;
			piUis.Add(ui);
		}

		// Ajout des getvar & setvar
		if(forceupdate !=0 || (cat!=lastcat) || piS._iVis.Count!=lastnvars)
		{
			lastnvars = piS._iVis.Count;

			n = iSis.Count;
			for(i=n;i>0;i--)
			{
				if(iSis[i-1].cat == (uint)_iScs.Count && _iScs[_iScs.Count-1].id == 0x1000)
				{
					// On enleve tous les get/set
					iSis.RemoveAt(i-1);
				}
			}

			lastcat = cat;

			if(cat==(uint)_iScs.Count && _iScs[cat-1].id == 0x1000)
			{
				// Mise a jour des tableaux

				_iSi iSi_blockdef = new _iSi();

				n = piS._iVis.Count;
				for(i=0;i<n;i++)
				{
					iSi_blockdef.name = piS._iVis[i].name;
					iSi_blockdef.pcolor = 0x104080;
					iSi_blockdef.fcolor = 0x1A8CFF;
					iSi_blockdef.type = bt.value;
					iSi_blockdef.cat = cat;
					iSi_blockdef.before = -1;
					iSi_blockdef.valueof = -1;
					iSi_blockdef.posvalueof = -1;
					iSi_blockdef.x = 0;
					iSi_blockdef.y = 0;
					iSi_blockdef.values = new List<string>();
					iSi_blockdef.valuesblock = new List<int>();
					iSi_blockdef.valueoflevel = -1;
					iSi_blockdef.enclosedlevel = -1;
					iSi_blockdef.cx = 0;
					iSi_blockdef.cy = 0 ;
					iSi_blockdef.beforearea = 0;
				 	iSi_blockdef.after = -1;
				 	iSi_blockdef.after2 = -1;
				 	iSi_blockdef.after3 = -1;
					iSi_blockdef.area2x = 0;
					iSi_blockdef.area2y = 0;
				 	iSi_blockdef.area3x = 0;
				 	iSi_blockdef.area3y = 0;
				 	iSi_blockdef.dontdraw = 0;
				 	iSi_blockdef.preview = 0;
				 	iSi_blockdef.stat = 0;
				 	iSi_blockdef.next = 0;
					iSi_blockdef.time = 0;
					iSi_blockdef.curtime = 0;
				 	iSi_blockdef.pcvalues = new List<double>();
				 	iSi_blockdef.isnum = new List<int>();
				 	iSi_blockdef.pccvalues = new List<int>();
				 	iSi_blockdef.varindex = new List<int>();
					iSi_blockdef.obj = null;
				 	iSi_blockdef.extradata = 0;
				 	iSi_blockdef.extrastatus = 0;

					iSi_blockdef.id = (uint)(VAR+i+1);
					iSi_blockdef.lastdebuginfos = "";
					iSis.Add(iSi_blockdef);
				}

				if(n>0)
				{
					iSi_blockdef.name = language.newlang=="fr" ? "Mettre" : "Set";
					iSi_blockdef.name += " {V[";
					for(i=0;i<n;i++)
					{
						if(i>0)
							iSi_blockdef.name += ";";
						iSi_blockdef.name += piS._iVis[i].name;
					}
					iSi_blockdef.name += "]:";
					iSi_blockdef.name += piS._iVis[0].name;
					iSi_blockdef.name += "} ";
					iSi_blockdef.name += language.newlang=="fr" ? "à" : "to";
					iSi_blockdef.name += " {V:0}";

					iSi_blockdef.pcolor = 0x104080;
					iSi_blockdef.fcolor = 0x1A8CFF;
					iSi_blockdef.cat = cat;
					iSi_blockdef.before = -1;
					iSi_blockdef.valueof = -1;
					iSi_blockdef.posvalueof = -1;
					iSi_blockdef.x = 0;
					iSi_blockdef.y = 0;
					iSi_blockdef.values = new List<string>();
					iSi_blockdef.valuesblock = new List<int>();
					iSi_blockdef.valueoflevel = -1;
					iSi_blockdef.enclosedlevel = -1;
					iSi_blockdef.cx = 0;
					iSi_blockdef.cy = 0 ;
					iSi_blockdef.beforearea = 0;
				 	iSi_blockdef.after = -1;
				 	iSi_blockdef.after2 = -1;
				 	iSi_blockdef.after3 = -1;
					iSi_blockdef.area2x = 0;
					iSi_blockdef.area2y = 0;
				 	iSi_blockdef.area3x = 0;
				 	iSi_blockdef.area3y = 0;
				 	iSi_blockdef.dontdraw = 0;
				 	iSi_blockdef.preview = 0;
				 	iSi_blockdef.stat = 0;
				 	iSi_blockdef.next = 0;
					iSi_blockdef.time = 0;
					iSi_blockdef.curtime = 0;
				 	iSi_blockdef.pcvalues = new List<double>();
				 	iSi_blockdef.isnum = new List<int>();
				 	iSi_blockdef.pccvalues = new List<int>();
				 	iSi_blockdef.varindex = new List<int>();
					iSi_blockdef.obj = null;
				 	iSi_blockdef.extradata = 0;
				 	iSi_blockdef.extrastatus = 0;

					iSi_blockdef.id = VAR;
					iSi_blockdef.type = bt.regular;
					iSi_blockdef.lastdebuginfos = "";
					iSis.Add(iSi_blockdef);

					n = piS._iSis.Count;
					for(i=0;i<n;i++)
					{
						if(piS._iSis[i].id == VAR)		// Setvariable
						{
							_iSi si = piS._iSis[i];
							si.name = iSi_blockdef.name;
							piS._iSis[i] = si;

						}
					}

					laberror = 1;
				}
			}
		}

		return laberror;
	}

	public static int init(string cats, string blocks)
	{
		cats += "\r\nVariables"+"#"+"1000"+"#"+"1a8cff";

		int err = iS_parsecatsdef(cats);
		if(err<0)
		{
			Debug.LogError("iScratch: error "+err+" parsing categories definitions");
			return -1;
		}

		err = iS_parseblockdef(blocks);
		if(err<0)
		{
			Debug.LogError("iScratch: error "+err+" parsing blocks definitions");
			return -2;
		}
		return 0;
	}

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}
}
