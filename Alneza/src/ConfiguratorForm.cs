/*
 * Hosts an editor window for a Config object, with four tabs: a chapter tree, a list of default
 * property templates, a list of default link templates and a list of chapter contexts, all taken
 * from the config's root chapter. Assigning Config fills in any missing root, registry or enum
 * chapter and then calls LoadConfig, which binds the tree and rebuilds the three lists. Toolbar
 * and menu commands arrive through Execute and Status. Status decides visibility and enablement
 * from the active tab, the focused control and the current selection, and Execute changes the
 * config and then redraws the matching tree or list. Copy and Paste move whole selections through
 * the clipboard helper, using a separate object type for each tab.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using Calculation.Database;
using Calculation.Forms;
using Calculation.Dialogs;
using Calculation.Interfaces;
using Calculation.Controls.Converters;

using Service;

using DevExpress.XtraGrid.Columns;
using DevExpress.XtraBars;
using System.Collections.Generic;


namespace Calculation
{
    /// <summary>
    /// Summary description for ConfiguratorForm.
    /// </summary>
    public partial class ConfiguratorForm : Controls.IxsafenToolWindow, ICommandManager
    {
        /// <summary>
        /// Builds the designer layout and then registers this window's commands. The new
        /// "Configurator" toolbar is docked at the same column and row as the existing
        /// "QuickOptions" toolbar, and all twelve editing commands are added to it.
        /// </summary>
        public ConfiguratorForm(Controls.BaseForm form) : base(form)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.Text = "Конфигуратор";

            // "Chapter" and "Configurator" are registered without a toolbar; Status uses
            // "Configurator" to show or hide the whole "Configurator" toolbar.
            Controls.Command c = this.AddCommand("Chapter", "Разделы", null, false, null, false, null, false, null, this);

            // FindToolStrip must return a bar here, because its DockCol and DockRow are read on
            // the next line to place the new toolbar.
            Bar toolBar = Calculation.Controls.ServiceManager.Instance.MainForm.FindToolStrip("QuickOptions");
            Bar conf = form.AddToolStrip("Configurator", "Configurator", new Point(toolBar.DockCol, toolBar.DockRow));
            Controls.Command d = this.AddCommand("Configurator", "Конфигуратор", null, false, null, false, null, false, null, this);

            this.AddCommand1("Config_AddChapter", "Добавить раздел", form.LoadImage("addChapter.png"), false, null, false, null, true, conf, this);
            this.AddCommand1("Config_AddFolder", "Добавить общий раздел", form.LoadImage("scroll_add.png"), false, null, false, null, true, conf, this);
            this.AddCommand1("Config_DeleteChapter", "Удалить раздел", form.LoadImage("removeChapter.png"), false, null, false, null, true, conf, this);
            this.AddCommand1("Config_AddSubChapter", "Добавить подраздел", form.LoadImage("add folder.png"), false, null, false, null, true, conf, this);
            this.AddCommand1("AddProperty", "Добавить свойство", form.LoadImage("notepad_add.png"), false, null, false, null, true, conf, this);
            this.AddCommand1("DeleteProperty", "Удалить свойство", form.LoadImage("notepad_remove.png"), false, null, false, null, true, conf, this);
            this.AddCommand1("Config_ToBriefcase", "В портфель", form.LoadImage("briefcase_into.png"), false, null, false, null, true, conf, this);
            this.AddCommand1("Config_Settings", "Настройки конфигурации", form.LoadImage("configSettings.png"), false, null, false, null, true, conf, this);
            this.AddCommand1("Config_Default", "Конфигурация по умолчанию", form.LoadImage("package.png"), false, null, false, null, true, conf, this);
            this.AddCommand1("Config_CopyIcon", "Копировать иконку", form.LoadImage(""), false, null, true, null, false, conf, this);
            this.AddCommand1("ExportConfig", "Экспорт конфигурации", form.LoadImage(""), false, null, false, null, true, conf, this);
            this.AddCommand1("ImportConfig", "Импорт конфигурации", form.LoadImage(""), false, null, false, null, true, conf, this);

            // Overrides the designer value of ShowChapterName (false) so that the tree shows
            // chapter names in this window.
            configTree.ShowChapterName = true;
            configTree.AllowDrop = true;
        }

        #region private members
        /// <summary>
        /// Backing field for Config. It stays null until the property is assigned, which is why
        /// LoadConfig checks for null.
        /// </summary>
        private Config config;
        #endregion

        #region properties
        /// <summary>
        /// The setter does more than store the value: it repairs the chapter structure and reloads
        /// the whole window, so assigning the same config again also rebuilds the tree and all
        /// lists.
        /// </summary>
        public Config Config
        {

            get
            {
                return config;
            }

            set
            {
                // The value is used straight away without a null check, so callers must pass a
                // real Config.
                config = value;
                MainConfigChapter mc = config.AllChapters;
                // A config without a root chapter gets the default chapter set first, because the
                // registry and enum chapters below are attached to this root.
                if (mc == null)
                {
                    config.CreateDefaultChapters();
                    mc = config.AllChapters;
                }
                // Creates a registry chapter when the config lacks one. It gets the fixed
                // MainRegistr product id and one fresh Guid that serves as both VersionId and
                // ObjectId.
                if (config.RegistrChapter == null)
                {
                    MainRegistrChapter mr = new MainRegistrChapter(mc, "Registrs", "Регистры");
                    mr.InitNew();
                    mr.ProductId = global::Service.GuidHelper.MainRegistr;
                    mr.VersionId = Guid.NewGuid();
                    mr.ObjectId = mr.VersionId;
                    mr.Image = ImageHelper.LoadImage(mr.GetType(), "Calculation.Database.Icons.box.png");
                    mr.ChapterType = ChapterType.Collection;

                    mc.Chapters.Add(mr);
                }
                // Same repair for the enum chapter, using the MainEnum product id and its own
                // icon; both chapters are collection-type children of the root.
                if (config.EnumChapter == null)
                {
                    MainEnumChapter me = new MainEnumChapter(mc, "Enums", "Перечисления");
                    me.InitNew();
                    me.ProductId = global::Service.GuidHelper.MainEnum;
                    me.VersionId = Guid.NewGuid();
                    me.ObjectId = me.VersionId;
                    me.Image = ImageHelper.LoadImage(me.GetType(), "Calculation.Database.Icons.certificate.png");
                    me.ChapterType = ChapterType.Collection;

                    mc.Chapters.Add(me);
                }
                // Runs after the repairs so that the tree already contains any chapters added
                // above. Selecting Nodes[0] assumes the tree has at least one node, which the root
                // chapter provides.
                LoadConfig();
                configTree.ExpandAll();
                configTree.SelectedNode = configTree.Nodes[0];
                ixsafenNavigator1.SelectedIndex = 0;                
            }
        }

        /// <summary>
        /// Attaches chap under the chapter selected in the tree and sets its parent link first. It
        /// requires a selected chapter and does not refresh the tree, so callers must call
        /// UpdateTree afterwards.
        /// </summary>
        void AddChapter(BaseChapter chap)
        {
            chap.ParentChapter = configTree.SelectedChapter;
            configTree.SelectedChapter.Chapters.Add(chap);
        }

        #endregion

        #region ICommandManager Members
        /// <summary>
        /// Dispatches a command by name. It returns true when this form handled it, so the caller
        /// stops routing it. Every branch acts on whichever tab ixsafenNavigator1 currently shows.
        /// </summary>
        public override bool Execute(ICommand sender)
        {
            // Commands are handled only while a ConfiguratorForm is the active document; otherwise
            // false lets other windows take them.
            if (!(Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ConfiguratorForm)) return false;

            string n = sender.CommandName;
            switch (n)
            {
                case "Paste":
                   // Pasting chapters reads the list stored under the "DBObjectList" key, the same
                   // key that Copy writes. Each chapter is re-initialised with InitNew before it
                   // is added under the selected chapter.
                   if (ixsafenNavigator1.SelectedPage == tabChapters)
                   {
                       DBObjectList list = Calculation.Controls.ClipboardHelper.GetDBObjectList("DBObjectList");
                       if (list != null)
                       {
                           foreach (DBObject dbo in list)
                           {
                               BaseChapter chap = dbo as BaseChapter;
                               if (chap != null)
                               {
                                   chap.InitNew();
                                   AddChapter(chap);
                               }
                           }
                           // The selection is saved before UpdateTree rebuilds the nodes and
                           // restored afterwards, so the user stays on the chapter that received
                           // the pasted items.
                           BaseChapter b = configTree.SelectedChapter;
                           configTree.UpdateTree();
                           configTree.ExpandAll();
                           configTree.SelectedChapter = b;
                       }
                    }
                    // This check is separate from the chapters check above, and the later else-if
                    // branches hang off it, so at most one of the links, properties or context
                    // branches runs.
                    if (ixsafenNavigator1.SelectedPage == tabLinks)
                    {
                        LinkTemplateList list = Calculation.Controls.ClipboardHelper.GetObject(typeof(LinkTemplateList)) as LinkTemplateList;
                        if (list != null)
                        {
                            foreach(LinkTemplate lt in list)
                            {
                                // Links are appended to the root chapter's DefaultLinks. Because
                                // the list is rebuilt on every pass, the last pasted link is the
                                // one left selected.
                                this.Config.AllChapters.DefaultLinks.Add(lt);
                                UpdateLinks();
                                lbLinks.SelectedItem = lt;
                            }
                        }
                    }
                    else if (ixsafenNavigator1.SelectedPage == tabProps)
                    {
                        PropertyTemplateList list = Calculation.Controls.ClipboardHelper.GetObject(typeof(PropertyTemplateList)) 
                            as PropertyTemplateList;
                        if (list != null)
                        {
                            // answer starts as null, so the replace question is asked at most once
                            // per paste and reused for every later name clash. Example: pasting A
                            // and B when both names already exist asks once; Yes replaces both at
                            // their current indices, No appends both as extra entries with the
                            // same names.
                            bool? answer = null;
                            foreach(PropertyTemplate pt in list)
                            {
                                PropertyTemplate exist = 
                                    this.Config.AllChapters.DefaultProps.FindPropertyTemplate(pt.Name);
                                if (exist != null)
                                {
                                    if (answer == null) 
                                        answer = IxsafenMessage.ShowQuestion("Заменить имеющееся свойство") == MessageResult.Yes;

                                    // Replacing by IndexOf keeps the existing template's position
                                    // in DefaultProps, so the list order does not change.
                                    if ((bool)answer)
                                        this.Config.AllChapters.DefaultProps[
                                            this.Config.AllChapters.DefaultProps.IndexOf(exist)] = pt;
                                    else this.Config.AllChapters.DefaultProps.Add(pt);
                                }
                                else  this.Config.AllChapters.DefaultProps.Add(pt);
                                UpdateProps();
                                listProps.SelectedValue = pt;

                            }
                        }
                    } else if (ixsafenNavigator1.SelectedPage == tbContext)
                    {
                        ChapterContextList list = Calculation.Controls.ClipboardHelper.GetObject(typeof(ChapterContextList)) 
                            as ChapterContextList;
                        if (list != null)
                        {
                            foreach(ChapterContext pt in list)
                            {
                                // Each pasted context is re-pointed at this config's root chapter
                                // before it is added, so it does not keep the chapter it was
                                // copied from.
                                pt.Chapter = Config.AllChapters;
                                Config.AllChapters.DefaultContexts.Add(pt);
                                UpdateContext();
                                lbContext.SelectedItem = pt;
                            }
                        }
                    }
                    return true;
                case "Copy":
                    if (ixsafenNavigator1.SelectedPage == tabChapters)
                    {
                        // Chapters are stored under an explicit "DBObjectList" key, while the
                        // links, properties and contexts branches store their typed lists without
                        // a key, and Paste reads them back by type.
                        Calculation.Controls.ClipboardHelper.SetToClipboard(SelectedChapters, "DBObjectList");
                    }
                    if (ixsafenNavigator1.SelectedPage == tabLinks)
                    {
                        Calculation.Controls.ClipboardHelper.SetToClipboard(SelectedLinks);
                    }
                    else if (
                        ixsafenNavigator1.SelectedPage == tabProps)
                     {
                         Calculation.Controls.ClipboardHelper.SetToClipboard(SelectedProperties);
                     } else if (ixsafenNavigator1.SelectedPage == tbContext)
                     {
                         Calculation.Controls.ClipboardHelper.SetToClipboard(SelectedContexts);
                     }
                   return true;
                
                case "Save":
                    // The edited config is handed to Part before SaveConfig, so the config that
                    // gets saved is the one shown in this window.
                    Part.Config = Config;
                    Part.SaveConfig();                                   
                    return true;

                case "Config_AddChapter":
                    Config_AddChapter();
                    return true;

                case "Config_AddFolder":
                    {
                        // NewChapterForm supplies the new chapter. It goes under the selected
                        // chapter or, when nothing is selected, under the root of the tree's
                        // config, and it is then selected after the tree is rebuilt.
                        NewChapterForm ncf = new NewChapterForm();
                        if (ncf.ShowDialog() == DialogResult.OK)
                        {
                            BaseChapter newchapter = ncf.NewChapter;
                            newchapter.InitNew();
                            if (configTree.SelectedChapter != null) newchapter.ParentChapter = configTree.SelectedChapter;
                            else newchapter.ParentChapter = configTree.Config.AllChapters;
                            newchapter.ParentChapter.Chapters.Add(newchapter);
    
                            configTree.UpdateTree();
                            configTree.ExpandAll();
                            configTree.SelectedChapter = newchapter;    
    
                        } 
                        return true;
                    }

                case "Config_DeleteChapter":
                    {
                        BaseChapter chapter = configTree.SelectedChapter;
                        // Enabled only when a chapter is selected. The root chapter has no
                        // ParentChapter, so nothing is removed for it.
                        BaseChapter parent = chapter.ParentChapter;
                        if (parent == null) return true;
                        if (IxsafenMessage.ShowQuestion("Вы уверены что хотите удалить раздел?") == MessageResult.Yes)
                        {
                            parent.Chapters.Remove(chapter);
                            configTree.UpdateTree();
                            configTree.ExpandAll();
                            // Selecting the parent after removal keeps the tree selection off the
                            // chapter that was just removed.
                            configTree.SelectedChapter = parent;
                        }    

                        return true;
                    }

               case "AddProperty":
                    // Adds a blank item to whichever list tab is showing. Any page other than
                    // links or properties reaches the context branch; Status shows this command
                    // only on the three list tabs.
                    if (ixsafenNavigator1.SelectedPage == tabLinks)
                    {
                        LinkTemplate newtmpl = new LinkTemplate();
                        Config.AllChapters.DefaultLinks.Add(newtmpl);
                        UpdateLinks();
                        lbLinks.SelectedItem = newtmpl;
                    } else if (ixsafenNavigator1.SelectedPage == tabProps)
                    {
                        PropertyTemplate newtmpl = new PropertyTemplate();
                        Config.AllChapters.DefaultProps.Add(newtmpl);
                        UpdateProps();
                        listProps.SelectedValue = newtmpl;
                    } else 
                    {
                        ChapterContext newcontex = new ChapterContext();
                        // A new context is tied to the root chapter, like pasted contexts.
                        newcontex.Chapter = Config.AllChapters;
                        Config.AllChapters.DefaultContexts.Add(newcontex);
                        UpdateContext();
                        lbContext.SelectedItem = newcontex;
                    }
                    return true;
                
                case "Config_CopyIcon":
                    {
                        // Exports the selected chapter's icon as a PNG. The image is treated as a
                        // Bitmap so that MakeTransparent can be applied to it, both before the
                        // dialog opens and again before saving.
                        BaseChapter chap = configTree.SelectedChapter;
                        (chap.Image as Bitmap).MakeTransparent();
                        SaveFileDialog sfd = new SaveFileDialog();
                        sfd.Filter = "Файлы изображений|*.png";
                        if (sfd.ShowDialog() == DialogResult.OK)
                        {
                            (chap.Image as Bitmap).MakeTransparent();
                            (chap.Image as Image).Save(sfd.FileName, ImageFormat.Png);
                        }
                        return true;
                    }

                case "DeleteProperty":
                    if (ixsafenNavigator1.SelectedPage == tabLinks)
                    {
                        // Only the single SelectedItem is removed from links and contexts, while
                        // the properties branch removes every selected template.
                        Config.AllChapters.DefaultLinks.Remove((LinkTemplate)lbLinks.SelectedItem);
                        UpdateLinks();
                        lbLinks.SelectedItem = null;
                    }
                    else if (ixsafenNavigator1.SelectedPage == tabProps)
                    {
                        // SelectedProperties builds a new list, so removing from DefaultProps
                        // inside this loop does not change the collection being enumerated.
                        foreach(PropertyTemplate pt in SelectedProperties)
                        {
                            Config.AllChapters.DefaultProps.Remove(pt);
                        }
                        UpdateProps();
                        listProps.SelectedItem = null;
                    }
                    else
                    {
                        Config.AllChapters.DefaultContexts.Remove((ChapterContext)lbContext.SelectedValue);
                        UpdateContext();
                        lbContext.SelectedItem = null;
                    }
                    return true;

                // ExportConfig, ImportConfig and Config_Default end with break, so after doing
                // their work Execute still returns false for them.
                case "ExportConfig" :
                    SaveFileDialog exf = new SaveFileDialog();
                    exf.Filter = "Файлы конфигурации (*.cfg)|*.cfg";
                    if (exf.ShowDialog() == DialogResult.OK)
                    {
                        Config.SaveToXml(exf.FileName);
                    }
                    break;
                
                case "ImportConfig" :
                    OpenFileDialog opf = new OpenFileDialog();
                    opf.Filter = "Файлы конфигурации (*.cfg)|*.cfg";
                    if (opf.ShowDialog() == DialogResult.OK)
                    {
                        // The file is read through a throwaway Config instance, and its result is
                        // used only if it has a root chapter. Assigning Config then runs the full
                        // repair and reload in the setter.
                        Config cfg = new Config(null);
                        cfg = (Config)cfg.LoadFromXml(opf.FileName);
                        if (cfg.AllChapters != null)
                        {
                            Config = cfg;
                            if (Config != null) configTree.Config = Config;
                            configTree.ExpandAll();
                        }
                    }
                    break;
                
                case "Config_Default" :
                    // Builds a fresh config for the same Part. Every chapter in it is marked as
                    // unversioned and stamped with the current time, then it replaces the Part's
                    // config and this window's config. Status always hides this command.
                    Config cf = new Config(Config.Part);
                    BaseChapterList bcl = cf.AllChapters.GetAllChapters();
                    foreach (BaseChapter chapt in bcl)
                    {
                        chapt.Version = VersionType.No;
                        chapt.CreationTime = IxsafenDateTime.CurrentTime;
                    }
                    if (cf.AllChapters != null)
                    {
                          Config.Part.Config = cf;
                          Config = cf;
                          if (Config != null) configTree.Config = Config;
                          configTree.ExpandAll();
                          // The Config setter has already run LoadConfig; these calls rebuild the
                          // three lists a second time.
                          UpdateProps();
                          UpdateLinks();
                          UpdateContext();
                    }
                    break;   
                case "Config_AddSubChapter" :
                    {
                        // Status enables this only when a chapter is selected and
                        // CanCreateSubChapter allows it, so parent is not null here.
                        BaseChapter parent = configTree.SelectedChapter;
                        BaseChapter newchapter = parent.CreateSubChapter();
                        newchapter.InitNew();
                        newchapter.ParentChapter = parent;
                        // Исключает добавление в ленту документов
                        newchapter.Type = "";
                        // Копируем подпись и иконку
                        newchapter.Caption = parent.Caption;
                        newchapter.Image = parent.Image;
                        parent.Chapters.Add(newchapter);

                        configTree.UpdateTree();
                        configTree.ExpandAll();
                        configTree.SelectedChapter = newchapter;    
    
                        return true;
                    }

                case "Config_ToBriefcase" :
                    // Delegates to the static helper so that other callers can open the same
                    // export dialog without this window.
                    Config_ToBriefcase(Config);
                    return true;

                case "Config_Settings":
                    ConfigSettingsForm csf = new ConfigSettingsForm(this.Config.AllChapters);
                    csf.ShowDialog(this);
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Shows the chapter export dialog for config as a modal dialog; any work with the
        /// briefcase happens inside that dialog.
        /// </summary>
        public static void Config_ToBriefcase(Config config)
        {
            ExportChaptersDialog ecd = new ExportChaptersDialog(config);
            ecd.ShowDialog();
        }

        /// <summary>
        /// Puts the config's Part and then every chapter returned by GetAllChapters into one
        /// DBObjectList and passes that list to the briefcase manager in a single Add call.
        /// </summary>
        public static void AllConfig_ToBriefcase(Config config)
        {
            BaseChapterList bcl = config.AllChapters.GetAllChapters();
            DBObjectList briefcase = new DBObjectList();
            briefcase.Add(config.Part);
            foreach (BaseChapter chap in bcl)
            {
                briefcase.Add(chap);
            }
            BriefcaseManager.Instance.Add(briefcase);
        }

        /// <summary>
        /// Creates a chapter under the selected one. Under the journals chapter its table settings
        /// depend on the parent; under the enum chapter it gets its own copy of the enum icon.
        /// Status enables this only when a chapter is selected and CanCreateChapter allows it.
        /// </summary>
        public void Config_AddChapter()
        {
            BaseChapter chapter = configTree.SelectedChapter.CreateChapter();
            chapter.InitNew();
            chapter.ParentChapter = configTree.SelectedChapter;
            ChapterElement chn = chapter as ChapterElement;
            // chn and chp are null when the chapters are not ChapterElement instances, and the
            // journal settings below are then skipped.
            ChapterElement chp = configTree.SelectedChapter as ChapterElement;

            // Добавляем ченджеру настройки для журналов
            if (configTree.SelectedChapter.IsChildOf(
                configTree.SelectedChapter.Part.Config.JournalsChapter, true))
            {            

                // A child of a table element becomes its row chapter. Example: parent Type
                // "Orders" gives the child Type "OrdersRow", and "OrdersRow;" is appended to the
                // parent's LoadedChapters. The child copies the parent's edit mode and chapter
                // type, turns off the link, property and child-row checks, uses a custom table,
                // does not save flags, and gets a permission with View set to false.
                if (chp != null && chp.ChapterElementFlags.HasFlag(ChapterElementFlagsEnum.Table))
                {
                    if (chn != null)
                    {
                        chn.Type = chp.Type + "Row";
                        chn.ChapterEditMode = chp.ChapterEditMode;
                        chn.ChapterType = chp.ChapterType;
                        chn.OptimizationOptions.CheckInLinks = false;
                        chn.OptimizationOptions.CheckInProperties = false;
                        chn.OptimizationOptions.CheckInChildRows = false;
                        chn.OptimizationOptions.CustomTable = true;
                        chn.OptimizationOptions.SaveFlags = false;
                        chn.AddPermision(new ObjectPermissions { View = false });
                        chp.OptimizationOptions.LoadedChapters += chn.Type + ";";
                    }
                }
                else
                {
                    if (chn != null)
                    {
                        // A journal child whose parent is not a table becomes a table itself:
                        // every edit is forbidden and the link and property checks are turned off.
                        chn.ChapterElementFlags = ChapterElementFlagsEnum.Table;
                        chn.ChapterEditMode = EditMode.AllForbidden;
                        chn.ChapterType = ChapterType.Table;
                        chn.OptimizationOptions.CheckInLinks = false;
                        chn.OptimizationOptions.CheckInProperties = false;
                    }
                }
            }

            if (configTree.SelectedChapter.IsChildOf(configTree.SelectedChapter.Part.Config.EnumChapter, true))
            {
                // The enum chapter's image is cloned rather than shared, so each new enum chapter
                // holds its own Image instance.
                chn.Image = (((BaseChapter)configTree.SelectedChapter.Part.Config.EnumChapter).Image as Image).Clone() as System.Drawing.Image;
            }

            // The chapter is added only after its settings are complete. The tree is then rebuilt
            // and the new chapter selected, which raises AfterSelect and shows it in the property
            // panes.
            configTree.SelectedChapter.Chapters.Add(chapter);
            configTree.UpdateTree();
            configTree.ExpandAll();
            configTree.SelectedChapter = chapter;    
        }

        /// <summary>
        /// Config_CopyIcon is always offered in the context menu; every other command is left to
        /// the base class.
        /// </summary>
        public override bool CanShowInContextMenu(ICommand sender)
        {
            string n = sender.CommandName;
            switch (n)
            {
                case "Config_CopyIcon":
                    return true;
            }
            return base.CanShowInContextMenu(sender);
        }


        /// <summary>
        /// Sets Enabled and Visible on the command and returns true for the commands this form
        /// governs; unknown names return false so that others can decide. The chapter commands are
        /// shown only while this form is active and the Chapters tab is open.
        /// </summary>
        public override bool Status(ICommand sender)
        {
            string n = sender.CommandName;
            bool enabled = false;
            bool visible = false;
            switch (n)
            {
                case "Save":      
                    sender.Enabled = true;
                    sender.Visible = true;
                    return true;
                case "Configurator":
                    // The command stays enabled, but both it and the "Configurator" toolbar are
                    // visible only while a ConfiguratorForm is the active document. The toolbar
                    // must exist, because its Visible is set directly.
                    visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ConfiguratorForm;
                    enabled = true;
                    sender.Enabled = enabled;
                    sender.Visible = visible;
                    Bar conf = Calculation.Controls.ServiceManager.Instance.MainForm.FindToolStrip("Configurator");
                    conf.Visible = visible;
                    return true;
                case "Config_AddChapter":
                    enabled = ixsafenNavigator1.SelectedPage == tabChapters;
                    visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ConfiguratorForm
                        && ixsafenNavigator1.SelectedPage == tabChapters;
                    // Besides being on the Chapters tab, adding a chapter needs a selected chapter
                    // that allows child chapters.
                    sender.Enabled = 
                        enabled 
                        && configTree.SelectedChapter != null 
                        && configTree.SelectedChapter.CanCreateChapter();
                    sender.Visible = visible;
                    return true;
                case "Config_AddFolder":
                    enabled = ixsafenNavigator1.SelectedPage == tabChapters;
                    visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ConfiguratorForm
                        && ixsafenNavigator1.SelectedPage == tabChapters;
                    sender.Enabled = enabled;
                    sender.Visible = visible;
                    return true;
                case "Config_DeleteChapter":
                    // Requiring a selected chapter protects the dereference in Execute; deleting
                    // the root is still refused there.
                    enabled = (ixsafenNavigator1.SelectedPage == tabChapters) && (configTree.SelectedChapter != null);
                    visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ConfiguratorForm
                        && ixsafenNavigator1.SelectedPage == tabChapters;
                    sender.Visible = visible;
                    sender.Enabled = enabled;
                    return true;
                case "Config_CopyIcon":
                    enabled = (ixsafenNavigator1.SelectedPage == tabChapters) && (configTree.SelectedChapter != null);
                    visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ConfiguratorForm
                        && ixsafenNavigator1.SelectedPage == tabChapters;
                    sender.Visible = visible;
                    sender.Enabled = enabled;
                    return true;
                case "Config_AddSubChapter":
                    visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ConfiguratorForm
                        && ixsafenNavigator1.SelectedPage == tabChapters;
                    sender.Visible = visible;
                    enabled = ixsafenNavigator1.SelectedPage == tabChapters;
                    sender.Enabled = 
                        enabled 
                        && configTree.SelectedChapter != null
                        && configTree.SelectedChapter.CanCreateSubChapter();
                    return true;
                case "AddProperty":
                    visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ConfiguratorForm
                        && (ixsafenNavigator1.SelectedPage == tabProps 
                            || ixsafenNavigator1.SelectedPage == tabLinks
                            || ixsafenNavigator1.SelectedPage == tbContext);
                    sender.Visible = visible;
                    enabled = true;
                    sender.Enabled = enabled;
                    return true;
                    
                case "DeleteProperty":
                    visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ConfiguratorForm
                        && (ixsafenNavigator1.SelectedPage == tabProps 
                        || ixsafenNavigator1.SelectedPage == tabLinks
                            || ixsafenNavigator1.SelectedPage == tbContext);
                    sender.Visible = visible;
                    // enabled starts as false and becomes true only when the list on the open tab
                    // has a selection, so on any other tab the command stays disabled.
                    if (ixsafenNavigator1.SelectedPage == tabProps)
                        enabled = listProps.SelectedItem != null;
                    if (ixsafenNavigator1.SelectedPage == tabLinks)
                        enabled = lbLinks.SelectedItem != null;
                    if (ixsafenNavigator1.SelectedPage == tbContext)
                        enabled = lbContext.SelectedItem != null;
                    sender.Enabled = enabled;
                    return true;

               case "Copy":
                    sender.Enabled = true;
                    sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ConfiguratorForm;
                    // On the Chapters tab, Copy needs keyboard focus in the tree. On the list
                    // tabs, the list must be the ActiveControl, so copying from an editor pane is
                    // not routed here. The early return on the links tab gives the same result as
                    // falling through.
                    if (ixsafenNavigator1.SelectedPage == tabChapters)
                    {
                        sender.Enabled = configTree.Focused;
                    }
                    else if (ixsafenNavigator1.SelectedPage == tabLinks)
                    {
                        sender.Enabled = ActiveControl == lbLinks;
                        return true;
                    }
                    else if (ixsafenNavigator1.SelectedPage == tabProps)
                    {
                        sender.Enabled = ActiveControl == listProps;
                    } else if (ixsafenNavigator1.SelectedPage == tbContext) 
                    {
                        sender.Enabled = ActiveControl == lbContext;
                    }

                    return true;

                case "Paste":
                    sender.Enabled = true;
                    sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ConfiguratorForm;
                    if (ixsafenNavigator1.SelectedPage == tabChapters)
                    {
                        sender.Enabled = configTree.Focused;
                    }
                    else if (ixsafenNavigator1.SelectedPage == tabLinks)
                    {
                        sender.Enabled = ActiveControl == lbLinks;
                        return true;
                    }
                    else if (ixsafenNavigator1.SelectedPage == tabProps)
                    {
                        sender.Enabled = ActiveControl == listProps;
                    } else if (ixsafenNavigator1.SelectedPage == tbContext) 
                    {
                        sender.Enabled = ActiveControl == lbContext;
                    }

                    return true;

                // Undo and Redo are switched off and hidden while this form handles status; Delete
                // and Cut below are only disabled, and their visibility is left unchanged.
                case "Undo":
                    sender.Enabled = false;
                    sender.Visible = false;
                    return true;

                case "Redo":
                    sender.Enabled = false;
                    sender.Visible = false;
                    return true;

                case "Delete":
                    sender.Enabled = false;
                    return true;

                case "Cut":
                    sender.Enabled = false;
                    return true;

                case "ExportConfig":
                case "ImportConfig":
                    sender.Enabled = true;
                    sender.Visible = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ConfiguratorForm;
                    return true;

                case "Config_Default":
                    sender.Visible = false;
                    return true;
            }
            return false;
        }
        #endregion

        #region другие функции
        /// <summary>
        /// Rebuilds the properties list from the root chapter's DefaultProps and selects the first
        /// entry, which raises SelectedIndexChanged and loads that template into the editor pane.
        /// An empty list leaves no selection.
        /// </summary>
        void UpdateProps()
        {
            listProps.Items.Clear();
            listProps.Items.AddRange(Config.AllChapters.DefaultProps.ToArray());
            if (listProps.Items.Count > 0) listProps.SelectedIndex = 0;
            form.UpdateStatus();
        }

        /// <summary>
        /// Same rebuild for links, followed by a status refresh of this form's commands.
        /// </summary>
        void UpdateLinks()
        {
            lbLinks.Items.Clear();
            lbLinks.Items.AddRange(Config.AllChapters.DefaultLinks.ToArray());
            if (lbLinks.Items.Count > 0) lbLinks.SelectedIndex = 0;
            form.UpdateStatus(commands);
        }

        /// <summary>
        /// Same rebuild for contexts, from DefaultContexts.
        /// </summary>
        void UpdateContext()
        {
            lbContext.Items.Clear();
            lbContext.Items.AddRange(Config.AllChapters.DefaultContexts.ToArray());
            if (lbContext.Items.Count > 0) lbContext.SelectedIndex = 0;
            form.UpdateStatus(commands);
        }

        #endregion

        #region properties (selection)

        /// <summary>
        /// Collects the Tag of each selected tree node; a node whose tag is not a DBObject adds a
        /// null entry.
        /// </summary>
        DBObjectList SelectedChapters
        {
            get
            {
                DBObjectList list = new DBObjectList();
                
                foreach (BaseControls.IxsafenTreeNode p in configTree.Selection)
                {
                    list.Add(p.Tag as DBObject);
                }
                return list;
            }
        }

        LinkTemplateList SelectedLinks
        {
            get
            {
                LinkTemplateList list = new LinkTemplateList();

                // Each selected item is cast directly to LinkTemplate, so the list must hold only
                // link templates.
                foreach (LinkTemplate lt in lbLinks.SelectedItems )
                {
                    list.Add(lt);
                }
                return list;
            }
        }

        PropertyTemplateList SelectedProperties
        {
            get
            {
                PropertyTemplateList list = new PropertyTemplateList();

                // A selected item may be the template itself or a DevExpress ListBoxItem wrapping
                // it in Value; anything else is skipped.
                foreach (object o in listProps.SelectedItems)
                {
                    PropertyTemplate pt = o as PropertyTemplate;
                    if (pt == null)
                    {
                        DevExpress.XtraEditors.Controls.ListBoxItem lb = o as DevExpress.XtraEditors.Controls.ListBoxItem;
                        if (lb != null)
                        {
                            pt = lb.Value as PropertyTemplate;
                        }
                    }
                    if (pt != null) list.Add(pt);
                }
                return list;
            }
        }

        ChapterContextList SelectedContexts
        {
            get
            {
                ChapterContextList list = new ChapterContextList();

                // Each selected item is cast directly to ChapterContext.
                foreach (ChapterContext pt in lbContext.SelectedItems)
                {
                    list.Add(pt);
                }
                return list;
            }
        }

        /// <summary>
        /// Shows the selected chapter in both the property grid and chapterPropertiesControl1, then
        /// refreshes command states that depend on the selection.
        /// </summary>
        void UpdateChapters()
        {            
            pgChapterProps.Visible = true;
            if (configTree.SelectedChapter is ChapterElement)
            {
                pgChapterProps.SelectedObject = configTree.SelectedChapter;
            }
            else
            {
                pgChapterProps.SelectedObject = configTree.SelectedChapter;
            }
            chapterPropertiesControl1.SelectedChapter = configTree.SelectedChapter;
            form.UpdateStatus(commands);
        }

        /// <summary>
        /// Does nothing until Config is set. Otherwise it binds the tree first and then refills the
        /// properties, links and contexts lists from the root chapter.
        /// </summary>
        public void LoadConfig()
        {
            if (Config != null)
            {
                configTree.Config = Config;
                UpdateProps();
                UpdateLinks();
                UpdateContext();
            }
        }



        #endregion

        #region event handlers
        private void lbProps_SelectedIndexChanged(object sender, EventArgs e)
        {
            form.UpdateStatus(commands);
        }

        /// <summary>
        /// Wired to the tree's AfterSelect, so every change of selection, including the ones made
        /// by code after UpdateTree, refreshes the chapter panes.
        /// </summary>
        private void projectTree_AfterSelect_1(object sender, BaseControls.IxsafenTreeViewEventArgs e)
        {
            UpdateChapters();
        }

        /// <summary>
        /// Only Caption and Image changes affect the tree display, so only those trigger a caption
        /// or image refresh of all nodes.
        /// </summary>
        private void pgChapterProps_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            if (e.ChangedItem.PropertyDescriptor.Name == "Caption")
            {
                configTree.UpdateCaptions(configTree.Nodes);
                configTree.Refresh();
            }
            if (e.ChangedItem.PropertyDescriptor.Name == "Image")
            {
                configTree.UpdateImages(configTree.Nodes);
                configTree.Refresh();
            }
        }

        
        private void listProps_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Binds the selected template to the editor; with no selection, or a non-template
            // value, the editor receives null.
            propTemplateCommonControl1.Template = listProps.SelectedValue as PropertyTemplate;
            form.UpdateStatus(commands);
        }

        private void pgProps_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            if (e.ChangedItem.PropertyDescriptor.Name == "Caption")
            {
                listProps.Refresh();
            }
        }

    /// <summary>
    /// Every tab switch rebuilds the properties list, which moves its selection back to the first
    /// entry, and then refreshes commands whose visibility depends on the tab.
    /// </summary>
    private void ixsafenNavigator1_SelectedPageChanged(object sender, EventArgs e)
    {
        UpdateProps();
        form.UpdateStatus(commands);
    }

    private void lbLinks_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The links grid edits the selected LinkTemplate directly, so changes go straight into
        // DefaultLinks.
        pgLinks.SelectedObject = lbLinks.SelectedValue;
    }

    private void LbContextSelectedIndexChanged(object sender, EventArgs e)
    {
        chapterContextPropertiesControl.SelectedChapter = lbContext.SelectedValue 
            as ChapterContext;
    }


    private void gridContext_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
    {
      lbContext.Refresh();
    }

    /// <summary>
    /// Redraws the links list after an edit so that the entry shows the changed values.
    /// </summary>
    private void pgLinks_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
    {
      lbLinks.Refresh();
    }

    /// <summary>
    /// Shared by the tree and all three lists. Focus decides whether Copy and Paste are enabled, so
    /// entering or leaving any of them refreshes the system command status.
    /// </summary>
    private void configTree_Enter(object sender, EventArgs e)
    {
        form.UpdateSystemStatus();
    }

    private void configTree_Leave(object sender, EventArgs e)
    {
        form.UpdateSystemStatus();
    }

    /// <summary>
    /// Raised by the chapter properties control after an edit. The tree reloads node data so that
    /// the change shows up in the tree.
    /// </summary>
    private void chapterPropertiesControl1_Changed(object sender, EventArgs e)
    {
        configTree.UpdateData();
        configTree.Refresh();
    }
    #endregion
 }
}
