/*
 * Root designer for FormDialog that gets the designer host, component-change and selection
 * services. It makes sure a new dialog gets a FormUserControl child created through the host, so
 * the child is a designable component. Initialize creates one named "formUserControl" when the
 * dialog's INew flag is set. InitializeNewComponent creates another named "UserControl".
 * InitChildControl replaces any previous child, so the last one created is the one hosted.
 * InitializeNewComponent uses the host and dialog captured in Initialize, so Initialize must run
 * first.
 */
using System.Windows.Forms.Design;
using System.ComponentModel.Design;

namespace Calculation.Controls.FormsDesigner.Controls
{
    internal class FormDialogDesigner : System.Windows.Forms.Design.DocumentDesigner
    {
        private FormDialog dialog;
        private IDesignerHost _designerHost;
        private IComponentChangeService _changeService;
        private ISelectionService _selectionService;

        public FormDialogDesigner()
        {

        }

        protected override void OnMouseDragEnd(bool cancel)
        {
            base.OnMouseDragEnd(cancel);
        }

        protected override void OnDragComplete(System.Windows.Forms.DragEventArgs de)
        {
            base.OnDragComplete(de);
        }

        protected override void OnDragDrop(System.Windows.Forms.DragEventArgs de)
        {
            base.OnDragDrop(de);
        }

        protected override void OnDragOver(System.Windows.Forms.DragEventArgs de)
        {
            base.OnDragOver(de);
        }

        #region public override void Initialize(System.ComponentModel.IComponent component)
        public override void Initialize(System.ComponentModel.IComponent component)
        {
            base.Initialize(component);

            // The cast throws InvalidCastException if this designer is attached to anything other
            // than a FormDialog.
            dialog = (FormDialog)component;

            _designerHost = (IDesignerHost)GetService(typeof(IDesignerHost));
            _changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
            _selectionService = (ISelectionService)GetService(typeof(ISelectionService));
            if ((dialog as INew).IsNew)
            {

                // Creating the child through the designer host, rather than with new, makes it a
                // sited component that the designer can select and serialize.
                FormUserControl panel = (FormUserControl)_designerHost.CreateComponent(typeof(FormUserControl), "formUserControl");
                
                dialog.InitChildControl(panel);
                
            }
        }
        #endregion

        #region public override void InitializeNewComponent(System.Collections.IDictionary defaultValues)
        public override void InitializeNewComponent(System.Collections.IDictionary defaultValues)
        {
            base.InitializeNewComponent(defaultValues);
            // Runs for a freshly created root component, and relies on _designerHost and dialog
            // already captured by Initialize.
            FormUserControl panel = (FormUserControl)_designerHost.CreateComponent(typeof(FormUserControl), "UserControl");
            dialog.InitChildControl(panel);
            
        }
        #endregion
    }
}
