/*
 * Describes one data object that the forms designer places on a form and connects to a chapter.
 * Chapter is created lazily against the active part, with its type taken from the component's site
 * name or from ChapterName, and its row type found by name among the form's loadable types. Row is
 * built on first read from that row type, falling back to a generated code type, and its change
 * events are re-raised through RowChanged. The chapter's property templates are exposed as
 * Properties and are stored in binary form through PropertiesBody.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.ComponentModel.Design;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing.Design;
using Service;
using System.Drawing;
using Calculation.Controls.Converters;
using Calculation.Database;
using System.Windows.Forms;


namespace Calculation.Controls.FormsDesigner.Controls
{
    [ToolboxBitmap(typeof(FormDate), "ToolBox.DB.png")]
    public class FormRow : Component
    {
        /// <summary>
        /// Explicitly assigned form; when it is null, FormUserControl looks the form up from the
        /// designer host on every read.
        /// </summary>
        private FormUserControl formUserControl;
        string chapterName;
        /// <summary>
        /// Cached row; the Row getter fills it once and returns it afterwards.
        /// </summary>
        internal Row row;
        byte[] propertiesBody = null;
        /// <summary>
        /// New instances start with AutoCreate on.
        /// </summary>
        bool autoCreate = true;
		private int index = 0;

        #region constructor
        public FormRow()
        {
            InitializeComponent();
        }

        public FormRow(IContainer container)
        {
            container.Add(this);

            InitializeComponent();
        }
        #endregion
              
        #region AutoCreate
        [Browsable(true)]
        [DisplayName("Создавать автоматически")]
        [Description("Создавать объект автоматически и добавлять в список объектов")]
        [Category("Данные")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool AutoCreate
        {
            get
            {
                return autoCreate;
            }
            set
            {
                autoCreate = value;
            }
        }
        #endregion

        #region PropertiesBody
        /// <summary>
        /// Each read re-serializes the current Properties, and each write deserializes into them,
        /// so the byte field only mirrors the chapter's templates.
        /// </summary>
        [Browsable(false)]        
        public byte[] PropertiesBody
        {
            get
            {
                propertiesBody = GetObject();
                return propertiesBody;
            }
            set
            {
                propertiesBody = value;
                SetObject(propertiesBody);
            }
        }

        public byte[] GetObject()
        {
			// Returns null, not an empty array, when there is no chapter or it has no templates.
			if (Properties == null || Properties.Count == 0) return null;
            IxsafenStream s = new IxsafenStream();
			SerializeHelper.Save(s, Properties);
			// Copies the whole stream, rewound to its start, into an array of exactly its length.
			byte[] t = new byte[s.Length];
			s.Position = 0;
			s.Read(t, 0, (int)s.Length);
			return t;	
		}

        public void SetObject(byte[] obj)
        {
            // A null body leaves the current Properties untouched.
            if(obj !=null)
            {
                IxsafenStream s = new IxsafenStream(obj);
                PropertyTemplateList a = (PropertyTemplateList)SerializeHelper.Load(s, typeof(PropertyTemplateList));
                Properties = a;
			}
        }
        #endregion

        #region Properties
        [Browsable(true)]
        [DisplayName("Свойства")]
        [Description("Свойства объекта")]
        [Category("Данные")]
        [Editor(typeof(PropertyTemplatesEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(PropertyTemplatesConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PropertyTemplateList Properties
        {
            get
            {
                // Templates live on the chapter, so without an active part there is no chapter,
                // reads return null and writes are dropped.
                if(Chapter != null)
                    return Chapter.Properties;
                return null;
            }
            set
            {
				if(Chapter != null)
					Chapter.Properties = value;
            }
        }
        #endregion

        #region Index
        [DisplayName("Индекс объекта")]
        [Category("Данные")]
        public int Index
        {
            get 
            {
                return index;
            }
            set
            {
                index = value;
            }
        }
        #endregion

        #region FormUserControl
        internal FormUserControl FormUserControl
        {
            get
            {
                if (formUserControl != null)
                    return formUserControl;
                FormUserControl f = null;
                // Inside the sample designer host, the root component is either the form itself or
                // a dialog whose UserControl is the form. The result is not cached.
                if (Container is SampleDesignerHost.SampleDesignerHost)
                {
                    IComponent c = (Container as SampleDesignerHost.SampleDesignerHost).RootComponent;
                    f = c as FormUserControl;
                    if (f == null)
                    {
                        f = (c as FormDialog).UserControl;
                    }

                }
                return f;
            }
            set
            {
                formUserControl = value;
            }
        }
        #endregion

        #region ChapterName
        [DisplayName("Наименование раздела")]
        public string ChapterName
        {
            get
            {
                return chapterName;
            }
            set
            {
                chapterName = value;
            }
        }
        #endregion

        #region Chapter
        ChapterElement chapter = null;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ChapterElement Chapter
        {
            get
            {
                // The chapter is created only once an active part exists; it gets a new id, is
                // flagged BaseNew, hangs under the part's list of all chapters and takes its type
                // from the component's site name.
                if (chapter == null && Part.ActivePart != null)
                {
                    chapter = new ChapterElement();
                    chapter.ViewIndex = 0;
                    if (FormUserControl != null)
                    {
                        chapter.ScriptName = FormUserControl.DataFormName;
                    }
                    chapter.ObjectId = Guid.NewGuid();
                    chapter.SetFlag(ObjectFlags.BaseNew);
                    chapter.ParentChapter = Part.ActivePart.Config.AllChapters;
                    chapter.Part = Part.ActivePart;
                    chapter.Type = Site != null ? Site.Name : null;
                
                }
                // Runs on every read, so an empty type, for example when there was no site, is
                // filled from ChapterName once that is set.
                if (chapter != null && (chapter.Type == null || chapter.Type == string.Empty))
                {
                    chapter.Type = ChapterName;
                }
				// The row type is looked up on each read until found, by matching the chapter type
				// against the simple names of the form assembly's loadable types, so it resolves
				// once a form becomes reachable.
				if (chapter != null && chapter.RowsType == null)
				{
					Type t = null;
					if (chapter.Type != null && FormUserControl!=null)
						t = FormUserControl.LoadableTypes(FormUserControl.GetType().Assembly).FirstOrDefault(x => x.Name == chapter.Type);
					if (t != null)
						chapter.RowsType = t;
				}



				return chapter;

            }
        }
        #endregion

        #region Row
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Row Row
        {
            get
            {
                if (row != null)
                    return row;
                
                // With no chapter, row is still null here, so the getter returns null.
                if (Chapter == null)
                    return row;
                Type t = Chapter.RowsType;
                // Row type order: the chapter's RowsType, then a name match in the form assembly,
                // then the code type from DBWrapperCreator; with none of these found, Row stays
                // null.
                if(t == null && Chapter.Type != null && FormUserControl!=null)
                    t = FormUserControl.LoadableTypes(FormUserControl.GetType().Assembly).FirstOrDefault(x=>x.Name== Chapter.Type);

                if (t == null)
                    t = DBWrapperCreator.GetCodeType(Chapter);
                if (t != null)
                {
                    // The new row is flagged BaseNew and bound to the chapter and its part;
                    // subscribing here is what lets RowChanged report its edits.
                    row = Activator.CreateInstance(t) as Row;
                    row.SetFlag((ObjectFlags.BaseNew));
                    row.Part = Chapter.Part;
                    row.Chapter = Chapter;
                    row.Changed += new DBObject.IsChanged_EventHandler(Row_Changed);
                }
                return row;
            }
            set
            {
                // An assigned row is not subscribed, so RowChanged reports only edits to rows
                // created by the getter.
                row = value;
            }
        }


        private void Row_Changed(object sender, IsChanged_EventArgs e)
        {
            OnRowChanged(e);
        }

        /// <summary>
        /// Private delegate behind RowChanged; OnRowChanged raises it with this component as
        /// sender.
        /// </summary>
        DBObject.IsChanged_EventHandler changed;

        public event DBObject.IsChanged_EventHandler RowChanged
        {
            add
            {
                changed += value;
            }
            remove
            {
                changed -= value;
            }
        }

        public virtual void OnRowChanged(IsChanged_EventArgs e)
        {
            if (changed != null)
                changed(this, e);
        }
        #endregion

        #region IDispose implementation
       
		
		protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // Drops the cached chapter and row after base disposal; detaching with a new delegate
            // to the same method and target removes the handler added in the Row getter.
            if (chapter != null)
                chapter = null;
            if(row !=null)
            {
                row.Changed -= new DBObject.IsChanged_EventHandler(Row_Changed);
                row = null;
            }
        }
        #endregion

        #region IComponent implementation
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
        }
        #endregion

    }
}
