using System.Windows.Forms;
using Calculation.Database;
using Calculation.Interfaces;

namespace Calculation.Controls
{
    partial class IxsafenToolWindow
    {
    }
}
