using Calculation.BaseControls;
using Xunit;

namespace BaseControls.Tests
{
    public class ListTests
    {
        [System.Flags]
        public enum Commands { None = 0, Add = 1, Remove = 2, Find = 4 }

        [Fact]
        public void FlagExist_NeedsAllBitsOfFlag()
        {
            Assert.True(FlagsEditor.FlagExist(Commands.Add | Commands.Find, Commands.Find));
            Assert.False(FlagsEditor.FlagExist(Commands.Add, Commands.Remove));
            Assert.False(FlagsEditor.FlagExist(Commands.Add, Commands.Add | Commands.Remove));
        }

        [Fact]
        public void IxsafenListBox_SelectedValueIsObjectBehindItem()
        {
            IxsafenListBox list = new IxsafenListBox();
            object a = new object(), b = new object();
            list.Items.Add(new IxsafenListBoxItem("A", a));
            list.Items.Add(new IxsafenListBoxItem("B", b));

            list.SelectedValue = b;

            Assert.Equal(1, list.SelectedIndex);
            Assert.Same(b, list.SelectedValue);
            Assert.Equal("B", list.Items[1].ToString());
        }
    }
}
