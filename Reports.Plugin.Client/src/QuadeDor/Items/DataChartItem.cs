/*
 * Holds a report item that displays a chart and keeps it in step with report data, XML and
 * painting. InitNew fills a new item with a sample column series, and AddSeries sets up a default
 * area, legend and title the first time it is called. Data cells supply one or more ChartItem
 * objects that write themselves into the chart. The whole chart is saved as a base64 ChartData
 * element and loaded back from it, and CopyParams reuses the same chart serializer to copy another
 * item's chart. Paint scales the chart to screen zoom or printer DPI and restores every change to
 * the graphics and series it makes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms.DataVisualization.Charting;
using Reports.Plugin;
using Calculation.Database;
using QuadeDor.UI;


namespace QuadeDor.Items
{
  public class DataChartItem : RectangleItem
  {
		#region Fields
		Chart chart = new Chart();
    #endregion
    #region Methods

    /// <summary>
    /// Items start with the display name "График".
    /// </summary>
    public DataChartItem()
    {
      this.Name = "График";
    }

    /// <summary>
    /// A new item is 50 by 50 and shows a column series with two sample points, A = 1 and B = 2, so
    /// it is not blank in the designer.
    /// </summary>
    public override void InitNew(bool dynamic)
    {
      base.InitNew(dynamic);
      this.Bounds = new RectangleF(0, 0, 50, 50);
      Series s = this.AddSeries(SeriesChartType.Column);
      s.Points.AddXY("A", 1);
      s.Points.AddXY("B", 2);
    }
	protected override BaseUI GetUI()
		{
			return new ChartUI();
		}
		#endregion
		#region Properties
		internal override Image Image
		{
			// The icon is loaded once and cached under the ChartItem type. When nothing is cached
			// there yet, the embedded chart_pie.png resource is loaded and stored for later calls.
			get
			{
				if (this.image == null)
				{
					this.image = GetImage(typeof(Calculation.Database.ChartItem));
					if (this.image == null)
					{
						this.Image = global::Service.ImageHelper.LoadImage(this.GetType(), "Reports.Plugin.Resources.chart_pie.png");
						SetImage(typeof(ChartItem), this.image);
					}
				}
				return base.Image;
			}
			set
			{
				base.Image = value;
			}
		}

		/// <summary>
    /// Диаграмма отчета.
    /// </summary>
    public Chart Chart
    {
      get { return this.chart; }
    }
    #endregion

    #region Methods if BaseItem
    /// <summary>
    /// Accepts a cell value that is either one ChartItem or an array of them. Other values add
    /// nothing. Each item with Index -1 gets its position in the list. For example, indexes -1, 5,
    /// -1 become 0, 5, 2. Each item is then applied to the chart in order.
    /// </summary>
    public override void SetDataValue(Reports.Plugin.TableCell cell)
    {
      base.SetDataValue(cell);

      List<ChartItem> ss = new List<ChartItem>();

      ChartItem s = cell.Value as ChartItem;
      if (s != null) ss.Add(s);

      ChartItem[] ss1 = cell.Value as ChartItem[];
      if (ss1 != null) ss.AddRange(ss1);


      for (int i = 0; i < ss.Count; i++)
      {
    	if (ss[i].Index == -1) ss[i].Index = i;
        ss[i].SetToChart(this.Chart);
      }
    }

    public Series AddSeries(SeriesChartType chartType)
    {
      // A chart with no areas gets its defaults first, so the first added series always has an
      // area, legend and title to attach to.
      if (this.Chart.ChartAreas.Count == 0)
        this.SetChartDefaults();
      Series s = new Series();
      s.ChartType = chartType;
      this.Chart.Series.Add(s);
      return s;
    }

    private void SetChartDefaults()
    {
      ChartArea ca = new ChartArea("Default");
      this.chart.ChartAreas.Add(ca);
      ca.AxisX.LabelStyle.Font = new Font("Tahoma", 8);
      ca.AxisY.LabelStyle.Font = new Font("Tahoma", 8);
      ca.AxisX2.LabelStyle.Font = new Font("Tahoma", 8);
      ca.AxisY2.LabelStyle.Font = new Font("Tahoma", 8);
      ca.AxisX.MajorGrid.LineColor = Color.FromArgb(64, 64, 64, 64);
      ca.AxisY.MajorGrid.LineColor = Color.FromArgb(64, 64, 64, 64);
      ca.AxisX2.MajorGrid.LineColor = Color.FromArgb(64, 64, 64, 64);
      ca.AxisY2.MajorGrid.LineColor = Color.FromArgb(64, 64, 64, 64);

      Legend l = new Legend("Default");
      this.chart.Legends.Add(l);
      l.Font = new Font("Tahoma", 8);
      // The title is created but hidden, so it exists for the loaded chart data or for later
      // settings to fill in and show.
      Title t = new System.Windows.Forms.DataVisualization.Charting.Title();
      this.chart.Titles.Add(t);
      t.Font = new Font("Tahoma", 10, FontStyle.Bold);
      t.Visible = false;
      this.chart.BorderlineColor = Color.DarkGray;
      this.chart.BorderlineDashStyle = ChartDashStyle.Solid;
      this.chart.BorderlineWidth = 2;
    }

    #endregion

    #region IReportItem xml members
    /// <summary>
    /// Saves the entire chart (series, areas, appearance) through its serializer into a memory
    /// stream and writes the bytes as one base64 ChartData element.
    /// </summary>
    public override void WriteElements(System.Xml.XmlWriter writer)
    {
      base.WriteElements(writer);

      using (global::Service.IxsafenStream ms = new global::Service.IxsafenStream())
      {
        this.Chart.Serializer.Content = SerializationContents.All;
        this.Chart.Serializer.Save(ms);
        ms.Position = 0;
        Byte[] outArray = new Byte[ms.Length];
        ms.Read(outArray, 0, (Int32)ms.Length);
        String str = Convert.ToBase64String(outArray);
        writer.WriteElementString("ChartData", str);
      }
    }

    public override void ReadElement(System.Xml.XmlReader reader)
    {
      switch (reader.LocalName)
      {
        case "ChartData":
          var str = reader.ReadElementString();
          // An empty or missing value leaves the chart as it is.
          if (str != String.Empty && str != null)
          {
            try
            {
              using (global::Service.IxsafenStream ms = new global::Service.IxsafenStream(Convert.FromBase64String(str)))
              {
                this.Chart.Serializer.Content = SerializationContents.All;
                this.Chart.Serializer.Reset();
                this.Chart.Serializer.Load(ms);
              }
            }
            catch { }
          }
          break;
        default:
          base.ReadElement(reader);
          break;
      }
    }
    #endregion

    #region Extension Methods - переопределить в наследниках

    /// <summary>
    /// Skips items with empty bounds, hidden templated items and non-printing items when printing.
    /// On screen, the graphics are scaled by the page zoom. Series border widths are divided by
    /// that zoom so the scaling brings them back to their set width, for example 2 at zoom 2 is
    /// drawn as 1 and scaled to 2. When printing, the bounds are converted at the printer's DPI.
    /// </summary>
    public override void Paint(PaintArgs e)
    {
      if (this.GetBounds() == RectangleF.Empty) return;
      if (this.Template != null && !this.Visible) return;
      if (e.PaintMode == PaintMode.Print && !this.Print) return;
      RectangleF rt = this.GetBounds();
      Graphics gr = e.Graphics;
      System.Drawing.Drawing2D.GraphicsState graphicsState = gr.Save();
      System.Drawing.Drawing2D.Matrix origTransform = e.Graphics.Transform;
      try
      {
        e.Graphics.PageUnit = GraphicsUnit.Pixel;
        // Saved border widths are restored in the inner finally; the loop there also stops at this
        // array's length in case the series count changed while painting.
        Int32[] originalBorders = new Int32[this.Chart.Series.Count];
        if (e.PaintMode != PaintMode.Print)
        {
          e.Graphics.ScaleTransform(this.Page.Converter.Zoom, this.Page.Converter.Zoom);
          RectangleF rt1 = (RectangleF)this.Page.Converter.ConvertMMToPixels(rt, true);
          rt = (RectangleF)this.Page.Converter.ConvertMMToPixels(rt, false);
          rt = rt1;
          for (Int32 i = 0; i < this.Chart.Series.Count; i++)
          {
            Int32 originalBorder = this.Chart.Series[i].BorderWidth;
            originalBorders[i] = originalBorder;
            this.Chart.Series[i].BorderWidth = (Int32)Math.Round((Double)(originalBorder / this.Page.Converter.Zoom));
          }
        }
        else
        {
          Int32 originalDpi = this.Page.Converter.Dpi;
          // The converter's DPI is swapped for the printer's only for this one conversion and then
          // put back.
          this.Page.Converter.Dpi = (Int32)e.Graphics.DpiX;
          rt = (RectangleF)Page.Converter.ConvertMMToPixels(rt, true);
          this.Page.Converter.Dpi = originalDpi;
        }
        Rectangle r = new Rectangle((Int32)rt.X, (Int32)rt.Y, (Int32)rt.Width, (Int32)rt.Height);
        this.Chart.Size = r.Size;
        try
        {
          this.Chart.Printing.PrintPaint(e.Graphics, r);
        }
        finally
        {
          if (e.PaintMode != PaintMode.Print)
          {
            for (Int32 i = 0; i < this.Chart.Series.Count && i < originalBorders.Length; i++)
            {
              this.Chart.Series[i].BorderWidth = originalBorders[i];
            }
          }
        }
      }
      finally
      {
        // Both the transform and the saved graphics state are restored, so later painting on the
        // same Graphics is unaffected by the zoom and unit changes.
        gr.Transform = origTransform;
        gr.Restore(graphicsState);
      }
    }
    #endregion

    /// <summary>
    /// Copies the source chart by saving it through its serializer and loading the stream into this
    /// item's own chart. The copy is independent, and the source must be a DataChartItem.
    /// </summary>
    protected override void CopyParams(BaseItem source)
    {
      base.CopyParams(source);
      DataChartItem s = source as DataChartItem;
      using (global::Service.IxsafenStream ms = new global::Service.IxsafenStream())
      {
        s.Chart.Serializer.Content = SerializationContents.All;
        s.Chart.Serializer.Save(ms);
        ms.Position = 0;
        this.Chart.Serializer.Reset();
        this.Chart.Serializer.Load(ms);
      }
    }
  }
}
