// Stands in for DevExpress.XtraEditors.BaseEdit: a control holding one EditValue, raising EditValueChanging (cancelable) and EditValueChanged.
using System;
using System.ComponentModel;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors
{
    public class BaseEdit : BaseControl, ISupportInitialize
    {
        private readonly RepositoryItem properties;
        private object editValue;
        private int initCount;
        private bool loaded;

        public BaseEdit()
        {
            properties = CreateRepositoryItem();
            properties.OwnerEdit = this;
            properties.PropertiesChanged += (s, e) => OnPropertiesChanged();
            properties.Appearance.Changed += (s, e) => properties.Appearance.ApplyTo(this);
        }

        public event ChangingEventHandler EditValueChanging;

        public event EventHandler EditValueChanged;

        public RepositoryItem Properties
        {
            get { return properties; }
        }

        [Bindable(true)]
        public virtual object EditValue
        {
            get { return editValue; }
            set { SetEditValue(value); }
        }

        public bool IsModified { get; set; }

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
            if (initCount == 0)
            {
                OnPropertiesChanged();
                UpdateDisplay();
            }
        }

        public virtual string EditorTypeName
        {
            get { return GetType().Name; }
        }

        // The view info of the editor, made from its settings and current value.
        public BaseEditViewInfo ViewInfo
        {
            get
            {
                BaseEditViewInfo info = properties.CreateViewInfo();
                info.EditValue = EditValue;
                info.Bounds = ClientRectangle;
                return info;
            }
        }

        public virtual void SelectAll()
        {
        }

        public virtual bool DoValidate()
        {
            return true;
        }

        // Called once, when the editor's window is created.
        protected virtual void OnLoaded()
        {
        }

        protected virtual void OnEditorKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            OnKeyDown(e);
        }

        protected virtual void OnEditorKeyPress(System.Windows.Forms.KeyPressEventArgs e)
        {
            OnKeyPress(e);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (!loaded)
            {
                loaded = true;
                OnLoaded();
            }
        }

        protected virtual RepositoryItem CreateRepositoryItem()
        {
            Registrator.EditorClassInfo info = Registrator.EditorRegistrationInfo.Default.Editors[EditorTypeName];
            if (info != null && info.PropertiesType != null)
                return (RepositoryItem)Activator.CreateInstance(info.PropertiesType);
            return new RepositoryItem();
        }

        // Turns a value given to EditValue into the type the editor holds.
        protected virtual object ConvertEditValue(object value)
        {
            return value;
        }

        // Shows the current EditValue in the inner control.
        protected virtual void UpdateDisplay()
        {
        }

        // Applies the settings of Properties to the inner control.
        protected virtual void OnPropertiesChanged()
        {
        }

        // Sets the value; returns false when it was the same or a handler cancelled the change.
        protected bool SetEditValue(object value)
        {
            object newValue = ConvertEditValue(value);
            if (Equals(newValue, editValue)) return false;
            if (!IsLoading)
            {
                ChangingEventArgs e = new ChangingEventArgs(editValue, newValue);
                OnEditValueChanging(e);
                if (e.Cancel)
                {
                    UpdateDisplay();
                    return false;
                }
                newValue = e.NewValue;
            }
            editValue = newValue;
            IsModified = true;
            if (!IsLoading) OnEditValueChanged();
            return true;
        }

        protected virtual void OnEditValueChanging(ChangingEventArgs e)
        {
            properties.RaiseEditValueChanging(this, e);
            EditValueChanging?.Invoke(this, e);
        }

        protected virtual void OnEditValueChanged()
        {
            UpdateDisplay();
            properties.RaiseEditValueChanged(EventArgs.Empty);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
