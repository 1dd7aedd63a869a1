using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;

namespace Calculation.Controls.DataGrid.Editor
{
    /// <summary>
    /// Settings of PropertyEditor: the type of the control hosted in the cell, the values shared with
    /// it and the formula callbacks handed on to it.
    /// </summary>
    public class PropertyGridEditorRepositoryItem : RepositoryItem
    {
        internal const string CustomEditName = "Custom Control";

        private Type controlType;
        private Control editorControl;
        private Control drawControl;
        private Dictionary<string, object> dictionary = new Dictionary<string, object>();
        private Dictionary<string, RepositoryItem> controlRepositories = new Dictionary<string, RepositoryItem>();

        public RepositoryItemCreateFormula CreateFormula;
        public RepositoryItemCreateFormula CanCreateFormula;

        public event EventHandler ControlTypeChanged;

        static PropertyGridEditorRepositoryItem()
        {
            Register();
        }

        public static void Register()
        {
            if (!EditorRegistrationInfo.Default.Editors.Contains(CustomEditName))
                EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(CustomEditName, typeof(PropertyEditor),
                    typeof(PropertyGridEditorRepositoryItem), typeof(CustomControlViewInfo), new CustomControlPainter(), true));
        }

        public override string EditorTypeName
        {
            get { return CustomEditName; }
        }

        // The editor a cell opens takes these settings: the formula callbacks, the cell's values, then the control.
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            PropertyGridEditorRepositoryItem source = item as PropertyGridEditorRepositoryItem;
            if (source == null) return;
            CreateFormula = source.CreateFormula;
            CanCreateFormula = source.CanCreateFormula;
            dictionary = new Dictionary<string, object>(source.dictionary);
            ControlType = source.ControlType;
        }

        public Dictionary<string, object> Dictionary
        {
            get { return dictionary; }
        }

        public Dictionary<string, RepositoryItem> ControlRepositories
        {
            get { return controlRepositories; }
        }

        public Type ControlType
        {
            get { return controlType; }
            set
            {
                if (controlType == value) return;
                controlType = value;
                editorControl = null;
                drawControl = null;
                if (ControlTypeChanged != null) ControlTypeChanged(this, EventArgs.Empty);
                OnPropertiesChanged();
            }
        }

        /// <summary>
        /// The control the cell edits with, made from ControlType on first use.
        /// </summary>
        public Control EditorControl
        {
            get
            {
                if (editorControl == null && controlType != null)
                    editorControl = CreateControl();
                return editorControl;
            }
        }

        /// <summary>
        /// A second control of ControlType, used to measure the cell.
        /// </summary>
        public Control DrawControl
        {
            get
            {
                if (drawControl == null && controlType != null)
                    drawControl = CreateControl();
                return drawControl;
            }
        }

        private Control CreateControl()
        {
            Control control = (Control)Activator.CreateInstance(controlType);
            control.Dock = DockStyle.Fill;
            IRepositoryItemCreateFormula formula = control as IRepositoryItemCreateFormula;
            if (formula != null)
            {
                formula.CreateFormulaMethod = CreateFormula;
                formula.CanCreateFormulaMethod = CanCreateFormula;
            }
            return control;
        }
    }
}
