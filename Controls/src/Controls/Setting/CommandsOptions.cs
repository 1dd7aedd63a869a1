/*
 * Holds per-command permission lists keyed by command name and uses them to decide whether the
 * current user may see a command. GetPermission looks for an entry for the user's id, then the
 * group id, then the shared id 0, and IsCommandVisible treats a missing entry as visible. The
 * dictionary is stored as a base64 binary blob in the text of
 * ControlsOptions/InVisibleCommandsDict, and Load reads it back field for field in the order Save
 * writes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Calculation.Database.Service;
using System.Xml;
using Calculation.Service;
using Calculation.Database;
using Calculation.Interfaces;

namespace Calculation.Controls.Setting
{
    public class CommandsOptions : BaseDBOptions
    {        
        /// <summary>
        /// Created lazily by the InVisibleCommandsDict getter, so reads through the property never
        /// see null.
        /// </summary>
        Dictionary<string, ObjectPermissionsList> dict = null;

        /// <summary>
        /// Returns null when the global options or their branch table are not loaded, when no
        /// "CommandsOptions" branch exists, or when that branch is not a CommandsOptions.
        /// </summary>
        public static CommandsOptions Instance
        {
            get
            {
                if (Calculation.Service.Options.Instance != null &&
                    Calculation.Service.Options.Instance.Branchs != null &&
                    Calculation.Service.Options.Instance.Branchs.ContainsKey("CommandsOptions"))
                {
                    return Calculation.Service.Options.Instance.Branchs["CommandsOptions"] as CommandsOptions;
                }
                return null;
            }
        }

        [Description("Видимость комманд")]
        [DisplayName("Видимые комманд")]
        [Category("Общие")]
        [TypeConverter(typeof(CommandVisibleViewsConverter))]
        [Editor(typeof(CommandVisibleViewsEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Dictionary<string, ObjectPermissionsList> InVisibleCommandsDict
        {
            get {
              if (dict == null)
              {
                  dict = new Dictionary<string, ObjectPermissionsList>();
              }
              return dict; }
            set { dict = value; }
        }

        /// <summary>
        /// Returns true without any lookup when no user is logged in, when the user's id is 1, or
        /// in debug mode; otherwise a command hidden from the user needs a matching entry whose
        /// View is false.
        /// </summary>
        public bool IsCommandVisible(Command com)
        {
            if (User.CurrentUser == null || User.CurrentUser.Id == 1 || Options.Instance.ViewOptions.DebugMode)
                   return true;
            Permissions p = GetPermission(com.CommandName);
            return (p == null || p.View == true);
        }

        [Browsable(false)]
        public Permissions GetPermission(string commandName)
        {
            User user = User.CurrentUser;
            Permissions inVisibleCommandsForUser = null;

            // In debug mode the dictionary is bypassed and a new ObjectPermissions built from the
            // current user is returned.
            if (Options.Instance.ViewOptions.DebugMode)
                return new ObjectPermissions(user,user,true);

            // The lookup falls back from user id to group id to 0. For example, user 5 in group 2,
            // with entries only for 2 and 0, gets group 2's entry. User 1 never falls back to the
            // 0 entry, and a command absent from the dictionary yields null. User.CurrentUser must
            // be non-null here outside debug mode.
            if (InVisibleCommandsDict.ContainsKey(commandName))
            {
                inVisibleCommandsForUser = InVisibleCommandsDict[commandName].FindPermissionsByUserId(user.Id);
                
                if (inVisibleCommandsForUser == null)
                  inVisibleCommandsForUser = InVisibleCommandsDict[commandName].FindPermissionsByUserId(user.GroupId);

                if (inVisibleCommandsForUser == null && user.Id != 1)
                {
                  inVisibleCommandsForUser = InVisibleCommandsDict[commandName].FindPermissionsByUserId(0);
                }
            } 
            return inVisibleCommandsForUser;
        }

        public override string ToString()
        {
            return "Видимые команды";
        }

        /// <summary>
        /// Builds new lists with the same Parent and adds a Clone of each entry, so adding or
        /// removing entries in the copy leaves this object's lists unchanged.
        /// </summary>
        public Dictionary<string, ObjectPermissionsList> CloneInVisibleCommandsDict()
        {
            Dictionary<string, ObjectPermissionsList> dict = new Dictionary<string, ObjectPermissionsList>();

            foreach (KeyValuePair<string, ObjectPermissionsList> item in InVisibleCommandsDict)
            {
                dict[item.Key] = new ObjectPermissionsList(item.Value.Parent);
                foreach (ObjectPermissions p in item.Value)
                {
                    dict[item.Key].Add(p.Clone() as ObjectPermissions);
                }
            }
            return dict;
        }

        /// <summary>
        /// opts must be a CommandsOptions; the cast uses as, so any other type leaves c null and
        /// the clone call throws.
        /// </summary>
        protected override void CopyParams(BaseDBOptions opts)
        {
            CommandsOptions c = opts as CommandsOptions;
            InVisibleCommandsDict = c.CloneInVisibleCommandsDict();
         
            base.CopyParams(opts);
        }

        /// <summary>
        /// Existing ControlsOptions and InVisibleCommandsDict nodes are reused, so repeated saves
        /// overwrite the same text instead of adding elements.
        /// </summary>
        public override void Save(XmlDocument doc)
        {
            XmlNode root = doc.SelectSingleNode("ControlsOptions");

            if (root == null)
            {
                root = doc.CreateElement("ControlsOptions");
                doc.AppendChild(root);
            }

            XmlNode node = root.SelectSingleNode("InVisibleCommandsDict");
            if (node == null)
            {
                node = doc.CreateElement("InVisibleCommandsDict");
                root.AppendChild(node);
            }

            SerializationWriter wr = SerializationWriter.GetWriter(110);

            // Stream layout: the entry count, then for each entry its key string followed by its
            // permission list as a remotable object; Load must read in exactly this order.
            wr.Write(InVisibleCommandsDict.Count);

            foreach (KeyValuePair<string, ObjectPermissionsList> item in InVisibleCommandsDict)
            {
                wr.Write(item.Key);
                wr.WriteRemotableObject(item.Value);
            }

            string content = Convert.ToBase64String(wr.GetStream());
            node.InnerText = content;
        }

        /// <summary>
        /// Returns without change if either node is missing. Loaded entries are assigned by key
        /// into the existing dictionary, so keys not in the stored blob keep their current lists.
        /// </summary>
        public override void Load(XmlDocument doc)
        {
            XmlNode root = doc.SelectSingleNode("ControlsOptions");
            if (root == null)
                return;

            XmlNode node = root.SelectSingleNode("InVisibleCommandsDict");

            if (node != null)
            {
                byte[] data = Convert.FromBase64String(node.InnerText);

                SerializationReader rd = SerializationReader.GetReader(data);

                int count = rd.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    string name = rd.ReadString();
                    ObjectPermissionsList opl = new ObjectPermissionsList();
                    // Parent is set to the current user before ReadObject fills the list from the
                    // stream.
                    opl.Parent = User.CurrentUser;
                    rd.ReadObject(opl);
                    this.InVisibleCommandsDict[name] = opl;
                }
             }
        }

        public override string SettingsKey
        {
            get
            {
                return "Options.CommandsOptions";
            }
        }
    }
}
