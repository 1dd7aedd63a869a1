/*
 * An empty class with only a parameterless constructor and no behavior.
 */
using System.Windows.Forms;

namespace QuadeDor.ToolStrip
{
    class ForeColorControl
    {
        public ForeColorControl()
        {
        }
    }
}
