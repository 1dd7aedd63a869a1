using System;

namespace Reports.Plugin.QuadeDor.Service
{
    /// <summary>
    /// Marks a property that is meant to be seen in the property grid while debugging the layout.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class DebugBrowsableAttribute : Attribute
    {
        /// <summary>
        /// Shown only in a debug build.
        /// </summary>
        public bool Browsable
        {
#if DEBUG
            get { return true; }
#else
            get { return false; }
#endif
        }
    }
}
