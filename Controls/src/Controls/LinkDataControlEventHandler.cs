/*
 * Handler signature receiving a sender and LinkDataControlEventArgs for link data control events.
 */
using System.Windows.Forms.Design;
using Calculation.BaseControls;
using Calculation.Database;
using Calculation.Database.Filters;

namespace Calculation.Controls
{
    public delegate void LinkDataControlEventHandler(object sender, LinkDataControlEventArgs e);
}
