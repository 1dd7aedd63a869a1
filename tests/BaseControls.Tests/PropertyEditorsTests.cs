using System.Linq;
using System.Windows.Forms;
using Calculation.BaseControls;
using Xunit;

namespace BaseControls.Tests
{
    // Property-bound editors as the configurator uses them: PropName set, then SetObject.
    public class PropertyEditorsTests
    {
        public enum Mode { Simple, Versioned }

        public class Settings
        {
            public string Caption { get; set; }
            public int Count { get; set; }
            public Mode Mode { get; set; }
            public bool Visible { get; set; }
        }

        [Fact]
        public void PropertyTextBox_WritesEditedTextIntoProperty()
        {
            Settings settings = new Settings { Caption = "Старое" };
            PropertyTextBox box = new PropertyTextBox { PropName = "Caption" };
            int changed = 0;
            box.Changed += (s, e) => changed++;
            box.SetObject(settings);
            IxsafenTextBox editor = box.Controls.OfType<IxsafenTextBox>().Single();
            Assert.Equal("Старое", editor.Text);

            editor.Text = "Новое";

            Assert.Equal("Новое", settings.Caption);
            Assert.Equal(1, changed);
        }

        [Fact]
        public void PropertyTextBox_ConvertsTextAndSkipsTextThatDoesNotConvert()
        {
            Settings settings = new Settings { Count = 1 };
            PropertyTextBox box = new PropertyTextBox { PropName = "Count" };
            box.SetObject(settings);
            IxsafenTextBox editor = box.Controls.OfType<IxsafenTextBox>().Single();

            editor.Text = "1x";
            Assert.Equal(1, settings.Count);
            editor.Text = "12";
            Assert.Equal(12, settings.Count);
        }

        [Fact]
        public void PropertyTextBox_EnumIsPickedFromList()
        {
            Settings settings = new Settings();
            PropertyTextBox box = new PropertyTextBox { PropName = "Mode" };
            box.SetObject(settings);
            IxsafenComboBox editor = box.Controls.OfType<IxsafenComboBox>().Single();
            Assert.True(editor.Visible);

            editor.SelectedIndex = 1;

            Assert.Equal(Mode.Versioned, settings.Mode);
        }

        [Fact]
        public void PropertyCheckBox_ShowsAndWritesBoolean()
        {
            Settings settings = new Settings { Visible = true };
            PropertyCheckBox box = new PropertyCheckBox { PropName = "Visible" };
            int changed = 0;
            box.Changed += (s, e) => changed++;
            box.SetObject(settings);
            Assert.True(box.Checked);
            Assert.Equal(0, changed);

            box.Checked = false;

            Assert.False(settings.Visible);
            Assert.Equal(1, changed);
        }

        [Fact]
        public void SetObjects_ShowsFirstAndWritesAll()
        {
            Settings a = new Settings { Caption = "A" }, b = new Settings { Caption = "B" };
            PropertyTextBox box = new PropertyTextBox { PropName = "Caption" };
            box.SetObjects(new[] { a, b });
            IxsafenTextBox editor = box.Controls.OfType<IxsafenTextBox>().Single();
            Assert.Equal("A", editor.Text);

            editor.Text = "C";

            Assert.Equal("C", a.Caption);
            Assert.Equal("C", b.Caption);
        }
    }
}
