// Stands in for SampleDesignerHost.SampleDesignerHost (the designer-host sample): a component container
// whose first component is the root, and which creates one designer per component on request.
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace SampleDesignerHost
{
    public class SampleDesignerHost : Container
    {
        private readonly Dictionary<IComponent, IDesigner> designers = new Dictionary<IComponent, IDesigner>();
        private IComponent rootComponent;

        public IComponent RootComponent
        {
            get { return rootComponent; }
        }

        public override void Add(IComponent component, string name)
        {
            base.Add(component, name);
            if (rootComponent == null) rootComponent = component;
        }

        public override void Remove(IComponent component)
        {
            IDesigner designer;
            if (component != null && designers.TryGetValue(component, out designer))
            {
                designers.Remove(component);
                designer.Dispose();
            }
            if (component == rootComponent) rootComponent = null;
            base.Remove(component);
        }

        public IDesigner GetDesigner(IComponent component)
        {
            if (component == null) return null;
            IDesigner designer;
            if (!designers.TryGetValue(component, out designer))
            {
                designer = TypeDescriptor.CreateDesigner(component, component == rootComponent ? typeof(IRootDesigner) : typeof(IDesigner));
                if (designer == null) return null;
                designer.Initialize(component);
                designers.Add(component, designer);
            }
            return designer;
        }
    }
}

namespace SampleDesignerApplication
{
    /// <summary>
    /// Stands in for the designer sample's toolbox pane: the extra control types plugins offer in the forms designer's toolbox.
    /// </summary>
    public static class ToolboxPane
    {
        public static readonly System.Collections.Generic.List<System.Type> AdditionalTypes = new System.Collections.Generic.List<System.Type>();
    }
}
