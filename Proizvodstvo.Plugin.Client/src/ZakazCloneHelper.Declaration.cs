using Calculation;
using Calculation.BaseControls;
using Calculation.Database;
using Calculation.Database.Service;
using Calculation.Dialogs;

namespace Proizvodstvo.Plugin.Client
{
    public partial class ZakazCloneHelper:CloneHelper
    {
    }
}
