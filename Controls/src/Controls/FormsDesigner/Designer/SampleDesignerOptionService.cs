/*
 * Supplies the designer's default options. On the root collection only, it builds one
 * DesignerOptions object with a shown 5x5 grid, snap-to-grid, snap lines and smart tags. It then
 * registers that object as the General collection nested inside a WindowsFormsDesigner collection.
 * Showing the options dialog is left to the base class.
 */
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms.Design;

namespace Calculation.Controls.FormsDesigner.Designer
{
    internal class SampleDesignerOptionService : DesignerOptionService
    {
        #region Constructors

        public SampleDesignerOptionService()
        {
        }

        #endregion

        #region Methods

        protected override void PopulateOptionCollection(DesignerOptionCollection options)
        {
            //No options avalilable for SampleDesignerOptionService since it is a child collection
            if (options.Parent != null) return;

            DesignerOptions generalOptions = new DesignerOptions();
            generalOptions.GridSize = new Size(5, 5);
            generalOptions.SnapToGrid = true;
            generalOptions.UseSnapLines = true;
            generalOptions.UseSmartTags = true;
            generalOptions.ShowGrid = true;

            // Passing null as the value makes WindowsFormsDesigner a pure grouping node; only its
            // General child carries the options object.
            DesignerOptionService.DesignerOptionCollection windowsDesignerOptions = CreateOptionCollection(options, "WindowsFormsDesigner", null);
            CreateOptionCollection(windowsDesignerOptions, "General", generalOptions);
        }

        protected override bool ShowDialog(DesignerOptionService.DesignerOptionCollection options, object optionObject)
        {
            return base.ShowDialog(options, optionObject);
        }

        #endregion
    }
}
