// Stands in for DevExpress.XtraEditors.Repository.RepositoryItem: the settings of an editor, shared with the control that owns them.
using System;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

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

        public event EventHandler EditValueChanged;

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

        internal void RaiseEditValueChanged(object sender, EventArgs e)
        {
            EditValueChanged?.Invoke(sender, e);
        }
    }
}
