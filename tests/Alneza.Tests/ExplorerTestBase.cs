using System.Linq;
using System.Windows.Forms;
using Calculation;
using Calculation.Database;
using Calculation.Controls.Dialogs;
using Calculation.Forms;
using Xunit;

/// <summary>
/// The content explorer of the production part on its chapter of employees, and its commands run as a user runs them.
/// </summary>
[Collection("client")]
public abstract class ExplorerTestBase
{
    protected readonly MainForm form;
    protected readonly ContentForm content;

    protected ExplorerTestBase(ClientFixture fixture)
    {
        form = fixture.LoggedIn();
        content = fixture.Explorer();
    }

    protected void Run(string command)
    {
        Dialogs.Run(() => content.Execute(form.FindCommand(command)));
    }

    protected Row Selected()
    {
        return (Row)Assert.Single(content.Grid.Selected.Cast<ObjectBase>());
    }

    // The link dialog's list: the object is picked and OK pressed.
    protected static void AnswerLink(ObjectBase pick)
    {
        Dialogs.Answer<LinkDialog>(DialogResult.OK, d =>
        {
            ListBox list = Dialogs.All(d).OfType<ListBox>().Single();
            list.SelectedItem = list.Items.Cast<ObjectBase>().Single(o => o.ObjectId == pick.ObjectId);
        });
    }

    protected Row Add(string name)
    {
        Dialogs.Answer<RowDialog>(DialogResult.OK, d => ((Row)d.CurrentRow)["Name"] = name);
        Run("AddElement");
        Row row = Selected();
        Assert.Equal(name, row["Name"]);
        return row;
    }
}
