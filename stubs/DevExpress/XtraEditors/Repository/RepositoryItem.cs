// Stands in for DevExpress.XtraEditors.Repository.RepositoryItem: the settings of an editor, shared with the control that owns them.
using System;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : Component, ISupportInitialize
    {
        private bool readOnly;
        private bool allowFocused = true;
        private int initCount;

        public RepositoryItem()
        {
            DisplayFormat.FormatType = FormatType.None;
            EditFormat.FormatType = FormatType.None;
        }

        private static readonly object editValueChanged = new object();

        public event EventHandler EditValueChanged
        {
            add { Events.AddHandler(editValueChanged, value); }
            remove { Events.RemoveHandler(editValueChanged, value); }
        }

        public event ChangingEventHandler EditValueChanging;

        // Raised when a setting changes, so the owner can apply it.
        internal event EventHandler PropertiesChanged;

        public BaseEdit OwnerEdit { get; internal set; }

        public string Name { get; set; }

        public object Tag { get; set; }

        public bool AutoHeight { get; set; } = true;

        public string NullText { get; set; } = string.Empty;

        public AppearanceObject Appearance { get; } = new AppearanceObject();

        public FormatInfo DisplayFormat { get; } = new FormatInfo();

        public FormatInfo EditFormat { get; } = new FormatInfo();

        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; OnPropertiesChanged(); }
        }

        public bool AllowFocused
        {
            get { return allowFocused; }
            set { allowFocused = value; OnPropertiesChanged(); }
        }

        public bool IsLoading
        {
            get { return initCount > 0; }
        }

        public virtual void BeginInit()
        {
            initCount++;
        }

        public virtual void EndInit()
        {
            if (initCount > 0) initCount--;
            if (initCount == 0) OnPropertiesChanged();
        }

        // The name the editor of these settings is registered under.
        public virtual string EditorTypeName
        {
            get { return GetType().Name.Replace("RepositoryItem", string.Empty) + "Edit"; }
        }

        public virtual void Assign(RepositoryItem item)
        {
            if (item == null) return;
            BeginInit();
            try
            {
                readOnly = item.readOnly;
                allowFocused = item.allowFocused;
                AutoHeight = item.AutoHeight;
                NullText = item.NullText;
                Appearance.Assign(item.Appearance);
                DisplayFormat.FormatString = item.DisplayFormat.FormatString;
                DisplayFormat.FormatType = item.DisplayFormat.FormatType;
                EditFormat.FormatString = item.EditFormat.FormatString;
                EditFormat.FormatType = item.EditFormat.FormatType;
            }
            finally { EndInit(); }
        }

        public virtual BaseEditViewInfo CreateViewInfo()
        {
            Registrator.EditorClassInfo info = Registrator.EditorRegistrationInfo.Default.Editors[EditorTypeName];
            if (info != null && info.ViewInfoType != null)
                return (BaseEditViewInfo)Activator.CreateInstance(info.ViewInfoType, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new object[] { this }, null);
            return new BaseEditViewInfo(this);
        }

        public virtual BaseEditPainter CreatePainter()
        {
            return new BaseEditPainter();
        }

        public void BeginUpdate()
        {
            BeginInit();
        }

        public void EndUpdate()
        {
            EndInit();
        }

        public virtual string GetDisplayText(object editValue)
        {
            return DisplayFormat.GetDisplayText(editValue);
        }

        protected internal void OnPropertiesChanged()
        {
            if (!IsLoading) PropertiesChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseEditValueChanging(object sender, ChangingEventArgs e)
        {
            EditValueChanging?.Invoke(sender, e);
        }

        protected internal virtual void RaiseEditValueChanged(EventArgs e)
        {
            RaiseEditValueChangedCore(e);
        }

        protected virtual void RaiseEditValueChangedCore(EventArgs e)
        {
            (Events[editValueChanged] as EventHandler)?.Invoke((object)OwnerEdit ?? this, e);
        }

        // A new editor control with these settings, as grids and tree lists open it in a cell.
        internal BaseEdit CreateEditor()
        {
            BaseEdit edit = CreateEditorControl();
            if (edit.Properties.GetType().IsInstanceOfType(this)) edit.Properties.Assign(this);
            return edit;
        }

        // The editor registered under EditorTypeName, else a text editor.
        internal virtual BaseEdit CreateEditorControl()
        {
            Registrator.EditorClassInfo info = Registrator.EditorRegistrationInfo.Default.Editors[EditorTypeName];
            if (info != null && info.EditorType != null)
                return (BaseEdit)Activator.CreateInstance(info.EditorType, true);
            return new TextEdit();
        }
    }
}
