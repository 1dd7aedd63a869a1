using Calculation;
using Calculation.BaseControls;
using Calculation.Database;
using Calculation.Localization;
using Calculation.Database.Service;
using Calculation.ObjectModel;
using Calculation.Ixsafen2Excel;
using Calculation.Dialogs;

namespace Proizvodstvo.Plugin.Client
{
    public partial class ZakazCloneHelper:CloneHelper
    {
    }
}
