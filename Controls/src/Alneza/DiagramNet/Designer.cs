using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

namespace Alneza.DiagramNet
{
  /// <summary>
  /// Control that shows a <see cref="Document"/>: paints its elements, selects them with the mouse
  /// (click, Ctrl+click, frame), drags the selected ones, resizes one by its corners, adds the
  /// element chosen in the document's AddElement action and deletes with the Delete key.
  /// </summary>
  public class Designer : UserControl
  {
    /// <summary>
    /// Size in screen pixels. GetCornerRectangle divides it by the zoom so the handles keep the
    /// same on-screen size; at zoom 2 they are 3 document units wide.
    /// </summary>
    private const int CornerSize = 6;
    /// <summary>
    /// A dragged rectangle smaller than this in either direction counts as a plain click in
    /// EndAddElement.
    /// </summary>
    private const int MinAddSize = 5;

    private Document document;
    private float zoom = 1;
    private bool autoSize = false;
    private bool showZoomButton = false;
    private bool resizeCornersVisible = true;

    private PointF mouseDownPoint;
    /// <summary>
    /// Controllers started on mouse down. While this list is not empty, a drag is in progress and
    /// takes priority over resizing and framing.
    /// </summary>
    private List<IMoveController> moving = new List<IMoveController>();
    private bool selecting = false;
    private bool adding = false;
    /// <summary>
    /// Keeps the signed size from the mouse-down point to the current point. It is normalised with
    /// GetUnsignedRectangle before it is drawn or used.
    /// </summary>
    private RectangleF selectionRectangle;
    private RectangleElement resizeElement = null;
    /// <summary>
    /// The corner opposite the grabbed one. It stays fixed while the grabbed corner follows the
    /// mouse.
    /// </summary>
    private PointF resizeAnchor;

    private RectangleElement editElement = null;
    private TextBox labelEditBox;
    private Button zoomInButton;
    private Button zoomOutButton;

    private ElementSelectionEventHandler elementSelection;
    private UpdateDataEventHandler updateElementData;

    public Designer()
    {
      // Double-buffered user painting avoids flicker from the frequent Invalidate calls during
      // drags. Selectable lets Focus give the control the Delete key.
      SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
        ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);

      zoomInButton = new Button();
      zoomInButton.Text = "+";
      zoomInButton.Bounds = new Rectangle(2, 2, 22, 22);
      // Each click multiplies or divides the zoom by 1.25 through the Zoom setter, which also
      // updates scroll size and repaints; for example 1 becomes 1.25, then 1.5625.
      zoomInButton.Click += delegate { Zoom = zoom * 1.25f; };
      zoomOutButton = new Button();
      zoomOutButton.Text = "-";
      zoomOutButton.Bounds = new Rectangle(26, 2, 22, 22);
      zoomOutButton.Click += delegate { Zoom = zoom / 1.25f; };
      zoomInButton.Visible = zoomOutButton.Visible = showZoomButton;
      Controls.Add(zoomInButton);
      Controls.Add(zoomOutButton);

      // The control starts with its own Document, so properties and painting have one to use
      // before another is assigned.
      document = new Document();
      RecreateEventsHandlers(false);
    }

    #region Properties

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Document Document
    {
      get { return document; }
      set
      {
        // The handler is detached from the old document first so that document no longer repaints
        // this control. Drag and resize state tied to its elements is then dropped.
        if (document != null)
          RecreateEventsHandlers(true);
        document = value;
        RecreateEventsHandlers(false);
        moving.Clear();
        resizeElement = null;
        UpdateScrollSize();
        Invalidate();
      }
    }

    public bool EditMode
    {
      get { return document.EditMode; }
      set
      {
        document.EditMode = value;
        Invalidate();
      }
    }

    public float Zoom
    {
      get { return zoom; }
      set
      {
        if (value <= 0) return;
        zoom = value;
        UpdateScrollSize();
        Invalidate();
      }
    }

    public bool ShowZoomButton
    {
      get { return showZoomButton; }
      set
      {
        showZoomButton = value;
        zoomInButton.Visible = zoomOutButton.Visible = value;
      }
    }

    /// <summary>
    /// When set, the diagram is scaled to fit the document's ControlSize instead of using Zoom.
    /// </summary>
    public override bool AutoSize
    {
      get { return autoSize; }
      set
      {
        autoSize = value;
        UpdateScrollSize();
        Invalidate();
      }
    }

    private float EffectiveZoom
    {
      get
      {
        // The zoom is chosen so the whole extent fits. For a ControlSize of 400 by 300 and extents
        // of 800 by 400, this gives min(0.5, 0.75) = 0.5. With empty extents it falls back to
        // zoom.
        if (autoSize && !document.ControlSize.IsEmpty)
        {
          SizeF ext = document.GetExtents();
          if (ext.Width > 0 && ext.Height > 0)
            return Math.Min(document.ControlSize.Width / ext.Width, document.ControlSize.Height / ext.Height);
        }
        return zoom;
      }
    }

    #endregion

    #region Events

    public event ElementSelectionEventHandler ElementSelection
    {
      add { elementSelection += value; }
      remove { elementSelection -= value; }
    }

    /// <summary>
    /// Raised for each element by <see cref="UpdateData"/>.
    /// </summary>
    public event UpdateDataEventHandler UpdateElementData
    {
      add { updateElementData += value; }
      remove { updateElementData -= value; }
    }

    protected virtual void OnElementSelection(ElementSelectionEventArgs e)
    {
      if (elementSelection != null)
        elementSelection(this, e);
    }

    #endregion

    #region Public methods

    public void Save(Stream stream)
    {
      document.Save(stream);
    }

    public void Open(Stream stream)
    {
      HideResizeCorners();
      document.Open(stream);
      UpdateScrollSize();
      Invalidate();
    }

    /// <summary>
    /// Asks every element for its data: all BeforeUpdateData, then UpdateElementData and
    /// UpdateData element by element, then all AfterUpdateData.
    /// </summary>
    public void UpdateData()
    {
      // The list is read once, so all three passes visit the same elements in the same order.
      List<BaseElement> list = document.Elements.GetList();
      foreach (BaseElement el in list)
        el.BeforeUpdateData();
      foreach (BaseElement el in list)
      {
        if (updateElementData != null)
          updateElementData(this, new UpdateDataEventArgs(el));
        el.UpdateData();
      }
      foreach (BaseElement el in list)
        el.AfterUpdateData();
      UpdateScrollSize();
      Invalidate();
    }

    /// <summary>
    /// Hides the resize corners until the selection is next changed with the mouse.
    /// </summary>
    public void HideResizeCorners()
    {
      // The corners become visible again only when OnMouseDown, OnMouseUp or EndAddElement change
      // the selection.
      resizeCornersVisible = false;
      resizeElement = null;
      Invalidate();
    }

    #endregion

    #region Protected methods

    protected virtual void RecreateEventsHandlers(bool reset)
    {
      // A true argument removes the handler and false adds it. The Document setter calls them as a
      // pair around the swap.
      if (reset)
        document.AppearanceChanged -= new EventHandler(Document_AppearanceChanged);
      else
        document.AppearanceChanged += new EventHandler(Document_AppearanceChanged);
    }

    /// <summary>
    /// Adds an element of the document's ElementType in the rectangle drawn with the mouse; a
    /// plain click keeps the element's own size.
    /// </summary>
    protected virtual void EndAddElement(RectangleF selectionRectangle)
    {
      Type t = document.ElementType;
      if (t != null)
      {
        // ElementType must derive from BaseElement and have a public parameterless constructor, or
        // this line throws.
        BaseElement el = (BaseElement)Activator.CreateInstance(t);
        el.Location = selectionRectangle.Location;
        // For example, a 3 by 40 drag places the element at the drag start but keeps its default
        // size.
        if (selectionRectangle.Width >= MinAddSize && selectionRectangle.Height >= MinAddSize)
          el.Size = selectionRectangle.Size;
        document.AddElement(el);
        // The action returns to Select after a single add, whether or not a type was set.
        document.Action = DesignerAction.Select;
        document.ClearSelection();
        document.SelectElement(el);
        resizeCornersVisible = true;
        OnElementSelection(new ElementSelectionEventArgs(document.SelectedElements));
      }
      else
        document.Action = DesignerAction.Select;
      UpdateScrollSize();
    }

    protected virtual void DeleteSelectedElements()
    {
      document.DeleteSelectedElements();
    }

    #endregion

    #region Painting

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      Graphics g = e.Graphics;
      g.SmoothingMode = SmoothingMode.AntiAlias;
      g.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
      float z = EffectiveZoom;
      g.ScaleTransform(z, z);

      foreach (BaseElement el in document.GetDrawOrder())
        el.Paint(g);

      // Counts only the frames actually drawn, so selIndex skips hidden or controller-less
      // elements.
      int i = 0;
      foreach (BaseElement el in document.SelectedElements)
      {
        IController ctrl = Document.GetController(el);
        if (el.Visible && ctrl != null)
          ctrl.DrawSelection(g, i++);
      }

      // The corners are painted after the elements and selection frames so they stay on top.
      RectangleElement corners = GetResizableElement();
      if (corners != null)
      {
        foreach (PointF p in GetCorners(corners))
          g.FillRectangle(Brushes.Black, GetCornerRectangle(p));
      }

      if (selecting || adding)
      {
        using (Pen pen = new Pen(Color.Gray, 1))
        {
          pen.DashStyle = DashStyle.Dash;
          RectangleF r = BaseElement.GetUnsignedRectangle(selectionRectangle);
          g.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
        }
      }
    }

    private void Document_AppearanceChanged(object sender, EventArgs e)
    {
      UpdateScrollSize();
      Invalidate();
    }

    private void UpdateScrollSize()
    {
      if (document == null) return;
      SizeF ext = document.GetExtents();
      float z = EffectiveZoom;
      // The size is rounded up and given a 10 pixel margin; extents of 200.3 by 100 at zoom 2 give
      // 411 by 210.
      AutoScrollMinSize = new Size((int)Math.Ceiling(ext.Width * z) + 10, (int)Math.Ceiling(ext.Height * z) + 10);
    }

    #endregion

    #region Resize corners

    /// <summary>
    /// The single selected rectangle in edit mode, whose corners can be dragged.
    /// </summary>
    private RectangleElement GetResizableElement()
    {
      if (!resizeCornersVisible || !document.EditMode || document.SelectedElements.Count != 1)
        return null;
      RectangleElement el = document.SelectedElements[0] as RectangleElement;
      if (el == null || !el.Visible)
        return null;
      return el;
    }

    private static PointF[] GetCorners(BaseElement el)
    {
      RectangleF r = el.GetUnsignedRectangle();
      return new PointF[]
      {
        new PointF(r.Left, r.Top),
        new PointF(r.Right, r.Top),
        new PointF(r.Right, r.Bottom),
        new PointF(r.Left, r.Bottom)
      };
    }

    private RectangleF GetCornerRectangle(PointF p)
    {
      float s = CornerSize / EffectiveZoom;
      return new RectangleF(p.X - s / 2, p.Y - s / 2, s, s);
    }

    #endregion

    #region Mouse and keyboard

    private PointF ToDocument(Point p)
    {
      float z = EffectiveZoom;
      // AutoScrollPosition is zero or negative, so subtracting it adds the scrolled distance. At
      // zoom 2, scrolled 100 pixels right, screen x 50 maps to 75.
      return new PointF((p.X - AutoScrollPosition.X) / z, (p.Y - AutoScrollPosition.Y) / z);
    }

    private bool ModifierCtrl
    {
      get { return (ModifierKeys & Keys.Control) == Keys.Control; }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      // Commits an open label edit before the click can change the selection.
      EndLabelEdit(true);
      Focus();
      if (e.Button != MouseButtons.Left)
        return;

      PointF p = ToDocument(e.Location);
      mouseDownPoint = p;
      selectionRectangle = new RectangleF(p, SizeF.Empty);

      // In edit mode, adding takes precedence over hits on corners and elements. The rectangle is
      // completed in OnMouseUp.
      if (document.Action == DesignerAction.AddElement && document.EditMode)
      {
        adding = true;
        return;
      }

      RectangleElement resizable = GetResizableElement();
      if (resizable != null)
      {
        PointF[] corners = GetCorners(resizable);
        for (int i = 0; i < corners.Length; i++)
        {
          // Handles are tested before elements, so a handle over another element resizes instead
          // of selecting. GetCorners lists corners clockwise, so (i + 2) % 4 is the diagonal
          // opposite; top-right (1) anchors bottom-left (3).
          if (GetCornerRectangle(corners[i]).Contains(p))
          {
            resizeElement = resizable;
            resizeAnchor = corners[(i + 2) % 4];
            return;
          }
        }
      }

      BaseElement el = document.FindElement(p);
      bool changed = false;
      if (el == null)
      {
        // Clicking empty space clears the selection unless Ctrl is held. Either way a frame
        // selection starts, and it adds to whatever remains selected.
        if (!ModifierCtrl && document.SelectedElements.Count > 0)
        {
          document.ClearSelection();
          changed = true;
        }
        selecting = true;
      }
      else
      {
        if (ModifierCtrl)
        {
          if (document.SelectedElements.Contains(el))
            document.UnSelectElement(el);
          else
            document.SelectElement(el);
          changed = true;
        }
        else if (!document.SelectedElements.Contains(el))
        {
          document.ClearSelection();
          document.SelectElement(el);
          changed = true;
        }

        // A Ctrl-click may have just unselected the element. Only if it is still selected do all
        // selected movable elements start dragging together, each keeping its own offset from the
        // same point.
        if (document.SelectedElements.Contains(el))
        {
          foreach (BaseElement sel in document.SelectedElements)
          {
            IMoveController mc = Document.GetController(sel) as IMoveController;
            if (mc != null && mc.CanMove)
            {
              mc.Start(p);
              moving.Add(mc);
            }
          }
        }
      }

      if (changed)
      {
        resizeCornersVisible = true;
        OnElementSelection(new ElementSelectionEventArgs(document.SelectedElements));
      }
      Invalidate();
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      PointF p = ToDocument(e.Location);
      if (moving.Count > 0)
      {
        foreach (IMoveController mc in moving)
          mc.Move(p);
        Invalidate();
      }
      else if (resizeElement != null)
      {
        // Min and Max let the mouse cross the anchor; the rectangle flips rather than getting a
        // negative size.
        RectangleF r = RectangleF.FromLTRB(Math.Min(p.X, resizeAnchor.X), Math.Min(p.Y, resizeAnchor.Y),
          Math.Max(p.X, resizeAnchor.X), Math.Max(p.Y, resizeAnchor.Y));
        resizeElement.Location = r.Location;
        resizeElement.Size = r.Size;
        Invalidate();
      }
      else if (selecting || adding)
      {
        selectionRectangle = new RectangleF(mouseDownPoint.X, mouseDownPoint.Y,
          p.X - mouseDownPoint.X, p.Y - mouseDownPoint.Y);
        Invalidate();
      }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      if (moving.Count > 0)
      {
        // A copy is ended so that the list is already empty while End runs.
        List<IMoveController> ended = new List<IMoveController>(moving);
        moving.Clear();
        foreach (IMoveController mc in ended)
          mc.End();
        UpdateScrollSize();
      }
      else if (resizeElement != null)
      {
        resizeElement = null;
        UpdateScrollSize();
      }
      else if (adding)
      {
        adding = false;
        EndAddElement(BaseElement.GetUnsignedRectangle(selectionRectangle));
      }
      else if (selecting)
      {
        selecting = false;
        RectangleF r = BaseElement.GetUnsignedRectangle(selectionRectangle);
        // A frame with zero width or height (a click without a drag) selects nothing. A selection
        // cleared on mouse down stays cleared without an ElementSelection event.
        if (r.Width > 0 && r.Height > 0)
        {
          foreach (BaseElement el in document.FindElements(r))
            document.SelectElement(el);
          resizeCornersVisible = true;
          OnElementSelection(new ElementSelectionEventArgs(document.SelectedElements));
        }
      }
      Invalidate();
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
      // Deleting is allowed only in edit mode with something selected.
      if (e.KeyCode == Keys.Delete && document.EditMode && document.SelectedElements.Count > 0)
      {
        DeleteSelectedElements();
        HideResizeCorners();
        // The event carries the selection left after deletion, so listeners see the change.
        OnElementSelection(new ElementSelectionEventArgs(document.SelectedElements));
        Invalidate();
      }
    }

    #endregion

    #region Label editing

    /// <summary>
    /// In edit mode a double click on a rectangle whose label is not read-only edits the label.
    /// </summary>
    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
      base.OnMouseDoubleClick(e);
      if (!document.EditMode || e.Button != MouseButtons.Left)
        return;
      RectangleElement el = document.FindElement(ToDocument(e.Location)) as RectangleElement;
      if (el == null || el.Label.ReadOnly)
        return;

      // The text box is created on first use and reused afterwards.
      if (labelEditBox == null)
      {
        labelEditBox = new TextBox();
        labelEditBox.KeyDown += new KeyEventHandler(LabelEditBox_KeyDown);
        labelEditBox.Leave += delegate { EndLabelEdit(true); };
        Controls.Add(labelEditBox);
      }
      editElement = el;
      RectangleF r = el.LabelBounds;
      float z = EffectiveZoom;
      labelEditBox.Bounds = new Rectangle((int)(r.X * z) + AutoScrollPosition.X, (int)(r.Y * z) + AutoScrollPosition.Y,
        Math.Max((int)(r.Width * z), 20), labelEditBox.PreferredHeight);
      labelEditBox.Text = el.Label.Text;
      labelEditBox.Visible = true;
      labelEditBox.Focus();
      labelEditBox.SelectAll();
    }

    private void LabelEditBox_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Enter)
        EndLabelEdit(true);
      else if (e.KeyCode == Keys.Escape)
        EndLabelEdit(false);
    }

    private void EndLabelEdit(bool accept)
    {
      if (editElement == null)
        return;
      RectangleElement el = editElement;
      // Clearing editElement first makes the Leave handler, which can fire when the box hides or
      // loses focus, return at once instead of applying the text twice.
      editElement = null;
      if (accept)
        el.Label.Text = labelEditBox.Text;
      labelEditBox.Visible = false;
      Invalidate();
    }

    #endregion
  }
}
