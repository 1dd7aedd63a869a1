using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Reports.Plugin.QuadeDor.Designer.Forms;
using Reports.Plugin.QuadeDor.Items.Service;
using Xunit;

/// <summary>
/// The mask editor of a text item: the kind of value chosen in its list gives the mask's type and the masks offered.
/// </summary>
[Collection("reports")]
public class MaskEditorTests
{
    public MaskEditorTests(ReportsFixture fixture)
    {
    }

    [Fact]
    public void NumberChosenInTheMaskEditorGivesANumberMask()
    {
        Mask result = null;
        Dialogs.Answer<MaskEditor>(DialogResult.OK, f =>
            Dialogs.All(f).OfType<ComboBoxEdit>().Single(c => c.Name == "cbDataType").SelectedIndex = 1);
        Dialogs.Run(() => result = MaskEditor.Execute(Mask.Default, null));

        Assert.Equal(MaskType.Number, result.MaskType);
        Assert.Equal(Mask.DefaultNum.MaskString.Mask, result.MaskString.Mask);
    }
}
