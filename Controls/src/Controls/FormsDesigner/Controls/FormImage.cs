using System.Drawing;
using System.ComponentModel;

namespace Calculation.Controls.FormsDesigner.Controls
{
    /// <summary>
    /// Component that only holds an Image for a designed form; it has no visual part of its own.
    /// </summary>
    [ToolboxBitmap(typeof(FormDate), "ToolBox.DB.png")]
    public class FormImage : System.ComponentModel.Component
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Конструктор компонента.
        /// </summary>
        public FormImage()
        {
            // This call is required by the Windows.Forms Component Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Конструктор компонента со встраиванием в контейнер формы.
        /// </summary>
        public FormImage(System.ComponentModel.IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);
            // The container takes ownership, so the component is disposed together with the form
            // that hosts it.
            InitializeComponent();
        }
        /// <summary>
        /// Only the reference is stored; the component never disposes the image, so its lifetime
        /// stays with the caller.
        /// </summary>
        System.Drawing.Image image;
        public Image Image
        {
            get { return image; }            
            set { image = value; }
        }
        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed children are released only on an explicit Dispose, never from the finalizer
            // path.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
        }
        #endregion
}
}
