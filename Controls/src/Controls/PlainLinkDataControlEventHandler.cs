/*
 * Handler signature receiving a sender and PlainLinkDataControlEventArgs for plain link data
 * control events.
 */
using System.Windows.Forms.Design;
using Calculation.BaseControls;
using Calculation.Database;
using Calculation.Database.Filters;

namespace Calculation.Controls
{
    public delegate void PlainLinkDataControlEventHandler(object sender, PlainLinkDataControlEventArgs e);
}
