/*
 * Plain mutable holder pairing an integer Id with a Chapter string; neither property validates or
 * transforms its value.
 */
using System.Xml.Serialization;
using Calculation.Database;

namespace Calculation.Controls.Service
{
    public class DictionaryItem
    {
        private int id;
        private string chapter;

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Chapter
        {
            get { return chapter; }
            set { chapter = value; }
        }
    }
}
