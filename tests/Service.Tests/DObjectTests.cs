using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Calculation.Service;
using Xunit;

namespace Service.Tests
{
    public class DObjectTests
    {
        [Fact]
        public void SaveToString_LoadFromString_KeepsValuesAndChildren()
        {
            DObject root = new DObject();
            root.SetValue("Name", "Изделие");
            ((dynamic)root).Kolvo = 3;
            root.AddChild().SetValue("Name", "Деталь");

            DObject loaded = DObject.LoadFromString(root.SaveToString());

            Assert.Equal("Изделие", loaded.GetValue("Name"));
            Assert.Equal(3, loaded.GetValue("Kolvo"));
            Assert.Single(loaded.Childs);
            Assert.Equal("Деталь", loaded.Childs[0].GetCaption());
            Assert.Same(loaded, loaded.Childs[0].Parent);
        }

        [Fact]
        public void LoadFromString_ReadsAValueOfATypeOutsideTheCoreLibrary()
        {
            DObject root = new DObject();
            root.SetValue("Color", Color.Red);

            Assert.Equal(Color.Red, DObject.LoadFromString(root.SaveToString()).GetValue("Color"));
        }

        [Fact]
        public void SaveToString_DropsControlCharactersAndKeepsTheText()
        {
            DObject root = new DObject();
            root.SetValue("Name", "Деталь\u0001 #x1F");

            Assert.Equal("Деталь #x1F", DObject.LoadFromString(root.SaveToString()).GetValue("Name"));
        }

        [Fact]
        public void SaveToString_FailsOnAValueItCannotWrite()
        {
            DObject root = new DObject();
            root.SetValue("Day", (System.DayOfWeek)7);
            root.AddChild().SetValue("Name", "Деталь");

            Assert.ThrowsAny<System.Exception>(() => root.SaveToString());
        }

        [Fact]
        public void BinaryRoundTrip_KeepsAValueOfATypeOutsideTheCoreLibrary()
        {
            DObject root = new DObject();
            root.SetValue("Color", Color.Red);
            MemoryStream m = new MemoryStream();
            new BinaryFormatter().Serialize(m, root);
            m.Position = 0;

            Assert.Equal(Color.Red, ((DObject)new BinaryFormatter().Deserialize(m)).GetValue("Color"));
        }

        [Fact]
        public void FindValueInParents_TakesTheNearestValue()
        {
            DObject root = new DObject();
            root.SetValue("NotCheckTP", true);
            DObject child = root.AddChild();
            DObject grandChild = new DObject();
            child.AddChild(grandChild);

            Assert.Same(root, grandChild.FindValueInParents("NotCheckTP"));
            Assert.Null(grandChild.FindValueInParents("Missing"));
        }

        [Fact]
        public void CloneWithChildren_CopiesTheWholeTree()
        {
            DObject root = new DObject();
            root.AddChild().AddChild().SetValue("Name", "Операция");

            DObject clone = root.Clone(true);

            Assert.Same(clone, clone.Childs[0].Parent);
            Assert.Equal("Операция", clone.Childs[0].Childs[0].GetCaption());
            Assert.Same(clone.Childs[0], clone.Childs[0].Childs[0].Parent);
        }
    }
}
