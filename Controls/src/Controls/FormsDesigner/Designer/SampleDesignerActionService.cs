/*
 * Supplies smart-tag action lists for components in a designer host. GetComponentActions asks the
 * host given to the constructor for the component's designer and returns that designer's own
 * action lists. When there is no such component designer, it falls back to the base service. The
 * remaining overrides only forward to the base class.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using SampleDesignerHost;

namespace Calculation.Controls.FormsDesigner.Designer
{
    internal class SampleDesignerActionService : DesignerActionService
    {
        #region Private Fields

        private SampleDesignerHost.SampleDesignerHost host = null;

        #endregion

        #region Constructors and Disposing

        public SampleDesignerActionService(IServiceProvider serviceProvider, SampleDesignerHost.SampleDesignerHost host)
            : base(serviceProvider)
        {
            this.host = host;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion

        #region Methods

        public override DesignerActionListCollection GetComponentActions(IComponent component, ComponentActionsType type)
        {
            // The as-cast yields null both when the host has no designer for the component and
            // when its designer is not a ComponentDesigner; either way the base lookup is used,
            // and the requested type is ignored otherwise.
            ComponentDesigner designer = host.GetDesigner(component) as ComponentDesigner;
            DesignerActionListCollection panelActions = null;
            if (designer != null) panelActions = designer.ActionLists; else panelActions = base.GetComponentActions(component, type);
            return panelActions;
        }

        protected override void GetComponentDesignerActions(IComponent component, DesignerActionListCollection actionLists)
        {
            base.GetComponentDesignerActions(component, actionLists);
        }

        protected override void GetComponentServiceActions(IComponent component, DesignerActionListCollection actionLists)
        {
            base.GetComponentServiceActions(component, actionLists);
        }

        #endregion
    }
}
