/*
 * Hides the Parent property from property grids with Browsable(false) and otherwise keeps the base
 * template's behaviour, including deserialization through the base constructor.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Calculation.Database
{
    [Serializable]
    class DefaultPropertyTemplate : PropertyTemplate
    {
        public DefaultPropertyTemplate(string name, string caption) : base(name,caption) { }

        protected DefaultPropertyTemplate(SerializationInfo info, StreamingContext context) : base(info, context) { }

        [Browsable(false)]
        public override PropertyTemplate Parent
        { get { return base.Parent; } }
    }
}
