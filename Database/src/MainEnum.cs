/*
 * Defines enumerations stored as database chapters. MainEnumChapter is the undeletable root
 * chapter, and CreateChapter gives it EnumChapter children. Each EnumChapter defines the
 * Enum_Value, Enum_Name and Enum_Caption properties and keeps its rows in Items, a dictionary
 * keyed by value that is loaded on first use. EnumRow takes the next free value when created and
 * registers itself in its chapter's Items, and GetValue maps a name or caption back to its number.
 */
using System;
using Calculation.Interfaces;
using Service;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Calculation.Database
{
    public class MainEnumChapter : MainChapter, IType
    {
        protected MainEnumChapter(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }
        
        public MainEnumChapter()
        {
        }

        public MainEnumChapter(BaseChapter parent, String type, string caption)
            : base(parent, type, caption)
        {

        }

        /// <summary>
        /// ChapterType is set before base.InitNew runs, while Type, Caption, icon and ProductId are
        /// set after it, so these fixed values override whatever the base initialisation assigns.
        /// </summary>
        public override void InitNew()
        {
            ChapterType = ChapterType.Abstract;
            base.InitNew();
            Type = "Enums";
            Caption = "Перечисления";
            ImageSource = ImageResourceLoader.LoadImage(GetType(), "Calculation.Database.Icons.certificate.png");
            ProductId = GuidHelper.MainEnum;
        }
        int IType.TypeId { get { return 4017; } }

        public override bool Deletable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Loads the embedded icon lazily on first read when none is set, so chapters created
        /// through the serialization constructor also get an icon.
        /// </summary>
        public override byte[] ImageSource
        {
            get
            {
                if (base.ImageSource == null)
                {
                    base.ImageSource = ImageResourceLoader.LoadImage(GetType(), "Calculation.Database.Icons.certificate.png");
                }
                return base.ImageSource;
            }
            set
            {
                base.ImageSource = value;
            }
        }

        public override BaseChapter CreateChapter()
        {
            EnumChapter ch = new EnumChapter();
            ch.InitNew();
            return ch;
        }

        /// <summary>
        /// The setter silently ignores any chapter that is not an EnumChapter.
        /// </summary>
        public override BaseChapter this[int i]
        {
            get { return Chapters[i]; }
            set { if (value is EnumChapter) Chapters[i] = value as EnumChapter; }
        }
        /// <summary>
        /// Returns no rows, because the root chapter holds only child chapters.
        /// </summary>
        public override ObjectBaseList ReloadRows(DateTime? time)
        {
            return null;
        }
    }

    public class EnumRow : Row, IType
    {
        protected EnumRow()
        {
        }
        int IType.TypeId { get { return 1012; } }
        public static int TypeId { get { return 1012; } }

        /// <summary>
        /// Gives a new row the value one above the largest key in its chapter's Items, or 0 when
        /// Items is empty. Example: keys {0, 1, 4} give Enum_Value 5. This reads Items, so the
        /// chapter's rows are loaded here if they were not loaded already.
        /// </summary>
        public override void InitNew()
        {
            int max = -1;
            foreach (KeyValuePair<int, EnumRow> row in (Chapter as EnumChapter).Items)
            {
                max = Math.Max(row.Key, max);
            }
            this["Enum_Value"] = max + 1;
            base.InitNew();
        }

        /// <summary>
        /// After base creation, the row registers itself in the chapter's Items under its value,
        /// replacing any row already stored under that value.
        /// </summary>
        public override void Create(bool edit)
        {
            base.Create(edit);
            (Chapter as EnumChapter).Items[Value] = this;
        }

        [System.ComponentModel.Browsable(false)]
        public int Value
        {
            get
            {
                return Convert.ToInt32(this["Enum_Value"]);
            }
        }

        [System.ComponentModel.Browsable(false)]
        public string Name
        {
            get
            {
                return Convert.ToString(this["Enum_Name"]);
            }
        }


        [System.ComponentModel.Browsable(false)]
        public override string Caption
        {
            get
            {
                return Convert.ToString(this["Enum_Caption"]);
            }
        }
    }

    public class EnumChapter : ChapterElement, IType
    {
        public EnumChapter()
        {
        }

        public override Type GetDataType()
        {
            return typeof(EnumRow);
        }

        /// <summary>
        /// Returns the value of the first row whose caption or name equals the argument exactly, or
        /// -1 when none does; if several match, which row wins follows the dictionary's order.
        /// </summary>
        public int GetValue(string nameOrCaption)
        {
            EnumRow row = Items.Values.FirstOrDefault(x => x.Caption == nameOrCaption || x.Name == nameOrCaption);
            if (row != null)
                return row.Value;
            else
                return -1;
        }

        /// <summary>
        /// Adds the three property templates only when the chapter has none, so calling InitNew
        /// again does not duplicate them.
        /// </summary>
        public override void InitNew()
        {
            if (Properties.Count == 0)
            {
                PropertyTemplate pt = new PropertyTemplate("Enum_Value", "Значение");
                pt.Type = PropertyType.Integer;
                Properties.Add(pt);

                pt = new PropertyTemplate("Enum_Name", "Наименование");
                pt.Type = PropertyType.String;
                Properties.Add(pt);

                pt = new PropertyTemplate("Enum_Caption", "Заголовок");
                pt.Type = PropertyType.String;
                Properties.Add(pt);
            }
            Type = "Enum_";
            ChapterEditMode = EditMode.InBase;
            base.InitNew();
        }

        public bool FlagsChapter
        {
            get
            {
                // True only if an Enum_Flags property exists; InitNew does not create one.
                return Properties["Enum_Flags"] != null;
            }
        }
        int IType.TypeId { get { return 4018; } }

        public override byte[] ImageSource
        {
            get
            {
                if (base.ImageSource == null)
                {
                    base.ImageSource = ImageResourceLoader.LoadImage(GetType(), "Calculation.Database.Icons.certificate.png");
                }
                return base.ImageSource;
            }
            set
            {
                base.ImageSource = value;
            }
        }

        /// <summary>
        /// Builds a new dictionary from ReloadRows(null) on every call, keyed by each row's value;
        /// when rows share a value, the later one wins.
        /// </summary>
        public Dictionary<int, EnumRow> GetItems()
        {
            Dictionary<int, EnumRow> items = new Dictionary<int, EnumRow>();
            ObjectBaseList list = ReloadRows(null);
            foreach (EnumRow row in list)
            {
                items[row.Value] = row;
            }
            return items;
        }

        /// <summary>
        /// Cache behind Items. It is filled once from GetItems and afterwards changed only by
        /// EnumRow.Create, so rows added elsewhere are not seen until it is rebuilt.
        /// </summary>
        Dictionary<int, EnumRow> items = null;
        [System.ComponentModel.Browsable(false)]
        public Dictionary<int, EnumRow> Items
        {
            get
            {
                if (items == null)
                {
                    items = GetItems();
                }
                return items;
            }
        }
    }
}
