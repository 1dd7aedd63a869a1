using System;
using System.Windows.Forms;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using Service;

namespace Calculation.Configurator.Controls
{
    using Calculation.Controls;
    using Calculation.Controls.Dialogs;

    /// <summary>
    /// этот контрол показывает имя карточки и позволяет ее выбрать
    /// </summary>
    public partial class FormulaControlScript : UserControl, IDataFormElement, IShowElement 
    {
        public FormulaControlScript()
        {
            InitializeComponent();
        }

        /// <summary>
        /// объект, с которым работает контрол
        /// </summary>
        private object Instance;
        /// <summary>
        /// свойство, с которым работает контрол
        /// </summary>
        private System.ComponentModel.PropertyDescriptor pd;
        /// <summary>
        /// имя свойства с фомулой
        /// </summary>
        private string propName;
        /// <summary>
        /// установка псевдонимной формы, если true вызывает документэдитор для настройки 
        /// </summary>
        private bool multiName=false;

        /// <summary>
        /// множественное имя формы, зависит от контекста
        /// </summary>
        public bool MultiName
        {
            get { return multiName; }
            set { multiName = value; }
        }

        /// <summary>
        /// обработчик нажатия кнопки просмотр
        /// </summary>
        private void bCard_Click(object sender, EventArgs e)
        {
            // A null property value becomes "" here.
            string n=Convert.ToString(this.pd.GetValue(this.Instance));

            DataForm fb = FormManager.Instance.GetDataFormByName(n, true);
            if  (fb != null)
            {
             CardForm fc = new CardForm();
             fc.CurrentObject = fb;
             fc.ShowDialog();
             fc.Dispose();

            }

            UpdateControls();
        }
        /// <summary>
        /// Нотификация об изменении данных - позволяет форме его обработать и установить соответствующие флаги
        /// </summary>
        public event EventHandler Changed;
        /// <summary>
        /// Нотификация об изменении данных - позволяет форме его обработать и установить соответствующие флаги
        /// </summary>
        public void OnChanged()
        {
            if (Changed != null)
                Changed(this, new EventArgs());
        }

        /// <summary>
        /// обработчик нажатия кнопки выбора
        /// </summary>
        private void bAdd_Click(object sender, EventArgs e)
        {

            // Without the forms chapter there is nothing to pick from, and the button does
            // nothing.
            BaseChapter bc = DataSchema.Instance.ActivePart.FindChapter(GuidHelper.Forms);
            if (bc != null)
            {

                LinkDialog fd = new LinkDialog(bc, IxsafenDateTime.MaxTime);
                // Only one form is taken, the first selected row.
                fd.MultiSelect = false;
                if (fd.ShowDialog() == DialogResult.OK)
                {
                    if (fd.SelectedRows.Count > 0)
                    {


                        FormBase fb = fd.SelectedRows[0] as FormBase;
                        if (fb != null)
                        {
                           
                            string s=fb.Name;

                            if (MultiName)
                                {
                                if (ixsafenTextBox1.Text.Trim() != string.Empty)
                                    {
                                    // With MultiName on and a non-blank box, the picked name is
                                    // appended after ';', so "A" plus "B" gives "A;B". Otherwise
                                    // the value is replaced. The untrimmed box text is used, and
                                    // it mirrors the property after UpdateControls.
                                    s=this.ixsafenTextBox1.Text + ";"+fb.Name;
                                    }

                                }


                            // The value is written through the descriptor so the instance's own
                            // setter runs, and the controls are then reread from it.
                            this.pd.SetValue(this.Instance, s);
                            UpdateControls();
                        }



                    }
                }
                fd.Dispose();
            }
        }

        /// <summary>
        /// возвращает текущее хначение
        /// </summary>
        internal string GetValue()
        {
            string n = "";
            // pd is null when no object is set or the property was not found, and then "" is
            // returned.
            if (pd != null)
                n = Convert.ToString(this.pd.GetValue(this.Instance));
            return n;
        }

        /// <summary>
        /// устанавливает объект контрола
        /// </summary>
        public void SetObject(object obj)
        {
            try
            {

                Instance = obj;
                if (Instance != null)
                {

                    System.ComponentModel.PropertyDescriptorCollection pdc = System.ComponentModel.TypeDescriptor.GetProperties(Instance);

                    // This is reset before the search so that a descriptor from a previous object
                    // is never kept for a type that lacks the property.
                    this.pd = null;

                    foreach (System.ComponentModel.PropertyDescriptor ln in pdc)
                    {
                        // The match is exact and case-sensitive, and non-browsable properties are
                        // skipped. If nothing matches, pd stays null and UpdateControls disables
                        // the whole row, so PropName must be set before SetObject.
                        if (ln.Name == PropName)
                            if (ln.IsBrowsable)
                            {
                                pd = ln;
                                break;
                            }

                    }


                    UpdateControls();
                }
                else
                {
                    this.Instance = null;
                    pd = null;
                    UpdateControls();

                }
            }
            finally
            {
            }

        }
        /// <summary>
        /// имя свойства для работы контрола
        /// </summary>
        [System.ComponentModel.DisplayName("Имя свойства")]
        [System.ComponentModel.Category("Данные")]
        public string PropName
        {
            get { return propName; }
            set { propName = value; }
        }
        /// <summary>
        /// обработчик нажатия кнопки очистить
        /// </summary>
        private void bRemove_Click(object sender, EventArgs e)
        {
            // Clearing stores an empty string, not null. The button is enabled only while pd is
            // set.
            this.pd.SetValue(this.Instance, "");
            UpdateControls();
        }
        /// <summary>
        /// скрытый/видимый
        /// </summary>
        private bool hidded = false;
        /// <summary>
        /// скрытый/видимый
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

        /// <summary>
        /// метод обновляет состояние контролов
        /// </summary>
        public void UpdateControls()
        {

            // Both are needed to read the value; otherwise every control is disabled and emptied.
            if (this.Instance != null && pd != null)
            {
            
                    this.ixsafenLabel1.Text = pd.DisplayName;
                    this.ixsafenLabel1.ToolTip = pd.Description;

                    try
                    {
                        // The box starts 2 px right of the label and ends 1 px before
                        // ixsafenButton1. With the designer label (0 to 47) the box gets X 49, and
                        // its width is 420 - 49 - 1 = 370.
                        ixsafenTextBox1.Location = new System.Drawing.Point(ixsafenLabel1.Right +2, ixsafenTextBox1.Location.Y);
                        ixsafenTextBox1.Size = new System.Drawing.Size(ixsafenButton1.Left- ixsafenTextBox1.Left-1, ixsafenTextBox1.Size.Height);

                        string n = Convert.ToString(this.pd.GetValue(this.Instance));
                        this.ixsafenTextBox1.Text = n;
                        // The value changes only through the buttons, so the box always shows what
                        // the property holds.
                        this.ixsafenTextBox1.ReadOnly = true;
                        ixsafenTextBox1.Enabled = true;
                        // There is no card to show for an empty name.
                        bCard.Enabled = (n != string.Empty);
                        bAdd.Enabled = true;
                        bRemove.Enabled = n != null;
                        ixsafenButton1.Enabled = true;
                    }
                    finally
                    {
                        

                    }

                

            }
            else
            {

                ixsafenLabel1.Text = "";
                ixsafenTextBox1.Enabled = false;
                ixsafenTextBox1.Text = "";
                bCard.Enabled = false;
                bAdd.Enabled = false;
                bRemove.Enabled = false;
                ixsafenButton1.Enabled = false;
                
            }
        }
        /// <summary>
        /// обработчик нажатия кнопки новый
        /// </summary>
        private void bNew_Click(object sender, EventArgs e)
        {
        }

        #region IDataFormElement Members

        /// <summary>
        /// предыдущее состояние
        /// </summary>
        private bool objectSetted = false;
        /// <summary>
        /// для реализации интерфейса
        /// </summary>

        bool IDataFormElement.ObjectSetted
        {
            get
            {
                return objectSetted;

            }
        }
        /// <summary>
        /// для реализации интерфейса
        /// </summary>

        void IDataFormElement.SetObjects(DBObjectList objs)
        {
            // Only the first object is used. An empty list leaves the current object as it is.
            if (objs.Count > 0)
                SetObject(objs[0]);

        }

        void IDataFormElement.SetObject(DBObject obj, int index)
        {
            // The index is not used.
            SetObject(obj);
        }

        #endregion

        private void ixsafenButton1_Click(object sender, EventArgs e)
        {
            string n = Convert.ToString(this.pd.GetValue(this.Instance));
            Editors.FormEditor.OpenEditor(n, null);
        }
    }
}
