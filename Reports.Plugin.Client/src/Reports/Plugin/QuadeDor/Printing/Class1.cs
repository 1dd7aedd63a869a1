/*
 * Declares an empty class with no members in the printing namespace.
 */
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing.Design;

namespace Reports.Plugin.QuadeDor.Printing
{
    class Class1
    {
    }
}
