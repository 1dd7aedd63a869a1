/*
 * Forwards every UITypeEditor member it overrides to an editor looked up by string key in
 * UIHelper.Editors. It falls back to the base UITypeEditor when no editor is found. Setting Name
 * creates the editor right away, and otherwise the private Editor property resolves it on first
 * use.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Service
{
    public class UIHelperEditor : UITypeEditor
    {
        private string name;
        private UITypeEditor editor;

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                if(UIHelper.Editors.ContainsKey(name))
                    editor = Activator.CreateInstance(UIHelper.Editors[name]) as UITypeEditor;
            }
        }

        /// <summary>
        /// If Name is empty, the runtime type's class name is used as the key, so a subclass
        /// registered under its own class name works without setting Name. A successful lookup is
        /// cached, while a failed one is repeated on every access.
        /// </summary>
        private UITypeEditor Editor
        {
            get
            {
                if (editor == null)
                {
                    string name = Name;
                    if (string.IsNullOrEmpty(name))
                        name = this.GetType().Name;//рвем ссылку на имя редактора,  будем искать его по типу
                    if (UIHelper.Editors.ContainsKey(name))
                        editor = Activator.CreateInstance(UIHelper.Editors[name]) as UITypeEditor;
                }
                return editor;
            }
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            
            if (Editor != null)
                return Editor.EditValue(context, provider, value);
            return base.EditValue(context, provider, value);
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (Editor != null)
                return Editor.GetEditStyle(context);
            return base.GetEditStyle(context);
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            if (Editor != null)
                return Editor.GetPaintValueSupported(context);
            return base.GetPaintValueSupported(context);
        }

        public override bool IsDropDownResizable
        {
            get
            {
                if (Editor != null)
                    return Editor.IsDropDownResizable;
                return base.IsDropDownResizable;
            }
        }

        /// <summary>
        /// The base PaintValue, which draws nothing, runs after the wrapped editor's PaintValue.
        /// Every other member calls either the wrapped editor or the base, but not both.
        /// </summary>
        public override void PaintValue(PaintValueEventArgs e)
        {
            if (Editor != null)
                Editor.PaintValue(e);
            base.PaintValue(e);
        }
    }
}
