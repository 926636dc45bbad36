/*
 * Paints a block-programming editor onto the AltSDK2 paint component on the same GameObject: a
 * palette, a program of linked blocks, any block being dragged and the scrollbars. Start
 * subscribes Paint_onPaint to the component's paint event. Paint_onPaint stores the event in the
 * static ge, which every static drawing helper here reads, and then runs draw. draw splices a
 * dragged or moved block into the program as a preview, renders everything through iscratch,
 * restores a deep copy taken beforehand and sizes the scrollbars. drawblock lays out one block and
 * builds its outline in the shared static m_path by feeding relative moves to addpart, which
 * rounds each corner with addcorner. Update keeps invalidating the surface while pleaseinvalidate
 * is positive.
 */
using AltSDK2.Runtime.IGUI;
using AltSDK2.Runtime.Drawing;
using UnityEngine.UI;
using UnityEngine;

using AltSDK2.Runtime.Drawing.Drawing2D;

using UnityEngine.Events;

using UnityEngine.EventSystems;

using System.Collections.Generic;
using System;

/// <summary>
/// MonoBehaviour that expects an AltSDK2DrawingPaint component on its GameObject; almost all of its
/// state is static, so every instance shares one path under construction, one set of addpart
/// cursors and one current paint event.
/// </summary>
public class display : MonoBehaviour
{
	/// <summary>
	/// The paint event of the latest Paint_onPaint call; every helper that draws or measures text
	/// goes through its Graphics, so a paint must have run before any of them is called.
	/// </summary>
	public static PaintEventArgs ge;

	int ucount, pcount;
	public Text debug;
	/// <summary>
	/// Reset to 0 by draw before the main program render, raised inside addpart, then added into
	/// the scroll extents in draw.
	/// </summary>
	public static int __maxx, __maxy;
	/// <summary>
	/// Absolute position of the latest vertex passed to addpart; each later move is an offset from
	/// it, and closefigure draws from here back to FIRSTX/FIRSTY.
	/// </summary>
	private static double LASTX, LASTY;
	private static double FIRSTX, FIRSTY;
	/// <summary>
	/// Counts vertices since the last first-vertex call: values 0 and 1 only collect the first two
	/// segments, and from 2 on each new vertex emits the segment before it.
	/// </summary>
	private static int phase;
	/// <summary>
	/// Sliding window over two consecutive segments meeting at the corner being rounded; the SWITCH
	/// branch of drawblock also writes the line1 values directly as scratch.
	/// </summary>
	private static double line1x1, line1y1, line1x2, line1y2, line2x1, line2y1, line2x2, line2y2;
	/// <summary>
	/// End of what addpart has emitted so far (the end of the last arc, or the sharp vertex when no
	/// arc was added); the next emitted segment starts here rather than at the vertex.
	/// </summary>
	private static PointF P;
	private static int cornum, partcount;
	/// <summary>
	/// Path under construction; drawblock, rendercatname, drawbutton and the slot drawing in
	/// drawblock start a new one, while addpart and closefigure append to whichever path is
	/// current.
	/// </summary>
	private static GraphicsPath m_path;

	iscratch._iS	        iS;
	public static bool	    initialized = false;
	/// <summary>
	/// Repaint request counter: draw adds one whenever a render call returns nonzero or a scroll
	/// offset had to change, and Update spends the requests.
	/// </summary>
	public static int		pleaseinvalidate = 0;
	public interpretor		INTER;
	/// <summary>
	/// Copy of the clip rectangle taken at the start of each draw call.
	/// </summary>
	public static Rectangle screenrect;
	/// <summary>
	/// When true, Paint_onPaint still clears the surface but skips draw entirely.
	/// </summary>
	public static bool		dontdraw;
	/// <summary>
	/// Re-entry guard for Paint_onPaint; a paint raised while one is running is ignored.
	/// </summary>
	static bool				indraw = false;


	/// <summary>
	/// Resolved with GetComponent on every access; Start checks for null so a GameObject without
	/// the component never subscribes or initializes.
	/// </summary>
	AltSDK2DrawingPaint Paint
	{
		get { return gameObject.GetComponent<AltSDK2DrawingPaint>(); }
	}

	/// <summary>
	/// Each frame with requests pending, the surface is invalidated so another paint follows.
	/// </summary>
	private void Update()
	{
		ucount++;

		if (pleaseinvalidate > 0)
		{
			// A request is only consumed once more than 1000 ms have passed since
			// talsaromain.openscratchtime; e.g. at 400 ms with pleaseinvalidate = 2 every frame
			// invalidates and the count stays 2, after 1000 ms it drops by one per frame and stops
			// at 0.
			if (System.Environment.TickCount - talsaromain.openscratchtime > 1000)
				pleaseinvalidate--;
			Paint.Invalidate();
		}
	}

	/// <summary>
	/// Draws txt left-aligned and vertically centred in a box at (x, y) sized to the measured text;
	/// the size is in unscaled units because measurestring divides by globalscale, and
	/// drawstringinrect shifts Near-aligned text 5 to the right.
	/// </summary>
	public static void displayinfos(int x, int y, string txt)
	{
		AltSDK2.Runtime.Drawing.Font font = new AltSDK2.Runtime.Drawing.Font("Arial", 20.0f * iscratch.globalscale);
		AltSDK2.Runtime.Drawing.RectangleF BB = new AltSDK2.Runtime.Drawing.RectangleF();
		AltSDK2.Runtime.Drawing.SizeF bs;
		bs = measurestring(txt, font);
		BB.X = x;
		BB.Y = y;
		BB.Width = bs.Width;
		BB.Height = bs.Height;
		AltSDK2.Runtime.Drawing.StringFormat sf = new AltSDK2.Runtime.Drawing.StringFormat();
		sf.Alignment = AltSDK2.Runtime.Drawing.StringAlignment.Near;
		sf.LineAlignment = AltSDK2.Runtime.Drawing.StringAlignment.Center;
		drawstringinrect(txt, font, AltSDK2.Runtime.Drawing.Color.FromArgb((int)255, (int)0, (int)0, (int)0), BB, sf);
	}
	public static void setclip(int x, int y, uint cx, uint cy, float scale)
	{
		// Only the size is divided by scale, the position is not: x = 10, cx = 300, scale = 1.5
		// gives a clip starting at 10 and 200 wide, with the division truncated by the int cast.
		Rectangle r = new Rectangle(x, y, (int)(cx/scale), (int)(cy/scale));
		((AltSDK2.Runtime.Drawing.IGraphics)ge.Graphics).SetClip(r);
	}

	/// <summary>
	/// Rounds the corner where segment 1 (line1X1,Y1 → line1X2,Y2) meets segment 2 (line2X1,Y1 →
	/// line2X2,Y2); addpart always passes them with segment 1's end equal to segment 2's start. On
	/// success it moves that shared point back to the two tangent points, fills the arc's bounding
	/// square plus start and sweep angles in degrees for AddArc, increments cornum and returns 1.
	/// For exactly parallel or opposite segments it returns 0 with all arc outputs zero and the
	/// segment ends untouched.
	/// </summary>
	static int addcorner(double line1X1, double line1Y1, ref double line1X2, ref double line1Y2, ref double line2X1, ref double line2Y1, double line2X2, double line2Y2, double radius, ref double arcX, ref double arcY, ref double arcWidth, ref double arcHeight, ref double arcStartAngle, ref double arcSweepAngle)
	{
        arcX = 0.0f;
        arcY = 0.0f;
        arcWidth = 0.0f;
        arcHeight = 0.0f;
        arcStartAngle = 0.0f;
        arcSweepAngle = 0.0f;

        // angle between both segments
        double angle1 = Math.Atan2(line1Y1 - line1Y2, line1X1 - line1X2);
        // angle1 points from the corner back along segment 1 and angle2 from the corner forward
        // along segment 2, so a straight continuation gives a difference of π and a reversal gives
        // 0, both rejected below.
        double angle2 = Math.Atan2(line2Y2 - line2Y1, line2X2 - line2X1);
        double diffAngle = angle2 - angle1;

        // check that segments are not parallel or counter-parallel
        if (diffAngle == 0 || Math.Abs(diffAngle) == Math.PI) {
            return 0;
        }

        // distance from corners where arc will start/end
        double dist = radius / Math.Tan(diffAngle / 2);

        // check that the arc fits
        double line1Length = Math.Sqrt(Math.Pow(line1X1 - line1X2, 2) + Math.Pow(line1Y1 - line1Y2, 2));
        double line2Length = Math.Sqrt(Math.Pow(line2X1 - line2X2, 2) + Math.Pow(line2Y1 - line2Y2, 2));

        double adaptedRadius = radius;
        double absoluteDist = Math.Abs(dist);
        // Each tangent point may use at most half of its segment, leaving the other half for the
        // corner at the segment's far end; e.g. were segment 1 only 30 long, |dist| = 20 exceeds
        // 15, dist becomes −15 and adaptedRadius = −15 · tan(−π/4) = 15.
        if (absoluteDist > line1Length / 2 || absoluteDist > line2Length / 2) {
            // it doesn't fit (or just barely)
            // adapt radius to fit space available
            if (dist < 0) {
                dist = -Math.Min(line1Length / 2, line2Length / 2);
            } else {
                dist = Math.Min(line1Length / 2, line2Length / 2);
            }
            adaptedRadius = dist * Math.Tan(diffAngle / 2);
        }

        // line segment end-points 
        double x1 = line1X2 + Math.Abs(dist) * Math.Cos(angle1);
        double y1 = line1Y2 + Math.Abs(dist) * Math.Sin(angle1);
        double x2 = line2X1 + Math.Abs(dist) * Math.Cos(angle2);
        double y2 = line2Y1 + Math.Abs(dist) * Math.Sin(angle2);

        // circle center (could be computed differently)
        double angleBisect = angle1 + diffAngle / 2;
        // Continuing the right-angle case: the tangent points are (80, 0) and (100, 20),
        // angleBisect = 3π/4 and dist2 = 20 / sin(−π/4) ≈ −28.28; since dist < 0 the second branch
        // gives centre (100 − 20, 0 + 20) = (80, 20), 20 away from both tangent points.
        double dist2 = adaptedRadius / Math.Sin(diffAngle / 2);
        double centerX, centerY;

        if (dist > 0) {
            // concave arc - center is inside
            centerX = (float)(line1X2 + dist2 * Math.Cos(angleBisect));
            centerY = (float)(line1Y2 + dist2 * Math.Sin(angleBisect));
        } else {
            // convex arc - center is outside
            centerX = (float)(line1X2 - dist2 * Math.Cos(angleBisect));
            centerY = (float)(line1Y2 - dist2 * Math.Sin(angleBisect));
        }

        // circle rectangle
        // x, y, width, height
        // arc: start and sweep angles (in radians)
        double startAngle = Math.Atan2(y1 - centerY, x1 - centerX);
        double sweepAngle = Math.Atan2(y2 - centerY, x2 - centerX);

        // The sweep is wrapped into [−π, π] so the arc takes the shorter way round; in the example
        // the start is atan2(−20, 0) = −90° and the end atan2(0, 20) = 0°, a +90° sweep.
        sweepAngle = sweepAngle - startAngle;
        if (sweepAngle > Math.PI) {
            sweepAngle = -(2 * Math.PI - sweepAngle);
        } else if (sweepAngle < -Math.PI) {
            sweepAngle = 2 * Math.PI + sweepAngle;
        }

        // The bounding square is centred on the circle; the example yields (60, 0, 40, 40), start
        // −90°, sweep 90°.
        arcX = (double)(centerX - adaptedRadius);
        arcY = (double)(centerY - adaptedRadius);
        arcWidth = (double)(adaptedRadius * 2);
        arcHeight = (double)(adaptedRadius * 2);
        arcStartAngle = (double)(startAngle * 180 / Math.PI);
        arcSweepAngle = (double)(sweepAngle * 180 / Math.PI);
        // Trimming the shared point to the tangent points lets addpart draw segment 1 only up to
        // the arc and start the next segment where the arc ends.
        line1X2 = (double)x1;
        line1Y2 = (double)y1;
        line2X1 = (double)x2;
        line2Y1 = (double)y2;
        cornum++;
        return 1;
	}
	/// <summary>
	/// Appends one vertex of an outline given as relative moves. first != 0 starts a new outline at
	/// absolute (X, Y) and resets the state; every other call treats X, Y as an offset from the
	/// previous vertex. A segment is emitted only once the next vertex is known, because its far
	/// corner is rounded against the next segment: the third call emits the first segment and each
	/// later call the previous one. nocorner != 0 keeps that corner sharp; dontdraw != 0 emits
	/// nothing and only moves P to the vertex.
	/// </summary>
	static void addpart(int first, int dontdraw, int nocorner, double X, double Y)
	{
		partcount++;
		__maxx = Math.Max(__maxx, (int)X);
		__maxy = Math.Max(__maxy, (int)Y);
		if (first != 0)
		{
			FIRSTX = X; FIRSTY = Y;
			LASTX = X; LASTY = Y;
			phase = 0;
			line1x1 = X; line1y1 = Y;
			return;
		}
		// From here on X, Y are absolute: the offset is added to the previous vertex.
		X += LASTX; Y += LASTY;
		LASTX = X; LASTY = Y;
		if (phase == 0)
		{
			line1x2 = X; line1y2 = Y;
			line2x1 = X; line2y1 = Y;
			phase++;
		}
		else
		if (phase == 1)
		{
			line2x2 = X; line2y2 = Y;
			phase++;
		}
		else
		{
			// Slide the window: the new first segment runs from P, the end of what was emitted
			// last, to the old second segment's end, which becomes the corner rounded against the
			// new move.
			line1x1 = P.X; line1y1 = P.Y;
			line1x2 = line2x2; line1y2 = line2y2;
			line2x1 = line2x2; line2y1 = line2y2;
			line2x2 = X; line2y2 = Y;
		}
		if (phase >= 2)
		{
			if (dontdraw != 0)
			{
				// The skipped segment is not drawn, and P jumps to its sharp end so the next
				// emitted segment starts there; drawblock's NAME shape uses this for the stretch
				// it replaces with its own arc.
				P.X = (float)line1x2; P.Y = (float)line1y2;
			}
			else
			{
				var arcX = 0.0;
				var arcY = 0.0;
				var arcWidth = 0.0;
				var arcHeight = 0.0;
				var arcStartAngle = 0.0;
				var arcSweepAngle = 0.0;
				// Radius 20 is requested for every rounded corner; addcorner shrinks it when a
				// segment is shorter than 40, so the arc fits in half of it.
				var drawcorner = nocorner != 0 ? 0 : addcorner(line1x1, line1y1, ref line1x2, ref line1y2, ref line2x1, ref line2y1, line2x2, line2y2, 20, ref arcX, ref arcY, ref arcWidth, ref arcHeight, ref arcStartAngle, ref arcSweepAngle);

				m_path.AddLine((float)line1x1, (float)line1y1, (float)line1x2, (float)line1y2);
				if (drawcorner != 0)
				{
					m_path.AddArc((float)arcX, (float)arcY, (float)arcWidth, (float)arcHeight, (float)arcStartAngle, (float)arcSweepAngle);
				}
				// The arc's end when a corner was added, otherwise the sharp vertex; the next
				// segment starts from it.
				P = m_path.GetLastPoint();
			}
			phase++;
		}
	}


	/// <summary>
	/// Draws txt into BB with the given alignment. Near-aligned text gets a 5-unit left margin.
	/// When globalscale is not 1, the current transform is swapped for iscratch.initialmat and BB
	/// is first mapped through the old transform, so the text is drawn under initialmat at the
	/// place BB had under the current transform; the old transform is put back afterwards.
	/// </summary>
	static void drawstringinrect(string txt, AltSDK2.Runtime.Drawing.Font font, AltSDK2.Runtime.Drawing.Color color, AltSDK2.Runtime.Drawing.RectangleF BB, AltSDK2.Runtime.Drawing.StringFormat sf)
	{
		if (sf.Alignment == AltSDK2.Runtime.Drawing.StringAlignment.Near)
			BB.X += 5;
		AltSDK2.Runtime.Drawing.Drawing2D.Matrix oldmat = new AltSDK2.Runtime.Drawing.Drawing2D.Matrix();
		if (iscratch.globalscale != 1)
		{
			oldmat = ge.Graphics.Transform;
			ge.Graphics.Transform = iscratch.initialmat;
			oldmat.Transform(ref BB);
		}

		// Any exception from DrawString is caught and dropped, so the transform below is still
		// restored.
		try
		{
            ge.Graphics.DrawString(txt, font, color, BB, sf);
        }
		catch(Exception e)
		{

		}

		if (iscratch.globalscale != 1)
		{
			ge.Graphics.Transform = oldmat;
		}
	}

	/// <summary>
	/// Fills m_path first, then appends the straight edge from the last addpart vertex back to the
	/// first one and strokes the whole path; both colours go straight to Color.FromArgb(int)
	/// without colexplode.
	/// </summary>
	static void closefigure(bool fill, bool draw, uint fillcolor, uint drawcolor)
	{
		if (fill)
		{
			m_path.FillMode = AltSDK2.Runtime.Drawing.Drawing2D.FillMode.Winding;
			ge.Graphics.FillPath(AltSDK2.Runtime.Drawing.Color.FromArgb((int)fillcolor), m_path);
		}
		if (draw)
		{
			m_path.AddLine((float)LASTX, (float)LASTY, (float)FIRSTX, (float)FIRSTY);
			ge.Graphics.DrawPath(AltSDK2.Runtime.Drawing.Color.FromArgb((int)drawcolor), m_path);
		}
	}

	/// <summary>
	/// Splits col from low to high: bits 0–7 go to r, 8–15 to g, 16–23 to b, 24–31 to a. Callers
	/// pass their locals as (red, green, blue, alpha), so their red gets the top byte, green the
	/// low byte, blue bits 8–15 and alpha bits 16–23, and they hand them back to FromArgb(a, r, g,
	/// b) in the same order; e.g. 0x80112233 gives alpha 0x80, red 0x33, green 0x22, blue 0x11 in
	/// the colour.
	/// </summary>
	static void colexplode(uint col, ref byte a, ref byte r, ref byte g, ref byte b)
	{
		r = (byte)col;
		g = (byte)(col >> 8);
		b = (byte)(col >> 16);
		a = (byte)(col >> 24);
	}

	/// <summary>
	/// Returns how many levels of nested value blocks hang below item pos through valuesblock,
	/// where −1 marks an empty slot: 0 when every slot is empty, 1 when a filled slot holds a block
	/// whose own slots are all empty, and so on, taking the deepest slot.
	/// </summary>
	static uint computemaxdeepvalue(uint pos, ref List<iscratch._iSi> iSis)
	{
		uint	max,j,count;
		max = 0;
		for (j = 0, count = (uint)iSis[(int)pos].valuesblock.Count; j < count; j++)
		{
			var val = iSis[(int)pos].valuesblock[(int)j];
			uint valmax;
			if (val != -1)
			{
				valmax = (uint)(computemaxdeepvalue((uint)val, ref iSis) + 1);
				max = Math.Max(max, valmax);
			}
		}
		return (max);
	}

	/// <summary>
	/// Sums cy − 18 over the chain that starts at pos and follows after until −1; e.g. two chained
	/// blocks with cy 98 and 115 give 80 + 97 = 177.
	/// </summary>
	static uint computeheight(uint pos, List<iscratch._iSi> iSis)
	{
		uint	calculheight = 0;
		for (var i = (int)pos; i != -1; i = iSis[i].after)
		{
			calculheight += (uint)(iSis[i].cy - 18);
		}
		return (calculheight);
	}

	/// <summary>
	/// Lays out one block at (x1, y1) and paints it unless calconly is nonzero. name is parsed into
	/// elements, which are measured; an outline chosen by type is built in m_path; then the
	/// elements are placed left to right. Results come back by ref: getcx/getcy are the block size,
	/// getiSu the elements with widths and positions, and getarea2y/getarea3y the absolute top of
	/// the inner areas for the types that have them. With palette == 0 it also writes inner-area
	/// offsets and child positions into iSis. curpos must index iSis.
	/// </summary>
	public static void drawblock(int palette,int calconly, int type, string name, int x1, int y1, uint pencolor, uint fillcolor, uint textcolor, float lineweight, ref uint getcx, ref uint getcy, ref List<iscratch._iSu> getiSu, uint curpos, ref List<iscratch._iSi> iSis, ref int getarea2y, ref int getarea3y)
	{
		int		i;
		uint	maxvalues;
		
		maxvalues = 0;
		var iSu = new List<iscratch._iSu>();
		var font = new AltSDK2.Runtime.Drawing.Font("Arial", 32 * iscratch.globalscale);
		// The elements are parsed afresh on every call, so widths and positions are recomputed
		// each time.
		iscratch.iS_parseblockname(name, ref iSu);
		int		count = iSu.Count;
		uint	txtlen = 0;
		int		xarrow = 0;
		int		yarrow = 0;

		for (i = 0; i < count; i++)
		{
			// First pass: give each element a width and sum them in txtlen, which sets the block
			// width cx = txtlen + 20.
			if (iSu[i].type == (int)iscratch.blockelemtypes.TXT)
			{
				var sz = measurestring(iSu[i].str, font);
				var s = iSu[i];
				s.width = (uint)sz.Width;
				iSu[i] = s;
				txtlen += iSu[i].width;
			}
			else if (iSu[i].type == (int)iscratch.blockelemtypes.BLOCK)
			{
				var s = iSu[i];
				// An empty value slot is 70 by 50; a filled one widens by however much the nested
				// block's cx exceeds 70, so a nested block 150 wide makes the slot 150.
				s.width = 70;
				s.height = 50;
				iSu[i] = s;

				// values.Count guards the index but valuesblock is read with it, so valuesblock
				// must be at least as long as values.
				if (i < iSis[(int)curpos].values.Count)
				{
					var val = iSis[(int)curpos].valuesblock[i];
					if (val != -1)
					{
						var s2 = iSu[i];
						s2.width += iSis[val].cx - 70;
						iSu[i] = s2;
						// maxvalues adds height: the first filled slot adds 10 and every filled
						// slot adds 10 per nesting level below its child, so one child of depth 0
						// gives 10 and a second child of depth 2 raises it to 30.
						if (maxvalues == 0)
							maxvalues += 10;
						maxvalues += computemaxdeepvalue((uint)val, ref iSis) * 10;
					}
				}
				txtlen += iSu[i].width;
			}
            else
            {
                if (iSu[i].type == (int)iscratch.blockelemtypes.OPTIONS)
                {
                    var s = iSu[i];
                    s.width = 70;
                    s.height = 50;
                    iSu[i] = s;

                    if (i < iSis[(int)curpos].values.Count)
                    {
                        var val = iSis[(int)curpos].valuesblock[i];
                        if (val != -1)
                        {
                            var s2 = iSu[i];
                            // An options slot holding a nested block widens by the child's cx
                            // minus 30 instead of 70.
                            s2.width += iSis[val].cx - 30;
                            iSu[i] = s2;
                            if (maxvalues == 0)
                                maxvalues += 10;
                            maxvalues += computemaxdeepvalue((uint)val, ref iSis) * 10;
                        }
                        else if (iSu[i].options.Length > 0)
                        {
                            // A slot holding a literal value widens by the measured width of that
                            // value's text.
                            var w = (uint)measurestring(iSis[(int)curpos].values[i], font).Width;
                            var s2 = iSu[i];
                            s2.width = s2.width + w;
                            iSu[i] = s2;
                        }
                        else
                        {
                            var w = (uint)measurestring(iSis[(int)curpos].values[i], font).Width;
                            var s2 = iSu[i];
                            s2.width = s2.width + w;
                            iSu[i] = s2;
                        }
                    }
                }
                // Every element that is neither TXT nor BLOCK, VALUELIST included, adds its
                // current width here.
                txtlen += iSu[i].width;
            }
        }

        byte red, green, blue, alpha;
        red = green = blue = alpha = 0;
        colexplode(textcolor, ref red, ref green, ref blue, ref alpha);
        // A zero top byte would be fully transparent, so it is forced to 255 and such colours are
        // drawn opaque; the pen and fill colours below get the same treatment.
        if (red == 0)
            red = 255;
        byte fred, fgreen, fblue, falpha;
        fred = fgreen = fblue = falpha = 0;
        colexplode(pencolor, ref fred, ref fgreen, ref fblue, ref falpha);
        if (fred == 0)
            fred = 255;
        byte tred, tgreen, tblue, talpha;
        tred = tgreen = tblue = talpha = 0;
        colexplode(fillcolor, ref tred, ref tgreen, ref tblue, ref talpha);
        if (tred == 0)
            tred = 255;
        var pen = new AltSDK2.Runtime.Drawing.Pen(AltSDK2.Runtime.Drawing.Color.FromArgb(fred, fgreen, fblue, falpha), lineweight);
        // Fresh path for this block; addpart and the SWITCH branch append to it.
        m_path = new GraphicsPath();
        var brush_ = AltSDK2.Runtime.Drawing.Brushes.GetSolidBrush(AltSDK2.Runtime.Drawing.Color.FromArgb(tred, tgreen, tblue, talpha));
        // __p.Y is set by each type branch to the top of the text row; TXT elements are drawn from
        // it.
        var __p = new PointF(0, 0);

        {
            // E.g. text 100 wide plus one empty value slot of 70 gives txtlen 170 and cx 190.
            var cx = (int)txtlen + 20;

            getcx = (uint)cx;
            var cy = 80 + maxvalues;

            // IF is a plain rounded rectangle 10 narrower and 20 shorter than the default, while
            // getcy still reports cy + 20. The outline starts halfway down the left edge so all
            // four corners get rounded; the two final −Y/2 moves return to that start and then
            // step up once more, which makes the segment into the start get emitted, with no arc
            // there because it lies in line with the next one.
            if (type == (int)iscratch.blocktypes.IF)
            {
                cx -= 10;
                getcx = (uint)cx;
                cy = 60 + maxvalues;
                getcy = cy + 20;

                double X = cx, Y = cy;
                addpart(1, 0, 0, x1, y1 + Y / 2);
                addpart(0, 0, 0, 0, -Y / 2);
                addpart(0, 0, 0, X, 0);
                addpart(0, 0, 0, 0, Y);
                addpart(0, 0, 0, -X, 0);
                addpart(0, 0, 0, 0, -Y / 2);
                addpart(0, 0, 0, 0, -Y / 2);
                __p.Y = y1;
            }

            // SWITCH is built straight into m_path without addpart and without rounding, as a
            // six-sided shape with pointed ends: from the middle of the left side up to (x1 +
            // cy/2, y1), across cx − cy, down and back in two cy/2 diagonals, back across and up.
            // Its total width is cy/2 + (cx − cy) + cy/2 = cx; e.g. cx = 220 and cy = 60 give a
            // 160-long top edge. cy / 2 is integer division since cy is unsigned.
            if (type == (int)iscratch.blocktypes.SWITCH)
            {
                cx += 30;
                getcx = (uint)cx;
                cy = 60 + maxvalues;
                getcy = cy + 20;

                line1x1 = (double)x1; line1y1 = y1 + (double)cy / 2; line1x2 = (double)x1 + (double)cy / 2; line1y2 = (double)y1;
                m_path.AddLine((float)line1x1, (float)line1y1, (float)line1x2, (float)line1y2);
                __p = m_path.GetLastPoint();


                line1x1 = (double)__p.X; line1y1 = (double)__p.Y; line1x2 = (double)line1x1 + (double)cx - cy; line1y2 = (double)line1y1;
                m_path.AddLine((float)line1x1, (float)line1y1, (float)line1x2, (float)line1y2);
                __p = m_path.GetLastPoint();

                line1x1 = (double)__p.X; line1y1 = (double)__p.Y; line1x2 = (double)line1x1 + cy / 2; line1y2 = (double)line1y1 + cy / 2;
                m_path.AddLine((float)line1x1, (float)line1y1, (float)line1x2, (float)line1y2);
                __p = m_path.GetLastPoint();

                line1x1 = (double)__p.X; line1y1 = (double)__p.Y; line1x2 = (double)line1x1 - cy / 2; line1y2 = (double)line1y1 + cy / 2;
                m_path.AddLine((float)line1x1, (float)line1y1, (float)line1x2, (float)line1y2);
                __p = m_path.GetLastPoint();

                line1x1 = (double)__p.X; line1y1 = (double)__p.Y; line1x2 = (double)line1x1 - ((double)cx - (double)cy); line1y2 = (double)line1y1;
                m_path.AddLine((float)line1x1, (float)line1y1, (float)line1x2, (float)line1y2);
                __p = m_path.GetLastPoint();

                line1x1 = (double)__p.X; line1y1 = (double)__p.Y; line1x2 = (double)line1x1 - cy / 2; line1y2 = (double)line1y1 - cy / 2;
                m_path.AddLine((float)line1x1, (float)line1y1, (float)line1x2, (float)line1y2);
                __p = m_path.GetLastPoint();

                // Elements start 20 further right for SWITCH.
                x1 += 20;
                __p.Y = y1;
            }

            // WHILE and the C-shaped types below cut a 15-deep notch into the top edge between 60
            // and 125 from the left and carry a matching tab protruding from the bottom edge; the
            // bar runs to x1 + X + 60 and getcx reports cx + 65.
            if (type == (int)iscratch.blocktypes.WHILE)
            {
                getcy = cy + 15;
                getcx = (uint)(cx + 35 + 30);
                double X = cx, Y = cy;
                addpart(1, 0, 0, x1, y1 + Y / 2);
                addpart(0, 0, 0, 0, -Y / 2);
                addpart(0, 0, 0, 60, 0);
                addpart(0, 0, 0, 15, 15);
                addpart(0, 0, 0, 35, 0);
                addpart(0, 0, 0, 15, -15);
                addpart(0, 0, 0, X - 35 - 30, 0);
                addpart(0, 0, 0, 0, Y);
                addpart(0, 0, 0, -(X - 35 - 30), 0);
                addpart(0, 0, 0, -15, 15);
                addpart(0, 0, 0, -35, 0);
                addpart(0, 0, 0, -15, -15);
                addpart(0, 0, 0, -60, 0);
                addpart(0, 0, 0, 0, -Y / 2);
                __p.Y = y1;
            }

            // INPUT is a C shape: a top bar of height Y, an inner arm whose left side sits 30
            // right of x1 (the 30 stored in area2x), an open area as tall as the chained blocks
            // there or 50 when empty, and a bottom bar of height Y. getcy = 2·cy + 15 + that
            // height; e.g. cy = 80 with an empty area gives 160 + 15 + 50 = 225. area2y is stored
            // relative to y1.
            if (type == (int)iscratch.blocktypes.INPUT)
            {
                getcx = (uint)(cx + 35 + 30);
                if (palette == 0)
                {
                    var item = iSis[(int)curpos];
                    item.area2y = (int)cy;
                    iSis[(int)curpos] = item;
                }
                var arg2h = 0u;
                if (iSis[(int)curpos].after2 != -1)
                {
                    if (palette == 0)
                    {
                        var item = iSis[(int)curpos];
                        item.area2x = 30;
                        iSis[(int)curpos] = item;
                    }
                    arg2h = computeheight((uint)iSis[(int)curpos].after2, iSis);
                    getcy = cy * 2 + 15 + arg2h;
                }
                else
                {
                    getcy = cy * 2 + 15 + 50;
                }

                double X = cx, Y = cy;
                addpart(1, 0, 0, x1, y1 + Y / 2);
                addpart(0, 0, 0, 0, -Y / 2);
                addpart(0, 0, 0, 60, 0);
                addpart(0, 0, 0, 15, 15);
                addpart(0, 0, 0, 35, 0);
                addpart(0, 0, 0, 15, -15);
                addpart(0, 0, 0, X - 35 - 30, 0);
                addpart(0, 0, 0, 0, Y);
                addpart(0, 0, 0, -(X - 35 - 30 - 30), 0);
                addpart(0, 0, 0, -15, 15);
                addpart(0, 0, 0, -35, 0);
                addpart(0, 0, 0, -15, -15);
                addpart(0, 0, 0, -60, 0);
                // Absolute y of the inner area's top, which is the bottom of the top bar.
                getarea2y = (int)Y + y1;
                if (iSis[(int)curpos].after2 == -1)
                {
                    addpart(0, 0, 0, 0, 50);
                }
                else
                {
                    addpart(0, 0, 0, 0, arg2h);
                }

                addpart(0, 0, 0, 60, 0);
                addpart(0, 0, 0, 15, 15);
                addpart(0, 0, 0, 35, 0);
                addpart(0, 0, 0, 15, -15);
                addpart(0, 0, 0, X - 35 - 30 - 30, 0);
                addpart(0, 0, 0, 0, Y);
                addpart(0, 0, 0, -(X - 35 - 30), 0);
                addpart(0, 0, 0, -15, 15);
                addpart(0, 0, 0, -35, 0);
                addpart(0, 0, 0, -15, -15);
                addpart(0, 0, 0, -60, 0);
                addpart(0, 0, 0, 0, -Y / 2);
                __p.Y = y1;
            }

            // Same C shape as INPUT; the two loop types differ only in the bottom edge, where
            // FORFROMTO returns left in one straight run of X + 60 with no tab and FORRANGE keeps
            // the tab.
            if (type == (int)iscratch.blocktypes.FORFROMTO || type == (int)iscratch.blocktypes.FORRANGE)
            {
                getcx = (uint)(cx + 35 + 30);
                if (palette == 0)
                {
                    var item = iSis[(int)curpos];
                    item.area2y = (int)cy;
                    iSis[(int)curpos] = item;
                }
                var arg2h = 0;
                if (iSis[(int)curpos].after2 != -1)
                {
                    if (palette == 0)
                    {
                        var item = iSis[(int)curpos];
                        item.area2x = 30;
                        iSis[(int)curpos] = item;
                    }
                    arg2h = (int)computeheight((uint)iSis[(int)curpos].after2, iSis);
                    getcy = cy * 2 + 15 + (uint)arg2h;
                }
                else
                {
                    // An empty inner area counts as 50 high, both for getcy and for the outline's
                    // inner drop.
                    arg2h = 50;
                    getcy = cy * 2 + 15 + 50;
                }

                double X = cx, Y = cy;
                addpart(1, 0, 0, x1, y1 + Y / 2);
                addpart(0, 0, 0, 0, -Y / 2);
                addpart(0, 0, 0, 60, 0);
                addpart(0, 0, 0, 15, 15);
                addpart(0, 0, 0, 35, 0);
                addpart(0, 0, 0, 15, -15);
                addpart(0, 0, 0, X - 35 - 30, 0);
                addpart(0, 0, 0, 0, Y);
                addpart(0, 0, 0, -(X - 35 - 30 - 30), 0);
                addpart(0, 0, 0, -15, 15);
                addpart(0, 0, 0, -35, 0);
                addpart(0, 0, 0, -15, -15);
                addpart(0, 0, 0, -60, 0);
                // VALUELIST elements are later placed here: at the bottom of the inner area, 12
                // left of x1 + X.
                yarrow = (int)(Y + y1 + arg2h);
                xarrow = (int)(x1 + X - 12);
                getarea2y = (int)Y + y1;
                addpart(0, 0, 0, 0, (int)arg2h);
                addpart(0, 0, 0, 60, 0);
                addpart(0, 0, 0, 15, 15);
                addpart(0, 0, 0, 35, 0);
                addpart(0, 0, 0, 15, -15);
                addpart(0, 0, 0, X - 35 - 30 - 30, 0);
                addpart(0, 0, 0, 0, Y);
                if (type == (int)iscratch.blocktypes.FORFROMTO)
                {
                    addpart(0, 0, 0, -X - 60, 0);
                    addpart(0, 0, 0, 0, -Y / 2);
                }
                else
                {
                    addpart(0, 0, 0, -(X - 35 - 30), 0);
                    addpart(0, 0, 0, -15, 15);
                    addpart(0, 0, 0, -35, 0);
                    addpart(0, 0, 0, -15, -15);
                    addpart(0, 0, 0, -60, 0);
                    addpart(0, 0, 0, 0, -Y / 2);
                }
                __p.Y = y1;
            }

            // Three bars with two inner areas between them, each sized like INPUT's single area;
            // getcy = 3·cy + 15 + arg2h + arg3h, e.g. 240 + 15 + 50 + 50 = 355 for cy = 80 with
            // both areas empty. area3y is stored relative to y1 as 2·cy + arg2h, while getarea3y
            // is the same point in absolute terms.
            if (type == (int)iscratch.blocktypes.INPUTBOX)
            {
                getcx = (uint)(cx + 35 + 30);

                if (palette == 0)
                {
                    var item = iSis[(int)curpos];
                    item.area2y = (int)cy;
                    iSis[(int)curpos] = item;
                }
                uint arg2h = 0, arg3h = 0;
                if (iSis[(int)curpos].after2 != -1)
                {
                    if (palette == 0)
                    {
                        var item = iSis[(int)curpos];
                        item.area2x = 30;
                        iSis[(int)curpos] = item;
                    }
                    arg2h = computeheight((uint)iSis[(int)curpos].after2, iSis);
                }
                else
                {
                    arg2h = 50;
                }
                if (palette == 0)
                {
                    var item = iSis[(int)curpos];
                    item.area3y = 2 * (int)cy + (int)arg2h;
                    iSis[(int)curpos] = item;
                }
                if (iSis[(int)curpos].after3 != -1)
                {
                    if (palette == 0)
                    {
                        var item = iSis[(int)curpos];
                        item.area3x = 30;
                        iSis[(int)curpos] = item;
                    }
                    arg3h = computeheight((uint)iSis[(int)curpos].after3, iSis);
                }
                else
                {
                    arg3h = 50;
                }
                getcy = cy * 3 + 15 + arg2h + arg3h;

                double X = cx, Y = cy;
                addpart(1, 0, 0, x1, y1 + Y / 2);
                addpart(0, 0, 0, 0, -Y / 2);
                addpart(0, 0, 0, 60, 0);
                addpart(0, 0, 0, 15, 15);
                addpart(0, 0, 0, 35, 0);
                addpart(0, 0, 0, 15, -15);
                addpart(0, 0, 0, X - 35 - 30, 0);
                addpart(0, 0, 0, 0, Y);
                addpart(0, 0, 0, -(X - 35 - 30 - 30), 0);
                addpart(0, 0, 0, -15, 15);
                addpart(0, 0, 0, -35, 0);
                addpart(0, 0, 0, -15, -15);
                addpart(0, 0, 0, -60, 0);
                getarea2y = (int)Y + y1;
                addpart(0, 0, 0, 0, (int)arg2h);
                addpart(0, 0, 0, 60, 0);
                addpart(0, 0, 0, 15, 15);
                addpart(0, 0, 0, 35, 0);
                addpart(0, 0, 0, 15, -15);
                addpart(0, 0, 0, X - 35 - 30 - 30, 0);
                addpart(0, 0, 0, 0, Y);
                addpart(0, 0, 0, -(X - 35 - 30 - 30), 0);
                addpart(0, 0, 0, -15, 15);
                addpart(0, 0, 0, -35, 0);
                addpart(0, 0, 0, -15, -15);
                // Here VALUELIST elements sit at x1 itself, at the bottom of the first inner area.
                yarrow = (int)(Y + y1 + arg2h);
                xarrow = x1;
                getarea3y = (int)(Y * 2 + y1 + arg2h);
                addpart(0, 0, 0, -60, 0);
                addpart(0, 0, 0, 0, (int)arg3h);
                addpart(0, 0, 0, 60, 0);
                addpart(0, 0, 0, 15, 15);
                addpart(0, 0, 0, 35, 0);
                addpart(0, 0, 0, 15, -15);
                addpart(0, 0, 0, X - 35 - 30 - 30, 0);
                addpart(0, 0, 0, 0, Y);
                addpart(0, 0, 0, -(X - 35 - 30), 0);
                addpart(0, 0, 0, -15, 15);
                addpart(0, 0, 0, -35, 0);
                addpart(0, 0, 0, -15, -15);
                addpart(0, 0, 0, -60, 0);
                addpart(0, 0, 0, 0, -Y / 2);
                __p.Y = y1;
            }

            // NAME starts its body 40 lower, at y1 + 40, and getcy adds that 40. The first 180 of
            // the top edge is replaced by an arc of the 180 × 120 ellipse bounded at (x1, y1),
            // from 200° sweeping 140°. The 180 move uses nocorner so the top-left corner stays
            // sharp, and the next move uses dontdraw so the straight 180 stretch is not drawn and
            // the following segment starts at its far end.
            if (type == (int)iscratch.blocktypes.NAME)
            {
                getcy = cy + 15 + 40;
                var X = (float)cx;
                var Y = (float)cy;
                addpart(1, 0, 0, x1, y1 + 40 + Y / 2); // 1
                addpart(0, 0, 0, 0, -Y / 2);           // 2
                addpart(0, 0, 1, 180, 0);
                AltSDK2.Runtime.Drawing.RectangleF BB = new AltSDK2.Runtime.Drawing.RectangleF();
                BB.X = x1;
                BB.Y = y1;
                BB.Width = 180;
                BB.Height = 120;
                m_path.AddArc(BB, 200, 140); // 3
                addpart(0, 1, 0, X - 180, 0);              // 4
                addpart(0, 0, 0, 0, Y);              // 5
                addpart(0, 0, 0, -(X - 35 - 30 - 60), 0);  // 6
                addpart(0, 0, 0, -15, 15);           // 7
                addpart(0, 0, 0, -35, 0);		    // 8
                addpart(0, 0, 0, -15, -15);		    // 9
                addpart(0, 0, 0, -60, 0);		    // 10
                addpart(0, 0, 0, 0, -Y / 2);           // 11
                __p.Y = y1 + 40;
            }

            // CloseFigure joins the last emitted point back to the outline's start; filling and
            // stroking are further held back until more than 1000 ms after
            // talsaromain.openscratchtime, while layout and write-backs still happen.
            if (calconly == 0)
            {
                m_path.CloseFigure();
                m_path.FillMode = AltSDK2.Runtime.Drawing.Drawing2D.FillMode.Winding;
                if (System.Environment.TickCount - talsaromain.openscratchtime > 1000)
                {
                    ge.Graphics.FillPath(brush_, m_path);
                    ge.Graphics.DrawPath(pen, m_path);
                }
            }

            var sf = new AltSDK2.Runtime.Drawing.StringFormat();
            sf.Alignment = AltSDK2.Runtime.Drawing.StringAlignment.Center;
            sf.LineAlignment = AltSDK2.Runtime.Drawing.StringAlignment.Center;
            var brush = AltSDK2.Runtime.Drawing.Brushes.GetSolidBrush(AltSDK2.Runtime.Drawing.Color.FromArgb(red, green, blue, alpha));

            // These types move their text row 7 further down.
            if (type == (int)iscratch.blocktypes.WHILE ||
                type == (int)iscratch.blocktypes.INPUT ||
                type == (int)iscratch.blocktypes.INPUTBOX ||
                type == (int)iscratch.blocktypes.FORRANGE)
            {
                __p.Y += (7);
            }

            // Second pass: place each element left to right, advancing x1 by its width.
            for (i = 0; i < count; i++)
            {
                if (iSu[i].type == (int)iscratch.blockelemtypes.BLOCK)
                {
                    var bx = iSu[i].width;
                    // An empty value slot is drawn as a hexagon scaled from the slot width: cyv ≈
                    // 0.357·width is the depth of each pointed end and cx2 ≈ 0.2857·width the flat
                    // top; for width 70 the casts give cyv = 24 and cx2 = 19, a 67 × 50 shape
                    // starting 10 right of x1.
                    var cyv = (uint)((float)bx * 0.357);
                    var cx2 = (uint)((float)bx * 0.2857);
                    var cy2 = iSu[i].height;

                    var s = iSu[i];
                    s.x = (uint)(x1 + 10 + cx2 / 2 + cyv);
                    s.y = (uint)(y1 + 10 + cy2 / 2);
                    iSu[i] = s;

                    var rx = (int)(x1 + 5);
                    var ry = (int)(y1);
                    if (type == (int)iscratch.blocktypes.SWITCH)
                        ry -= 5;
                    if (type == (int)iscratch.blocktypes.IF)
                        ry += 5;
                    if (type == (int)iscratch.blocktypes.WHILE || type == (int)iscratch.blocktypes.NAME || type == (int)iscratch.blocktypes.INPUT || type == (int)iscratch.blocktypes.INPUTBOX || type == (int)iscratch.blocktypes.FORRANGE)
                    {
                        ry += 10;
                    }
                    // The hexagon is drawn only for an empty slot; a filled slot shows its nested
                    // block, whose position is written below.
                    if (i >= iSis[(int)curpos].values.Count || iSis[(int)curpos].valuesblock[i] == -1)
                    {
                        var blackPen = new AltSDK2.Runtime.Drawing.Pen(AltSDK2.Runtime.Drawing.Color.FromArgb(255, 0, 0, 0), 1.0f);
                        var brush2 = AltSDK2.Runtime.Drawing.Brushes.GetSolidBrush(AltSDK2.Runtime.Drawing.Color.FromArgb(fred, fgreen, fblue, falpha));
                        // Replacing m_path here happens after the block outline was already
                        // painted, so that outline is unaffected.
                        m_path = new GraphicsPath();
                        m_path.AddLine(x1 + 10, ry + 10 + cy2 / 2, x1 + 10 + cyv, ry + 10);
                        m_path.AddLine(x1 + 10 + cyv, ry + 10, x1 + 10 + cx2 + cyv, ry + 10);
                        m_path.AddLine(x1 + 10 + cx2 + cyv, ry + 10, x1 + 10 + cx2 + cyv * 2, ry + 10 + cy2 / 2);
                        m_path.AddLine(x1 + 10 + cx2 + cyv * 2, ry + 10 + cy2 / 2, x1 + 10 + cx2 + cyv, ry + 10 + cy2);
                        m_path.AddLine(x1 + 10 + cx2 + cyv, ry + 10 + cy2, x1 + 10 + cyv, ry + 10 + cy2);
                        m_path.AddLine(x1 + 10 + cyv, ry + 10 + cy2, x1 + 10, ry + 10 + cy2 / 2);
                        m_path.CloseFigure();
                        if (calconly == 0)
                        {
                            m_path.FillMode = AltSDK2.Runtime.Drawing.Drawing2D.FillMode.Winding;
                            ge.Graphics.FillPath(brush2, m_path);
                            ge.Graphics.DrawPath(blackPen, m_path);
                        }
                    }

                    // ry gets a per-type shift before the hexagon and for some types another one
                    // after it; the second value is where a nested child block is placed.
                    if (type == (int)iscratch.blocktypes.WHILE || type == (int)iscratch.blocktypes.NAME || type == (int)iscratch.blocktypes.INPUT
                        || type == (int)iscratch.blocktypes.INPUTBOX || type == (int)iscratch.blocktypes.FORRANGE)
                    {
                        ry += 10;
                    }
                    if (type == (int)iscratch.blocktypes.SWITCH)
                    {
                        ry += 11;
                    }

                    if (i < iSis[(int)curpos].values.Count)
                    {
                        var ai = iSis[(int)curpos].valuesblock[i];
                        // Child positions are only written back when palette == 0.
                        if (ai != -1 && palette == 0)
                        {
                            var item = iSis[ai];
                            item.x = rx;
                            item.y = ry;
                            iSis[ai] = item;
                        }
                    }
                    x1 += (int)iSu[i].width;
                }
                else if (iSu[i].type == (int)iscratch.blockelemtypes.OPTIONS)
                {
                    // Options slot: a white rounded box with corner radius 18 when the element has
                    // no options, a plain rectangle when it has options; only the rounded box is
                    // filled, the rectangle is just outlined. The edit fields record the box's
                    // rectangle, with NAME's 35 downward offset added to its y.
                    var blackPen = new AltSDK2.Runtime.Drawing.Pen(AltSDK2.Runtime.Drawing.Color.FromArgb(255, 0, 0, 0), 1.0f);
                    var brush2 = AltSDK2.Runtime.Drawing.Brushes.GetSolidBrush(AltSDK2.Runtime.Drawing.Color.FromArgb(255, 255, 255, 255));
                    m_path = new GraphicsPath();

                    var bx = iSu[i].width;
                    var cy2 = iSu[i].height;

                    var s = iSu[i];
                    s.x = (uint)(x1 - 20 + bx / 2);
                    s.y = (uint)(y1 - 10 + cy2 / 2);

                    var rx = (int)(x1 + 5);
                    var ry = (int)(y1);
                    if (type == (int)iscratch.blocktypes.SWITCH)
                        ry += 5;
                    if (type == (int)iscratch.blocktypes.IF)
                        ry += 5;
                    if (type == (int)iscratch.blocktypes.WHILE || type == (int)iscratch.blocktypes.NAME || type == (int)iscratch.blocktypes.INPUT || type == (int)iscratch.blocktypes.INPUTBOX || type == (int)iscratch.blocktypes.FORRANGE)
                    {
                        ry += 20;
                    }

                    s.editx = rx;
                    s.edity = (int)ry + (type == (int)iscratch.blocktypes.NAME ? 35 : 0);
                    s.editcx = bx;
                    s.editcy = cy2;
                    iSu[i] = s;


                    if (i >= iSis[(int)curpos].values.Count || iSis[(int)curpos].valuesblock[i] == -1)
                    {
                        if (iSu[i].options.Length == 0)
                        {
                            var radius = 18f;
                            // Traced clockwise from the top edge: top line, top-right quarter arc
                            // from 270°, right side, bottom-right from 0°, bottom, bottom-left
                            // from 90°, left side, top-left from 180°.
                            m_path.AddLine(rx + radius, ry, rx + (int)bx - radius * 2, ry);
                            m_path.AddArc(rx + (int)bx - radius * 2, ry, radius * 2, radius * 2, 270, 90);
                            m_path.AddLine(rx + (int)bx, ry + radius, rx + (int)bx, ry + (int)cy2 - radius * 2);
                            m_path.AddArc(rx + (int)bx - radius * 2, ry + (int)cy2 - radius * 2, radius * 2, radius * 2, 0, 90);
                            m_path.AddLine(rx + (int)bx - radius * 2, ry + (int)cy2, rx + radius, ry + (int)cy2);
                            m_path.AddArc(rx, ry + (int)cy2 - radius * 2, radius * 2, radius * 2, 90, 90);
                            m_path.AddLine(rx, ry + (int)cy2 - radius * 2, rx, ry + radius);
                            m_path.AddArc(rx, ry, radius * 2, radius * 2, 180, 90);
                        }
                        else
                        {
                            var r = new AltSDK2.Runtime.Drawing.RectangleF(rx, ry + (type == (int)iscratch.blocktypes.NAME ? 35 : 0), bx, cy2);
                            m_path.AddRectangle(r);
                        }
                    }
                    m_path.CloseFigure();
                    if (calconly == 0)
                    {
                        if (iSu[i].options.Length == 0)
                        {
                            m_path.FillMode = AltSDK2.Runtime.Drawing.Drawing2D.FillMode.Winding;
                            ge.Graphics.FillPath(brush2, m_path);
                        }
                        ge.Graphics.DrawPath(blackPen, m_path);
                    }
                    if (i < iSis[(int)curpos].values.Count)
                    {
                        var ai = iSis[(int)curpos].valuesblock[i];
                        if (ai != -1)
                        {
                            if (palette == 0)
                            {
                                var item = iSis[ai];
                                item.x = rx;
                                item.y = ry;
                                iSis[ai] = item;
                            }
                        }
                        else
                        {
                            // A slot with a literal value draws it centred in the box, white text
                            // on the options rectangle and black on the white rounded box; sf goes
                            // back to Near afterwards for the elements that follow.
                            string v = iSis[(int)curpos].values[i];
                            if (v.Length > 0)
                            {
                                var dr = new AltSDK2.Runtime.Drawing.RectangleF(rx, (int)ry + 2 + (type == (int)iscratch.blocktypes.NAME ? 35 : 0), (int)bx, cy2);
                                sf.Alignment = AltSDK2.Runtime.Drawing.StringAlignment.Center;
                                sf.LineAlignment = AltSDK2.Runtime.Drawing.StringAlignment.Center;
                                var brush3 = AltSDK2.Runtime.Drawing.Brushes.GetSolidBrush(iSu[i].options.Length > 0 ? AltSDK2.Runtime.Drawing.Color.FromArgb(255, 255, 255, 255) : AltSDK2.Runtime.Drawing.Color.FromArgb(255, 0, 0, 0));
                                if (calconly == 0)
                                {
                                    // The text rectangle is raised 8 and made 4 taller only for
                                    // drawing.
                                    dr.Y -= 8;
                                    dr.Height += 4;
                                    drawstringinrect(v, font, iSu[i].options.Length > 0 ? AltSDK2.Runtime.Drawing.Color.FromArgb(255, 255, 255, 255) : AltSDK2.Runtime.Drawing.Color.FromArgb(255, 0, 0, 0), dr, sf);
                                }
                                sf.Alignment = AltSDK2.Runtime.Drawing.StringAlignment.Near;
                            }
                        }
                    }
                    x1 += (int)iSu[i].width;

                }
                else if (iSu[i].type == (int)iscratch.blockelemtypes.TXT)
                {
                    // Text is drawn in a cx × cy rectangle from the current x1 and the text row,
                    // left-aligned and vertically centred in that band; its colour is the low
                    // three bytes of textcolor at full opacity.
                    var rx = x1;
                    var ry = (int)__p.Y;
                    var s = iSu[i];
                    s.x = (uint)rx;
                    s.y = (uint)ry;
                    iSu[i] = s;
                    var dr = new AltSDK2.Runtime.Drawing.RectangleF(rx, ry, cx, cy);
                    sf.Alignment = AltSDK2.Runtime.Drawing.StringAlignment.Near;
                    if (calconly == 0)
                        drawstringinrect(iSu[i].str, font, AltSDK2.Runtime.Drawing.Color.FromArgb(255, green, blue, alpha), dr, sf);
                    x1 += (int)iSu[i].width;
                }
                else if (iSu[i].type == (int)iscratch.blockelemtypes.VALUELIST)
                {
                    // Placed at (xarrow, yarrow), which only the FOR and INPUTBOX branches set;
                    // for other types both stay 0.
                    var s = iSu[i];
                    s.x = (uint)xarrow;
                    s.y = (uint)yarrow;
                    iSu[i] = s;

                    var dr = new AltSDK2.Runtime.Drawing.RectangleF(xarrow, yarrow, cx, cy);
                    sf.Alignment = AltSDK2.Runtime.Drawing.StringAlignment.Near;
                    sf.LineAlignment = AltSDK2.Runtime.Drawing.StringAlignment.Center;
                    if (calconly == 0)
                        drawstringinrect(iSu[i].str, font, AltSDK2.Runtime.Drawing.Color.FromArgb(255, green, blue, alpha), dr, sf);
                    x1 += (int)iSu[i].width;
                }
            }
        }
        getiSu = iSu;
	}
	/// <summary>
	/// Draws one line in pencolor, split by colexplode with a zero top byte forced to full opacity.
	/// </summary>
	public static void line(int x1, int y1, int x2, int y2, uint pencolor, float lineweight)
	{
		byte red, green, blue, alpha;
		red = green = blue = alpha = 0;
		colexplode(pencolor, ref red, ref green, ref blue, ref alpha);
		if (red == 0)
			red = 255;
		var pen = new AltSDK2.Runtime.Drawing.Pen(AltSDK2.Runtime.Drawing.Color.FromArgb(red, green, blue, alpha), lineweight);
		ge.Graphics.DrawLine(pen, x1, y1, x2, y2);
	}
	/// <summary>
	/// Fills a rectangle in col, split by colexplode with a zero top byte forced to full opacity.
	/// </summary>
	public static void fill(int x, int y, uint cx, uint cy, uint col)
	{
		byte red, green, blue, alpha;
		red = green = blue = alpha = 0;
		colexplode(col, ref red, ref green, ref blue, ref alpha);
		if (red == 0)
			red = 255;
		ge.Graphics.FillRectangle(AltSDK2.Runtime.Drawing.Color.FromArgb(red, green, blue, alpha), x, y, cx, cy);
	}
	/// <summary>
	/// Measures with the live ge.Graphics and divides by globalscale, turning sizes of the
	/// scale-enlarged fonts back into layout units; e.g. scale 2 and a 64-point font measured 200
	/// wide returns 100.
	/// </summary>
	private static AltSDK2.Runtime.Drawing.SizeF measurestring(string txt, AltSDK2.Runtime.Drawing.Font font)
	{
		var v = ((AltSDK2.Runtime.Drawing.IGraphics)ge.Graphics).MeasureString(txt, font);
		v.Width /= iscratch.globalscale;
		v.Height /= iscratch.globalscale;
		return (v);
	}

	/// <summary>
	/// Draws a category label: the name centred in a rectangle as wide as the text and 80 high
	/// starting 50 right of x, and a 25 × 25 filled circle in front of it. Returns the label's
	/// centre in rx/ry, the text size in rcx/rcy, the text width again in cx and 80 in cy.
	/// </summary>
	public static void rendercatname(int x, int y, string name, uint color,ref int rx,ref int ry,ref uint rcx,ref uint rcy,ref uint cx, ref uint cy,int curcat)
	{
		var sf = new AltSDK2.Runtime.Drawing.StringFormat();
		sf.Alignment = AltSDK2.Runtime.Drawing.StringAlignment.Center;
		sf.LineAlignment = AltSDK2.Runtime.Drawing.StringAlignment.Center;
		var font = new AltSDK2.Runtime.Drawing.Font("Arial", 20 * iscratch.globalscale);

		var rect = new AltSDK2.Runtime.Drawing.RectangleF();

		var sz = measurestring(name, font);
		rcx = (uint)sz.Width;
		rcy = (uint)sz.Height;
		cx = (uint)sz.Width;
		rect.Width = sz.Width;
		rect.Height = 80;
		cy = 80;
		rect.X = x + 50;
		rect.Y = y;

		byte red, green, blue, alpha;
		red = green = blue = alpha = 0;
		colexplode(color, ref red, ref green, ref blue, ref alpha);

		// Centre of the text rectangle, e.g. x = 0, y = 100, text 120 wide gives (110, 140).
		rx = (int)(rect.X + rect.Width / 2);
		ry = (int)(rect.Y + rect.Height / 2);

		drawstringinrect(name, font, AltSDK2.Runtime.Drawing.Color.Black, rect, sf);

		m_path = new GraphicsPath();
		m_path.AddEllipse(x + 16, y + 40 - 10, 25, 25);
		m_path.FillMode = AltSDK2.Runtime.Drawing.Drawing2D.FillMode.Winding;
		// The circle's colour is the low three bytes of color at full opacity.
		ge.Graphics.FillPath(AltSDK2.Runtime.Drawing.Color.FromArgb(255, green, blue, alpha), m_path);
	}

	/// <summary>
	/// Draws a rounded rectangle button with centred text. Example with x = 0, y = 0, cx = 100, cy
	/// = 40: vertices (0,20), (0,0), (100,0), (100,40), (0,40), (0,20); the left side is exactly 40
	/// long, so the last corner's arc ends back at (0,20).
	/// </summary>
	public static void drawbutton(int x, int y, uint cx, uint cy, string txt)
	{
		m_path = new GraphicsPath();
		addpart(1, 0, 0, x, y + cy / 2);
		addpart(0, 0, 0, 0, -(int)cy / 2.0);
		addpart(0, 0, 0, (int)cx, 0);
		addpart(0, 0, 0, 0, (int)cy);
		addpart(0, 0, 0, -(int)cx, 0);
		addpart(0, 0, 0, 0, -(int)cy / 2.0);

		var txtcolor = 0xff000000;
		byte red, green, blue, alpha;
		red = green = blue = alpha = 0;
		colexplode(txtcolor, ref red, ref green, ref blue, ref alpha);
		if (red == 0)
			red = 255;

		var fillcolor = 0xfffffbf7;
		byte fired, figreen, fiblue, fialpha;
		fired = figreen = fiblue = fialpha = 0;
		colexplode(fillcolor, ref fired, ref figreen, ref fiblue, ref fialpha);
		if (fired == 0)
			fired = 255;

		// Fills, closes from the last vertex back to the first (zero length here, since the last
		// move returns to the start) and strokes.
		closefigure(true, true, fillcolor, txtcolor);
		var dr = new AltSDK2.Runtime.Drawing.RectangleF(x, y, cx, cy);
		var sf = new AltSDK2.Runtime.Drawing.StringFormat();
		sf.Alignment = AltSDK2.Runtime.Drawing.StringAlignment.Center;
		sf.LineAlignment = AltSDK2.Runtime.Drawing.StringAlignment.Center;
		var font = new AltSDK2.Runtime.Drawing.Font("Arial", 20 * iscratch.globalscale);

		drawstringinrect(txt, font, AltSDK2.Runtime.Drawing.Color.Black, dr, sf);
	}

	void Start()
	{
		var paint = Paint;
		if (paint == null)
			return;
		// From here on each paint of the component runs Paint_onPaint.
		paint.onPaint.AddListener(Paint_onPaint);
		iS._iSis = new List<iscratch._iSi>();
		iS._iVis = new List<iscratch._iVi>();
		// draw returns early until this is set.
		initialized = true;
	}

	/// <summary>
	/// Integer two-thirds computed as v·2 then /3, so 100 → 66 and 900 → 600; draw gives the
	/// palette this width from x = 0 and starts the program area at this x.
	/// </summary>
	public static int palw(int v)
	{
		return (v * 2 / 3);
	}

	/// <summary>
	/// Copies the elements one by one into a new list, so adding, removing or replacing entries in
	/// the copy leaves the original list as it was; the double and string overloads below work the
	/// same way.
	/// </summary>
	public static List<int> clonelist(List<int> original)
	{
		var clone = new List<int>();
		for (int i = 0, count = original.Count; i < count; i++)
		{
			clone.Add(original[i]);
		}
		return (clone);
	}

	public static List<double> clonelist(List<double> original)
	{
		var clone = new List<double>();
		for (int i = 0, count = original.Count; i < count; i++)
		{
			clone.Add(original[i]);
		}
		return (clone);
	}

	public static List<string> clonelist(List<string> original)
	{
		var clone = new List<string>();
		for (int i = 0, count = original.Count; i < count; i++)
		{
			clone.Add(original[i]);
		}
		return (clone);
	}

	/// <summary>
	/// Builds a program copy whose _iVis and _iSis are new lists and whose items each get their own
	/// values, valuesblock, pcvalues, isnum and varindex lists; the _iVi entries are added as they
	/// are. draw uses it to snapshot the program before splicing in a preview and to restore it
	/// afterwards.
	/// </summary>
	public static iscratch._iS duplicate(iscratch._iS I)
	{
		iscratch._iS o = new iscratch._iS();
		o = I;
		o._iVis = new List<iscratch._iVi>();
		int i;
		int count;
		for (count = I._iVis.Count, i = 0; i < count; i++)
		{
			var v = I._iVis[i];
			o._iVis.Add(v);
		}
		o._iSis = new List<iscratch._iSi>();
		for (count = I._iSis.Count, i = 0; i < count; i++)
		{
			var item = I._iSis[i];
			item.values = clonelist(item.values);
			item.valuesblock = clonelist(item.valuesblock);
			item.pcvalues = clonelist(item.pcvalues);
			item.isnum = clonelist(item.isnum);
			item.pcvalues = clonelist(item.pcvalues);
			item.varindex = clonelist(item.varindex);
			o._iSis.Add(item);
		}
		return (o);
	}

	/// <summary>
	/// Sets preview = 1 on item pos and, recursively, on every item reachable from it through
	/// after, after2, after3 and filled value slots, so a spliced-in subtree is marked as a whole.
	/// </summary>
	void propagetepreview(int pos)
	{
		var item = INTER.myiS._iSis[pos];
		item.preview = 1;
		INTER.myiS._iSis[pos] = item;

		if (INTER.myiS._iSis[pos].after != -1)
		{
			propagetepreview(INTER.myiS._iSis[pos].after);
		}
		if (INTER.myiS._iSis[pos].after2 != -1)
		{
			propagetepreview(INTER.myiS._iSis[pos].after2);
		}
		if (INTER.myiS._iSis[pos].after3 != -1)
		{
			propagetepreview(INTER.myiS._iSis[pos].after3);
		}
		for (int i = 0, c = INTER.myiS._iSis[pos].valuesblock.Count; i < c; i++)
		{
			if (INTER.myiS._iSis[pos].valuesblock[i] != -1)
			{
				propagetepreview(INTER.myiS._iSis[pos].valuesblock[i]);
			}
		}
	}

	/// <summary>
	/// Renders one frame: palette, program, preview of the block being dragged or moved, the
	/// floating block itself and the scrollbars. Nothing happens until INTER is set and Start has
	/// run.
	/// </summary>
	protected void draw()
	{
		if (INTER == null)
			return;
		if (!initialized)
			return;
		var runing = INTER.myiS.runing;
		uint palettemaxy = 0;
		// ge must have been set by Paint_onPaint.
		var clip = ge.ClipRectangle;
		screenrect = clip;
		// With overpalette at 0 the palette is drawn first, so the program paints over it;
		// otherwise it is drawn after the program further down and ends up on top. Nothing is
		// rendered in the palette while the program runs.
		if (iseditor.overpalette == 0 && runing == 0)
			if (iscratch.iS_renderpalette(0, 0, iseditor.curcat, ref iscratch.iSis, 0, 0, (uint)palw(clip.Right), (uint)(clip.Bottom / iseditor.palettescale), iseditor.palettescale, ref iseditor.piPis, iseditor.curselectedpaletteitem, 1, ref iseditor.iUis, ref INTER.myiS, iseditor.forcepaletteupdate, ref palettemaxy, iseditor.offsetscrollpalettey, 0) != 0)
            {
                pleaseinvalidate++;
            }
		var previewadded = 0;

		iscratch._iS savedprog;
		savedprog = default(iscratch._iS);
		// Drag from the palette: when the pointer hovers a value slot or a chain area 1–3 of the
		// program, the dragged palette block is appended to the program at insertposition (the old
		// item count), linked in, drawn by the main render and undone afterwards.
		if (runing == 0 && iseditor.dragingitem != -1)
		{
			int insertposition = INTER.myiS._iSis.Count;
			if (iseditor.possiblelandingvalueitem != -1)
			{
				uint smaxx, smaxy;
				smaxx = smaxy = 0;
				iscratch.iS_render(0, 1, INTER.myiS, palw(clip.Right), 0, (uint)(clip.Right - palw(clip.Right)), (uint)clip.Bottom, iseditor.progscale, 0, ref iseditor.piPis, iseditor.curselectedprogitem, runing, INTER.myiS._iVis, ref smaxx, ref smaxy, (uint)iseditor.offsetscrollprogx, (uint)iseditor.offsetscrollprogy);
				// savedprog is the copy restored after the main render, so the preview links made
				// below never persist.
				savedprog = duplicate(INTER.myiS);


				INTER.myiS._iSis.Add(iscratch.iSis[iseditor.dragingitem]);
				propagetepreview(insertposition);
				var item = INTER.myiS._iSis[insertposition];
				item.valueof = iseditor.possiblelandingvalueitem;
				item.posvalueof = iseditor.possiblelandingvaluepositem;
				item.valueoflevel = INTER.myiS._iSis[iseditor.possiblelandingvalueitem].valueoflevel + 1;
				INTER.myiS._iSis[insertposition] = item;
				// The landing parent's slot now points at the new index; valueoflevel is one
				// deeper than the parent's.
				INTER.myiS._iSis[iseditor.possiblelandingvalueitem].valuesblock[iseditor.possiblelandingvaluepositem] = insertposition;

				previewadded = 1;
			}
			else if (iseditor.possiblelandingitem != -1 && iseditor.possiblelandingitemarea >= 1 && iseditor.possiblelandingitemarea <= 3)
			{
				uint smaxx, smaxy;
				smaxx = smaxy = 0;
				iscratch.iS_render(0, 1, INTER.myiS, palw(clip.Right), 0, (uint)(clip.Right - palw(clip.Right)), (uint)clip.Bottom, iseditor.progscale, 0, ref iseditor.piPis, iseditor.curselectedprogitem, runing, INTER.myiS._iVis, ref smaxx, ref smaxy, (uint)iseditor.offsetscrollprogx, (uint)iseditor.offsetscrollprogy);
				savedprog = duplicate(INTER.myiS);

				INTER.myiS._iSis.Add(iscratch.iSis[iseditor.dragingitem]);
				propagetepreview(insertposition);
				var item = INTER.myiS._iSis[insertposition];
				// possiblelandingitemarea picks which successor link of the landing item receives
				// the preview: 1 → after, 2 → after2, 3 → after3, and beforearea records the same
				// number on the new item.
				item.before = iseditor.possiblelandingbeforeitem;
				if (iseditor.possiblelandingitemarea == 1)
				{
					item.beforearea = 1;
					var item2 = INTER.myiS._iSis[iseditor.possiblelandingbeforeitem];
					item2.after = insertposition;
					INTER.myiS._iSis[iseditor.possiblelandingbeforeitem] = item2;
				}
				else if (iseditor.possiblelandingitemarea == 2)
				{
					item.beforearea = 2;
					var item2 = INTER.myiS._iSis[iseditor.possiblelandingbeforeitem];
					item2.after2 = insertposition;
					INTER.myiS._iSis[iseditor.possiblelandingbeforeitem] = item2;
				}
				else
				{
					item.beforearea = 3;
					var item2 = INTER.myiS._iSis[iseditor.possiblelandingbeforeitem];
					item2.after3 = insertposition;
					INTER.myiS._iSis[iseditor.possiblelandingbeforeitem] = item2;
				}
				INTER.myiS._iSis[insertposition] = item;

				previewadded = 1;
			}
		}

		// Moving a block already in the program: it is detached from its current slot or chain
		// link and reattached at the hover target, again on a program that is restored from the
		// snapshot afterwards.
		if (runing == 0 && iseditor.movingitem != -1)
		{
			var insertposition = (uint)iseditor.movingitem;
			if (iseditor.possiblelandingvalueprogitem != -1)
			{
				uint smaxx, smaxy;
				smaxx = smaxy = 0;
				iscratch.iS_render(0, 1, INTER.myiS, palw(clip.Right), 0, (uint)(clip.Right - palw(clip.Right)), (uint)clip.Bottom, iseditor.progscale, 0, ref iseditor.piPis, iseditor.curselectedprogitem, runing, INTER.myiS._iVis, ref smaxx, ref smaxy, (uint)iseditor.offsetscrollprogx, (uint)iseditor.offsetscrollprogy);
				savedprog = duplicate(INTER.myiS);

				propagetepreview((int)insertposition);

				// The old value slot is cleared only when the item had a parent and posvalueof is
				// within that parent's slot list.
				if (INTER.myiS._iSis[(int)insertposition].valueof != -1 && INTER.myiS._iSis[INTER.myiS._iSis[(int)insertposition].valueof].valuesblock.Count > (uint)INTER.myiS._iSis[(int)insertposition].posvalueof)
				{
					INTER.myiS._iSis[INTER.myiS._iSis[(int)insertposition].valueof].valuesblock[INTER.myiS._iSis[(int)insertposition].posvalueof] = -1;
				}

				var item = INTER.myiS._iSis[(int)insertposition];
				item.valueof = iseditor.possiblelandingvalueprogitem;
				item.posvalueof = iseditor.possiblelandingvaluepositem;
				item.valueoflevel = INTER.myiS._iSis[iseditor.possiblelandingvalueprogitem].valueoflevel + 1;
				INTER.myiS._iSis[(int)insertposition] = item;
				var item2 = INTER.myiS._iSis[iseditor.possiblelandingvalueprogitem];
				item2.valuesblock[iseditor.possiblelandingvaluepositem] = (int)insertposition;
				INTER.myiS._iSis[iseditor.possiblelandingvalueprogitem] = item2;

				previewadded = 1;
			}
			else if (iseditor.possiblelandingitemprog != -1 && iseditor.possiblelandingitemarea >= 1 && iseditor.possiblelandingitemarea <= 3)
			{
				uint smaxx, smaxy;
				smaxx = smaxy = 0;
				iscratch.iS_render(0, 1, INTER.myiS, palw(clip.Right), 0, (uint)(clip.Right - palw(clip.Right)), (uint)clip.Bottom, iseditor.progscale, 0, ref iseditor.piPis, iseditor.curselectedprogitem, runing, INTER.myiS._iVis, ref smaxx, ref smaxy, (uint)iseditor.offsetscrollprogx, (uint)iseditor.offsetscrollprogy);
				savedprog = duplicate(INTER.myiS);

				propagetepreview((int)insertposition);

				var item = INTER.myiS._iSis[(int)insertposition];
				var oldbefore = item.before;
				// Detach from the old predecessor through the link named by the beforearea
				// recorded when the item was linked.
				if (oldbefore != -1)
				{
					var item2 = INTER.myiS._iSis[oldbefore];
					if (item.beforearea == 1) item2.after = -1;
					else if (item.beforearea == 2) item2.after2 = -1;
					else item2.after3 = -1;
					INTER.myiS._iSis[oldbefore] = item2;
				}
				item.before = iseditor.possiblelandingbeforeitemprog;
				if (iseditor.possiblelandingitemarea == 1)
				{
					var item2 = INTER.myiS._iSis[iseditor.possiblelandingbeforeitemprog];
					item2.after = (int)insertposition;
					INTER.myiS._iSis[iseditor.possiblelandingbeforeitemprog] = item2;
					item.beforearea = 1;
				}
				else if (iseditor.possiblelandingitemarea == 2)
				{
					var item2 = INTER.myiS._iSis[iseditor.possiblelandingbeforeitemprog];
					item2.after2 = (int)insertposition;
					INTER.myiS._iSis[iseditor.possiblelandingbeforeitemprog] = item2;
					item.beforearea = 2;
				}
				else
				{
					var item2 = INTER.myiS._iSis[iseditor.possiblelandingbeforeitemprog];
					item2.after3 = (int)insertposition;
					INTER.myiS._iSis[iseditor.possiblelandingbeforeitemprog] = item2;
					item.beforearea = 3;
				}
				INTER.myiS._iSis[(int)insertposition] = item;
				previewadded = 1;
			}
		}

		uint maxx, maxy;
		maxx = 0; maxy = 0;
		__maxx = 0; __maxy = 0;
		List<iscratch._iPi> iPisP;
		// With a preview in place the render writes positions into a throwaway list, so
		// iseditor.iPisP keeps its previous contents.
		if (previewadded != 0)
		{
			iPisP = new List<iscratch._iPi>();
		}
		else
		{
			iPisP = iseditor.iPisP;
		}
		// Main render of the program area; a nonzero return requests another repaint.
		if (iscratch.iS_render(0, 0, INTER.myiS, palw(clip.Right), 0, (uint)clip.Right, (uint)clip.Bottom, iseditor.progscale, 1, ref iPisP, iseditor.curselectedprogitem, runing, INTER.myiS._iVis, ref maxx, ref maxy, (uint)iseditor.offsetscrollprogx, (uint)iseditor.offsetscrollprogy) != 0)
        {
            pleaseinvalidate++;
        }

		// Turn the extents reached in addpart into content size: add the scroll offset in unscaled
		// units plus a 400 margin; e.g. __maxy 900, offset 300 and progscale 1.5 add 900 + 200 +
		// 400 = 1500 to maxy.
		__maxy += (int)(iseditor.offsetscrollprogy/iseditor.progscale);
		__maxx += (int)(iseditor.offsetscrollprogx/iseditor.progscale);
		maxx += (uint)(__maxx + 400);
		maxy += (uint)(__maxy + 400);

		if (iseditor.overpalette != 0 && runing == 0)
			if (iscratch.iS_renderpalette(0, 0, iseditor.curcat, ref iscratch.iSis, 0, 0, (uint)palw(clip.Right), (uint)(clip.Bottom / iseditor.palettescale), iseditor.palettescale, ref iseditor.piPis, iseditor.curselectedpaletteitem, 1, ref iseditor.iUis, ref INTER.myiS, iseditor.forcepaletteupdate, ref palettemaxy, iseditor.offsetscrollpalettey, 0) != 0)
            {
                pleaseinvalidate++;
            }

		if (runing == 0 && previewadded != 0)
		{
			// Restore the program exactly as it was before the preview was spliced in.
			INTER.myiS = duplicate(savedprog);
		}

		// The dragged palette block is drawn last, at the pointer, so it stays above everything
		// else.
		if (runing == 0 && iseditor.dragingitem != -1)
		{
			uint smaxx, smaxy;
			smaxx = smaxy = 0;
			var iPisR = new List<iscratch._iPi>();
			var iVisR = new List<iscratch._iVi>();
			iscratch.iS_renderblock(0, 0, 0, (uint)iseditor.dragingitem, iseditor.dragx, iseditor.dragy, iseditor.dragx, iseditor.dragy, iseditor.dragingitem, ref smaxx, ref smaxy, iseditor.dragingitem, 1, 0, ref iPisR, ref iscratch.iSis, 0, ref iVisR, 0, 0);
		}
		if (runing == 0 && iseditor.movingitem != -1)
		{
			uint smaxx, smaxy;
			smaxx = smaxy = 0;
			var iPisR = new List<iscratch._iPi>();
			var iVisR = new List<iscratch._iVi>();
			// The moved block is drawn at the pointer shifted right by the palette width; the
			// second coordinate pair also subtracts the scroll offsets in unscaled units.
			iscratch.iS_renderblock(0, 0, 0, (uint)iseditor.movingitem, iseditor.movex + palw(clip.Right), iseditor.movey, iseditor.movex + palw(clip.Right) - (int)(iseditor.offsetscrollprogx/iseditor.progscale), iseditor.movey - (int)(iseditor.offsetscrollprogy/iseditor.progscale), iseditor.movingitem, ref smaxx, ref smaxy, iseditor.movingitem, 1, 0, ref iPisR, ref INTER.myiS._iSis, 0, ref iVisR, 0, 0);
		}

		// Scroll limits and offsets stay fixed while a block is being moved.
		if (iseditor.movingitem == -1)
		{
			var oy = iseditor.offsetscrollprogy;
			// Content height in screen units is compared with the viewport: if larger, scrolling
			// is enabled and the offset clamped so offset plus viewport never passes the end (maxy
			// 1500, viewport 1000, offset 700 → 500); otherwise the offset resets to 0.
			maxy = (uint)((float)(maxy * iseditor.progscale));
			if ((int)maxy > clip.Bottom)
			{
				iseditor.canscrollprogy = 1;
				iseditor.maxprogy = (int)((float)maxy);
				if (iseditor.offsetscrollprogy + clip.Bottom > (int)maxy)
				{
					iseditor.offsetscrollprogy = (int)(maxy - clip.Bottom);
				}
				iscratch.iS_drawverticalscrollbar(0, 0, 0, (uint)(clip.Right / iseditor.progscale), (uint)clip.Bottom, iseditor.progscale, maxy, (uint)iseditor.offsetscrollprogy);
			}
			else
			{
				iseditor.offsetscrollprogy = 0;
				iseditor.canscrollprogy = 0;
			}
			// A changed offset changes what should be visible, so another paint is requested.
			if (oy != iseditor.offsetscrollprogy)
            {
				pleaseinvalidate++;
            }

			var ox = iseditor.offsetscrollprogx;
			maxx = (uint)((float)(maxx * iseditor.progscale));
			// The horizontal viewport is the program area: the clip width minus the palette width.
			var progcx = (uint)(clip.Right - palw(clip.Right));
			if ((int)maxx > progcx)
			{
				iseditor.canscrollprogx = 1;
				iseditor.maxprogx = (int)((float)maxx);
				if (iseditor.offsetscrollprogx + progcx > (int)maxx)
				{
					iseditor.offsetscrollprogx = (int)(maxx - progcx);
				}
				iscratch.iS_drawhorizontalscrollbar(0, palw(clip.Right), 0, progcx, (uint)(clip.Bottom / iseditor.progscale), iseditor.progscale, maxx, (uint)iseditor.offsetscrollprogx);
			}
			else
			{
				iseditor.offsetscrollprogx = 0;
				iseditor.canscrollprogx = 0;
			}
			if (ox != iseditor.offsetscrollprogx)
            {
				pleaseinvalidate++;
            }
		}


		// The palette scrolls vertically only, with the same clamping as the program.
		palettemaxy = (uint)((float)(palettemaxy * iseditor.palettescale));
		if ((int)palettemaxy > clip.Bottom)
		{
			iseditor.canscrollpalettey = 1;
			iseditor.maxpalettey = (int)((float)palettemaxy);
			if (iseditor.offsetscrollpalettey + clip.Bottom > (int)palettemaxy)
			{
				iseditor.offsetscrollpalettey = (int)(palettemaxy - clip.Bottom);
			}

			iscratch.iS_drawverticalscrollbar(0, 0, 0, (uint)palw(clip.Right), (uint)clip.Bottom, iseditor.palettescale, palettemaxy, (uint)iseditor.offsetscrollpalettey);
		}
		else
		{
			iseditor.offsetscrollpalettey = 0;
			iseditor.canscrollpalettey = 0;
		}
		// One-shot flag, cleared after every draw.
		iseditor.forcepaletteupdate = 0;
	}

	/// <summary>
	/// Ignores re-entrant calls, publishes e as ge for all static helpers, clears the surface to a
	/// translucent white and runs draw unless dontdraw is set.
	/// </summary>
	protected void Paint_onPaint(PaintEventArgs e)
	{
		if (indraw)
			return;
		pcount++;
		ge = e;
		indraw = true;
		try
		{
			e.Graphics.PixelOffsetMode = AltSDK2.Runtime.Drawing.Drawing2D.PixelOffsetMode.HighSpeed;
			e.Graphics.InterpolationMode = AltSDK2.Runtime.Drawing.Drawing2D.InterpolationMode.Low;
			e.Graphics.Clear(AltSDK2.Runtime.Drawing.Color.FromArgb(100, 255, 255, 255));
			if (!dontdraw)
				draw();
		}
		catch (Exception e1)
		{

		}
		// Reached even after an exception, because the catch swallows it, so the guard is always
		// released; beforedrawcount is reset after every paint.
		indraw = false;
        iscratch.beforedrawcount = 0;
    }
}
