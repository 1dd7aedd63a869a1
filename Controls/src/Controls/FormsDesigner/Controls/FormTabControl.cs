using System;
using System.Security.Permissions;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms.Layout;
using System.Windows.Forms.Design;
using Calculation.BaseControls;

namespace Calculation.Controls.FormsDesigner.Controls
{
    /// <summary>
    /// Tab navigation control for the designer toolbox; it adds nothing to IxsafenNavigator.
    /// </summary>
    public class FormTabControl : IxsafenNavigator
    {
        public FormTabControl()
        {
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }
    }
}
