/*
 * A control designer that adds one verb, labelled "Verb1 description", to the design-time menu,
 * with OnVerb1 as its handler.
 */
using System;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Security.Permissions;

namespace Calculation.Controls.FormsDesigner.Controls
{
    public class MYControlDesigner : ControlDesigner
    {
        public override DesignerVerbCollection Verbs
        {
            get
            {
                // A new collection is built on every read of Verbs.
                DesignerVerbCollection verbs = new DesignerVerbCollection();
                verbs.Add(new DesignerVerb("Verb1 description", new EventHandler(OnVerb1)));
                return verbs;
            }
        }
        private void OnVerb1(object sender, EventArgs e)
        {
            throw new System.Exception();
        }
    }
}
