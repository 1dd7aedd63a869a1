/*
 * Shows and edits one property of a database object inside a designed form, using a button text
 * editor or, when the property's converter offers standard values, a combo box, plus an optional
 * caption and value image. SetObjects picks the object at Index from the list and the first
 * browsable property descriptor named PropName, and UpdateControls then builds the display from
 * that descriptor's converter, UITypeEditor and read-only flag. Edits flow back through the
 * descriptor from typed text, combo changes, the edit button or a modal drop-down, and change
 * notifications pass only while needChanged is set. A nesting lock counter is held during
 * UpdateControls so that the editors' change events ignore text set by the code itself.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Drawing.Imaging;
using Calculation.Interfaces;
using Calculation.Database;
using System.Collections.Generic;
using DevExpress.XtraLayout;
using System.ComponentModel.Design;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Calculation.Controls.FormsDesigner.Controls.Converters;
using Calculation.BaseControls;

namespace Calculation.Controls.FormsDesigner.Controls
{
	[ToolboxBitmap(typeof(FormTextBox),"ToolBox.ControlEditBox.png")]
	public class FormTextBox : BaseFormControl,IDataFormElement,IShowElement,IPropertyDescriptorItem,DevExpress.Utils.Controls.IXtraResizableControl
	{

		/// <summary>
		/// Drop-down window shown by DropDownControl; it is non-null only while that modal dialog
		/// is open, so CloseDropDown has something to close only during that time.
		/// </summary>
		private DropDownForm f = null;

		public FormTextBox()
		{
			// While inInit is set UpdateControls returns at once, so events and setters fired by
			// InitializeComponent cannot touch editors that are still being built; the finally
			// clears the flag even if setup throws.
			inInit=true;
			try
			{

				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();
				if (!this.DesignMode)
				{
					if (!this.DesignMode && ServiceManager.Instance != null  && ServiceManager.Instance.MainForm!=null)
					{
						textBox.Visible = true;
						comboBox.Visible = false;
						textBox.Bounds = GetEditorBounds();
					}
					// The editor service provider exists only at run time; bAction_Click passes it
					// to UITypeEditor.EditValue, and its IWindowsFormsEditorService entry is bound
					// to this control.
					service = new FormServiceProvider();
					service.Services.Add(typeof(IWindowsFormsEditorService), new FormTextBoxEditorService(this));
				}
			}
			finally
			{
				inInit=false;
			}
			buttonIm = ImageLoader.LoadImage("bullet_arrow_down.png");
			labelCaption.SizeChanged += new EventHandler(LabelCaption_SizeChanged);
		}

		#region IXtraResizableControl Members

		private void LabelCaption_SizeChanged(object sender, EventArgs e)
		{
		}

		bool DevExpress.Utils.Controls.IXtraResizableControl.IsCaptionVisible
		{
			get { return true; }
		}

		/// <summary>
		/// The layout may stretch the control up to 1000 pixels wide but never taller than the
		/// editor currently shown: the text box height, or the combo box height when the text box
		/// is hidden.
		/// </summary>
		Size DevExpress.Utils.Controls.IXtraResizableControl.MaxSize
		{
			get{
			int h = textBox.Height;
			if (!textBox.Visible) h = comboBox.Height;
			return new Size(1000,h);
			}
		}

		/// <summary>
		/// Событие возникает при редактировании с использованием стилей иетаторов
		/// </summary>
		public event ValueChangingEventHandler EditButtonClick;
		/// <summary>
		/// Raised by bAction_Click in place of the UITypeEditor; handlers get the current value and
		/// return the value to store in NewValue.
		/// </summary>
		protected virtual void OnEditButtonClick(ValueChangingEventArgs e)
		{
			if (EditButtonClick != null)
			{
				EditButtonClick(this,e);
			}
		}

		public event ValueChangingEventHandler GetViewValue;
		/// <summary>
		/// Raised by UpdateControls after the converter has produced the display text; a handler
		/// may replace it through NewValue, and having any handler also makes the text box
		/// read-only.
		/// </summary>
		protected virtual void OnGetViewValue(ValueChangingEventArgs e)
		{
			if (GetViewValue != null)
			{
				GetViewValue(this,e);
			}
		}
		/// <summary>
		/// Same height rule as MaxSize with a 50 pixel minimum width, so the layout item keeps a
		/// fixed height.
		/// </summary>
		Size DevExpress.Utils.Controls.IXtraResizableControl.MinSize
		{
			get
			{ 
				int h = textBox.Height;
				if (!textBox.Visible) h = comboBox.Height;
				return new Size(50,h);
			}
		}

		#endregion

		[Browsable(false)]
		public System.ComponentModel.PropertyDescriptor PropertyDescriptor
		{
			get{return pd;}
		}

		/// <summary>
		/// In design mode the caption's visibility depends on whether the parent is a
		/// FormLayoutControl, so a new parent needs a refresh.
		/// </summary>
		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged (e);
			if (DesignMode)
			{
				UpdateControls();
			}
		}
		/// <summary>
		/// Reports PropName as a property to keep, and defers every other name to the base rule.
		/// </summary>
		public override bool FilterProp(string name)
		{
			bool result;
			result = (name == "PropName");
			if (result) return true;
			return base.FilterProp (name);
		}

		public void CloseDropDown()
		{
			if (f != null) f.Close();
		}

		/// <summary>
		/// Adds one glyph button to each editor, both tagged with the same new command, so
		/// whichever editor is showing routes clicks to the command's manager and UpdateStatus can
		/// sync both buttons from one command. The buttons are appended after the built-in ones, so
		/// the fixed indexes used by bAction and bComboAction stay valid.
		/// </summary>
		public Command AddCommand(string name, string text, Image image)
		{
			Command result = new ControlCommand(name);
			EditorButton btn = new EditorButton(ButtonPredefines.Glyph);
			btn.Caption = text;
			btn.ToolTip = text;
			btn.Tag = result;
			btn.Image = image;
			this.textBox.Properties.Buttons.Add(btn);
			btn = new EditorButton(ButtonPredefines.Glyph);
			btn.Caption = text;
			btn.ToolTip = text;
			btn.Tag = result;
			btn.Image = image;
			this.comboBox.Properties.Buttons.Add(btn);
			return result;
		}
		/// <summary>
		/// Hosts the given control in a modal drop-down form 30 pixels taller than the control,
		/// placed by PositionDropDownHolder; ShowDialog blocks until the form closes, after which
		/// the control is detached before the form is disposed, so disposing the form does not
		/// dispose the control.
		/// </summary>
		public void DropDownControl(Control control)
		{
			f =  new DropDownForm(this);
			f.panel.Controls.Add(control);
			Size size = control.Size;
			f.Size = new Size(size.Width,size.Height + 30);
			control.Dock = DockStyle.Fill;
			f.StartPosition = FormStartPosition.Manual;
			PositionDropDownHolder();
			f.TopMost = true;
			f.ShowDialog();
			f.panel.Controls.Remove(control);
			f.Dispose();
			f = null;
		}
		
		/// <summary>
		/// Places the drop-down's top-left corner at the text box's bottom-right corner in screen
		/// coordinates, then keeps it inside the screen's working area. Example: with the working
		/// area ending at 1920, a point X of 1800 and a 300 wide form, 1800+300 overflows, so X
		/// becomes 1620. If the form would pass the bottom, it is moved up by its own height plus
		/// the text box height, so it opens above the editor instead.
		/// </summary>
		private void PositionDropDownHolder()
		{
			Screen screen = Screen.FromControl(this);
			Point point = PointToScreen(new Point(textBox.Right,textBox.Bottom));
			Rectangle r = screen.WorkingArea;
			if (point.X<r.X)
			{
				point.X = r.X;
			}
			else if (point.X+f.Width>r.Right)
			{
				point.X = r.Right-f.Width;
			}
			if (point.Y+f.Height>r.Bottom)
			{
				point.Offset(0,0-f.Height - textBox.Height);
			}
			f.Location = point;
			f.DesktopLocation = point;
		}

		private void f_Deactivate(object sender, System.EventArgs e)
		{
		}

		private void f_Shown(object sender, System.EventArgs e)
		{
		}

		private void f_Leave(object sender, System.EventArgs e)
		{
		}

		private void f_VisibleChanged(object sender, System.EventArgs e)
		{
		}

		private void f_LostFocus(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// obj is the object at Index in objects, pd the chosen descriptor for PropName on it and
		/// context the descriptor context passed to the converter and editor calls; SetObjects sets
		/// them together.
		/// </summary>
		private DBObject obj;
		private DBObjectList objects;
		private FormTypeDescriptorContext context;
		private FormServiceProvider service;
		System.ComponentModel.PropertyDescriptor pd;
		private string propName;
		/// <summary>
		/// While true, bAction_Click does nothing; Timer_Tick clears it.
		/// </summary>
		internal bool LockButton = false;
		
		/// <summary>
		/// Only the entry at Index is used, and only a browsable descriptor whose Name matches
		/// PropName exactly is taken, a non-browsable match being skipped. If the list is null or
		/// shorter than Index+1, for example three items with Index 3, all bindings are cleared and
		/// UpdateControls hides the control at run time.
		/// </summary>
		public void SetObjects(DBObjectList objs)
		{
			try
			{
				objects = objs;
				// Set even when the list is null, so UpdateControls runs afterwards instead of
				// returning early.
				objectSetted=true;
				if (objects != null && objects.Count > Index)
				{
					obj = objects[Index];
					System.ComponentModel.PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(obj);
					pd = null;
					foreach (System.ComponentModel.PropertyDescriptor p in pdc)
					{
						if (p.Name == PropName)
						{
							if (p.IsBrowsable)
							{
								pd = p;
								break;
							}
						}
					}
					if (pd != null)
					{
						context = new FormTypeDescriptorContext(obj,pd);
					}
					else
					{
						context = null;
					}
					UpdateControls();
				}
				else
				{
					objects = null;
					obj = null;
					pd = null;
					UpdateControls();
				}
			}
			finally
			{
				// Loading a new object is not a user edit, so a pending change flag is dropped
				// whatever path was taken.
				needChanged = false;
			}
		}
		bool objectSetted=false;

		bool IDataFormElement.ObjectSetted
		{
			get{return objectSetted;}
		}


		public override void Refresh()
		{
			UpdateControls();
			base.Refresh ();
		}



		Image buttonIm = null;

		bool inInit=false;
		bool hidded = false;
		public bool Hidded
		{
			get{return hidded;}
			set{hidded=value;}
		}
		public void UpdateControls()
		{
			// Called from a thread other than the control's own, the refresh is skipped, not
			// marshalled.
			if (InvokeRequired)
			{
				return;
			}


			// At run time nothing is shown until SetObjects has been called once, and a control
			// without PropName stays as it is.
			if (!(objectSetted || DesignMode)) return;
			if (PropName == null && !this.DesignMode) return;
			// Inside a FormLayoutControl the label is hidden, except when the editor is disabled,
			// because then the label displays the value itself.
			labelCaption.Visible = !(Parent is Calculation.Controls.FormsDesigner.Controls.FormLayoutControl) || EnabledEditor == false;
			if ((Disposing == true))
				return;
			if (inInit) return;
			// Held until the finally, so the change handlers ignore the Text and EditValue changes
			// made below; the repository BeginInit and BeginUpdate pairs are closed in the same
			// finally.
			LockChanged();
			try
			{
				((RepositoryItem) this.textBox.Properties).BeginInit();
				((RepositoryItem) this.comboBox.Properties).BeginInit();
				((RepositoryItem) this.textBox.Properties).BeginUpdate();
				((RepositoryItem) this.comboBox.Properties).BeginUpdate();
				
				textBox.Font = Font;
				comboBox.Font = Font;
				labelCaption.Font = Font;

				if (pd != null && pd.IsBrowsable)
				{
					this.Hidded = false;
					this.Visible = true;
					toolTip1.SetToolTip(labelCaption,pd.Description);
					AttributeCollection attr;
					attr = pd.Attributes;

					System.Drawing.Design.UITypeEditor Editor = 
						pd.GetEditor(typeof(System.Drawing.Design.UITypeEditor)) as System.Drawing.Design.UITypeEditor;
					if (Editor !=null)
					{
						// The picture shows when the editor can paint the value and the descriptor
						// is not a PropPropertyDescriptor, or whenever a PropertyImage is set.
						pictureBox.Visible = Editor.GetPaintValueSupported(context) && !(pd is PropPropertyDescriptor) || PropertyImage!=null;
						// Edit style None hides both edit buttons; DropDown turns them into combo
						// arrows; any other style shows them with their current kind.
						System.Drawing.Design.UITypeEditorEditStyle style = Editor.GetEditStyle(context);
						if (style == System.Drawing.Design.UITypeEditorEditStyle.None) 
						{
							bAction.Visible = false;
							bComboAction.Visible = false;
						}
						else 
						{
							bAction.Visible = true;
							bComboAction.Visible = true;
							if (style == System.Drawing.Design.UITypeEditorEditStyle.DropDown)
							{
								this.bAction.Kind = ButtonPredefines.Combo;
								bComboAction.Kind = ButtonPredefines.Combo;
							}
						}
					}
					else 
					{
						bAction.Visible = false;
						bComboAction.Visible = false;
						pictureBox.Visible = PropertyImage != null;
					}
					// Order matters: an EditButtonClick handler shows the text box button even
					// without an editor, and a read-only descriptor then hides both buttons again,
					// so read-only wins.
					if (EditButtonClick!=null) 
					{
						bAction.Visible = true;
					}
					if (pd.IsReadOnly) 
					{
						bAction.Visible = false;
						bComboAction.Visible = false;
					}

					string v = "";
					labelCaption.Text = pd.DisplayName;
					textBox.Properties.ReadOnly = false;
				
					// A failing getter or conversion is shown as its message in a read-only text
					// box instead of aborting the refresh.
					try
					{
						v = pd.Converter.ConvertToString(context,pd.GetValue(obj));
					}
					catch (Exception ex)
					{
						v = ex.Message;
						textBox.Properties.ReadOnly = true;
					}
					
					ValueChangingEventArgs args = new ValueChangingEventArgs(obj,v,this.PropName);
					OnGetViewValue(args);
					// Convert.ToString turns a null NewValue into an empty string.
					v = Convert.ToString(args.NewValue);
				
					if (EnabledEditor)
					{
						TypeConverter.StandardValuesCollection vals = 
							pd.Converter.GetStandardValues(context);
						// A converter without standard values gets the free text box; otherwise
						// the combo box lists each standard value converted to a string and sorted
						// as text, and the current text is set even if it is not in the list. With
						// VisibleEditor off typing is disabled, leaving only the buttons.
						if (vals == null || vals.Count == 0)
						{
							textBox.Visible = true;
							comboBox.Visible = false;
							textBox.Bounds = GetEditorBounds();
							textBox.Text = v;
							if (!VisibleEditor) textBox.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
						}
						else
						{
							comboBox.Visible = true;
							textBox.Visible = false;
							comboBox.Bounds = GetEditorBounds();
							comboBox.Properties.Items.Clear();
							List<string> list = new List<string>();
							foreach (object o in vals)
							{
								list.Add(pd.Converter.ConvertToString(context,o));
							}
							list.Sort();
							comboBox.Properties.Items.AddRange(list);
							comboBox.Text = v;
						}
					}
					// With the editor disabled both editors are hidden and the caption label is
					// reused to show the value, filling the editor area.
					if (!EnabledEditor)
					{
						textBox.Visible = false;
						comboBox.Visible = false;
						labelCaption.Text = v;
						labelCaption.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
						labelCaption.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
						labelCaption.AutoSizeMode = LabelAutoSizeMode.Horizontal;
						labelCaption.Bounds = GetEditorBounds();
						labelCaption.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					}
					if (PropName == "Password")
					{
						((RepositoryItemTextEdit) textBox.Properties).PasswordChar = '*';
					}



					comboBox.Enabled = !pd.IsReadOnly;
					textBox.Properties.ReadOnly = textBox.Properties.ReadOnly || pd.IsReadOnly;
					// Typed text is written back through ConvertFromString, so the box is
					// read-only when that conversion is unavailable, when an earlier conversion
					// failed, or when a GetViewValue handler may have replaced the shown text,
					// which would otherwise be parsed back as the value.
					textBox.Properties.ReadOnly = textBox.Properties.ReadOnly || !pd.Converter.CanConvertFrom(context,typeof(string)) || this.GetViewValue!=null;
					bAction.Enabled = !pd.IsReadOnly;
					bComboAction.Enabled = !pd.IsReadOnly;
					textBox.Enabled = true;
					SetImage();
				}
				else
				{
					// No descriptor: editors are disabled and emptied; the designer shows PropName
					// as caption, while at run time the whole control is hidden and marked Hidded.
					toolTip1.SetToolTip(labelCaption,null);
					pictureBox.Visible = false;
					bAction.Enabled = false;
					bComboAction.Enabled = false;
					textBox.Enabled = false;
					comboBox.Enabled = false;
					textBox.Text = "";
					if (this.DesignMode) labelCaption.Text = PropName;
					else 
						labelCaption.Text ="";
					if (this.DesignMode)
					{
						textBox.Bounds = GetEditorBounds();
					}
					if (!this.DesignMode) 
					{
						this.Hidded = true;
						this.Visible = false;
					}
				}

				UpdateButtons();
				UpdateStatus();
			}
			finally
			{
				((RepositoryItem) this.textBox.Properties).EndInit();
				((RepositoryItem) this.comboBox.Properties).EndInit();
				((RepositoryItem) this.textBox.Properties).EndUpdate();
				((RepositoryItem) this.comboBox.Properties).EndUpdate();
				UnLockChanged();
			}
		}

		/// <summary>
		/// A set PropertyImage wins, otherwise the UITypeEditor paints the current value into a new
		/// 16x16 bitmap. Only bitmaps painted here are owned: the previous one is disposed after
		/// the picture box has been given its replacement, and a PropertyImage is never disposed
		/// here.
		/// </summary>
		private void SetImage()
		{
			Bitmap oldPainted = paintedImage;
			paintedImage = null;
			if (PropertyImage == null)
			{
				System.Drawing.Design.UITypeEditor Editor = 
					pd.GetEditor(typeof(System.Drawing.Design.UITypeEditor)) as System.Drawing.Design.UITypeEditor;
				if (Editor != null)
				{
					Bitmap bmp = new Bitmap(16,16);
					Graphics g = Graphics.FromImage(bmp);
					System.Drawing.Design.PaintValueEventArgs psa = new System.Drawing.Design.PaintValueEventArgs(
						context,
						pd.GetValue(obj),
						g,
						new Rectangle(0,0,16,16));
					Editor.PaintValue(psa);
					g.Dispose();
					pictureBox.Image = bmp;
					paintedImage = bmp;
				}
				else pictureBox.Image = null;
			}
			else pictureBox.Image = PropertyImage;
			if (oldPainted != null) oldPainted.Dispose();
		}
		private Bitmap paintedImage = null;


		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout (e);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged (e);
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);
			// Becoming visible re-reads the bound value.
			if (this.Visible) UpdateControls();
		}
		private Image image;
		public System.Drawing.Image PropertyImage
		{
			get { return image; }
			set { image = value; }
		}

		/// <summary>
		/// Lays out the picture box and caption and returns the rectangle left for the editor; with
		/// the editor enabled it also sets this control's Height. The caption strip is 20 pixels
		/// and desync puts the label bottom 2 pixels above it: a 13 pixel label gets top 5, so with
		/// the label on top the editor starts at 5+13+2 = 20 and the control is the editor height
		/// plus 20.
		/// </summary>
		private Rectangle GetEditorBounds()
		{	
			int logLeft,logrTop,rigth,bottom;
			logLeft = 0;
			rigth = Width;
			logrTop = 0;
			bottom = Height;
			if (pictureBox.Visible)
			{
				pictureBox.Left = logLeft;
				pictureBox.Top = logrTop;
				logLeft = pictureBox.Right;
			}



			if (EnabledEditor)
			{
				// AutoSize is switched on to measure the caption and off again to fix its width; a
				// width under 2 falls back to measuring the text with a 400 pixel limit.
				labelCaption.AutoSize = true;
				int captionWidth = labelCaption.Width;
				if (captionWidth<2) 
				{
					Graphics g = labelCaption.CreateGraphics();
					captionWidth = (int) g.MeasureString(labelCaption.Text,labelCaption.Font,400).Width;
					g.Dispose();
				}
				int h = textBox.Height;
				if (!textBox.Visible) h = comboBox.Height;
				int sh = 20;
				labelCaption.AutoSize = false;
				labelCaption.Width = captionWidth;
				if (labelCaption.Visible && EnabledEditor)
				{
					int textHeight = labelCaption.Height;
					int desync = sh - labelCaption.Height -2;
					switch(LabelPosition) 
					{
						case LabelPositionEnum.Top: 
						{
							this.Height = h + sh;
							pictureBox.Top = 20;
							labelCaption.Left = 0;
							labelCaption.Top = desync;
							logrTop = labelCaption.Top + textHeight + 2;
							break;
						}
						// Side labels keep the control one editor high: Left starts the editor 3
						// pixels after the label, Right ends it at the label's left edge. Bottom
						// places the label at 20+desync and ends the editor at its top.
						case LabelPositionEnum.Left: 
						{
							this.Height = textBox.Height;
							pictureBox.Top = 0;
							labelCaption.Left = logLeft;
							labelCaption.Top = desync;
							logLeft = labelCaption.Right + 3;
							break;
						}
						case LabelPositionEnum.Bottom: 
						{
							this.Height = h + sh;
							pictureBox.Top = 20;
							labelCaption.Left = 0;
							labelCaption.Top = 20+desync;
							bottom = labelCaption.Top;
							break;
						}
						case LabelPositionEnum.Right: 
						{
							this.Height = textBox.Height;
							pictureBox.Top = 0;
							labelCaption.Top = desync;
							labelCaption.Left = rigth- labelCaption.Width;
							rigth = labelCaption.Left;
							break;
						}
					}
					
				}
				else
				{
					this.Height = textBox.Height;
				}
			}

			return Rectangle.FromLTRB(logLeft,logrTop,rigth,bottom);
		}

		bool needChanged=false;
		
		/// <summary>
		/// Nested lock: each LockChanged needs one UnLockChanged, and extra unlocks stop at zero
		/// instead of going negative.
		/// </summary>
		public void LockChanged()
		{
			lockedChange++;
		}

		public void UnLockChanged()
		{
			if (lockedChange>0) lockedChange--;
		}

		public bool IsLockedChanged
		{
			get{return lockedChange > 0;}
		}

		private int lockedChange=0;

		[DisplayName("Имя свойства")]
		[Category("Данные")]
		[Editor(typeof(Converters.FormPropertyEditor),typeof(UITypeEditor))]
		public string PropName
		{
			get{return propName;}
			// Only the designer refreshes at once; at run time the descriptor for the new name is
			// looked up at the next SetObjects.
			set 
			{
				propName = value;
				if (this.DesignMode) UpdateControls();
			}
		}

		private LabelPositionEnum labelPosition = LabelPositionEnum.Top;
		[DisplayName("Положение текста")]
		[Category("Расположение")]
		public LabelPositionEnum LabelPosition
		{
			get
			{
				return labelPosition;
			}
			set
			{
				labelPosition = value;
				UpdateControls();
			}
		}
		/// <summary>
		/// Raises the base change notification only while needChanged is set, so the write paths
		/// set that flag before calling here.
		/// </summary>
		public override void OnChanged()
		{
			if (needChanged) base.OnChanged ();
		}

		/// <summary>
		/// Commits typed text on validation when an edit is pending, nothing is locked and the box
		/// is editable; conversion errors are rethrown to the caller. Afterwards the flag is
		/// cleared and this control's own Validated is raised.
		/// </summary>
		private void textBox_Validated(object sender, System.EventArgs e)
		{
			try
			{
				if (!IsLockedChanged && obj != null && needChanged && !textBox.Properties.ReadOnly)
				{
					if (pd.Converter.CanConvertFrom(context,typeof(string)))
					{
						object val = pd.Converter.ConvertFromString(context,textBox.Text);
						pd.SetValue(obj,val);
					}
				}
			}		
			catch (Exception)
			{
				throw;
				
			}
			OnChanged();
			needChanged = false;
			this.OnValidated (e);
		}

		private bool setOnChange=false;
		[DisplayName("Устанавливать значение свойста при изменении текста или при валидации")]
		[Category("Данные")]
		public bool SetOnChange
		{
			get{return setOnChange;}
			set{setOnChange = value;}
		}
		


		private void textBox_TextChanged(object sender, System.EventArgs e)
		{
			if (!IsLockedChanged &&
				!textBox.Properties.ReadOnly) needChanged = true;
		}



		/// <summary>
		/// An EditButtonClick handler supplies the new value through NewValue, otherwise the
		/// descriptor's UITypeEditor edits it with the run-time service provider. The result is
		/// written, the display refreshed and a change raised; exceptions are rethrown.
		/// </summary>
		private void bAction_Click(object sender, System.EventArgs e)
		{
			try
			{
			if (!LockButton)
			{
				if (pd != null)
				{
						if (EditButtonClick!=null) 
						{
							ValueChangingEventArgs args = new ValueChangingEventArgs(obj,pd.GetValue(obj),this.PropName);
							OnEditButtonClick(args);
							object obj1 = args.NewValue;
							pd.SetValue(obj,obj1);
							UpdateControls();
							needChanged = true;
							OnChanged();
						}
						else
						{
						UITypeEditor editor = pd.GetEditor(typeof(UITypeEditor)) as UITypeEditor;
						object obj1 = editor.EditValue(context,service,pd.GetValue(obj));
						pd.SetValue(obj,obj1);
						UpdateControls();
						needChanged = true;
							OnChanged();
						}
				}
			}
			}
			catch (Exception)
			{
				throw;
				
			}

		}

		/// <summary>
		/// Wired to the combo box's EditValueChanged, so every value that parses is written at
		/// once. Conversion or write failures are swallowed, leaving the property unchanged, and
		/// the lock held by UpdateControls stops the text it sets from coming back here.
		/// </summary>
		private void comboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				if (!IsLockedChanged && obj != null)
				{
					object val = pd.Converter.ConvertFromString(context, comboBox.Text);
					pd.SetValue(obj, val);
					UpdateControls();
					needChanged = true;
					OnChanged();
				}
			}
			catch
			{
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color ControlBackColor
		{
			// Reads from the text box but writes to both editors, and to the label only when it is
			// showing the value instead of an editor.
			get 
			{
				return textBox.BackColor;
			}
			set
			{
				textBox.BackColor = value;
				comboBox.BackColor = value;
				if (!EnabledEditor) labelCaption.BackColor = value;
			}
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged (e);
		}

		protected override void OnFontChanged(EventArgs e)
		{
			// The drop-down list font follows too, and the editor area is recomputed because the
			// caption size depends on the font.
			base.OnFontChanged (e);
			textBox.Font = Font;
			comboBox.Font = Font;
			comboBox.Properties.AppearanceDropDown.Font = Font;
			textBox.Bounds = GetEditorBounds();
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl ();
		}

		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter (e);
			
		}


		

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus (e);
			// Refresh on focus is skipped while a refresh already holds the lock.
			if (!IsLockedChanged) UpdateControls();
		}

		private void bAction_Enter(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// One-shot: the timer stops at its first tick, 600 ms after being started, and lets the
		/// edit button work again.
		/// </summary>
		private void Timer_Tick(object sender, System.EventArgs e)
		{
			Timer.Stop ();
			LockButton = false;
		}
		/// <summary>
		/// Accepts a replacement object only for this control's own Index and only when the list
		/// already has that slot; it then rebinds through SetObjects, which also looks the
		/// descriptor up again.
		/// </summary>
		void IDataFormElement.SetObject(DBObject obj,int index)
		{
			if (objects != null && objects.Count > index)
			{
				if (index == Index)
				{
					objects[index] = obj;
					((IDataFormElement)this).SetObjects(objects );
				}
			}

		}


		private void pictureBox_LocationChanged(object sender, System.EventArgs e)
		{
			
		}
		/// <summary>
		/// Index 1 on the combo box and 0 on the text box are the default buttons added in
		/// InitializeComponent; command buttons from AddCommand come after them.
		/// </summary>
		private EditorButton bComboAction
		{
			get
			{	return comboBox.Properties.Buttons[1];}
		}
		private EditorButton bAction
		{
			get
			{	return textBox.Properties.Buttons[0];}
		}

		private bool enabledEditor = true;
		[DisplayName("Разрешена работа с редактором")]
		[Category("Внешний вид")]
		public bool EnabledEditor
		{
			get{ return enabledEditor;}
			set { enabledEditor = value;}
		}

		private bool visibleEditor = true;
		[DisplayName("Показывать поле ввода редактора")]
		[Category("Внешний вид")]
		public bool VisibleEditor
		{
			get{ return visibleEditor;}
			set { visibleEditor = value;}
		}


		private void textBox_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Double-click opens the editor when typing is not possible but an edit button is
			// shown.
			if ((bAction.Visible || bComboAction.Visible)&& 
				(textBox.Properties.ReadOnly || comboBox.Properties.ReadOnly))
			{
				bAction_Click(null,EventArgs.Empty);
			}
		}

		private void textBox_ButtonClick(object sender, ButtonPressedEventArgs e)
		{
			// Tagged command buttons go to their manager; of the rest, only bAction opens the
			// editor.
			Command command = e.Button.Tag as Command;
			if (command != null && command.Manager != null)
			{
				command.Manager.Execute(command);
			}
			else
			{
				if (e.Button == bAction) bAction_Click(null,EventArgs.Empty);
			}
		}
		private void textBox_EditValueChanged(object sender, EventArgs e)
		{
			// Marks an edit pending on every unlocked change. If the text parses and SetOnChange
			// is on, it is written at once inside FormControl.LockRefresh and UnLockRefresh and
			// the flag is cleared so Validated does not write it again; otherwise the flag stays
			// set for textBox_Validated. Parse failures are ignored here and come up again on
			// validation.
			if (!IsLockedChanged && obj != null)
			{
				needChanged = true;
				if (pd.Converter.CanConvertFrom(context, typeof (string)))
				{
					try
					{
						object val = pd.Converter.ConvertFromString(context, textBox.Text);
						if (SetOnChange)
						{
							FormControl.LockRefresh();
							try
							{
								pd.SetValue(obj, val);
							}
							finally
							{
								FormControl.UnLockRefresh();
							}
						}
						if (needChanged)
						{
							OnChanged();
							if (setOnChange) needChanged = false;
						}
					}
					catch
					{
					}
				}
			}

		}

		private void UpdateButtons()
		{
			// Edit buttons are sized from the editor height: a 20 pixel editor gets 15 pixel
			// buttons.
			foreach (EditorButton btn in textBox.Properties.Buttons)
			{
				btn.Width = textBox.Height - 5;
			}
			foreach (EditorButton btn in comboBox.Properties.Buttons)
			{
				btn.Width = comboBox.Height - 5;
			}
		}

		private void textBox_SizeChanged(object sender, EventArgs e)
		{
			UpdateButtons();
		}

		private void textBox_LocationChanged(object sender, EventArgs e)
		{

		}

		private void pictureBox_VisibleChanged(object sender, EventArgs e)
		{
		}

		private void comboBox_ButtonClick(object sender, ButtonPressedEventArgs e)
		{
            // The combo's edit button opens the editor, a tagged button runs its command, and then
            // all command buttons are refreshed.
            if (e.Button == bComboAction)
                {
                    bAction_Click(null, EventArgs.Empty);
                }
                Command command = e.Button.Tag as Command;
                if (command != null && command.Manager != null)
                {
                    command.Manager.Execute(command);
                }
                UpdateStatus();
		}

		/// <summary>
		/// Asks each command's manager for its status and copies Visible and Enabled onto the
		/// tagged buttons of both editors; buttons without a managed command are left as they are.
		/// </summary>
		private void UpdateStatus()
		{
			foreach (EditorButton btn in comboBox.Properties.Buttons)
			{
				Command command = btn.Tag as Command;
				if (command != null && command.Manager != null)
				{
					command.Manager.Status(command);
					btn.Visible = command.Visible;
					btn.Enabled = command.Enabled;
				}
			}
			foreach (EditorButton btn in textBox.Properties.Buttons)
			{
				Command command = btn.Tag as Command;
				if (command != null && command.Manager != null)
				{
					command.Manager.Status(command);
					btn.Visible = command.Visible;
					btn.Enabled = command.Enabled;
				}
			}


		}

		private void textBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Forwards keys from the inner editor so handlers attached to this control's KeyDown
			// see them.
			this.OnKeyDown(e);
		}

		private System.Windows.Forms.PictureBox pictureBox;
		internal System.Windows.Forms.Timer Timer;
		private Calculation.BaseControls.IxsafenLabel labelCaption;
		private DevExpress.XtraEditors.ComboBoxEdit comboBox;
		private DevExpress.XtraEditors.ButtonEdit textBox;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.ComponentModel.IContainer components = null;
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			objects  = null;
			obj = null;
			pd = null;
			context = null;
			comboBox = null;
			textBox = null;
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormTextBox));
			this.labelCaption = new Calculation.BaseControls.IxsafenLabel();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.components = new System.ComponentModel.Container();
			this.Timer = new System.Windows.Forms.Timer(this.components);
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.comboBox = new DevExpress.XtraEditors.ComboBoxEdit();
			this.textBox = new DevExpress.XtraEditors.ButtonEdit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBox.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.textBox.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// labelCaption
			// 
			this.labelCaption.Location = new System.Drawing.Point(0, 0);
			this.labelCaption.Name = "labelCaption";
			this.labelCaption.Size = new System.Drawing.Size(80, 13);
			this.labelCaption.TabIndex = 2;
			this.labelCaption.Text = "Время создания";
			// 
			// pictureBox
			// 
			this.pictureBox.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox.Image")));
			this.pictureBox.Location = new System.Drawing.Point(0, 20);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(20, 20);
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox.TabIndex = 4;
			this.pictureBox.TabStop = false;
			this.pictureBox.LocationChanged += new System.EventHandler(this.pictureBox_LocationChanged);
			this.pictureBox.VisibleChanged += new System.EventHandler(this.pictureBox_VisibleChanged);
			// 
			// Timer
			// 
			this.Timer.Interval = 600;
			this.Timer.Tick += new System.EventHandler(this.Timer_Tick);
			// 
			// comboBox
			// 
			this.comboBox.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
			this.comboBox.Location = new System.Drawing.Point(22, 19);
			this.comboBox.Name = "comboBox";
			this.comboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(-5))),
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.comboBox.Properties.DropDownRows = 15;
			this.comboBox.Size = new System.Drawing.Size(100, 20);
			this.comboBox.TabIndex = 6;
			this.comboBox.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.comboBox_ButtonClick);
			this.comboBox.EditValueChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
			// 
			// textBox
			// 
			this.textBox.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
			this.textBox.Location = new System.Drawing.Point(124, 19);
			this.textBox.Name = "textBox";
			this.textBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.textBox.Size = new System.Drawing.Size(100, 20);
			this.textBox.TabIndex = 5;
			this.textBox.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.textBox_ButtonClick);
			this.textBox.EditValueChanged += new System.EventHandler(this.textBox_EditValueChanged);
			this.textBox.LocationChanged += new System.EventHandler(this.textBox_LocationChanged);
			this.textBox.SizeChanged += new System.EventHandler(this.textBox_SizeChanged);
			this.textBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyDown);
			this.textBox.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.textBox_MouseDoubleClick);
			this.textBox.Validated += new System.EventHandler(this.textBox_Validated);
			// 
			// FormTextBox
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.comboBox);
			this.Controls.Add(this.textBox);
			this.Controls.Add(this.pictureBox);
			this.Controls.Add(this.labelCaption);
			this.Size = new System.Drawing.Size(250, 40);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBox.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.textBox.Properties)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Текстовый редактор (с возможностью редактирования через стетораы)
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ButtonEdit TextBox
		{
			get{ return textBox; }
			set { textBox = value;}
		}
	}
}
