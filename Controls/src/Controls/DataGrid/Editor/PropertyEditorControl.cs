/*
 * Edits one property of an object through its PropertyDescriptor, showing either a button text box
 * or a combo box of standard values. SetEditValue reads the value plus a dictionary holding
 * "Descriptor" and "Object". SetObject then reads the current value, builds a descriptor context
 * and calls UpdateControls. UpdateControls sets the editor, the button style and the read-only
 * state from the descriptor's UITypeEditor and type converter. A counter lock stops the control's
 * own text updates from counting as edits. User edits set a pending flag that textBox_Validated
 * turns into a new Val and an EditValueChanged event.
 */
using System;
using System.Collections.Generic;
using Calculation.Database;
using System.Windows.Forms;
using System.Timers;
using System.ComponentModel;
using System.ComponentModel.Design;
using Service;
using Calculation.Controls.Dialogs;
using Calculation.BaseControls;
using DevExpress.XtraEditors;
using System.Drawing;
using System.Drawing.Design;
using DevExpress.XtraEditors.Controls;
using Calculation.Controls.DataGrid;
using DevExpress.XtraEditors.Repository;

namespace Calculation.Controls.DataGrid.Editor
{
  public class PropertyEditorControl : UserControl, IEditValue
  {
    /// <summary>
    /// Holds the descriptor only when it is a PropPropertyDescriptor; any other type leaves null
    /// here, and UpdateControls then treats the control as having no property.
    /// </summary>
    protected PropPropertyDescriptor pd;

    internal object obj;
    /// <summary>
    /// The edited value is kept apart from the owner object; the shown code hands it out through
    /// EditValue and does not write it back through pd.
    /// </summary>
    public object Val;

    private string propName;

    /// <summary>
    /// Built in SetObject only when both an object and a descriptor are given; it is the context
    /// passed to every converter and editor call.
    /// </summary>
    private GridEditorDescriptorContext context;
    private Image buttonIm = null;

    internal bool LockButton;
    /// <summary>
    /// One-shot timer with a 200 ms interval, set in InitializeComponent; its tick clears
    /// LockButton.
    /// </summary>
    internal System.Windows.Forms.Timer Timer;

    public PropertyEditorControl()
    {
      InitializeComponent();

      if (!DesignMode)
      {
        //в дизайнере текстбокс не показываем
        if (!this.DesignMode && ServiceManager.Instance != null && ServiceManager.Instance.MainForm != null)
        {
          textBox.Visible = true;
        }



      }
      buttonIm = ImageLoader.LoadImage("bullet_arrow_down.png");
    }

    /// <summary>
    /// First button of the text box; its visibility and kind follow the UITypeEditor edit style.
    /// </summary>
    private EditorButton bAction
    {
      get { return textBox.Properties.Buttons[0]; }
    }

    /// <summary>
    /// Second button of the text box; textBox_ButtonClick checks the button count before comparing
    /// against it.
    /// </summary>
    private EditorButton bAdd
    {
      get { return textBox.Properties.Buttons[1]; }
    }



    //Установить связывание с переданным объектом и проиетом
    //Инициализация построенного контрола
    internal void SetObject(object obj, PropertyDescriptor pd)
    {
      try
      {
        this.obj = obj;
        this.pd = pd as PropPropertyDescriptor;


        if (obj != null)
        {
          if (pd != null)
          {
            // Uses the pd parameter, not the field. So a descriptor that is not a
            // PropPropertyDescriptor still supplies Val and context, even though UpdateControls
            // later sees a null field.
            Val = pd.GetValue(obj);
            context = new GridEditorDescriptorContext(obj, pd);
          }
          else
          {
          }

          UpdateControls();
        }
        else //обнулим 
        {
          this.obj = null;
          this.pd = null;
          UpdateControls();
        }

        // Clears the selection so the caret sits at the start instead of the text being selected.
        if (textBox.Visible && textBox.Text.Length > 0)
        {
          textBox.SelectionStart = 0;
          textBox.SelectionLength = 0;
        }

      }
      finally
      {

      }


    }

    //Обновление формы
    public override void Refresh()
    {
      UpdateControls();
      base.Refresh();
    }

    public PropPropertyDescriptor PropertyDescriptor
    {
      get { return pd; }
      set { pd = value; }
    }

    public object Object
    {
      get { return obj; }
      set { obj = value; }
    }

    public string PropName
    {
      get { return propName; }
      set { propName = value; }
    }

    //Основное обновление всех контрролов по всем данным 
    public void UpdateControls()
    {
      // A hidden control skips the work; OnVisibleChanged calls this again once it is shown.
      if (!Visible) return;
      // Setting textBox.Text below raises EditValueChanged. The lock keeps that from setting
      // needChanged, and the finally block releases it even if a converter throws.
      LockChanged();
      try
      {
        //Если есть проперти(значение в property)
        if (pd != null)
        {
          //если есть какой-то редактор
          var vald = pd.GetEditor(typeof(System.Drawing.Design.UITypeEditor)) as UITypeEditor;
          if (vald != null)
          {
            // None hides the button, DropDown shows a drop-down arrow, and any other style (Modal)
            // shows an ellipsis.
            var b = vald.GetEditStyle(context);
            if (b == UITypeEditorEditStyle.None)
            {
              bAction.Visible = false;
            }
            else
            {
              bAction.Visible = true;
              bAction.Kind = ButtonPredefines.Ellipsis;
              if (b == UITypeEditorEditStyle.DropDown)
              {
                bAction.Kind = ButtonPredefines.DropDown;
              }
            }



          }

          else
          {
            //Если нет редактора типа то выключаю кнопку действия
            bAction.Visible = false;
          }

          // A read-only property hides the action button whatever the editor style is.
          if (pd.IsReadOnly) bAction.Visible = false;

          //Установить значение в text
          string txt = pd.Converter.ConvertToString(context, Val);

          // A non-empty standard value list switches to the combo box. For example, an enum
          // converter returns the enum members, so the user picks from them.
          var stand = pd.Converter.GetStandardValues(context);
          //Если нет из списка выбора то это текстбокс
          if (stand == null || stand.Count == 0)
          {
            textBox.Visible = true;
            comboBox.Visible = false;
            textBox.Dock = DockStyle.Fill;
            textBox.Text = txt;
          }
          else
          {
            //Если же значение из списка то компбобокс
            comboBox.Visible = true;
            textBox.Visible = false;
            comboBox.Dock = DockStyle.Fill;
            comboBox.Properties.Items.Clear();
            // Items are stored as converted strings, so the string form of the value selects the
            // matching entry.
            foreach (object o in stand) comboBox.Properties.Items.Add(pd.Converter.ConvertToString(context, o));
            comboBox.SelectedItem = txt;
          }

          //Доступность контрола
          comboBox.Enabled = !pd.IsReadOnly;
          textBox.Properties.ReadOnly = pd.IsReadOnly;
          // The text is also read-only when the converter cannot parse strings, because
          // textBox_Validated could not turn typed text back into a value.
          textBox.Properties.ReadOnly = textBox.Properties.ReadOnly || !pd.Converter.CanConvertFrom(context, typeof(string));
          bAction.Enabled = !pd.IsReadOnly;
          textBox.Enabled = true;
          comboBox.Enabled = true;
          SetImage();
        }
        else
        {
          // With no descriptor, everything is disabled and the text is emptied; combo items from
          // an earlier property stay in the list.
          bAction.Enabled = false;
          textBox.Enabled = false;
          comboBox.Enabled = false;


          textBox.Text = "";
        }
      }
      finally
      {

        UnLockChanged();
      }
    }

    private void SetImage()
    {
    }



    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);
      if (Visible) UpdateControls();
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      textBox.Focus();

    }

    #region Рисование

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);

    }

    #endregion



    #region Генерация Событий

    /// <summary>
    /// Raises EditValueChanged only when a handler is attached.
    /// </summary>
    public void OnChanged()
    {
      if (EditValueChanged == null) return;
      EditValueChanged(this, EventArgs.Empty);
    }

    #endregion

    #region Обработка событий компонентов control-а

    protected override void OnEnter(EventArgs e)
    {
      base.OnEnter(e);
    }
    protected override void OnGotFocus(EventArgs e)
    {
      // Passes focus to the inner text box when the text box is the visible editor.
      if (textBox.Visible) textBox.Focus();
      base.OnGotFocus(e);
    }



    void bAction_Enter(object sender, EventArgs e)
    {

    }





    void Timer_Tick(object sender, EventArgs e)
    {
      Timer.Stop();
      LockButton = false;
    }


    #endregion

    private void textBox_MouseDoubleClick(object sender, MouseEventArgs e)
    {

    }


    #region Управление Блокировкой Events

    /// <summary>
    /// A counter, not a flag, so nested LockChanged/UnLockChanged pairs work. Two locks and one
    /// unlock still leave changes locked.
    /// </summary>
    private int lockedChange = 0;

    /// <summary>
    /// Only edits made while unlocked and bound to an object mark the value as pending; text set by
    /// UpdateControls is ignored.
    /// </summary>
    void textBox_EditValueChanged(object sender, EventArgs e)
    {
      //Возможно сохранение
      if (!IsLockedChanged && obj != null) needChanged = true;
    }


    //Установить блокировку напраления
    public void LockChanged()
    {
      lockedChange++;
    }

    //Очистить блокировку напраления
    public void UnLockChanged()
    {
      // Never drops below zero, so extra unlocks do no harm.
      if (lockedChange > 0) lockedChange--;
    }
    //Проверить что включена блокировка напраления
    public bool IsLockedChanged
    {
      get { return lockedChange > 0; }
    }

    #endregion



    #region IEditValue Members
    public object EditValue
    {
      get { return Val; }
      set { Val = value; }
    }

    private Dictionary<string, object> dictionary = new Dictionary<string, object>();
    public Dictionary<string, object> Dictionary
    {
      get { return dictionary; }
      set { dictionary = value; }
    }

    public event EventHandler EditValueChanged;

    /// <summary>
    /// The dictionary must not be null. A missing "Descriptor" or "Object" key sets that field to
    /// null, and SetObject then clears both fields.
    /// </summary>
    public void SetEditValue(object val, Dictionary<string, object> dictionary)
    {
      EditValue = val;
      Dictionary = dictionary;

      //Выбираем Descriptor
      if (dictionary.ContainsKey("Descriptor"))
      {
        pd = dictionary["Descriptor"] as PropPropertyDescriptor;
      }
      else pd = null;

      //Выбираем propObject
      if (dictionary.ContainsKey("Object")) obj = dictionary["Object"];
      else
      {
        obj = null;
      }
      SetObject(obj, pd);

    }

    public object GetEditValue()
    {
      return EditValue;
    }

    #endregion

    /// <summary>
    /// Runs after the text box validates. Text that is unparsable or equal to Val is ignored. Val
    /// is updated whenever the parsed value differs, but the event fires only if a user edit set
    /// needChanged. Example: typing 12 over 10 on an int property sets Val to 12, raises
    /// EditValueChanged once and resets the flag.
    /// </summary>
    private void textBox_Validated(object sender, EventArgs e)
    {
      if (!IsLockedChanged && obj != null)
      {
        //Если контол может конвертировать строковое значение 
        if (pd.Converter.CanConvertFrom(context, typeof(string)))
        {
          try
          {
            //Конвертируем из строки и преобразуем значение в value
            object v = pd.Converter.ConvertFromString(context, this.textBox.Text);
            if (!Object.Equals(Val, v))
            {
              //запишем в property
              Val = v;
              if (needChanged)
              {
                //обнавим отображение
                OnChanged();
                needChanged = false;
              }
            }
          }
          catch
          {
            //отрицать значения
          }
        }
      }
    }
    private bool needChanged = false;

    private void textBox_Leave(object sender, EventArgs e)
    {


    }




    /// <summary>
    /// Reads the key directly, so a missing "UseCachedObject" entry or a non-bool value throws.
    /// </summary>
    public bool UseCachedObject
    {
      get
      {
        //по ключу
        return (bool)Dictionary["UseCachedObject"];
      }
    }

    /// <summary>
    /// Reads the live property value from the object through pd, not the cached Val.
    /// </summary>
    [Browsable(false)]
    private ObjectBase ObjectBase
    {
      get
      {
        return pd.GetValue(obj) as ObjectBase;
      }
    }

    /// <summary>
    /// The first button opens a card form on the current object value; afterwards the display is
    /// rebuilt from Val.
    /// </summary>
    private void textBox_ButtonClick(object sender, ButtonPressedEventArgs e)
    {
      if (e.Button == textBox.Properties.Buttons[0])
      {
        ObjectBase val = ObjectBase;
        if (val != null)
        {
          CardForm ef = new CardForm();
          //Указать что редактор из кэша (устарело!!! не пиши в кэш никогда)
          ef.UseCachedObject = UseCachedObject;

          ef.CurrentObject = val;

          ef.ShowDialog();
          ef.Dispose();
        }
        //но ничего не передаем
        UpdateControls();
      }
      if (textBox.Properties.Buttons.Count > 1 && e.Button == textBox.Properties.Buttons[1])//окно
      { 
        // When the template has a create formula, its script result becomes the new value unless
        // it is DBNull. The return keeps the link dialog from opening as well.
        if(PropertyDescriptor.PropertyTemplate.CreateFormula!=null)
        {
          Property p = new Property(PropertyDescriptor.PropertyTemplate, PropertyDescriptor.Elem as DBObject);
          p.Value = PropertyDescriptor.GetValue(PropertyDescriptor.Elem);
          var val= PropertyDescriptor.PropertyTemplate.ExecuteScriptMethod(PropertyDescriptor.PropertyTemplate.CreateFormula, new object[] { p });
          if (val!=DBNull.Value)
          {
            needChanged = true;
            Val = val;
            UpdateControls();
            OnChanged();
          }
          return;
        }
        //И примени результат к изменениям    
        var ch = PropertyDescriptor.PropertyTemplate.PropertyChapter;
        if (ch != null)
        {
          // Single-row link dialog over the template's chapter; choosing OK with no row selected
          // sets Val to null.
          LinkDialog ld = new LinkDialog(ch, IxsafenDateTime.MaxTime);
          ld.MultiSelect = false;

          if (ld.ShowDialog() == DialogResult.OK)
          {
            ObjectBase vv = null;
          if(ld.SelectedRows.Count>0)
          {
            vv = ld.SelectedRows[0] as ObjectBase;

          }

            ObjectEventArgs oea = new ObjectEventArgs(vv);
            //контроллер может предотвратить изменение 
            if (!oea.Cancel)
            {
              // needChanged is set before UpdateControls so the locked refresh cannot lose it, and
              // OnChanged then reports the new value.
              needChanged = true;
              Val = vv;
              UpdateControls();
              OnChanged();
            }
          }
          // The dialog is disposed whether it was accepted or not.
          ld.Dispose();


        }
      }


     
    }

    #region Component Designer generated code

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// The combo box and the text box start side by side; UpdateControls shows only one and docks
    /// it to fill. The text box is created with a single button.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
            this.Timer = new System.Windows.Forms.Timer(this.components);
            this.comboBox = new DevExpress.XtraEditors.ComboBoxEdit();
            this.textBox = new DevExpress.XtraEditors.ButtonEdit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBox.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // Timer
            // 
            this.Timer.Interval = 200;
            this.Timer.Tick += new System.EventHandler(this.Timer_Tick);
            // 
            // comboBox
            // 
            this.comboBox.Location = new System.Drawing.Point(2, 0);
            this.comboBox.Name = "comboBox";
            this.comboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBox.Size = new System.Drawing.Size(74, 20);
            this.comboBox.TabIndex = 3;
            // 
            // textBox
            // 
            this.textBox.Location = new System.Drawing.Point(82, 0);
            this.textBox.Name = "textBox";
            this.textBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.textBox.Size = new System.Drawing.Size(100, 20);
            this.textBox.TabIndex = 2;
            this.textBox.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.textBox_ButtonClick);
            this.textBox.EditValueChanged += new System.EventHandler(this.textBox_EditValueChanged);
            this.textBox.Validated += new System.EventHandler(this.textBox_Validated);
           // 
            // PropertyEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.comboBox);
            this.Controls.Add(this.textBox);
            this.Name = "PropertyEditorControl";
            this.Size = new System.Drawing.Size(186, 20);
            ((System.ComponentModel.ISupportInitialize)(this.comboBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBox.Properties)).EndInit();
            this.ResumeLayout(false);

    }
    #endregion

    private ComboBoxEdit comboBox;
    private DevExpress.XtraEditors.ButtonEdit textBox;

    private IContainer components = null;


  }
}
