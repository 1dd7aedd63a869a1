/*
 * Binds a form element to one object-valued property of a database object, taken at position Index
 * from the list passed to SetObjects. It shows the referenced object's caption and chapter image
 * in a read-only popup editor that carries four fixed command buttons. SetObjects finds the
 * matching PropPropertyDescriptor, and UpdateControls then refreshes the text, image and button
 * states; at run time the control hides itself when no such property exists. Card, new, add and
 * remove clicks arrive through ButtonClick, and every handler except the card one writes through
 * the descriptor and calls OnChanged. The lockChanged and needChanged flags keep programmatic text
 * updates from being written back on validation.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Calculation.Database;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace Calculation.Controls.FormsDesigner.Controls
{
	#region usings

	using global::Service;
	using System.ComponentModel;
	using System.Drawing.Design;

	#endregion

	//#FormElement [FormMultiObjectControl]<Связь.Значительный объект>
	/// <summary>
	/// Элемент формы. Связь на объект в таблице
	/// </summary>
	[ToolboxBitmap(typeof (FormMultiObjectControl), "ToolBox.Card-Edit.png")]
	public class FormMultiObjectControl : BaseFormControl, IDataFormElement, IShowElement, IDataFormSaveable,
	                                 IShowCard, IPropertyDescriptorItem, DevExpress.Utils.Controls.IXtraResizableControl
	{
		/// <summary>
		/// Видимые команды элемента
		/// </summary>
		[Flags]
		[TypeConverter(typeof(EnumCustomConverter))]
		[Editor(typeof(BaseControls.FlagsEditor), typeof(UITypeEditor))]
		public enum VisibleCommandEnum
		{
			/// <summary>
			/// Zero means no flag is set, and UpdateControls then shows all four buttons; any
			/// nonzero value shows only the buttons whose flags are present.
			/// </summary>
			All = 0,
			AddNew = 1, Add = 2, Remove = 4,
			OpenCard = 8,
		}

		#region fields

		/// <summary>
		/// </summary>
		private PopupContainerControl popupContainerControl;

		/// <summary>
		/// </summary>
		private VisibleCommandEnum visibleCommandEnum = VisibleCommandEnum.All;

		/// <summary>
		/// </summary>
		private bool useCachedObject = false;

		/// <summary>
		/// </summary>
		private FormTypeDescriptorContext context;

		/// <summary>
		/// </summary>
		private FormServiceProvider service;

		/// <summary>
		/// </summary>
		private bool lockChanged;

		/// <summary>
		/// </summary>
		private DBObject obj;

		/// <summary>
		/// </summary>
		private DBObjectList objects;

		/// <summary>
		/// </summary>
		private string propName;

		/// <summary>
		/// </summary>
		private bool objectSetted = false;

		/// <summary>
		/// </summary>
		private bool hidded = false;

		/// <summary>
		/// </summary>
		private bool needChanged = false;

		/// <summary>
		/// </summary>
		private PropPropertyDescriptor pd;

		/// <summary>
		/// 
		/// </summary>
		private bool setNewAsChild = false;

		/// <summary>
		/// 
		/// </summary>
		private bool autoCreate = true;

		/// <summary>
		/// 
		/// </summary>
		private bool showCreateDialog = true;

		/// <summary>
		/// Docked left at 20 by 20 pixels, it shows the image of the referenced object's chapter.
		/// </summary>
		private PictureBox pictureBox1;

		/// <summary>
		/// The four standard buttons come first, in the order card, new, add, remove, because the
		/// bCard, bNew, bAdd and bRemove properties read them by index.
		/// </summary>
		private PopupContainerEdit ixsafenTextBox1;

		private IContainer components = null;

		#endregion

		#region Constructor
		/// <summary>
		/// </summary>
		public FormMultiObjectControl()
		{
			// InitializeComponent must run first because it creates ixsafenTextBox1, which the
			// popup is attached to below.
			InitializeComponent();
			popupContainerControl = new PopupContainerControl();
			// The multivalue editor fills the popup container that opens from the editor's
			// dropdown.
			var r = new MultivalueEditorControl()
				        {
					        Dock = DockStyle.Fill,
				        };
			popupContainerControl.Controls.Add(r);

			ixsafenTextBox1.Properties.PopupControl = popupContainerControl;
		}

		#endregion

		#region FilterProp
		/// <summary>
		/// Фильтр по свойству
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public override bool FilterProp(string name)
		{
			// Returns true for the three listed property names whatever the base class would
			// decide, and leaves every other name to the base.
			var a =
				new[]
					{
						"PropName",
						"ControlText",
						"ControlFont",
					};
			var list = new System.Collections.Generic.List<string>();
			list.AddRange(a);
			var b = list.Contains(name);
			if (b)
				return true;
			return base.FilterProp(name);
		}
		#endregion

		#region AddCommand
		/// <summary>
		/// 
		/// </summary>
		/// <param name="name"></param>
		/// <param name="text"></param>
		/// <param name="image"></param>
		/// <returns></returns>
		public Command AddCommand(string name, string text, Image image)
		{
			// The command travels in the button's Tag, so ButtonClick and UpdateStatus can find it
			// and hand it to its Manager.
			var r = new ControlCommand(name);

			var b = new EditorButton(ButtonPredefines.Glyph)
				        {
					        Caption = text,
					        ToolTip = text,
					        Tag = r,
					        Image = image
				        };
			// Appended buttons start at index 4, so the fixed indices 0 to 3 used by the button
			// properties stay valid.
			ixsafenTextBox1.Properties.Buttons.Add(b);
			return r;
		}
		#endregion

		#region Buttons
		/// <summary>
		/// 
		/// </summary>
		private EditorButton bAdd
		{
			get
			{
				return ixsafenTextBox1.Properties.Buttons[2];
			}
		}
		private EditorButton bNew
		{
			get
			{
				return ixsafenTextBox1.Properties.Buttons[1];
			}
		}
		private EditorButton bCard
		{
			get
			{
				return ixsafenTextBox1.Properties.Buttons[0];
			}
		}
		private EditorButton bRemove
		{
			get
			{
				return ixsafenTextBox1.Properties.Buttons[3];
			}
		}
		#endregion

		#region VisibleCommands
		/// <summary>
		/// Видимые команды
		/// </summary>
		[Browsable(true)]
		[DisplayName("Видимые команды")]
		public VisibleCommandEnum VisibleCommands
		{
			get
			{
				return visibleCommandEnum;
			}
			set
			{
				visibleCommandEnum = value;
				// Setting the flags reapplies button visibility at once through UpdateControls.
				UpdateControls();
			}
		}
		#endregion

		#region UseCachedObject
		/// <summary>
		/// 
		/// </summary>
		[Browsable(true)]
		[DisplayName("Кеш. карточка")]
		public bool UseCachedObject
		{
			get
			{
				return useCachedObject;
			}
			set
			{
				useCachedObject = value;
			}
		}
		#endregion

		#region AfterObjectAdded
		/// <summary>
		/// 
		/// </summary>
		public event ObjectEventHandler AfterObjectAdded;
		/// <summary>
		/// 
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnAfterObjectAdded(ObjectEventArgs e)
		{
			if (AfterObjectAdded != null)
			{
				AfterObjectAdded(this, e);
			}
		}
		#endregion

		#region BeforeObjectAdded
		/// <summary>
		/// 
		/// </summary>
		public event ObjectEventHandler BeforeObjectAdded;
		/// <summary>
		/// 
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnBeforeObjectAdded(ObjectEventArgs e)
		{
			if (BeforeObjectAdded != null)
			{
				BeforeObjectAdded(this, e);
			}
		}
		#endregion

		#region IDataFormElement Members

		void IDataFormElement.SetObjects(DBObjectList objs)
		{
			try
			{
				// The list is stored and the flag is set before the range check, so a null or
				// short list still marks the element as set but keeps the previous obj, pd and
				// context.
				objects = objs;
				objectSetted = true;
				if (objects != null && objects.Count > Index)
				{
					obj = objects[Index];
					// найдем свойство по имени		
					PropertyDescriptorCollection c = TypeDescriptor.GetProperties(obj);
					pd = null;
					foreach (PropertyDescriptor p in c)
					{
						if (p.Name == PropName && p.IsBrowsable)
						{
							pd = p as PropPropertyDescriptor;
							break;
						}
					}

					if (pd != null)
					{
						// The context pairs the object with the descriptor for the converter calls
						// in UpdateControls and in the Validated handler.
						context = new FormTypeDescriptorContext(obj, pd);
					}

					UpdateControls();
				}

			}
			finally
			{
			}
		}

		bool IDataFormElement.ObjectSetted
		{
			get
			{
				return objectSetted;
			}
		}
		#endregion

		#region Refresh
		/// <summary>
		/// 
		/// </summary>
		public override void Refresh()
		{
			UpdateControls();
			base.Refresh();
		}
		#endregion

		#region OnLayout
		/// <summary>
		/// 
		/// </summary>
		/// <param name="e"></param>
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
		}
		#endregion

		#region Hidded
		/// <summary>
		/// 
		/// </summary>
		public bool Hidded
		{
			get
			{
				return hidded;
			}
			set
			{
				hidded = value;
			}
		}
		#endregion

		#region UpdateControls
		/// <summary>
		/// Обновить элементы
		/// </summary>
		public void UpdateControls()
		{
			// Bounds are updated even before SetObjects has run, so the designer sizes the control
			// correctly.
			UpdateBounds();
			if (!objectSetted)
				return;
			SuspendLayout();
			
			// Property Txt
			if (PropertyDescriptor != null && PropertyDescriptor.IsBrowsable)
			{
				Hidded = false;
				this.Visible = true;
				ixsafenTextBox1.Font = this.Font;
				// While lockChanged is true, the EditValueChanged handler does not set
				// needChanged, so showing the caption is never written back as user input.
				lockChanged = true;
				try
				{
					ObjectBase c = PropertyObject;

					if (c != null)
					{
						ixsafenTextBox1.Text = c.Caption;
						// If the descriptor is non-null but its value is not an ObjectBase, c is
						// null and the text and image are cleared.
						pictureBox1.Image = c.Chapter.Image as Image;
					}
					else
					{
						pictureBox1.Image = null;
						ixsafenTextBox1.Text = "";
					}
					ixsafenTextBox1.Properties.ReadOnly = true;

					bCard.Enabled = c != null;
					// New and add need a writable property and an owner that allows manual edits;
					// remove also needs a current object, and the card button needs only the
					// object.
					bNew.Enabled = (PropertyDescriptor != null && !PropertyDescriptor.IsReadOnly && obj.CanManualEdit());
					bAdd.Enabled = (PropertyDescriptor != null && !PropertyDescriptor.IsReadOnly && obj.CanManualEdit());
					bRemove.Enabled = (c != null && PropertyDescriptor != null && !PropertyDescriptor.IsReadOnly && obj.CanManualEdit());
				}
				finally
				{
					lockChanged = false;
				}
			}
			else
			{
				// удаляем текст так в любом случае
				ixsafenTextBox1.Enabled = true;
				ixsafenTextBox1.Text = "";
				bCard.Enabled = false;
				bAdd.Enabled = false;
				bNew.Enabled = false;
				bRemove.Enabled = false;
				pictureBox1.Image = null;
				// In the designer the control stays visible even when unbound, so it can still be
				// placed and edited.
				if (!DesignMode)
				{
					Hidded = true;
					Visible = false;
				}
			}


			ixsafenTextBox1.Enabled = true;
			// ReadOnly is recomputed here, replacing the value set inside the branch; it stays
			// true unless pd is writable and its converter accepts strings.
			ixsafenTextBox1.Properties.ReadOnly = true;
			if (pd != null)
			{
				ixsafenTextBox1.Properties.ReadOnly = pd.IsReadOnly;
				ixsafenTextBox1.Properties.ReadOnly = ixsafenTextBox1.Properties.ReadOnly || !pd.Converter.CanConvertFrom(context, typeof (string));
			}

			// Visibility is applied after the enabled states; UpdateStatus then overrides both for
			// buttons that carry a Command.
			bNew.Visible = VisibleCommands == VisibleCommandEnum.All || (BaseControls.FlagsEditor.FlagExist(VisibleCommands, VisibleCommandEnum.AddNew));
			bAdd.Visible = VisibleCommands == VisibleCommandEnum.All || (BaseControls.FlagsEditor.FlagExist(VisibleCommands, VisibleCommandEnum.Add));
			bRemove.Visible = VisibleCommands == VisibleCommandEnum.All || (BaseControls.FlagsEditor.FlagExist(VisibleCommands, VisibleCommandEnum.Remove));
			bCard.Visible = VisibleCommands == VisibleCommandEnum.All || (BaseControls.FlagsEditor.FlagExist(VisibleCommands, VisibleCommandEnum.OpenCard));

			UpdateBounds();
			UpdateStatus();
			UpdateButtons();

			ResumeLayout(true);
		}
		#endregion

		#region UpdateStatus
		/// <summary>
		/// 
		/// </summary>
		private void UpdateStatus()
		{
			// Buttons whose Tag is not a Command, or whose command has no Manager, keep the state
			// UpdateControls gave them.
			foreach (EditorButton b in ixsafenTextBox1.Properties.Buttons)
			{
				var r = b.Tag as Command;
				if (r != null && r.Manager != null)
				{
					r.Manager.Status(r);
					b.Visible = r.Visible;
					b.Enabled = r.Enabled;
				}
			}
		}
		#endregion

		#region UpdateBounds
		/// <summary>
		/// 
		/// </summary>
		private void UpdateBounds()
		{
			// The control's height follows the editor's height, and the editor's width fills the
			// space to the right of its Left edge.
			Height = ixsafenTextBox1.Height;
			ixsafenTextBox1.Width = Width - ixsafenTextBox1.Left;
		}
		#endregion

		#region PropertyObject
		/// <summary>
		/// 
		/// </summary>
		private ObjectBase PropertyObject
		{
			get
			{
				// When a descriptor is bound, this is the property's value; without one, it falls
				// back to the bound row object itself.
				if (PropertyDescriptor != null)
				{
					return PropertyDescriptor.Value as ObjectBase;
                    
				}
				else
					return obj as ObjectBase;
			}
		}
		#endregion

		#region Object
		/// <summary>
		/// 
		/// </summary>
		private IElementWithProperties Object
		{
			get
			{
				// The owner element of the bound property; this needs a non-null descriptor.
				return PropertyDescriptor.Elem;
			}
		}
		#endregion

		#region GetCustomCard
		/// <summary>
		/// 
		/// </summary>
		public event DBObjectEventHandler GetCustomCard;
		/// <summary>
		/// 
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnGetCustomCard(DBObjectEventArgs e)
		{
			if (GetCustomCard != null)
			{
				GetCustomCard(this, e);
			}
		}
		#endregion

		#region OnVisibleChanged
		/// <summary>
		/// 
		/// </summary>
		/// <param name="e"></param>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			// The display is refreshed only when the control becomes visible, since hidden
			// controls may hold stale values.
			if (Visible)
				UpdateControls();
		}
		#endregion

		#region OnFontChanged
		/// <summary>
		/// 
		/// </summary>
		/// <param name="e"></param>
		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);

			// The font is copied to the editor and the bounds are recalculated, so the control
			// height follows the editor.
			ixsafenTextBox1.Font = Font;
			UpdateBounds();
		}
		#endregion

		#region PropertyDescriptor
		/// <summary>
		/// 
		/// </summary>
		[Browsable(false)]
		public PropPropertyDescriptor PropertyDescriptor
		{
			get
			{
				return pd;
			}
		}
		#endregion

		#region IXtraResizableControl Members

		bool DevExpress.Utils.Controls.IXtraResizableControl.IsCaptionVisible
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// The layout may stretch the control from 150 to 1000 pixels wide, but its height stays
		/// fixed to the editor's height.
		/// </summary>
		Size DevExpress.Utils.Controls.IXtraResizableControl.MaxSize
		{
			get
			{
				int height = ixsafenTextBox1.Height;
				return new Size(1000, height);
			}
		}

		Size DevExpress.Utils.Controls.IXtraResizableControl.MinSize
		{
			get
			{
				int height = ixsafenTextBox1.Height;
				return new Size(150, height);
			}
		}

		#endregion

		#region PropName
		/// <summary>
		/// 
		/// </summary>
		[DisplayName("Имя свойства"), Category("Данные")]
		[Editor(typeof (Converters.FormPropertyEditor), typeof (UITypeEditor))]
		public string PropName
		{
			get
			{
				return propName;
			}
			set
			{
				propName = value;
				// While unbound, the editor shows the property name itself, for example in the
				// designer.
				if (PropertyDescriptor == null)
					ixsafenTextBox1.Text = propName;
			}
		}
		#endregion

		#region ControlText
		/// <summary>
		/// 
		/// </summary>
		[DisplayName("Текст"), Category("Общие")]
		public string ControlText
		{
			get
			{
				return ixsafenTextBox1.Text;
			}
			set
			{
				ixsafenTextBox1.Text = value;
			}
		}
		#endregion

		#region SetNewAsChild
		/// <summary>
		/// 
		/// </summary>
		[Browsable(true)]
		[DisplayName("Устанавливать владельцем")]
		public bool SetNewAsChild
		{
			get
			{
				return setNewAsChild;
			}
			set
			{
				setNewAsChild = value;
			}
		}
		#endregion

		#region AutoCreate
		/// <summary>
		/// 
		/// </summary>
		[Browsable(true)]
		[DisplayName("Создавать автоматически")]
		public bool AutoCreate
		{
			get
			{
				return autoCreate;
			}
			set
			{
				autoCreate = value;
			}
		}
		#endregion

		#region ShowCreateDialog
		/// <summary>
		/// 
		/// </summary>
		[Browsable(true)]
		[DisplayName("Показывать диалог при создании новой строки")]
		public bool ShowCreateDialog
		{
			get
			{
				return showCreateDialog;
			}
			set
			{
				showCreateDialog = value;
			}
		}
		#endregion

		#region ControlFont
		/// <summary>
		/// 
		/// </summary>
		[DisplayName("Шрифт"), Category("Общие")]
		public Font ControlFont
		{
			get
			{
				return ixsafenTextBox1.Font;
			}
			set
			{
				ixsafenTextBox1.Font = value;
			}
		}
		#endregion

		#region Events

		private void bCard_Click(object sender, EventArgs e)
		{

			ObjectBase current = PropertyObject;
			if (current != null)
			{
				// A GetCustomCard handler can set args.Object to null to stop the card from
				// opening; the dialog still shows current, not args.Object.
				var args = new DBObjectEventArgs(current);
				OnGetCustomCard(args);
				if (args.Object != null)
				{
					Dialogs.CardForm f = new Dialogs.CardForm();
					f.CurrentObject = current;
					// Использовать кешированный объект
					bool useCachedObject = UseCachedObject;
					// A cached card is used if UseCachedObject is set, if the object is new and
					// not yet stored, or if the form asked for cached cards through IShowCard. For
					// example, a new object with both flags false still opens cached.
					if (!useCachedObject && current.IsNew)
						useCachedObject = true;
					if (!useCachedObject && ((IShowCard)this).ShowCachedCard)
						useCachedObject = true;
					f.UseCachedObject = useCachedObject;
					f.ShowDialog();
				}
			}
			// The display is refreshed whether or not a card was shown, because the card may have
			// changed the object.
			UpdateControls();
		}

		private void bAdd_Click(object sender, EventArgs e)
		{
			var bargs = new ObjectEventArgs();
			// A BeforeObjectAdded handler that sets Handled supplies the object itself, and both
			// the creation formula and the selection dialog are skipped.
			OnBeforeObjectAdded(bargs);
			ObjectBase current = bargs.Object;
			if (!bargs.Handled)
			{
				// Создадим объект
				if (PropertyDescriptor.PropertyTemplate.CreateFormula != null)
				{
					// The formula runs against a temporary Property holding the current value of
					// the owner element; a DBNull result means no object is added.
					Property prop = new Property(PropertyDescriptor.PropertyTemplate, PropertyDescriptor.Elem as DBObject);
					prop.Value = PropertyDescriptor.GetValue(PropertyDescriptor.Elem);
					object v =
						PropertyDescriptor.PropertyTemplate.ExecuteScriptMethod(PropertyDescriptor.PropertyTemplate.
						                                                        	CreateFormula, prop);
					if (v == DBNull.Value)
					{
						current = null;
					}
					else
					{
						current = v as ObjectBase;
					}
				}
				else
				{
					// открываем кучу
					BaseChapterList chapters = PropertyDescriptor.PropertyTemplate.PropertyChapters;
					if (chapters.Count > 0)
					{
						{
							// The chapter selection dialog opens with single selection; the first
							// selected row is taken only on OK.
							var form = new Dialogs.LinkDialog(chapters, IxsafenDateTime.MaxTime);
							form.MultiSelect = false;

							if (form.ShowDialog() == DialogResult.OK && form.SelectedRows.Count > 0)
							{

								current = form.SelectedRows[0] as ObjectBase;
								// For Link-type properties, the selected row is reloaded through
								// its chapter element by ProductId at the owner's ActualDate.
								if (current != null && PropertyDescriptor.PropertyTemplate.Type == PropertyType.Link)
								{
									var ch = current.Chapter as Chapter;
									if (ch != null)
										current = ch.ChapterElement.LoadObject(current.ProductId, (PropertyDescriptor.Elem as DBObject).ActualDate, true);
								}

							}
						}
					}
				}
			}
			if (current != null)
			{
				// Change notifications of the form are suspended while the old object is marked
				// deleted and the new value is set; the finally block restores them and refreshes
				// the form even if a step throws.
				if (FormControl != null)
					FormControl.LockChanged();
				try
				{
					// With RemoveObject set, the replaced object is registered for deletion on the
					// owning Row, either the element itself or the Row of a Link element.
					if (PropertyObject != null && RemoveObject)
					{
						if (Object is Row)
						{
							(Object as Row).AddDeleted(PropertyObject);
						}
						if (Object is Link)
						{
							if ((Object as Link).Row != null)
							{
								((Object as Link).Row as Row).AddDeleted(PropertyObject);
							}
						}
					}

					PropertyDescriptor.SetValue(current);

					OnAfterObjectAdded(new ObjectEventArgs(current));
				}
				finally
				{
					if (FormControl != null)
					{
						FormControl.UnLockChanged();
						FormControl.Refresh();
					}
				}
				UpdateControls();
				OnChanged();
			}
		}


		/// <summary>
		/// 
		/// </summary>
		private bool removeObject = false;

		/// <summary>
		/// Удалять старый объект при изменении
		/// </summary>
		[Browsable(true)]
		[DisplayName("Удалять старый объект при изменении")]
		public bool RemoveObject
		{
			get
			{
				return removeObject;
			}
			set
			{
				removeObject = value;
			}
		}

		private void bRemove_Click(object sender, EventArgs e)
		{
			// Removal clears the property to null; the old object is also marked deleted on the
			// owning Row when RemoveObject is set.
			if (PropertyObject != null && RemoveObject)
			{
				if (Object is Row)
				{
					(Object as Row).AddDeleted(PropertyObject);
				}
				if (Object is Link)
				{
					if ((Object as Link).Row != null)
					{
						((Object as Link).Row as Row).AddDeleted(PropertyObject);
					}
				}
			}

			PropertyDescriptor.SetValue(null);
			UpdateControls();
			OnChanged();
		}

		private void bNew_Click(object sender, EventArgs e)
		{
			// Nothing happens unless the bound property names a chapter that new objects can be
			// created in.
			if (PropertyDescriptor != null && PropertyDescriptor.PropertyTemplate.PropertyChapter != null)
			{
				BaseChapter ch = PropertyDescriptor.PropertyTemplate.PropertyChapter;
				// This local obj hides the field, which is why the bound row is reached below as
				// this.obj.
				ObjectBase obj = PropertyDescriptor.PropertyTemplate.PropertyChapter.CreateObject();
				if (obj != null)
				{
					bool continueCreate = true;
					Dialogs.RowDialog form = null;
					if (ch is Chapter)
					{
						ChapterElement chapterElement=(ch as Chapter).ChapterElement;
						if (chapterElement != null)
						{
							// Обработка события при создании нового объекта вложенной кучи
							if (chapterElement.Options.CreationObjectScript!=string.Empty)
							{
								global::Interfaces.IScript script = Calculation.Database.Service.ScriptManager.Instance.GetScriptByName(chapterElement.Options.CreationObjectScript, true);
								if (script!=null)
								{
									script.Execute(new object[]{obj});
								}
							}
							else
							{
								if ( chapterElement.Options.CreeationObjectProperty!=string.Empty && chapterElement.Properties[chapterElement.Options.CreeationObjectProperty]!=null && chapterElement.Properties[chapterElement.Options.CreeationObjectProperty].PropertyChapter!=null)
								{
									ObjectBase linkPropertyObject = API.SelectObject(chapterElement.Properties[chapterElement.Options.CreeationObjectProperty].PropertyChapter, false, "");
									// Cancelling the selection drops the new object before any
									// dialog exists, so there is nothing to dispose.
									if (linkPropertyObject==null)
										return;
									(obj as Row)[chapterElement.Options.CreeationObjectProperty]=linkPropertyObject;
								}
							}
						}
					}

					if ( ShowCreateDialog )
					{
						form = new Dialogs.RowDialog( obj );
						// Any result other than OK from the row dialog stops the creation, but the
						// dialog is still disposed below.
						if ( form.ShowDialog() != DialogResult.OK )
						{
							continueCreate = false;
						}
					}
					if ( continueCreate )
					{
						var bargs = new ObjectEventArgs( obj );
						OnBeforeObjectAdded( bargs );
						// Unlike the add path, this one checks Cancel, so a handler can veto the
						// new object after the dialog.
						if ( !bargs.Cancel )
						{
							if ( SetNewAsChild )
								obj.ParentObject = this.obj as ObjectBase;
							if ( AutoCreate )
							{
								// Create runs before form.Save, so the dialog saves edits to an
								// object that already exists.
								obj.Create( true );
								if ( form != null )
									form.Save();
							}
							if ( PropertyObject != null && RemoveObject )
							{
								if ( Object is Row )
								{
									(Object as Row).AddDeleted( PropertyObject );
								}
								if ( Object is Link )
								{
									if ( (Object as Link).Row != null )
									{
										((Object as Link).Row as Row).AddDeleted( PropertyObject );
									}
								}
							}

							PropertyDescriptor.SetValue( obj );
							OnAfterObjectAdded( new ObjectEventArgs( obj ) );
							UpdateControls();
							OnChanged();
						}
					}


					if ( form != null )
						form.Dispose();
				}
			}
		}
		#endregion

		#region IDataFormSaveable Members

		void IDataFormSaveable.Save()
		{
			// A new referenced object is created, a changed one is saved, and an unchanged one is
			// left alone; both calls pass false.
			if (PropertyObject != null)
			{
				{
					if (PropertyObject.IsNew)
					{
						PropertyObject.Create(false);
					}
					else
					{
						if (PropertyObject.IsChanged)
						{
							PropertyObject.Save(false);
						}
					}
				}
			}
		}

		void IDataFormElement.SetObject(DBObject obj, int index)
		{
			// надо проверить а не выводим ли мы такой объект
			if (objects != null && objects.Count > index)
			{
				// Only the slot this control displays is replaced, and SetObjects is rerun to
				// rebind the descriptor and context.
				if (index == Index)
				{
					objects[index] = obj;
					((IDataFormElement) this).SetObjects(objects);
				}
			}
		}

		#endregion

		#region Handlers
		void ixsafenTextBox1_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			// A double-click acts like the add button, but only when that button is both enabled
			// and visible.
			if (bAdd.Enabled && bAdd.Visible)
				bAdd_Click(null, null);
		}
		void ixsafenTextBox1_DoubleClick(object sender, EventArgs e)
		{
			// Mouse double-clicks are handled in ixsafenTextBox1_MouseDoubleClick.
			if (e is MouseEventArgs)
				return;
			if (bAdd.Enabled && bAdd.Visible)
				bAdd_Click(null, null);
		}
		void ixsafenTextBox1_TextChanged(object sender, EventArgs e)
		{
			// Only edits made while no programmatic update is in progress mark the text as needing
			// to be written back.
			if (!lockChanged && obj != null)
			    needChanged=true;
		}

		void ixsafenTextBox1_Validated(object sender, EventArgs e)
		{
			try
			{
				if (!lockChanged && obj != null && needChanged)
				{
					// The flag is cleared before conversion, so text that fails to convert is not
					// retried on the next validation; the empty catch discards any error and
					// leaves the property as it was.
					needChanged = false;
					if (pd.Converter.CanConvertFrom(context, typeof (string)))
					{
						object newValue =
							pd.Converter.ConvertFromString(context, ixsafenTextBox1.Text);
						pd.SetValue(obj, newValue);
						OnChanged();
					}
				}
			}
			catch
			{
			}
		}

		bool IShowCard.ShowCachedCard
		{
			get
			{
				return iShowCardShowCachedCard;
			}
			set
			{
				iShowCardShowCachedCard = value;
			}
		}

		bool iShowCardShowCachedCard = false;

		void ixsafenTextBox1_ButtonClick(object sender, ButtonPressedEventArgs e)
		{
			// The standard buttons are matched by reference; a button with a Command in its Tag
			// then also runs that command through its Manager.
			if (e.Button == bCard)
			{
				bCard_Click(null, EventArgs.Empty);
			}
			if (e.Button == bNew)
			{
				bNew_Click(null, EventArgs.Empty);
			}
			if (e.Button == bAdd)
			{
				bAdd_Click(null, EventArgs.Empty);
			}
			if (e.Button == bRemove)
			{
				bRemove_Click(null, EventArgs.Empty);
			}

			var command = e.Button.Tag as Command;
			if (command != null && command.Manager != null)
			{
				command.Manager.Execute(command);
			}

			// Command status is refreshed after every click, since a command may change what is
			// available.
			UpdateStatus();
		}
		#endregion

		#region IPropertyDescriptorItem Members

		PropertyDescriptor IPropertyDescriptorItem.PropertyDescriptor
		{
			get
			{
				return PropertyDescriptor;
			}
		}
		#endregion

		/// <summary>
		/// 
		/// </summary>
		private void UpdateButtons()
		{
			// Each button's width is the editor's height minus 5, so a 20-pixel editor gets
			// 15-pixel buttons.
			int margin = 5;
			foreach (EditorButton b in ixsafenTextBox1.Properties.Buttons)
			{
				b.Width = ixsafenTextBox1.Height - margin;
			}
		}

		private void ixsafenTextBox1_SizeChanged(object sender, EventArgs e)
		{
			UpdateButtons();
		}

		#region Dispose
		/// <summary>
		/// 
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			// The popup is disposed here along with components; the references to the bound data
			// are cleared even when disposing is false.
			if (disposing && popupContainerControl != null)
			{
				popupContainerControl.Dispose();
			}
			objects = null;
			obj = null;
			pd = null;
			base.Dispose(disposing);
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FormObjectControl));
			DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
			DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
			DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
			DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
			this.pictureBox1 = new PictureBox();
			this.ixsafenTextBox1 = new PopupContainerEdit();
			((ISupportInitialize)(this.pictureBox1)).BeginInit();
			((ISupportInitialize)(this.ixsafenTextBox1.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Dock = DockStyle.Left;
			this.pictureBox1.Location = new Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new Size(20, 20);
			this.pictureBox1.SizeMode = PictureBoxSizeMode.CenterImage;
			this.pictureBox1.TabIndex = 2;
			this.pictureBox1.TabStop = false;
			// 
			// ixsafenTextBox1
			// 
			this.ixsafenTextBox1.Dock = DockStyle.Fill;
			this.ixsafenTextBox1.Location = new Point(20, 0);
			this.ixsafenTextBox1.Margin = new Padding(0);
			this.ixsafenTextBox1.Name = "ixsafenTextBox1";
			this.ixsafenTextBox1.Properties.Buttons.AddRange(new EditorButton[] {
				new EditorButton(ButtonPredefines.Glyph, "", -1, true, true, false, ImageLocation.MiddleCenter, ((Image)(resources.GetObject("ixsafenTextBox1.Properties.Buttons"))), new DevExpress.Utils.KeyShortcut(Keys.None), serializableAppearanceObject1, "", null, null, true),
				new EditorButton(ButtonPredefines.Glyph, "", -1, true, true, false, ImageLocation.MiddleCenter, ((Image)(resources.GetObject("ixsafenTextBox1.Properties.Buttons1"))), new DevExpress.Utils.KeyShortcut(Keys.None), serializableAppearanceObject2, "", null, null, true),
				new EditorButton(ButtonPredefines.Glyph, "", -1, true, true, false, ImageLocation.MiddleCenter, ((Image)(resources.GetObject("ixsafenTextBox1.Properties.Buttons2"))), new DevExpress.Utils.KeyShortcut(Keys.None), serializableAppearanceObject3, "", null, null, true),
				new EditorButton(ButtonPredefines.Glyph, "", -1, true, true, false, ImageLocation.MiddleCenter, ((Image)(resources.GetObject("ixsafenTextBox1.Properties.Buttons3"))), new DevExpress.Utils.KeyShortcut(Keys.None), serializableAppearanceObject4, "", null, null, true)});
			this.ixsafenTextBox1.Size = new Size(319, 20);
			this.ixsafenTextBox1.TabIndex = 3;
			this.ixsafenTextBox1.ButtonClick += new ButtonPressedEventHandler(this.ixsafenTextBox1_ButtonClick);
			this.ixsafenTextBox1.EditValueChanged += new EventHandler(this.ixsafenTextBox1_TextChanged);
			this.ixsafenTextBox1.SizeChanged += new EventHandler(this.ixsafenTextBox1_SizeChanged);
			this.ixsafenTextBox1.DoubleClick += new EventHandler(this.ixsafenTextBox1_DoubleClick);
			this.ixsafenTextBox1.MouseDoubleClick += new MouseEventHandler(this.ixsafenTextBox1_MouseDoubleClick);
			this.ixsafenTextBox1.Validated += new EventHandler(this.ixsafenTextBox1_Validated);
			// 
			// FormMultiObjectControl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.Controls.Add(this.ixsafenTextBox1);
			this.Controls.Add(this.pictureBox1);
			this.Name = "FormObjectControl";
			this.Size = new Size(339, 20);
			((ISupportInitialize)(this.pictureBox1)).EndInit();
			((ISupportInitialize)(this.ixsafenTextBox1.Properties)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
