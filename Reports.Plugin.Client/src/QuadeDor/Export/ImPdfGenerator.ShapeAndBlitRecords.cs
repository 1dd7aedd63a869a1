/*
 * Translates Windows metafile drawing records into PDF content-stream operators, written to pPdf
 * through WritePdfText. Record handlers read their payload from pData with Marshal and take the
 * current pen and brush from GetLogPen or GetLogBrush. They then set colors and line width and
 * emit path coordinates with y negated, so GDI's downward y axis maps onto PDF's upward axis.
 * State is shared across calls: MoveToX/MoveToY carry the pen position between PolyLineTo records.
 * While WritingPath is set, shape handlers emit geometry without painting, and DoStrokePath and
 * DoStrokeFillPath emit only painting operators for whatever path is current.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QuadeDor.Export
{
    public partial class ImPdfGenerator : COp
    {
        /// <summary>
        /// Handles 32-bit point records: the count comes from a StrPolygon16 header and is followed
        /// by that many pairs of Int32 x and y values, 8 bytes per point. Example: points
        /// (10,20),(30,40) as an EmfPolyline with a visible pen write "10 -20 m 30 -40 l S ".
        /// </summary>
        internal bool DoPolygon(EmfPlusRecordType type, int DataSize, IntPtr pData)
        {
            int index;
            bool IsTransparentPen, IsTransparentBrush;
            ClsPdfOut pdf = this.pPdf;
            int[] Points_x = null;
            int[] Points_y = null;
            StrPolygon16 polygon_header = default(StrPolygon16);
            polygon_header = (StrPolygon16)Marshal.PtrToStructure(pData, typeof(StrPolygon16));
            int poly_count = polygon_header.count;
            // Point data starts right after the header, so the offset begins at the header's
            // marshaled size and advances 4 bytes per coordinate.
            int offset = Marshal.SizeOf(polygon_header);
            Points_x = new int[poly_count];
            Points_y = new int[poly_count];
            for (index = 0; index < poly_count; index++)
            {
                Points_x[index] = Marshal.ReadInt32(pData, offset);
                offset += Marshal.SizeOf(Type.GetType("System.Int32"));
                Points_y[index] = Marshal.ReadInt32(pData, offset);
                offset += Marshal.SizeOf(Type.GetType("System.Int32"));
            }
            LOGPEN LogPen = GetLogPen(out IsTransparentPen);
            LOGBRUSH LogBrush = GetLogBrush(out IsTransparentBrush);
            // With both pen and brush invisible nothing is written, not even path segments, and
            // the record still counts as handled.
            if (IsTransparentPen && IsTransparentBrush)
            {
                return true;
            }
            if (!IsTransparentBrush)
            {
                // The brush color is written with the false flag and the pen color with true; both
                // are set before any geometry so the later painting operator uses them.
                WriteColor(LogBrush.lbColor, false);
            }
            if (!IsTransparentPen)
            {
                WriteColor(LogPen.lopnColor, true);
            }
            // Sets line width from the pen's x width and PDF line cap 1 (round); this is written
            // even when the shape is only filled.
            string str = string.Format("{0} w 1 J ", LogPen.lopnWidthX);
            WritePdfText(pdf, str, false);
            for (index = 0; index < poly_count; index++)
            {
                // Y is negated for every coordinate, mapping GDI's downward axis onto PDF's upward
                // one.
                str = $"{Points_x[index]} {-Points_y[index]} ";
                // PolyLineTo draws its first segment from the current pen position.
                if (index == 0 && type == EmfPlusRecordType.EmfPolyLineTo)
                    str = $"{MoveToX} {-MoveToY} m " + str + "l ";
                else if (index == 0)
                    str += "m ";
                else
                    str += "l ";

                WritePdfText(pdf, str, false);
            }
            // Stores the last point as the new pen position so a following PolyLineTo record
            // continues from it; with zero points the previous position is kept.
            if ((poly_count > 0) && (type == EmfPlusRecordType.EmfPolyLineTo))
            {
                MoveToX = Points_x[poly_count - 1];
                MoveToY = Points_y[poly_count - 1];
            }
            // Inside a path bracket only the segments are emitted; painting is left to the path
            // stroke and fill handlers.
            if (!WritingPath)
            {
                // Polylines are open shapes, so the brush is ignored and they are only stroked.
                if (type == EmfPlusRecordType.EmfPolyline || type == EmfPlusRecordType.EmfPolyLineTo)
                {
                    IsTransparentBrush = true;
                }

                // Operator choice: brush only gives "f", pen only gives "S" (preceded by "h" for
                // polygons so the outline closes), and both give "B".
                if (IsTransparentPen && !IsTransparentBrush)
                    WritePdfText(pdf, "f ", false);
                else if (!IsTransparentPen && IsTransparentBrush)
                {
                    if (type == EmfPlusRecordType.EmfPolygon)
                        WritePdfText(pdf, "h S ", false);
                    else
                        WritePdfText(pdf, "S ", false);
                }
                else
                    WritePdfText(pdf, "B ", false);
            }
            return true;
        }

        /// <summary>
        /// Same flow as DoPolygon but for 16-bit coordinates: each Int16 is widened into the int
        /// arrays, 4 bytes per point.
        /// </summary>
        internal bool DoPolygon16(EmfPlusRecordType type, int DataSize, IntPtr pData)
        {
            int index;
            bool IsTransparentPen, IsTransparentBrush;
            ClsPdfOut pdf = this.pPdf;
            string str;
            int x_start = 0;
            int y_start = 0;
            int x_end = 0;
            int y_end = 0;
            int[] Points_x = null;
            int[] Points_y = null;
            StrPolygon16 polygon_header = default(StrPolygon16);
            polygon_header = (StrPolygon16)Marshal.PtrToStructure(pData, typeof(StrPolygon16));
            int poly_count = polygon_header.count;
            int offset = Marshal.SizeOf(polygon_header);
            Points_x = new int[poly_count];
            Points_y = new int[poly_count];
            for (index = 0; index < poly_count; index++)
            {
                Points_x[index] = Marshal.ReadInt16(pData, offset);
                offset += Marshal.SizeOf(Type.GetType("System.Int16"));
                Points_y[index] = Marshal.ReadInt16(pData, offset);
                offset += Marshal.SizeOf(Type.GetType("System.Int16"));
            }
            LOGPEN LogPen = GetLogPen(out IsTransparentPen);
            LOGBRUSH LogBrush = GetLogBrush(out IsTransparentBrush);
            if (IsTransparentPen && IsTransparentBrush)
            {
                return true;
            }
            if (!IsTransparentBrush)
            {
                WriteColor(LogBrush.lbColor, false);
            }

            if (!IsTransparentPen)
            {
                WriteColor(LogPen.lopnColor, true);
            }

            str = string.Format("{0} w 1 J ", LogPen.lopnWidthX);
            WritePdfText(pdf, str, false);
            for (index = 0; index < poly_count; index++)
            {
                str = $"{Points_x[index]} {-Points_y[index]} ";
                // The first point starts a subpath with "m" and is remembered as the start; for
                // PolylineTo16 it instead becomes a line from the stored pen position, so
                // x_start/y_start stay 0, which only matters for Polygon16.
                if (index == 0 && !(type == EmfPlusRecordType.EmfPolylineTo16))
                {
                    str += "m ";
                    x_start = Points_x[index];
                    y_start = Points_y[index];
                }
                else
                {
                    if (index == 0)
                        str = $"{MoveToX} {-MoveToY} m " + str;
                    str += "l ";
                }
                WritePdfText(pdf, str, false);
                x_end = Points_x[index];
                y_end = Points_y[index];
            }
            // For Polygon16, a line back to the first point is added when the last point differs,
            // e.g. (0,0),(10,0),(0,10) gets "0 0 l ", so the outline is closed for fill-and-stroke
            // too.
            if (type == EmfPlusRecordType.EmfPolygon16 && (x_start != x_end || y_start != y_end))
            {
                str = $"{x_start} {-y_start} l ";
                WritePdfText(pdf, str, false);
            }
            if ((poly_count > 0) && (type == EmfPlusRecordType.EmfPolylineTo16))
            {
                MoveToX = Points_x[poly_count - 1];
                MoveToY = Points_y[poly_count - 1];
            }
            if (!WritingPath)
            {
                if (type == EmfPlusRecordType.EmfPolyline16)
                {
                    IsTransparentBrush = true;
                }
                if (IsTransparentPen && !IsTransparentBrush)
                    WritePdfText(pdf, "f ", false);
                else if (!IsTransparentPen && IsTransparentBrush)
                {
                    if (type == EmfPlusRecordType.EmfPolygon16)
                        WritePdfText(pdf, "h S ", false);
                    else
                        WritePdfText(pdf, "S ", false);
                }
                else
                    WritePdfText(pdf, "B ", false);
            }
            return true;
        }

        /// <summary>
        /// Reads a StrPolyPolygon16 header with PolyCount and PointCount, then PolyCount Int32
        /// per-shape point counts, then PointCount pairs of Int16 coordinates, all packed one after
        /// another.
        /// </summary>
        internal bool DoPolyPolygon16(EmfPlusRecordType type, int DataSize, IntPtr pData)
        {
            int index;
            bool IsTransparentPen, IsTransparentBrush;
            ClsPdfOut pdf = this.pPdf;
            int[] Points_x = null;
            int[] Points_y = null;
            int[] PolyCounts = null;
            StrPolyPolygon16 poly_header = default(StrPolyPolygon16);
            poly_header = (StrPolyPolygon16)Marshal.PtrToStructure(pData, typeof(StrPolyPolygon16));
            int poly_count = poly_header.PolyCount;
            int point_count = poly_header.PointCount;
            int offset = Marshal.SizeOf(poly_header);
            PolyCounts = new int[poly_count];
            for (index = 0; index < poly_count; index++)
            {
                PolyCounts[index] = Marshal.ReadInt32(pData, offset);
                offset += Marshal.SizeOf(Type.GetType("System.Int32"));
            }
            // The point arrays are sized from PointCount while the drawing loop walks the
            // per-shape counts, so those counts are expected to add up to at most PointCount; a
            // larger sum indexes past the arrays and throws.
            Points_x = new int[point_count];
            Points_y = new int[point_count];
            index = 0;
            while (index < point_count)
            {
                Points_x[index] = Marshal.ReadInt16(pData, offset);
                offset += Marshal.SizeOf(Type.GetType("System.Int16"));
                Points_y[index] = Marshal.ReadInt16(pData, offset);
                offset += Marshal.SizeOf(Type.GetType("System.Int16"));
                index++;
            }
            LOGPEN LogPen = GetLogPen(out IsTransparentPen);
            LOGBRUSH LogBrush = GetLogBrush(out IsTransparentBrush);
            if (IsTransparentPen && IsTransparentBrush)
            {
                return true;
            }
            if (!IsTransparentBrush)
            {
                WriteColor(LogBrush.lbColor, false);
            }

            if (!IsTransparentPen)
            {
                WriteColor(LogPen.lopnColor, true);
            }
            string str = string.Format("{0} w 1 J ", LogPen.lopnWidthX);
            WritePdfText(pdf, str, false);
            int cur_point = 0;
            // Each sub-shape is its own subpath starting with "m"; outside a path it is painted
            // right after its points, so every shape gets its own painting operator.
            for (int cp = 0; cp < poly_count; cp++)
            {
                for (index = 0; index < PolyCounts[cp]; index++)
                {
                    str = $"{Points_x[cur_point + index]} {-Points_y[cur_point + index]} ";
                    if (index == 0)
                        str += "m ";
                    else
                        str += "l ";

                    WritePdfText(pdf, str, false);
                }
                if (!WritingPath)
                {
                    if (type == EmfPlusRecordType.EmfPolyPolyline16)
                    {
                        IsTransparentBrush = true;
                    }

                    if (IsTransparentPen && !IsTransparentBrush)
                        WritePdfText(pdf, "f ", true);
                    else if (!IsTransparentPen && IsTransparentBrush)
                    {
                        if (type == EmfPlusRecordType.EmfPolyPolygon16)
                            WritePdfText(pdf, "h S ", true);
                        else
                            WritePdfText(pdf, "S ", true);
                    }
                    else
                        WritePdfText(pdf, "B ", true);
                }
                // cur_point is the index of the next shape's first point; with counts [3,4] the
                // shapes use points 0–2 and 3–6.
                cur_point += PolyCounts[cp];
            }
            return true;
        }

        /// <summary>
        /// Draws a plain rectangle for EmfRectangle and, for any other type, a rounded one using
        /// CornerWidth and CornerHeight as the corner extents.
        /// </summary>
        internal bool DoRectangle(EmfPlusRecordType type, StrRectangle rect, int CornerWidth, int CornerHeight)
        {
            bool IsTransparentPen, IsTransparentBrush;
            ClsPdfOut pdf = this.pPdf;
            LOGPEN LogPen = GetLogPen(out IsTransparentPen);
            LOGBRUSH LogBrush = GetLogBrush(out IsTransparentBrush);
            if (IsTransparentPen && IsTransparentBrush)
            {
                return true;
            }

            if (!IsTransparentBrush)
            {
                WriteColor(LogBrush.lbColor, false);
            }

            if (!IsTransparentPen)
            {
                WriteColor(LogPen.lopnColor, true);
            }

            string str = $"{LogPen.lopnWidthX} w 1 J ";
            // Inside a path only geometry is written, so the width and cap line is skipped there.
            if (!WritingPath)
            {
                WritePdfText(pdf, str, false);
            }

            // MenosInt is the rectangle width and Tal its height, both taken from the bounds
            // differences.
            int MenosInt = Convert.ToInt32((rect.BoundsRight - rect.BoundsLeft));
            int Tal = Convert.ToInt32((rect.BoundsBottom - rect.BoundsTop));
            if (type == EmfPlusRecordType.EmfRectangle)
            {
                if (WritingPath)
                {
                    // The "re" height is negated because y is flipped: left 10, top 20, right 110,
                    // bottom 70 gives "10 -20 100 -50 re".
                    str = $"{rect.BoundsLeft} {-rect.BoundsTop} {MenosInt} {-Tal} re ";
                    WritePdfText(pdf, str, false);
                }
                else
                {
                    // Fill and stroke are written as two separate rectangles, fill first, so the
                    // outline lands on top of the fill.
                    if (!IsTransparentBrush)
                    {
                        str = $"{rect.BoundsLeft} {-rect.BoundsTop} {MenosInt} {-Tal} re f ";
                        WritePdfText(pdf, str, false);
                    }
                    if (!IsTransparentPen)
                    {
                        str = $"{rect.BoundsLeft} {-rect.BoundsTop} {MenosInt} {-Tal} re S ";
                        WritePdfText(pdf, str, false);
                    }
                }
            }
            else
            {
                int[] Points_x = new int[4];
                int[] Points_y = new int[4];
                // Corners are clamped to one less than half the side using integer division,
                // keeping the straight segments non-negative: width 100 with CornerWidth 60
                // becomes 49.
                if (CornerWidth >= MenosInt / 2)
                    CornerWidth = MenosInt / 2 - 1;
                if (CornerHeight >= Tal / 2)
                    CornerHeight = Tal / 2 - 1;
                // Points_x holds left, left+corner, right-corner and right; Points_y holds the
                // same positions from top to bottom.
                Points_x[0] = rect.BoundsLeft;
                Points_x[1] = rect.BoundsLeft + CornerWidth;
                Points_x[2] = rect.BoundsLeft + MenosInt - CornerWidth;
                Points_x[3] = rect.BoundsLeft + MenosInt;
                Points_y[0] = rect.BoundsTop;
                Points_y[1] = rect.BoundsTop + CornerHeight;
                Points_y[2] = rect.BoundsTop + Tal - CornerHeight;
                Points_y[3] = rect.BoundsTop + Tal;
                // The path runs clockwise on screen from the left edge just below the top corner.
                // Each corner is a cubic curve whose two control points both sit on the box
                // corner, joined by straight edges, and a final line returns to the start.
                str = $"{Points_x[0]} {-Points_y[1]} m " +
                      $"{Points_x[0]} {-Points_y[0]} {Points_x[0]} {-Points_y[0]} {Points_x[1]} {-Points_y[0]} c " +
                      $"{Points_x[2]} {-Points_y[0]} l " +
                      $"{Points_x[3]} {-Points_y[0]} {Points_x[3]} {-Points_y[0]} {Points_x[3]} {-Points_y[1]} c " +
                      $"{Points_x[3]} {-Points_y[2]} l " +
                      $"{Points_x[3]} {-Points_y[3]} {Points_x[3]} {-Points_y[3]} {Points_x[2]} {-Points_y[3]} c " +
                      $"{Points_x[1]} {-Points_y[3]} l " +
                      $"{Points_x[0]} {-Points_y[3]} {Points_x[0]} {-Points_y[3]} {Points_x[0]} {-Points_y[2]} c " +
                      $"{Points_x[0]} {-Points_y[1]} l ";
                if (WritingPath)
                {
                    WritePdfText(pdf, str, false);
                }
                else
                {
                    // The same path text is written twice when both fill and stroke are needed,
                    // since each painting operator consumes the path.
                    if (!IsTransparentBrush)
                    {
                        WritePdfText(pdf, str, false);
                        WritePdfText(pdf, "f ", false);
                    }
                    if (!IsTransparentPen)
                    {
                        WritePdfText(pdf, str, false);
                        WritePdfText(pdf, "S ", false);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads a 32-bit object index and makes it the current brush only when IsBrushHandleIdx
        /// accepts it and it is not IDX_DC_BRUSH; any other index leaves the state unchanged.
        /// </summary>
        internal bool DoSelectObject(int DataSize, IntPtr pData)
        {
            uint idx = (uint)Marshal.ReadInt32(pData);
            if ((idx != IDX_DC_BRUSH)
                && IsBrushHandleIdx(idx))
            {
                CurBrushIdx = idx;
            }
            return true;
        }

        /// <summary>
        /// Offsets in the record are counted from two UInt32 values before pData, so Base (8 bytes)
        /// is subtracted to turn them into offsets within the payload.
        /// </summary>
        internal bool DoStretchBlt(int DataSize, IntPtr pData)
        {
            ClsPdfOut pdf = this.pPdf;
            int Base = Marshal.SizeOf(Type.GetType("System.UInt32")) * 2;
            StrStretchBlt cb = default(StrStretchBlt);
            cb = (StrStretchBlt)Marshal.PtrToStructure(pData, typeof(StrStretchBlt));
            uint offBmiSrc = cb.offBmiSrc - (uint)Base;
            IntPtr bmi = IntPtr.Add(pData, (int)offBmiSrc);
            // offBmiSrc is reused for the bits offset, so from here on it points at the pixel data
            // rather than the bitmap info.
            offBmiSrc = cb.offBitsSrc - (uint)Base;
            IntPtr pBits = IntPtr.Add(pData, (int)offBmiSrc);
            // cbBitsSrc bytes of pixel data are copied into a managed array; WriteImage gets both
            // the raw pointers and this copy, along with the source and destination rectangles,
            // raster operation and color usage.
            byte[] ImgBits = new byte[cb.cbBitsSrc];
            Marshal.Copy(IntPtr.Add(pData, (int)offBmiSrc), ImgBits, 0, (int)cb.cbBitsSrc);
            return WriteImage(cb.xSrc, cb.ySrc, cb.cxSrc, cb.cySrc, cb.xDest, cb.yDest, cb.cxDest, cb.cyDest, bmi, pBits, ImgBits, (int)cb.dwRop, (int)cb.iUsageSrc);
        }

        /// <summary>
        /// Uses the same offset handling as DoStretchBlt, applied to the StrStretchDiBits layout.
        /// </summary>
        internal bool DoStretchDiBits(int DataSize, IntPtr pData)
        {
            ClsPdfOut pdf = this.pPdf;
            int Base = Marshal.SizeOf(Type.GetType("System.UInt32")) * 2;
            StrStretchDiBits cb = default(StrStretchDiBits);
            cb = (StrStretchDiBits)Marshal.PtrToStructure(pData, typeof(StrStretchDiBits));

            uint offBmiSrc = cb.offBmiSrc - (uint)Base;
            IntPtr bmi = IntPtr.Add(pData, (int)offBmiSrc);
            offBmiSrc = cb.offBitsSrc - (uint)Base;
            IntPtr pBits = IntPtr.Add(pData, (int)offBmiSrc);
            byte[] ImgBits = new byte[cb.cbBitsSrc];
            Marshal.Copy(IntPtr.Add(pData, (int)offBmiSrc), ImgBits, 0, (int)cb.cbBitsSrc);

            return WriteImage(cb.xSrc, cb.ySrc, cb.cxSrc, cb.cySrc, cb.xDest, cb.yDest,
              cb.cxDest, cb.cyDest, bmi, pBits, ImgBits, (int)cb.dwRop, (int)cb.iUsageSrc);
        }

        internal bool DoStrokeFillPath(int DataSize, IntPtr pData)
        {
            bool IsTransparentPen, IsTransparentBrush;
            int PenStyle = 0;
            int LineStyle = 0;
            int LineJoin = 0;
            int PenWidth = 0;
            ClsPdfOut pdf = this.pPdf;
            // GetLogPen2 also returns the pen style, plus a value in PenWidth that selects the
            // line join below.
            LOGPEN LogPen = GetLogPen2(out IsTransparentPen, out PenStyle, out PenWidth);
            LOGBRUSH LogBrush = GetLogBrush(out IsTransparentBrush);
            if (IsTransparentPen && IsTransparentBrush)
            {
                return true;
            }
            if (!IsTransparentBrush)
                this.WriteColor(LogBrush.lbColor, false);

            if (!IsTransparentPen)
                this.WriteColor(LogPen.lopnColor, true);

            // Pen style 0 maps to round cap 1 and 256 to square cap 2; any other style uses butt
            // cap 0.
            if (PenStyle == 0)
                LineStyle = 1;
            else if (PenStyle == 256)
                LineStyle = 2;
            else
                LineStyle = 0;

            // A value of 0 gives PDF round join 1, COp.PS_JOIN_BEVEL gives bevel join 2, and
            // anything else gives miter join 0.
            if (PenWidth == 0)
                LineJoin = 1;
            else if (PenWidth == COp.PS_JOIN_BEVEL)
                LineJoin = 2;
            else
                LineJoin = 0;

            string str = $"{LogPen.lopnWidthX} w {LineStyle} J {LineJoin} j ";

            this.WritePdfText(pdf, str, false);

            // The current path is filled and stroked with "B", or only stroked when the brush is
            // transparent.
            if (IsTransparentBrush)
                this.WritePdfText(pdf, "S ", false);
            else
                this.WritePdfText(pdf, "B ", false);
            return true;
        }

        /// <summary>
        /// Paints the current path with "S" whenever pen or brush is visible; the brush color is
        /// still set as the fill color even though only stroking is done.
        /// </summary>
        internal bool DoStrokePath(int DataSize, IntPtr pData)
        {
            bool IsTransparentPen, IsTransparentBrush;
            ClsPdfOut pdf = this.pPdf;
            LOGPEN LogPen = GetLogPen(out IsTransparentPen);
            LOGBRUSH LogBrush = GetLogBrush(out IsTransparentBrush);
            if (!IsTransparentPen || !IsTransparentBrush)
            {
                if (!IsTransparentBrush)
                    WriteColor(LogBrush.lbColor, false);

                if (!IsTransparentPen)
                    WriteColor(LogPen.lopnColor, true);

                string str = $"{LogPen.lopnWidthX} w 1 J ";
                WritePdfText(pdf, str, false);
                WritePdfText(pdf, "S ", false);
            }
            return true;
        }

        /// <summary>
        /// Runs only when WriteMatrix is set, and clears it afterwards so the same viewport/window
        /// mapping is not written twice.
        /// </summary>
        internal bool DoWriteMatrix()
        {
            ClsPdfOut pdf = this.pPdf;
            if (WriteMatrix)
            {
                string str;
                // Translation is viewport origin minus window origin, and scale is viewport extent
                // over window extent, computed in float.
                float TransX = VpOrgX - WinOrgX;
                float TransY = VpOrgY - WinOrgY;
                float CurSx = ((float)VpExtX / WinExtX);
                float CurSy = ((float)VpExtY / WinExtY);
                // When the previously applied matrix is not the identity, its inverse is written
                // first so the new mapping replaces it instead of stacking. Previous scale 2,2 and
                // translation 10,20, written as "2 0 0 2 10 -20", are undone by "0.5 0 0 0.5 -5
                // 10".
                if (!((this.CurSx == 1) && (this.CurSy == 1) && (this.CurTx == 0)) ||
                    !(this.CurTy == 0))
                {
                    float TransX2 = this.CurTx / this.CurSx;
                    float TransY2 = this.CurTy / this.CurSy;
                    str = $"{FloatToStr(1 / this.CurSx)} 0 0 {FloatToStr(1 / this.CurSy)} {FloatToStr(-TransX2)} {FloatToStr(TransY2)} cm ";
                    WritePdfText(pdf, str, true);
                }
                // Example: viewport origin 0,0, window origin 100,50, viewport extent 200,100 and
                // window extent 100,100 give scale 2 and 1 and translation -100,-50, written with
                // y negated as 2 0 0 1 -100 50.
                str = $"{FloatToStr(CurSx)} 0 0 {FloatToStr(CurSy)} {FloatToStr(TransX)} {FloatToStr(-TransY)} cm ";

                WritePdfText(pdf, str, true);
                // The applied values are kept so the next call can invert them.
                this.CurSx = CurSx;
                this.CurSy = CurSy;
                this.CurTx = TransX;
                this.CurTy = TransY;
                WriteMatrix = false;
            }

            return true;
        }

        internal bool DPtoLP(OP_POINT[] pt, int count)
        {
            // Refreshes hMetaDC from GetMetaDC before each conversion; Win32.DPtoLP then converts
            // the count points in pt from device to logical coordinates in place.
            this.hMetaDC = this.GetMetaDC();
            return Win32.DPtoLP(this.hMetaDC, pt, count);
        }

        /// <summary>
        /// Appends one quarter of the ellipse inside the box x,y,width,height to str as a cubic
        /// Bézier. quad picks the quarter, and CenterDistX/Y are the control-handle lengths
        /// measured along the box edges from the axis points.
        /// </summary>
        internal bool DrawEllipseQuad(int quad, ref string str,
                                      int x, int y, int width, int height,
                                      int CenterDistX, int CenterDistY, bool ClockWise,
                                      bool IsPie)
        {
            // These locals shadow the MoveToX/MoveToY fields, so drawing an arc does not move the
            // PolyLineTo pen position.
            int MoveToX;
            int MoveToY;
            int dist_x;
            int dist_y;
            int end_x;
            int end_y;
            int HalfWidth = width / 2;
            int HalfHeight = height / 2;
            // Quadrant 1 runs from the left midpoint to the top midpoint, 0 from top to right, 3
            // from right to bottom and 2 from bottom to left; each ends where the next begins.
            if (quad == 1)
            {
                MoveToX = x;
                MoveToY = y + HalfHeight;
                dist_x = x;
                dist_y = (y + HalfHeight) - CenterDistY;
                end_x = (x + HalfWidth) - CenterDistX;
                end_y = y;
                x = x + HalfWidth;
                y = y;
            }
            else if (quad == 0)
            {
                MoveToX = x + HalfWidth;
                MoveToY = y;
                // Example for quad 0 with x 0, y 0, width 100, height 50, CenterDistX 28 and
                // CenterDistY 14: start 50,0, controls 78,0 and 100,11, end 100,25, giving "50 0 m
                // 78 0 100 -11 100 -25 c " clockwise into an empty str.
                dist_x = (x + HalfWidth) + CenterDistX;
                dist_y = y;
                end_x = x + width;
                end_y = (y + HalfHeight) - CenterDistY;
                x = x + width;
                y = y + HalfHeight;
            }
            else if (quad == 3)
            {
                MoveToX = x + width;
                MoveToY = y + HalfHeight;
                dist_x = x + width;
                dist_y = (y + HalfHeight) + CenterDistY;
                end_x = (x + HalfWidth) + CenterDistX;
                end_y = y + height;
                x = x + HalfWidth;
                y = y + height;
            }
            else if (quad == 2)
            {
                MoveToX = x + HalfWidth;
                MoveToY = y + height;
                dist_x = (x + HalfWidth) - CenterDistX;
                dist_y = y + height;
                end_x = x;
                end_y = (y + HalfHeight) + CenterDistY;
                x = x;
                y = y + HalfHeight;
            }
            else
            {
                // Any quad outside 0 to 3 returns false and leaves str untouched.
                return false;
            }

            int str_len = str.Length;
            if (ClockWise)
            {
                // An empty str begins the arc with "m", or with "l" for a pie so it joins the
                // current point instead of opening a new subpath. A non-empty str only gets the
                // curve, continuing from the previous quarter's end.
                if (str_len == 0)
                {
                    if (IsPie)
                        str = str + $"{MoveToX} {-MoveToY} l {dist_x} {-dist_y} {end_x} {-end_y} {x} {-y} c ";
                    else
                        str = str + $"{MoveToX} {-MoveToY} m {dist_x} {-dist_y} {end_x} {-end_y} {x} {-y} c ";
                }
                else
                    str = str + $"{dist_x} {-dist_y} {end_x} {-end_y} {x} {-y} c ";
            }
            else if (str_len == 0)
            {
                // Counter-clockwise swaps the ends and the control order, starting at the
                // quarter's end point; the quad 0 example becomes "100 -25 m 100 -11 78 0 50 0 c
                // ".
                if (IsPie)
                    str = str + $"{x} {-y} l {end_x} {-end_y} {dist_x} {-dist_y} {MoveToX} {-MoveToY} c ";
                else
                    str = str + $"{x} {-y} m {end_x} {-end_y} {dist_x} {-dist_y} {MoveToX} {-MoveToY} c ";
            }
            else
                str = str + $"{end_x} {-end_y} {dist_x} {-dist_y} {MoveToX} {-MoveToY} c ";

            return true;
        }
    }
}
