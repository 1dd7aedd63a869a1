/*
 * Represents one command in the commands chapter: its getters read the values of the templates
 * that CommandChapter.Update defines and convert them to strings, integers or booleans. The
 * command image is kept apart from those values as raw bytes and is saved and loaded separately
 * through the database connector, XML elements and the binary serializer. The row also acts as its
 * own ICommandManager: assigning Command wires the command back to the row, and each Execute,
 * Status or CanShowInContextMenu call looks up the script named by Command_ManagerName and
 * forwards the call to it.
 */
using System;
using Calculation.Interfaces;
using System.Xml;
using System.ComponentModel;
using System.IO;
using Service;

namespace Calculation.Database
{
    public class CommandRow : Row, IType, IUserSaveLoad, ICommandManager
    {
        /// <summary>
        /// Raw image bytes as stored; the decoded object in im is built from them on the first read
        /// of CommandImage.
        /// </summary>
        private byte[] command_Image;
        private object im = null;
        private ICommandManager manager;
        private ICommand command;

        public CommandRow()
        {
        }

        int IType.TypeId
        {
            get
            {
                return CommandRow.TypeId;
            }
        }

        /// <summary>
        /// Static so the row type id 1015 can be read without an instance; the IType member above
        /// returns the same value.
        /// </summary>
        public static int TypeId
        {
            get { return 1015; }
        }

        public override void InitNew()
        {
            base.InitNew();
        }

        public override void Create(bool edit)
        {
            base.Create(edit);
        }

        [Browsable(false)]
        public int CommandIndex
        {
            get
            {
                return Convert.ToInt32(this["Command_Index"]);
            }
        }
        [Browsable(false)]
        public string CommandCaption
        {
            get
            {
                return Convert.ToString(this["Command_Caption"]);
            }
        }

        /// <summary>
        /// Joins name and caption; for example, Name "Save" and caption "Сохранить" give "Save -
        /// Сохранить", and a null value converts to an empty string, leaving " - " next to the
        /// other part.
        /// </summary>
        public override string Caption
        {
            get
            {
                return Name + " - " + CommandCaption;
            }
        }

        [Browsable(false)]
        public string Name
        {
            get
            {
                return Convert.ToString(this["Command_Name"]);
            }
        }

        /// <summary>
        /// The only value property here with a setter and a display name; Convert.ToInt32 turns a
        /// null value into 0.
        /// </summary>
        [Browsable(true), DisplayName("Горячая клавиша")]
        public int HotKey
        {
            get
            {
                return Convert.ToInt32(this["Command_HotKey"]);
            }
            set
            {
                this["Command_HotKey"] = value;
            }
        }

        [Browsable(false)]
        public string ManagerName
        {
            get
            {
                return Convert.ToString(this["Command_ManagerName"]);
            }
        }

        [Browsable(false)]
        public bool BeginGroup
        {
            get
            {
                // Convert.ToBoolean turns a null value into false, as do the other flag getters
                // below.
                return Convert.ToBoolean(this["Command_BeginGroup"]);
            }
        }

        [Browsable(false)]
        public bool CreateToolbar
        {
            get
            {
                return Convert.ToBoolean(this["Command_CreateToolbar"]);
            }
        }

        [Browsable(false)]
        public bool CreateMainMenu
        {
            get
            {
                return Convert.ToBoolean(this["Command_CreateMainMenu"]);
            }
        }

        [Browsable(false)]
        public bool CreateContextMenu
        {
            get
            {
                return Convert.ToBoolean(this["Command_CreateContextMenu"]);
            }
        }

        [Editor("Calculation.Controls.Converters.ImageEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [Browsable(true)]
        [DisplayName("Изображение")]
        public object CommandImage
        {
            get
            {
                // Decoding happens once; a null or empty byte array leaves im null, so the getter
                // returns null and tries again on each later read.
                if (im == null)
                {
                    if (command_Image != null && command_Image.Length != 0)
                        im = ImageResourceLoader.GetImage(command_Image);
                }
                return im;
            }
            set
            {
                // Assigning null clears both the cached object and the bytes, and any assignment
                // marks the row as changed.
                im = value;
                if (im != null) { command_Image = ImageResourceLoader.SetImage(value);  }
                else{  command_Image = null;  }
                IsChanged = true;
            }
        }

        [Browsable(false)]
        public ICommandManager Manager
        {
            get
            {
                // Returns the row itself, so a command's calls go to the explicit ICommandManager
                // members at the end of this class.
                return this;
            }
        }

        [Browsable(false)]
        public string ToolBar
        {
            get
            {
                return Convert.ToString(this["Command_ToolBar"]);
            }
        }

        [Browsable(false)]
        public string ToolBarIn
        {
            get
            {
                return Convert.ToString(this["Command_ToolBarIn"]);
            }
        }

        [Browsable(false)]
        public string ToolBarBefore
        {
            get
            {
                return Convert.ToString(this["Command_ToolBarBefore"]);
            }
        }

        [Browsable(false)]
        public string MainMenuIn
        {
            get
            {
                return Convert.ToString(this["Command_MainMenuIn"]);
            }
        }

        [Browsable(false)]
        public string MainMenuBefore
        {
            get
            {
                return Convert.ToString(this["Command_MainMenuBefore"]);
            }
        }

        [Browsable(false)]
        public string ContextMenuIn
        {
            get
            {
                return Convert.ToString(this["Command_ContextMenuIn"]);
            }
        }

        [Browsable(false)]
        public string ContextMenuBefore
        {
            get
            {
                return Convert.ToString(this["Command_ContextMenuBefore"]);
            }
        }

        [Browsable(false)]
        public ICommand Command
        {
            get
            {
                return command;
            }
            set
            {
                // The command gets this row as its manager, which routes its calls to the script
                // named by Command_ManagerName; a null command is stored without this wiring.
                command = value;
                if (command != null)
                    command.Manager = Manager;
            }
        }

        void IUserSaveLoad.DBSave(IDatabaseConnector connector)
        {
            // The image is saved as a separate binary property named Command_Image with this row
            // as parent, and a null image is passed on as a null DataValue.
            BinaryProperty p = new BinaryProperty();
            p.Name      = "Command_Image";
            p.DataValue = command_Image;
            p.Parent = this;

            connector.SaveProperty(p);
        }

        void IUserSaveLoad.DBLoad(IDatabaseConnector connector)
        {
            BinaryProperty p = Connector.LoadProperty(this, "Command_Image", this.ObjectType) as BinaryProperty;

            // When no stored property is found, the image becomes an empty array, which
            // CommandImage treats as no image.
            if (p != null)
                command_Image = p.DataValue;
            else
                command_Image = new byte[0];
        }

        public override void WriteElements(XmlWriter writer)
        {
            base.WriteElements(writer);

            // A null image writes no element, and ReadElement changes command_Image only when that
            // element is present.
            if (command_Image != null)
                writer.WriteElementString("Command_Image", Convert.ToBase64String(command_Image));
        }

        public override void ReadElement(XmlReader reader)
        {
            // Only Command_Image is handled here; every other element goes to the base reader.
            switch (reader.LocalName)
            {
                case "Command_Image":
                    string icontent = reader.ReadElementString();

                    command_Image = Convert.FromBase64String(icontent);

                    break;

                default:
                    base.ReadElement(reader);
                    break;
            }
        }

        public override void Write(SerializationWriter writer)
        {
            base.Write(writer);

            // An empty string marks "no image" so that a string is always written after the base
            // data; Read turns it back into an empty array, not null.
            string str = "";

            if (command_Image != null)
                str = Convert.ToBase64String(command_Image);

            writer.Write(str);
        }

        public override void Read(SerializationReader reader)
        {
            // base.Read must come first because Write puts the image string after the base data.
            base.Read(reader);

            string str = reader.ReadString();

            command_Image = Convert.FromBase64String(str);
        }

        bool ICommandManager.Execute(ICommand sender)
        {
            // The script is looked up by name on every call and not cached; a missing script
            // throws here, while Status and CanShowInContextMenu return false instead.
            ICommandManager manager = Chapter.Connector.ConnectorData.ScriptManager.GetScriptByName(Convert.ToString(this["Command_ManagerName"]),true) as ICommandManager;

            if (manager == null)
                throw new Exception("Скрипт " + Convert.ToString(this["Command_ManagerName"]) + " не найден");

            return manager.Execute(sender);
        }

        bool ICommandManager.Status(ICommand sender)
        {
            ICommandManager manager = Chapter.Connector.ConnectorData.ScriptManager.GetScriptByName(Convert.ToString(this["Command_ManagerName"]), true) as ICommandManager;

            if (manager != null)
                return manager.Status(sender);

            return false;
        }

        bool ICommandManager.CanShowInContextMenu(ICommand sender)
        {
            ICommandManager manager = Chapter.Connector.ConnectorData.ScriptManager.GetScriptByName(Convert.ToString(this["Command_ManagerName"]), true) as ICommandManager;

            if (manager != null)
                return manager.CanShowInContextMenu(sender);

            return false;
        }
    }
}
