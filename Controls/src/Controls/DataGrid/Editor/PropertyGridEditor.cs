/*
 * Edits one property value inside a grid cell: SetEditValue supplies the value, plus the property
 * descriptor and owning object through a dictionary, and SetObject and UpdateControls then show
 * either a button text box or, when the type converter offers standard values, a combo box. Val
 * holds the current value, and EditValueChanged is raised when typing, a combo selection, a
 * UITypeEditor or the create-formula callback changes it. UITypeEditors reach the control through
 * the service provider built in the constructor, whose IWindowsFormsEditorService hosts drop-downs
 * in a modal form placed next to the text box. A lock counter keeps the change handlers quiet
 * while UpdateControls writes editor text itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.PropertyGridInternal;
using Calculation.Database;
using DevExpress.XtraEditors;

namespace Calculation.Controls.DataGrid.Editor
{
	public class PropertyGridEditorControl : UserControl, IEditValue, IRepositoryItemCreateFormula
	{
		/// <summary>
		/// Holds the drop-down form only while DropDownControl's ShowDialog is running and is null
		/// otherwise, so CloseDropDown does nothing outside that window.
		/// </summary>
		private PropertyGridDropDownForm f;

		private bool loaded;

		protected PropertyDescriptor pd;

		internal object obj;

		/// <summary>
		/// Every editing path writes the new value here before raising EditValueChanged; EditValue
		/// and GetEditValue read it back.
		/// </summary>
		public object Val;

		private string propName;

		private GridEditorDescriptorContext context;

		private GridEditorServiceProvider service;

		/// <summary>
		/// While true, bAction_Click skips the UITypeEditor; it is set when the editor style is
		/// DropDown and cleared by Timer_Tick or when editing throws.
		/// </summary>
		internal bool LockButton;

		/// <summary>
		/// Called on a button click before any UITypeEditor; if it marks its arguments Handled, its
		/// Value replaces Val.
		/// </summary>
		private RepositoryItemCreateFormula createFormulaMethod;

		/// <summary>
		/// Queried in UpdateControls; when its arguments report CanSelect, the ellipsis button is
		/// shown whatever UITypeEditor the property has.
		/// </summary>
		private RepositoryItemCreateFormula cancreateFormulaMethod;

		internal Timer Timer;

		private ButtonEdit textBox;

		private ComboBoxEdit comboBox;

		private Image buttonIm = null;

		/// <summary>
		/// Nesting depth of LockChanged calls; change handlers do nothing while it is above zero.
		/// </summary>
		private int lockedChange = 0;

		private System.Collections.Generic.Dictionary<string,object> dictionary = new System.Collections.Generic.Dictionary<string, object>();

		/// <summary>
		/// Set by text edits and the formula path; the text-box handlers raise OnChanged only while
		/// it is set and clear it afterwards.
		/// </summary>
		private bool needChanged = false;
		private System.ComponentModel.IContainer components = null;

		public PropertyGridEditorControl()
		{
			this.InitializeComponent();

			if (!this.DesignMode)
			{
				if (!this.DesignMode && ServiceManager.Instance != null && ServiceManager.Instance.MainForm != null)
				{
					this.textBox.Visible = true;
					this.comboBox.Visible = false;
					this.textBox.Bounds = this.GetEditorBounds();
				}
				
				// The provider is only built outside design mode, so at design time editors would
				// receive a null provider.
				this.service = new GridEditorServiceProvider();

				this.service.Services.Add(typeof(IWindowsFormsEditorService), new PropertyGridEditorService(this));
			}

			this.buttonIm = ImageLoader.LoadImage("bullet_arrow_down.png");
		}

		/// <summary>
		/// The text box has exactly one button, added in InitializeComponent, so index 0 is fixed
		/// by that order.
		/// </summary>
		private DevExpress.XtraEditors.Controls.EditorButton bAction
		{
			get
			{
				return this.textBox.Properties.Buttons[0];
			}
		}

		/// <summary>
		/// Index 1 is the second combo button; index 0 is the Combo button that opens the list.
		/// </summary>
		private DevExpress.XtraEditors.Controls.EditorButton bComboAction
		{
			get
			{
				return this.comboBox.Properties.Buttons[1];
			}
		}

		private void TextBox_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			// Double-click opens the editor only when a button is shown and an editor is
			// read-only, so typing is impossible and double-click stands in for the button.
			if ((bAction.Visible || bComboAction.Visible) && (textBox.Properties.ReadOnly || comboBox.Properties.ReadOnly))
			{
				this.bAction_Click(null, EventArgs.Empty);
			}
		}

		public void CloseDropDown()
		{
			if (f != null) f.Close();
		}

		public void DropDownControl(Control control)
		{
			// DropDownControl blocks in ShowDialog until CloseDropDown or the user closes the
			// form.
			f = new PropertyGridDropDownForm(this);
			f.panel.Controls.Add(control);
			// The form is sized before positioning so PositionDropDownHolder works with its final
			// width and height.
			f.Size = control.Size;
			control.Dock = DockStyle.Fill;
			f.StartPosition = FormStartPosition.Manual;

			PositionDropDownHolder();
			f.TopMost = true;

			f.ShowDialog();
			// The hosted control is removed before the form is disposed, so disposing the form
			// does not dispose the editor's control.
			f.panel.Controls.Remove(control);
			f.Dispose();
			f = null;
		}

		/// <summary>
		/// Anchors the form at the text box's bottom-right corner on screen and keeps it inside the
		/// working area. Example: working area right edge 1920, anchor X 1800, form width 300 gives
		/// 2100 &gt; 1920, so X becomes 1620. If the bottom overflows, the form moves up by its own
		/// height plus the text box height so it sits above the box.
		/// </summary>
		private void PositionDropDownHolder()
		{
			Screen screen = Screen.FromControl(this.textBox);
			Point p = this.PointToScreen(new Point(this.textBox.Right, this.textBox.Bottom));

			Rectangle bounds = screen.WorkingArea;

			if (p.X < bounds.X)
			{
				p.X = bounds.X;
			}
			else if (p.X + f.Width > bounds.Right)
			{
				p.X = bounds.Right - f.Width;
			}

			if (p.Y + f.Height > bounds.Bottom)
			{
				p.Offset(0, 0 - f.Height - this.textBox.Height);
			}

			f.Location = p;
			this.f.DesktopLocation = new System.Drawing.Point(p.X, p.Y);
		}

		private void f_Deactivate(object sender, EventArgs e)
		{
		}

		private void f_Shown(object sender, EventArgs e)
		{

		}
		private void f_Leave(object sender, EventArgs e)
		{
		}

		private void f_VisibleChanged(object sender, EventArgs e)
		{
		}
		private void f_LostFocus(object sender, EventArgs e)
		{
		}
		/// <summary>
		/// Val is replaced only when both obj and pd are non-null; otherwise the previous Val stays
		/// while UpdateControls shows the new state.
		/// </summary>
		internal void SetObject(object obj, PropertyDescriptor pd, object value)
		{
			try
			{
				this.obj = obj;
				this.pd = pd;

				if (obj != null)
				{
					if (pd != null)
					{
						if (value is CellTagObject)
						{
							// Grid cells may deliver a CellTagObject wrapper; only its inner Value
							// is edited.
							value = (value as CellTagObject).Value;
						}
						context = new GridEditorDescriptorContext(obj, pd);
						Val = value;
					}
					else
					{
						context = null;
					}

					UpdateControls();
				}
				else
				{

					// With no owning object both fields are cleared, so UpdateControls takes its
					// disabled, empty-text branch.
					this.obj = null;
					this.pd = null;
					UpdateControls();
				}

				// Preselecting the text lets the first keystroke replace the whole value.
				if (this.textBox.Visible && this.textBox.Text.Length > 0)
				{
					this.textBox.SelectAll();
				}
			}
			finally
			{

			}
		}

		public override void Refresh()
		{
			this.UpdateControls();
			base.Refresh();
		}

		public PropertyDescriptor PropertyDescriptor
		{
			get
			{
				return pd;
			}
			set
			{
				pd = value;
			}
		}
		public object Object
		{
			get
			{
				return obj;
			}
			set
			{
				obj = value;
			}
		}
		public string PropName
		{
			get
			{
				return propName;
			}
			set
			{
				propName = value;
			}
		}

		/// <summary>
		/// Returns early while hidden; OnVisibleChanged calls it again on showing, so changes made
		/// while hidden are applied then. The lock keeps programmatic text writes from reaching the
		/// EditValueChanged handlers, which would otherwise parse them back into Val and raise
		/// events.
		/// </summary>
		public void UpdateControls()
		{

			if (!this.Visible) return;

			this.LockChanged();
			try
			{
				if (pd != null)
				{
					CreateFormulaEventArgs e = null;


					if (this.CanCreateFormulaMethod != null)
					{
						// The formula check only applies to PropPropertyDescriptor; a Property is
						// built from its template and element, loaded with the current value, and
						// passed to the callback.
						if (this.PropertyDescriptor is PropPropertyDescriptor)
						{
							Property pr = new Property((this.PropertyDescriptor as PropPropertyDescriptor).PropertyTemplate, (this.PropertyDescriptor as PropPropertyDescriptor).Elem as DBObject);
							pr.Value = this.PropertyDescriptor.GetValue((this.PropertyDescriptor as PropPropertyDescriptor).Elem);

							e = new CreateFormulaEventArgs(pr);

							this.CanCreateFormulaMethod(e);
						}
					}

					if (e != null && e.CanSelect)
					{
						bAction.Visible = true;
						bComboAction.Visible = true;

						bAction.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Ellipsis;
						bComboAction.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Ellipsis;
					}
					else
					{
						// Without a formula choice the UITypeEditor edit style decides: None or no
						// editor hides the buttons, Modal shows an ellipsis, DropDown a down
						// arrow.
						UITypeEditor editor = pd.GetEditor(typeof(UITypeEditor)) as UITypeEditor;

						if (editor != null)
						{
							UITypeEditorEditStyle editStyle = editor.GetEditStyle(context);
							if (editStyle == UITypeEditorEditStyle.None)
							{
								bAction.Visible = false;
								bComboAction.Visible = false;
							}
							else
							{
								bAction.Visible = true;
								bComboAction.Visible = true;

								bAction.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Ellipsis;
								bComboAction.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Ellipsis;

								if (editStyle == UITypeEditorEditStyle.DropDown)
								{
									bAction.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Down;
									bComboAction.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Down;
								}
							}
						}
						else
						{
							bAction.Visible = false;
							bComboAction.Visible = false;
						}
					}

					// Read-only properties never show the button, whatever was decided above.
					if (pd.IsReadOnly)
					{
						bAction.Visible = false;
						bComboAction.Visible = false;
					}

					// Converted once and written into whichever editor ends up visible.
					string value1 = pd.Converter.ConvertToString(context, this.Val);

					TypeConverter.StandardValuesCollection v = pd.Converter.GetStandardValues(context);

					// No standard values means free text; otherwise the combo is filled with each
					// standard value's string form.
					if (v == null || v.Count == 0)
					{
						this.textBox.Visible = true;
						this.comboBox.Visible = false;
						this.textBox.Dock = DockStyle.Fill;
						this.textBox.Text = value1;
					}
					else
					{
						this.comboBox.Visible = true;
						this.textBox.Visible = false;
						this.comboBox.Dock = DockStyle.Fill;
						// Clearing first stops repeated UpdateControls calls from duplicating the
						// list.
						this.comboBox.Properties.Items.Clear();

						foreach (object o in v)
							this.comboBox.Properties.Items.Add(pd.Converter.ConvertToString(context, o));
						this.comboBox.Text = value1;
					}

					this.comboBox.Enabled = !pd.IsReadOnly;
					textBox.Properties.ReadOnly = pd.IsReadOnly;
					comboBox.Properties.ReadOnly = pd.IsReadOnly;
					// A converter that cannot parse strings also makes the text box read-only, so
					// the value can then change only through the button or double-click.
					textBox.Properties.ReadOnly = textBox.Properties.ReadOnly || !pd.Converter.CanConvertFrom(context, typeof(string));
					bAction.Enabled = !pd.IsReadOnly;
					bComboAction.Enabled = !pd.IsReadOnly;
					// Both editors are re-enabled here after the read-only checks above; read-only
					// state is carried by the buttons and the editors' ReadOnly flags, not by
					// Enabled.
					this.textBox.Enabled = true;
					this.comboBox.Enabled = true;
					SetImage();
				}
				else
				{
					// Without a descriptor nothing can be edited: both editors and buttons are
					// disabled and the text is emptied.
					this.bAction.Enabled = false;
					this.bComboAction.Enabled = false;
					this.textBox.Enabled = false;
					this.comboBox.Enabled = false;
					this.textBox.Text = "";
				}
			}
			finally
			{
				this.UnLockChanged();
			}
		}

		private void SetImage()
		{
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (this.Visible)
			{
				this.UpdateControls();

				this.textBox.SelectAll();
			}
		}

		/// <summary>
		/// Returns the whole client area; at the designer size of 316 by 20 that is (0, 0, 316,
		/// 20).
		/// </summary>
		private Rectangle GetEditorBounds()
		{
			int left = 0;
			int right = this.Width;
			int top = 0;
			int bottom = this.Height;

			return Rectangle.FromLTRB(left, top, right, bottom);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			this.textBox.Focus();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
		}

		/// <summary>
		/// Tries the create-formula callback first and falls back to the UITypeEditor only when the
		/// callback is absent, the descriptor is not a PropPropertyDescriptor, or the callback
		/// leaves Handled false.
		/// </summary>
		private void bAction_Click(object sender, EventArgs e)
		{
			try
			{
				CreateFormulaEventArgs e1 = null;
				if (this.CreateFormulaMethod != null)
				{
					if (this.PropertyDescriptor is PropPropertyDescriptor)
					{
						Property pr = new Property((this.PropertyDescriptor as PropPropertyDescriptor).PropertyTemplate, (this.PropertyDescriptor as PropPropertyDescriptor).Elem as DBObject);
						pr.Value = this.PropertyDescriptor.GetValue((this.PropertyDescriptor as PropPropertyDescriptor).Elem);
						e1 = new CreateFormulaEventArgs(pr);
						this.CreateFormulaMethod(e1);
						if (e1.Handled)
						{
							this.needChanged = true;
							this.Val = e1.Value;
							this.UpdateControls();
							this.OnChanged();
						}
					}
				}

				if (e1 == null || !e1.Handled)
				{
					if (!this.LockButton && pd != null)
					{
						object oldVal = this.Val;

						UITypeEditor editor = pd.GetEditor(typeof(UITypeEditor)) as UITypeEditor;
						if (editor.GetEditStyle(this.context) == UITypeEditorEditStyle.DropDown)
							this.LockButton = true;

						// EditValue runs synchronously; drop-down editors call back into
						// DropDownControl through the service, which blocks until the form closes.
						object res = editor.EditValue(this.context, this.service, this.Val);


						this.Val = res;
						object val = this.Val;

						bool isChanged = false;

						// Both null counts as unchanged, exactly one null as changed, otherwise
						// Equals decides; an editor returning 5 for an old 5 raises no event.
						if (oldVal == null && val == null)
						{
							isChanged = false;
						}
						else
						{
							if (oldVal == null || val == null)
								isChanged = true;
							else if (!oldVal.Equals(val))
								isChanged = true;
						}
						if (isChanged)
						{
							this.UpdateControls();
							this.OnChanged();
						}
					}
				}
			}
			catch
			{
				// Every exception from the editor or callback is swallowed here; resetting
				// LockButton keeps the next click from being ignored.
				LockButton = false;
			}
		}

		public void OnChanged()
		{
			if (this.EditValueChanged != null)
				this.EditValueChanged(this, EventArgs.Empty);
		}

		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
		}

		/// <summary>
		/// Focus given to the user control is passed to the text box when it is the visible editor.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			if (this.textBox.Visible)
				this.textBox.Focus();
	
			base.OnGotFocus(e);
		}

		private void bAction_Enter(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Works as a one-shot: it stops itself, then releases LockButton; the interval is set in
		/// InitializeComponent.
		/// </summary>
		private void Timer_Tick(object sender, EventArgs e)
		{
			Timer.Stop();
			LockButton = false;
		}

		private void textBox_DoubleClick(object sender, EventArgs e)
		{
			if ((bAction.Visible || bComboAction.Visible) && (textBox.Properties.ReadOnly || comboBox.Properties.ReadOnly))
			{
				this.bAction_Click(null, EventArgs.Empty);
			}
		}

		private void textBox_MouseDoubleClick(object sender, MouseEventArgs e)
		{
		}

		/// <summary>
		/// Parses on every text change; parse errors are ignored, so incomplete input leaves Val as
		/// it was, and an event is raised only when the parsed value differs, compared null-safely.
		/// </summary>
		private void textBox_EditValueChanged(object sender, EventArgs e)
		{
			if (!this.IsLockedChanged && this.obj != null)
			{
				this.needChanged = true;
				if (this.pd.Converter.CanConvertFrom(this.context, typeof(string)))
				{
					try
					{
						object val = this.pd.Converter.ConvertFromString(this.context, this.textBox.Text);

						if (!Object.Equals(this.Val, val))
						{
							this.Val = val;

							if (this.needChanged)
							{
								this.OnChanged();
								this.needChanged = false;
							}
						}
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Calls nest, so each LockChanged needs a matching UnLockChanged.
		/// </summary>
		public void LockChanged()
		{
			this.lockedChange++;
		}

		public void UnLockChanged()
		{
			// The counter never goes below zero, so an extra unlock has no effect.
			if (this.lockedChange > 0) this.lockedChange--;
		}

		public bool IsLockedChanged
		{
			get
			{
				return this.lockedChange > 0;
			}
		}

		/// <summary>
		/// Converts the combo text and raises OnChanged on every change outside a lock, without
		/// comparing with the previous Val.
		/// </summary>
		private void comboBox_EditValueChanged(object sender, EventArgs e)
		{
			if (!this.IsLockedChanged && this.obj != null)
			{
				this.Val = this.pd.Converter.ConvertFromString(this.context, this.comboBox.Text);
				
				this.OnChanged();
			}
		}

		#region IEditValue Members

		public object EditValue
		{
			get
			{
				return Val;
			}
			// Only stores the value; the display is refreshed by SetObject, which SetEditValue
			// calls.
			set
			{
				Val = value;
			}
		}

		public Dictionary<string, object> Dictionary
		{
			get
			{
				return this.dictionary;
			}
			set
			{
				this.dictionary = value;
			}
		}

		#endregion IEditValue Members

		#region IEditValue Members


		public event EventHandler EditValueChanged;

		/// <summary>
		/// The dictionary must be non-null because ContainsKey is called on it; a missing
		/// "Descriptor" or "Object" key yields null, and a null object leads SetObject to the
		/// cleared state.
		/// </summary>
		public void SetEditValue(object val, Dictionary<string, object> dictionary)
		{
			this.EditValue = val;
			this.Dictionary = dictionary;

			if (dictionary.ContainsKey("Descriptor"))
			{
				pd = dictionary["Descriptor"] as PropertyDescriptor;
			}
			else
				pd = null;
			if (dictionary.ContainsKey("Object"))
				obj = dictionary["Object"];
			else
			{
				obj = null;
			}

			this.SetObject(obj, pd, val);
		}

		public object GetEditValue()
		{
			return this.EditValue;
		}
		#endregion

		private void textBox_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			this.bAction_Click(null, EventArgs.Empty);
		}

		/// <summary>
		/// Parses like textBox_EditValueChanged but never sets needChanged, so it raises an event
		/// only while an earlier text edit's flag is still pending.
		/// </summary>
		private void textBox_Validated(object sender, EventArgs e)
		{
			if (!this.IsLockedChanged && this.obj != null)
			{
				if (this.pd.Converter.CanConvertFrom(this.context, typeof(string)))
				{
					try
					{
						object val = this.pd.Converter.ConvertFromString(this.context, this.textBox.Text);

						if (!Object.Equals(this.Val, val))
						{
							this.Val = val;

							if (this.needChanged)
							{
								this.OnChanged();
								this.needChanged = false;
							}
						}
					}
					catch
					{
					}
				}
			}
		}

		private void textBox_Leave(object sender, EventArgs e)
		{
		}

		private void comboBox_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			// Only the second button opens the editor; the Combo button keeps its normal list
			// behaviour.
			if (e.Button == this.bComboAction)
			{
				this.bAction_Click(null, EventArgs.Empty);
			}
		}

		public RepositoryItemCreateFormula CreateFormulaMethod
		{
			get
			{
				return createFormulaMethod;
			}
			set
			{
				createFormulaMethod = value;
			}
		}

		public RepositoryItemCreateFormula CanCreateFormulaMethod
		{
			get
			{
				return cancreateFormulaMethod;
			}
			set
			{
				cancreateFormulaMethod = value;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code


		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.Timer = new System.Windows.Forms.Timer(this.components);
			this.textBox = new DevExpress.XtraEditors.ButtonEdit();
			this.comboBox = new DevExpress.XtraEditors.ComboBoxEdit();
			((System.ComponentModel.ISupportInitialize)(this.textBox.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBox.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// Timer
			// 
			this.Timer.Interval = 200;
			this.Timer.Tick += new System.EventHandler(this.Timer_Tick);
			// 
			// textBox
			// 
			this.textBox.Location = new System.Drawing.Point(213, 0);
			this.textBox.Name = "textBox";
			this.textBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.textBox.Size = new System.Drawing.Size(100, 20);
			this.textBox.TabIndex = 0;
			this.textBox.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.textBox_ButtonClick);
			this.textBox.EditValueChanged += new System.EventHandler(this.textBox_EditValueChanged);
			this.textBox.Leave += new System.EventHandler(this.textBox_Leave);
			this.textBox.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.TextBox_MouseDoubleClick);
			this.textBox.Validated += new System.EventHandler(this.textBox_Validated);
			// 
			// comboBox
			// 
			this.comboBox.Location = new System.Drawing.Point(0, 0);
			this.comboBox.Name = "comboBox";
			this.comboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.comboBox.Size = new System.Drawing.Size(100, 20);
			this.comboBox.TabIndex = 1;
			this.comboBox.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.comboBox_ButtonClick);
			this.comboBox.EditValueChanged += new System.EventHandler(this.comboBox_EditValueChanged);
			// 
			// PropertyGridEditorControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.comboBox);
			this.Controls.Add(this.textBox);
			this.Name = "PropertyGridEditorControl";
			this.Size = new System.Drawing.Size(316, 20);
			((System.ComponentModel.ISupportInitialize)(this.textBox.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBox.Properties)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion
	}

	/// <summary>
	/// Minimal descriptor context exposing the edited instance and descriptor, with no container
	/// and no services; OnComponentChanging returns true, so every change is allowed.
	/// </summary>
	public class PropertyGridEditorDescriptorContext : ITypeDescriptorContext, IServiceProvider
	{
		public object instance;
		public PropertyDescriptor propDesc;

		public PropertyGridEditorDescriptorContext(object Instance, PropertyDescriptor PropertyDescriptor)
		{
			instance = Instance;
			propDesc = PropertyDescriptor;
		}

		public IContainer Container
		{
			get { return null; }
		}

		public object Instance
		{
			get { return instance; }
		}

		public void OnComponentChanged()
		{
		}

		public bool OnComponentChanging()
		{
			return true;
		}

		public PropertyDescriptor PropertyDescriptor
		{
			get { return propDesc; }
		}

		public object GetService(Type serviceType)
		{
			return null;
		}
	}

	public class PropertyGridEditorServiceProvider : IServiceProvider
	{
		/// <summary>
		/// A service type not registered returns null.
		/// </summary>
		public object GetService(Type serviceType)
		{
			object service;
			return this.Services.TryGetValue(serviceType, out service) ? service : null;
		}

		/// <summary>
		/// Keyed by the exact Type, so a service registered under a derived type is not found when
		/// asked for by its interface or base type.
		/// </summary>
		public Dictionary<Type, object> Services = new Dictionary<Type, object>();
	}
	/// <summary>
	/// The editor service the control registers in its constructor: drop-down calls are forwarded
	/// to the control, while ShowDialog throws NotSupportedException, which bAction_Click catches.
	/// </summary>
	public class PropertyGridEditorService : IWindowsFormsEditorService
	{
		/// <summary>
		/// Holds the owning editor control whose drop-down methods are called.
		/// </summary>
		private PropertyGridEditorControl textBox;

		public PropertyGridEditorService(PropertyGridEditorControl control)
		{
			this.textBox = control;
		}

		public void CloseDropDown()
		{
			this.textBox.CloseDropDown();
		}

		public void DropDownControl(Control control)
		{
			this.textBox.DropDownControl(control);
		}

		public DialogResult ShowDialog(Form dialog)
		{
			throw new NotSupportedException();
		}
	}
}
