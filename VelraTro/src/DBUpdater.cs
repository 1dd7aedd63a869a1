/*
 * Brings the database structure in line with the configured chapters and property templates on
 * Access, SQL Server, Firebird and MariaDB. UpdateConfiguration(Part) drives the run. It first
 * builds the shared system tables through UpdateMainTables and adds the built-in sections to each
 * part. It then walks the element chapters and their link templates, passing each table to the
 * private UpdateConfiguration, which creates or rebuilds the table and then calls
 * UpdateTableColumns to add, alter and drop columns. Every structural step runs on the main
 * connection and again on Connection1 when it is set, and every DDL string passes through
 * MySqlDialect before it runs. In move mode, rows are read out through the object layer, the table
 * is dropped and recreated with the custom layout, and the rows, links and properties are saved
 * back; properties1 and the schemas list carry state between these calls.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.Database.Service;
using Calculation.Interfaces;
using Calculation.Service;
using Calculation.Controls.Service;
using Service;

namespace CalculationServer
{
    /// <summary>
    /// Version must be changed if DB requires upgrade
    /// </summary>
    internal class DBUpdater
    {
        /// <summary>
        /// The connector supplies both target connections, Connection and the optional Connection1.
        /// Its DataBaseType picks the engine branch in the existence checks, while the DDL builders
        /// read DatabaseHelper.DBType instead.
        /// </summary>
        private LocalConnector LConnector;
        /// <summary>
        /// Static, so it is shared by all instances. UpdateConfiguration(Part) writes its ToString
        /// form as the DatabaseVersion user property of user 0; for example, new Version(4, 0, 0,
        /// 0) is stored as 4.0.0.0.
        /// </summary>
        internal static Version DatabaseVersion = new Version(4, 0, 0, 0);
        /// <summary>
        /// Backing field for MoveData. It is read at several points of a single run, so changing it
        /// partway through a run mixes the normal and move behaviours.
        /// </summary>
        private bool moveData = false;
        /// <summary>
        /// GetSchema appends each Access schema snapshot here, together with its connection and
        /// collection name. RemoveSchemas deletes one connection's entries after a DROP TABLE.
        /// </summary>
        private List<DBSchema> schemas = new List<DBSchema>();
        /// <summary>
        /// Null until move mode runs for a part. It then holds the properties whose parent loads as
        /// a Row. The per-table update removes each property it attaches to a moved row, so each
        /// property is reattached by at most one table.
        /// </summary>
        BasePropertyList properties1 = null;

        /// <summary>
        /// Only stores the connector; no database work happens until one of the update methods is
        /// called.
        /// </summary>
        public DBUpdater(LocalConnector lc)
        {
            LConnector = lc;
        }

        /// <summary>
        /// Set this before calling UpdateConfiguration(Part). It selects the move branch there,
        /// makes every element and link count as custom in the per-table update, and makes the
        /// foreign key of a custom link table point at the parent chapter's own table instead of
        /// Objects.
        /// </summary>
        public bool MoveData
        {
            get { return moveData; }
            set { moveData = value; }
        }

        /// <summary>
        /// Entry point of the update. It builds the main tables, then for each part it adds the
        /// built-in sections and updates one table per element chapter on both connections. At the
        /// end it stores DatabaseVersion under user 0. When resPart is not null, only the part with
        /// the same Id is processed.
        /// </summary>
        public void UpdateConfiguration(Part resPart)
        {
            // When DataSchema.Instance is null, the method returns without touching either
            // database and without writing the version.
            if (DataSchema.Instance != null)
            {
                // The shared system tables are created first, on both connections, so Objects
                // exists before any custom link table adds a foreign key that references it.
                UpdateMainTables();
                BaseChapterList allChapters;
                // Each part is processed completely, system sections first and then its tables,
                // before the next part starts. All parts share the same two connections.
                foreach (Part p in DataSchema.Instance.Parts)
                {
                    // Matching compares Id values, so a different Part instance with the same Id
                    // still selects the part.
                    if (resPart != null)
                        if (resPart.Id != p.Id)
                            continue;
                    // A part without a chapter list has nothing to update, so it is skipped.
                    if (p.Config.AllChapters == null) continue;
                    // UpdateSystemChapters runs before the chapter list is read. Sections it adds,
                    // such as Users, Role and the employee element, can therefore be in
                    // allChapters and get their tables in the same pass.
                    UpdateSystemChapters(p);
                    allChapters = p.Config.AllChapters.GetAllChapters();
                    //create non custom tables
                    if (!MoveData)
                    {
                        // In normal mode, chapters and their link tables are handled in a single
                        // loop, and every table is updated with dropTable false, so this branch
                        // never drops a table.
                        foreach (BaseChapter ch in allChapters)
                        {
                            // Any chapter implementing IUpdatableChapter updates itself and is
                            // saved as changed, whether or not it is an element that gets a table.
                            if (ch is IUpdatableChapter)
                            {
                                (ch as IUpdatableChapter).Update();
                                ch.IsChanged = true;
                                ch.Save();
                            }
                            //if type is element create data table
                            if (ch is ChapterElement && !(ch is KoefChapter))
                            {
                                // KoefChapter elements were filtered out by the condition above.
                                // Every other element gets its table name from DatabaseHelper and
                                // passes itself as the ICustomTableChapter, with no link template.
                                string tname = DatabaseHelper.GetTableName(ch);
                                UpdateConfiguration(tname, (ch as ChapterElement).Properties, LConnector.Connection, ch as ICustomTableChapter, null, false);
                                // Connection1 is an optional second database. Every structural
                                // change is repeated on it when it is present.
                                if (LConnector.Connection1 != null)
                                    UpdateConfiguration(tname, (ch as ChapterElement).Properties, LConnector.Connection1, ch as ICustomTableChapter, null, false);
                                // Each link template with a child chapter gets a table of its own.
                                // The chapter argument is null and the link is passed as lt, so
                                // the link's own custom-table setting decides the layout and
                                // indexes.
                                foreach (LinkTemplate consisted in (ch as ChapterElement).ConsistedChapters)
                                {
                                    // A link without a child chapter gets no table.
                                    if (consisted.ChildChapter != null)
                                    {
                                        tname = DatabaseHelper.GetTableName(consisted);
                                        UpdateConfiguration(tname, consisted.Properties, LConnector.Connection, null, consisted, false);
                                        if (LConnector.Connection1 != null)
                                            UpdateConfiguration(tname, consisted.Properties, LConnector.Connection1, null, consisted, false);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Move mode: only properties whose parent object loads as a Row are kept
                        // in properties1. They are reattached to their moved rows in the per-table
                        // update.
                        BasePropertyList bp = (DataSchema.Instance.Connector as LocalConnector).LoadProperties(new BaseChapter(), LConnector.Connection);
                        // A fresh list is built for each part, so properties that no table claimed
                        // during an earlier part are not carried over into the next one.
                        properties1 = new BasePropertyList();
                        // Each property in the list costs one LoadObject by its ParentId, so the
                        // time for this loop grows with the size of the properties table.
                        foreach (BaseProperty propTemplate in bp)
                        {
                            ObjectBase objTemplate = DataSchema.Instance.Connector.LoadObject(propTemplate.ParentId, typeof(ObjectBase), false, null) as ObjectBase;
                            if (objTemplate is Row)
                            {
                                properties1.Add(propTemplate);
                            }
                        }
                        foreach (BaseChapter ch in allChapters)
                        {
                            if (ch is ChapterElement)
                            {
                                // CustomTable1 records whether each link already had a custom
                                // table before the move changes the options. This has to happen
                                // before any table is rebuilt.
                                foreach (LinkTemplate linkTemp in (ch as ChapterElement).ConsistedChapters)
                                {
                                    linkTemp.OptimizationOptions.CustomTable1 = linkTemp.IsCustomTable();
                                }
                            }
                        }
                        // In move mode KoefChapter is not filtered at this point. The per-table
                        // update and CreatePropertyTable skip it on their own.
                        foreach (BaseChapter ch in allChapters)
                        {
                            //if type is element create data table
                            if (ch is ChapterElement)
                            {
                                // In move mode, link tables are not updated from here. The
                                // per-table update walks each element's links itself, after its
                                // parent table has been rebuilt.
                                string tname = DatabaseHelper.GetTableName(ch);
                                UpdateConfiguration(tname, (ch as ChapterElement).Properties, LConnector.Connection, ch as ICustomTableChapter, null, false);
                                if (LConnector.Connection1 != null)
                                    UpdateConfiguration(tname, (ch as ChapterElement).Properties, LConnector.Connection1, ch as ICustomTableChapter, null, false);
                            }
                        }
                        //update MoveOptions
                        if (MoveData)
                        {
                            // After all tables of the part are rebuilt, every element chapter is
                            // marked custom and saved. It is then read back through the connector,
                            // and the result is kept only in locals.
                            foreach (BaseChapter ch in allChapters)
                            {
                                if (ch is ChapterElement)
                                {
                                    if (ch != null)
                                    {
                                        (ch as ChapterElement).OptimizationOptions.CustomTable = true;
                                        ch.IsChanged = true;
                                        ch.Save();
                                        ChapterElement element = DataSchema.Instance.Connector.LoadObject(ch.Id, typeof(ObjectBase), true, null) as ChapterElement;
                                        OptimizationOptions oo = element.OptimizationOptions;
                                    }
                                }
                            }
                        }
                    }
                }
                // The version is written once, after all parts. If an exception escapes the loop,
                // for example from UpdateSystemChapters, the version is not written.
                IUserPropertiesService p1 = LConnector.GetService<IUserPropertiesService>();
                // User 0 holds the value as text, for example 4.0.0.0.
                p1.SetProperty(0, "DatabaseVersion", DatabaseVersion.ToString());
            }
        }

        /// <summary>
        /// Adds each built-in section that the part lacks. Every one is looked up by its fixed Guid
        /// first, so running this again creates no duplicates. Parents are created before their
        /// children: main status before status, main commands before toolbars and commands, the
        /// forms folder before the form and script folders.
        /// </summary>
        public void UpdateSystemChapters(Part p)
        {
            // A section is created only when the lookup by its fixed GuidHelper Guid returns null,
            // so a section that already exists keeps its settings untouched.
            BaseChapter mainStatus = p.FindChapter(GuidHelper.MainStatus);
            if (mainStatus == null)
            {
                // mainStatus gets the shared connector, is initialised, is bound to the part and
                // is added to the top-level list before Create is called. The sections below
                // repeat these steps, some of them with Part assigned before InitNew.
                mainStatus = new MainStatusChapter();
                mainStatus.Connector = DataSchema.Instance.Connector;
                mainStatus.InitNew();
                mainStatus.Part = p;
                p.Config.AllChapters.Chapters.Add(mainStatus);
                mainStatus.Create();
            }
            BaseChapter status = p.FindChapter(GuidHelper.Status);
            if (status == null)
            {
                status = new StatusChapter();
                status.Connector = DataSchema.Instance.Connector;
                status.InitNew();
                status.Part = p;
                // Status is placed under mainStatus, so mainStatus has to be found or created
                // above this line.
                mainStatus.Chapters.Add(status);
                status.Create();
            }
            // The status variable is reused for the status schema section, which also hangs under
            // mainStatus.
            status = p.FindChapter(GuidHelper.StatusSchema);
            if (status == null)
            {
                status = new StatusSchemaChapter();
                status.Connector = DataSchema.Instance.Connector;
                status.InitNew();
                status.Part = p;
                mainStatus.Chapters.Add(status);
                status.Create();
            }
            // The data collector and events sections sit in the top-level chapter list of the
            // part, not under another section.
            BaseChapter collector = p.FindChapter(GuidHelper.DataCollector);
            if (collector == null)
            {
                collector = new DataCollectorChapter();
                collector.Connector = DataSchema.Instance.Connector;
                collector.Part = p;
                collector.InitNew();
                p.Config.AllChapters.Chapters.Add(collector);
                collector.Create();
            }

            // collector is a scratch variable reused for every section that no later step needs to
            // reference.
            collector = p.FindChapter(GuidHelper.Events);
            if (collector == null)
            {
                collector = new EventsChapter();
                collector.Connector = DataSchema.Instance.Connector;
                collector.Part = p;
                collector.InitNew();
                p.Config.AllChapters.Chapters.Add(collector);
                collector.Create();
            }

            // mainCommands is kept in its own variable because the toolbar and command sections
            // are added to its Chapters further down.
            BaseChapter mainCommands = p.FindChapter(GuidHelper.MainCommands);
            if (mainCommands == null)
            {
                mainCommands = new MainCommandsChapter();
                mainCommands.Connector = DataSchema.Instance.Connector;
                mainCommands.InitNew();
                mainCommands.Part = p;
                p.Config.AllChapters.Chapters.Add(mainCommands);
                mainCommands.Create();
            }
            // Toolbars hang under mainCommands, so mainCommands must have been found or created
            // above.
            collector = p.FindChapter(GuidHelper.ToolBars);
            if (collector == null)
            {
                collector = new ToolBarChapter();
                collector.Connector = DataSchema.Instance.Connector;
                collector.InitNew();
                collector.Part = p;
                mainCommands.Chapters.Add(collector);
                collector.Create();
            }


            // Permissions sit at the top level, between the toolbar and command sections in
            // creation order.
            collector = p.FindChapter(GuidHelper.Permissions);
            if (collector == null)
            {
                collector = new PermissionsChapter();
                collector.Connector = DataSchema.Instance.Connector;
                collector.InitNew();
                collector.Part = p;
                p.Config.AllChapters.Chapters.Add(collector);
                collector.Create();
            }
            // Commands are the second child of mainCommands.
            collector = p.FindChapter(GuidHelper.Commands);
            if (collector == null)
            {
                collector = new CommandChapter();
                collector.Connector = DataSchema.Instance.Connector;
                collector.InitNew();
                collector.Part = p;
                mainCommands.Chapters.Add(collector);
                collector.Create();
            }

            // Users, roles and employees are created in the middle of the sequence, after
            // permissions and commands and before tasks.
            UpdateUsersChapter(p);

            // Tasks are created only after UpdateUsersChapter has run for this part.
            collector = p.FindChapter(GuidHelper.Tasks);
            if (collector == null)
            {
                collector = new TaskChapter();
                collector.Connector = DataSchema.Instance.Connector;
                collector.InitNew();
                collector.Part = p;
                p.Config.AllChapters.Chapters.Add(collector);
                collector.Create();
            }

            // Signs and sign graphs are two independent top-level sections.
            collector = p.FindChapter(GuidHelper.Signs);
            if (collector == null)
            {
                collector = new SignChapter();
                collector.Connector = DataSchema.Instance.Connector;
                collector.InitNew();
                collector.Part = p;
                p.Config.AllChapters.Chapters.Add(collector);
                collector.Create();
            }

            collector = p.FindChapter(GuidHelper.SignGraphs);
            if (collector == null)
            {
                collector = new SignGraphChapter();
                collector.Connector = DataSchema.Instance.Connector;
                collector.InitNew();
                collector.Part = p;
                p.Config.AllChapters.Chapters.Add(collector);
                collector.Create();
            }

            MainFormsChapter mainForms = null;
            // The forms folder is looked up through Config rather than by Guid. After creation it
            // is read back from Config, and all the form folders below hang from that instance.
            if (p.Config.MainFormsChapter == null)
            {
                // The folder's parent is the top-level chapter list. ChapterType is set to Folder
                // only here; the form and script subfolders below do not set it.
                mainForms = new MainFormsChapter(p.Config.AllChapters, "Forms", "Формы данных");
                mainForms.Connector = DataSchema.Instance.Connector;
                mainForms.InitNew();
                mainForms.ProductId = GuidHelper.Forms;
                // VersionId is a new Guid that also serves as ObjectId, so a freshly created
                // folder starts with one identifier for both.
                mainForms.VersionId = Guid.NewGuid();
                mainForms.ObjectId = mainForms.VersionId;
                // The icon is read from an embedded resource, resolved through the chapter's own
                // type.
                mainForms.Image = ImageHelper.LoadImage(mainForms.GetType(), "Calculation.Database.Icons.form_blue.png");
                mainForms.ChapterType = ChapterType.Folder;
                mainForms.ChapterEditMode = EditMode.Full;
                p.Config.AllChapters.Chapters.Add(mainForms);
                mainForms.Create();
            }
            // mainForms is replaced by whatever Config returns, so an existing forms folder and a
            // just-created one continue along the same path as the parent of every folder below.
            mainForms = p.Config.MainFormsChapter;
            // Custom forms hang directly under mainForms.
            BaseFormsChapter customForms = p.FindChapter(GuidHelper.CustomForms) as BaseFormsChapter;
            if (customForms == null)
            {
                // ProductId is set to the same fixed Guid the lookup above searched for, and a new
                // VersionId doubles as ObjectId. Every folder below repeats this pattern with its
                // own Guid, name and icon.
                customForms = new BaseFormsChapter(mainForms, "CustomForms", "Формы");
                customForms.Connector = DataSchema.Instance.Connector;
                customForms.InitNew();
                customForms.ProductId = GuidHelper.CustomForms;
                customForms.VersionId = Guid.NewGuid();
                customForms.ObjectId = customForms.VersionId;
                customForms.Image = ImageHelper.LoadImage(customForms.GetType(), "Calculation.Database.Icons.form_green.png");
                customForms.ChapterEditMode = EditMode.Full;
                mainForms.Chapters.Add(customForms);
                customForms.Create();
            }

            // The object-type forms folder also sits under mainForms, and the document forms
            // folder hangs beneath it.
            ObjectTypeFormsChapter objForms = p.FindChapter(GuidHelper.ObjForms) as ObjectTypeFormsChapter;
            if (objForms == null)
            {
                objForms = new ObjectTypeFormsChapter(mainForms, "ObjForms", "Формы данных типов документов");
                objForms.Connector = DataSchema.Instance.Connector;
                objForms.InitNew();
                objForms.ProductId = GuidHelper.ObjForms;
                objForms.VersionId = Guid.NewGuid();
                objForms.ObjectId = objForms.VersionId;
                objForms.Image = ImageHelper.LoadImage(objForms.GetType(), "Calculation.Database.Icons.form_yellow.png");
                objForms.ChapterEditMode = EditMode.Full;
                mainForms.Chapters.Add(objForms);
                objForms.Create();
            }
            // Document forms are a child of objForms, not of mainForms, so objForms must be found
            // or created first.
            ObjectTypeFormsChapter formsForDocs = p.FindChapter(GuidHelper.FormForDocs) as ObjectTypeFormsChapter;
            if (formsForDocs == null)
            {
                formsForDocs = new ObjectTypeFormsChapter(objForms, "FormForDocs", "Формы  документов");
                formsForDocs.Connector = DataSchema.Instance.Connector;
                formsForDocs.InitNew();
                formsForDocs.ProductId = GuidHelper.FormForDocs;
                formsForDocs.VersionId = Guid.NewGuid();
                formsForDocs.ObjectId = formsForDocs.VersionId;
                formsForDocs.Image = ImageHelper.LoadImage(objForms.GetType(), "Calculation.Database.Icons.form_yellow.png");
                formsForDocs.ChapterEditMode = EditMode.Full;
                objForms.Chapters.Add(formsForDocs);
                formsForDocs.Create();
            }


            // scriptForms is the parent of the five script folders that follow, so it is resolved
            // before any of them.
            BaseFormsChapter scriptForms = p.FindChapter(GuidHelper.ScriptForms) as BaseFormsChapter;
            if (scriptForms == null)
            {
                scriptForms = new BaseFormsChapter(mainForms, "Scripts", "Скрипты");
                scriptForms.Connector = DataSchema.Instance.Connector;
                scriptForms.InitNew();
                scriptForms.ProductId = GuidHelper.ScriptForms;
                scriptForms.VersionId = Guid.NewGuid();
                scriptForms.ObjectId = scriptForms.VersionId;
                scriptForms.Image = ImageHelper.LoadImage(scriptForms.GetType(), "Calculation.Database.Icons.scroll.png");
                scriptForms.ChapterEditMode = EditMode.Full;
                mainForms.Chapters.Add(scriptForms);
                scriptForms.Create();
            }

            // Grid filter, command, task, selection, object type and document type scripts are all
            // created under scriptForms. They differ only in Guid, name and caption.
            BaseFormsChapter gridScripts = p.FindChapter(GuidHelper.GridFilterScripts) as BaseFormsChapter;
            if (gridScripts == null)
            {
                gridScripts = new BaseFormsChapter(scriptForms, "GridFilterScripts", "Скрипты фильтров");
                gridScripts.Connector = DataSchema.Instance.Connector;
                gridScripts.InitNew();
                gridScripts.ProductId = GuidHelper.GridFilterScripts;
                gridScripts.VersionId = Guid.NewGuid();
                gridScripts.ObjectId = gridScripts.VersionId;
                gridScripts.Image = ImageHelper.LoadImage(scriptForms.GetType(), "Calculation.Database.Icons.scroll.png");
                gridScripts.ChapterEditMode = EditMode.Full;
                scriptForms.Chapters.Add(gridScripts);
                gridScripts.Create();
            }
            BaseFormsChapter cmdsScripts = p.FindChapter(GuidHelper.CommandScripts) as BaseFormsChapter;
            if (cmdsScripts == null)
            {
                cmdsScripts = new BaseFormsChapter(scriptForms, "CommandScripts", "Скрипты команд");
                cmdsScripts.Connector = DataSchema.Instance.Connector;
                cmdsScripts.InitNew();
                cmdsScripts.ProductId = GuidHelper.CommandScripts;
                cmdsScripts.VersionId = Guid.NewGuid();
                cmdsScripts.ObjectId = cmdsScripts.VersionId;
                cmdsScripts.Image = ImageHelper.LoadImage(scriptForms.GetType(), "Calculation.Database.Icons.scroll.png");
                cmdsScripts.ChapterEditMode = EditMode.Full;
                scriptForms.Chapters.Add(cmdsScripts);
                cmdsScripts.Create();
            }
            BaseFormsChapter taskScripts = p.FindChapter(GuidHelper.TaskScripts) as BaseFormsChapter;
            if (taskScripts == null)
            {
                taskScripts = new BaseFormsChapter(scriptForms, "TaskScripts", "Скрипты задач");
                taskScripts.Connector = DataSchema.Instance.Connector;
                taskScripts.InitNew();
                taskScripts.ProductId = GuidHelper.TaskScripts;
                taskScripts.VersionId = Guid.NewGuid();
                taskScripts.ObjectId = taskScripts.VersionId;
                taskScripts.Image = ImageHelper.LoadImage(scriptForms.GetType(), "Calculation.Database.Icons.scroll.png");
                taskScripts.ChapterEditMode = EditMode.Full;
                scriptForms.Chapters.Add(taskScripts);
                taskScripts.Create();
            }
            BaseFormsChapter selScripts = p.FindChapter(GuidHelper.SelectionScripts) as BaseFormsChapter;
            if (selScripts == null)
            {
                selScripts = new BaseFormsChapter(scriptForms, "SelectionScripts", "Скрипты выборок");
                selScripts.Connector = DataSchema.Instance.Connector;
                selScripts.InitNew();
                selScripts.ProductId = GuidHelper.SelectionScripts;
                selScripts.VersionId = Guid.NewGuid();
                selScripts.ObjectId = selScripts.VersionId;
                selScripts.Image = ImageHelper.LoadImage(scriptForms.GetType(), "Calculation.Database.Icons.scroll.png");
                selScripts.ChapterEditMode = EditMode.Full;
                scriptForms.Chapters.Add(selScripts);
                selScripts.Create();
            }
            BaseFormsChapter objScripts = p.FindChapter(GuidHelper.ObjectTypesScripts) as BaseFormsChapter;
            if (objScripts == null)
            {
                objScripts = new BaseFormsChapter(scriptForms, "ObjectTypesScripts", "Скрипты типов объектов");
                objScripts.Connector = DataSchema.Instance.Connector;
                objScripts.InitNew();
                objScripts.ProductId = GuidHelper.ObjectTypesScripts;
                objScripts.VersionId = Guid.NewGuid();
                objScripts.ObjectId = objScripts.VersionId;
                objScripts.Image = ImageHelper.LoadImage(objScripts.GetType(), "Calculation.Database.Icons.scroll.png");
                objScripts.ChapterEditMode = EditMode.Full;
                scriptForms.Chapters.Add(objScripts);
                objScripts.Create();
            }
            BaseFormsChapter docScripts = p.FindChapter(GuidHelper.DocsTypesScripts) as BaseFormsChapter;
            if (docScripts == null)
            {
                docScripts = new BaseFormsChapter(scriptForms, "DocsTypesScripts", "Скрипты типов документов");
                docScripts.Connector = DataSchema.Instance.Connector;
                docScripts.InitNew();
                docScripts.ProductId = GuidHelper.DocsTypesScripts;
                docScripts.VersionId = Guid.NewGuid();
                docScripts.ObjectId = docScripts.VersionId;
                docScripts.Image = ImageHelper.LoadImage(docScripts.GetType(), "Calculation.Database.Icons.scroll.png");
                docScripts.ChapterEditMode = EditMode.Full;
                scriptForms.Chapters.Add(docScripts);
                docScripts.Create();
            }

            // The calculation and formula folders hang under mainForms, next to the dialogs
            // folder.
            FormulaFormsChapter calc = p.FindChapter(GuidHelper.CalcFormulaForms) as FormulaFormsChapter;
            if (calc == null)
            {
                calc = new FormulaFormsChapter(mainForms, "CalcFormulas", "Расчеты");
                calc.Connector = DataSchema.Instance.Connector;
                calc.InitNew();
                calc.ProductId = GuidHelper.CalcFormulaForms;
                calc.VersionId = Guid.NewGuid();
                calc.ObjectId = calc.VersionId;
                Part p1 = calc.Part;
                calc.ChapterEditMode = EditMode.Full;
                calc.Image = ImageHelper.LoadImage(calc.GetType(), "Calculation.Database.Icons.text_code_colored.png");
                mainForms.Chapters.Add(calc);
                calc.Create();
            }

            BaseFormsChapter forms = p.FindChapter(GuidHelper.FormulaForms) as BaseFormsChapter;
            if (forms == null)
            {
                forms = new BaseFormsChapter(mainForms, "Formulas", "Формулы");
                forms.Connector = DataSchema.Instance.Connector;
                forms.InitNew();
                forms.ProductId = GuidHelper.FormulaForms;
                forms.VersionId = Guid.NewGuid();
                forms.ObjectId = forms.VersionId;
                forms.ChapterEditMode = EditMode.Full;
                forms.Image = ImageHelper.LoadImage(forms.GetType(), "Calculation.Database.Icons.script_code.png");
                mainForms.Chapters.Add(forms);
                forms.Create();
            }

            // Dialogs are the last folder created under mainForms.
            BaseFormsChapter dialogForms = p.FindChapter(GuidHelper.DialogsForms) as BaseFormsChapter;
            if (dialogForms == null)
            {
                dialogForms = new BaseFormsChapter(mainForms, "Dialogs", "Диалоги");
                dialogForms.Connector = DataSchema.Instance.Connector;
                dialogForms.InitNew();
                dialogForms.ProductId = GuidHelper.DialogsForms;
                dialogForms.VersionId = Guid.NewGuid();
                dialogForms.ObjectId = dialogForms.VersionId;
                dialogForms.ChapterEditMode = EditMode.Full;
                dialogForms.Image = ImageHelper.LoadImage(dialogForms.GetType(), "Calculation.Database.Icons.form_red.png");
                mainForms.Chapters.Add(dialogForms);
                dialogForms.Create();
            }
            // System forms are added last, once mainForms is known, because each one is created as
            // an object of that folder.
            UpdateSystemForms(p, mainForms);
        }

        /// <summary>
        /// Adds to the part's forms the database forms the client opens by name (SystemForms.xml,
        /// embedded in this program) that the part lacks.
        /// </summary>
        private void UpdateSystemForms(Part p, MainFormsChapter mainForms)
        {
            // The resource name must match the manifest name of the embedded file. If no such
            // resource exists, GetManifestResourceStream returns null and XDocument.Load throws.
            System.Xml.Linq.XDocument doc;
            using (System.IO.Stream stream = GetType().Assembly.GetManifestResourceStream("CalculationServer.SystemForms.xml"))
                doc = System.Xml.Linq.XDocument.Load(stream);
            // Each Form element supplies a Name attribute and Design and Script child elements;
            // all other elements under the root are ignored.
            foreach (System.Xml.Linq.XElement f in doc.Root.Elements("Form"))
            {
                string name = (string)f.Attribute("Name");
                // A form is skipped when the lookup by the FormName custom property, with this
                // name and this part, returns an object. This keeps a rerun from adding a second
                // copy.
                if (QueryCommands.GetObjectByCustomProperty("FormName", name, PropertyType.String, p.Id, DataSchema.Instance.Connector) != null)
                    continue;
                // The form is created through mainForms, which fixes its folder before its fields
                // are filled.
                DataForm form = (DataForm)mainForms.CreateObject(DataSchema.Instance.Connector);
                form.Name = name;
                // Both bodies are stored as UTF-16 bytes through Encoding.Unicode. A missing
                // Design or Script element casts to null, and GetBytes then throws
                // ArgumentNullException.
                form.DesignScriptBody = System.Text.Encoding.Unicode.GetBytes((string)f.Element("Design"));
                form.ScriptBody = System.Text.Encoding.Unicode.GetBytes((string)f.Element("Script"));
                // Create is called once Name and both bodies are set, so the form is stored
                // complete in a single step.
                form.Create();
            }
        }




        /// <summary>
        /// Creates the Users element with its fixed property set. Role is created under Users, and
        /// the employee element under the main chapter. Each is created only when it is missing, so
        /// existing sections keep their properties as they are.
        /// </summary>
        public void UpdateUsersChapter(Part p)
        {
            ChapterElement usersElement = p.FindChapter(GuidHelper.Users) as ChapterElement;
            if (usersElement == null)
            {
                // The Users element hangs in the top-level chapter list, with its own ProductId,
                // VersionId and ObjectId set by hand as for the form folders.
                usersElement = new ChapterElement(p.Config.AllChapters, "Users", "Пользователи");
                usersElement.Connector = DataSchema.Instance.Connector;
                usersElement.InitNew();
                usersElement.Part = p;
                usersElement.ProductId = GuidHelper.Users;
                usersElement.VersionId = Guid.NewGuid();
                usersElement.ObjectId = usersElement.VersionId;
                usersElement.Image = ImageHelper.LoadImage(usersElement.GetType(), "Calculation.Database.Icons.userChapter.png");
                usersElement.ChapterType = ChapterType.Element;
                // Each addition is guarded by a lookup by name on Properties that treats null as
                // absent, so a template already present is not added twice.
                PropertyTemplate prop = usersElement.Properties["UserName"];
                if (prop == null)
                {
                    prop = new PropertyTemplate("UserName", "Имя пользователя");
                    prop.Type = PropertyType.String;
                    usersElement.Properties.Add(prop);
                }
                prop = usersElement.Properties["Caption"];
                if (prop == null)
                {
                    // Caption is computed automatically by the script res = Name;. It follows the
                    // Name property that is added right after it, so the script refers to Name by
                    // name rather than relying on the order of addition.
                    prop = new PropertyTemplate("Caption", "Заголовок");
                    prop.Type = PropertyType.String;
                    prop.AutoCalculate = true;
                    prop.Calculated = true;
                    prop.ScriptString = ScriptHelper.FromEditor("res = Name;");
                    usersElement.Properties.Add(prop);
                }

                prop = usersElement.Properties["Name"];
                if (prop == null)
                {
                    prop = new PropertyTemplate("Name", "ФИО");
                    prop.Type = PropertyType.String;
                    usersElement.Properties.Add(prop);
                }

                prop = usersElement.Properties["EMail"];
                if (prop == null)
                {
                    // EMail and EMailUser are plain strings, like the other text fields of the
                    // user.
                    prop = new PropertyTemplate("EMail", "EMail");
                    prop.Type = PropertyType.String;
                    usersElement.Properties.Add(prop);
                }
                // The DefaultInterface link property is added only when a chapter of that name
                // already exists in the part.
                if(p.FindChapter("DefaultInterface")!= null)
                {
                    prop = usersElement.Properties["DefaultInterface"];
                    if (prop == null)
                    {
                        // PropertyChapter is set to the result of the same lookup that guards this
                        // block, so the link never points to a missing chapter.
                        prop = new PropertyTemplate("DefaultInterface", "Интерфейс пользователя");
                        prop.Type = PropertyType.Chapter;
                        prop.PropertyChapter = p.FindChapter("DefaultInterface");
                        usersElement.Properties.Add(prop);
                    }
                }

                prop = usersElement.Properties["Password"];
                if (prop == null)
                {
                    // Password is a plain String property. On Access, UpdateTableColumns never
                    // alters an existing Password column.
                    prop = new PropertyTemplate("Password", "Пароль");
                    prop.Type = PropertyType.String;
                    usersElement.Properties.Add(prop);
                }

                prop = usersElement.Properties["EMailUser"];
                if (prop == null)
                {
                    prop = new PropertyTemplate("EMailUser", "Логин EMail");
                    prop.Type = PropertyType.String;
                    usersElement.Properties.Add(prop);
                }

                prop = usersElement.Properties["Job"];
                if (prop == null)
                {
                    prop = new PropertyTemplate("Job", "Должность");
                    prop.Type = PropertyType.String;
                    usersElement.Properties.Add(prop);
                }
                // The Role link is resolved by Guid, so it is added before Role itself is created
                // further down.
                prop = usersElement.Properties["Role"];
                if (prop == null)
                {
                    // The link target is stored as the Role Guid in text form, so the Role section
                    // does not need to exist yet.
                    prop = new PropertyTemplate("Role", "Роль");
                    prop.Type = PropertyType.Chapter;
                    prop.PropChapterGuid = GuidHelper.Role.ToString();
                    usersElement.Properties.Add(prop);
                }
               
                prop = usersElement.Properties["SignCaption"];
                if (prop == null)
                {
                    prop = new PropertyTemplate("SignCaption", "Заголовок для подписи");
                    prop.Type = PropertyType.String;
                    usersElement.Properties.Add(prop);
                }
                prop = usersElement.Properties["DomainName"];
                if (prop == null)
                {
                    prop = new PropertyTemplate("DomainName", "Пользователь Windows");
                    prop.Type = PropertyType.String;
                    usersElement.Properties.Add(prop);
                }
                prop = usersElement.Properties["UserNameId"];
                if (prop == null)
                {
                    prop = new PropertyTemplate("UserNameId", "Идентификатор пользователя");
                    // UserNameId is the only Int property of the Users element.
                    prop.Type = PropertyType.Int;
                    usersElement.Properties.Add(prop);
                }
                // ScriptName and FormName tie the element to its form and script by name.
                usersElement.ScriptName = "UsersForm.Script";
                usersElement.FormName = "UsersForm";
                // The element is added to the top-level list before Create, matching the other
                // sections of this method.
                p.Config.AllChapters.Chapters.Add(usersElement);
                usersElement.Create();
            }

            // Role is looked up separately, so it is created even when the Users element already
            // existed.
            ChapterElement roleElement = p.FindChapter(GuidHelper.Role) as ChapterElement;
            if (roleElement == null)
            {
                // Role is a child of usersElement. If the users chapter is found but is not a
                // ChapterElement, usersElement is null at this point.
                roleElement = new ChapterElement(usersElement, "Role", "Роль");
                roleElement.Connector = DataSchema.Instance.Connector;
                roleElement.InitNew();
                roleElement.Part = p;
                roleElement.ProductId = GuidHelper.Role;
                roleElement.VersionId = Guid.NewGuid();
                roleElement.ObjectId = roleElement.VersionId;
                // Role carries only Name and, when a DefaultInterface chapter exists, a link to
                // it.
                roleElement.ChapterType = ChapterType.Element;
                PropertyTemplate prop = roleElement.Properties["Name"];
                if (prop == null)
                {
                    prop = new PropertyTemplate("Name", "ФИО");
                    prop.Type = PropertyType.String;
                    roleElement.Properties.Add(prop);
                }
                if(p.FindChapter("DefaultInterface")!= null)
                {
                    prop = roleElement.Properties["DefaultInterface"];
                    if (prop == null)
                    {
                        prop = new PropertyTemplate("DefaultInterface", "Интерфейс пользователя");
                        prop.Type = PropertyType.Chapter;
                        prop.PropertyChapter = p.FindChapter("DefaultInterface");
                        roleElement.Properties.Add(prop);
                    }
                }

                roleElement.ScriptName = "RoleForm.Script";
                roleElement.FormName = "RoleForm";
                // Role is added to usersElement's Chapters, which places it under Users.
                usersElement.Chapters.Add(roleElement);
                roleElement.Create();
            }

            // The employee element hangs under the part's main chapter rather than the top-level
            // list.
            ChapterElement sotrudnikElement = p.FindChapter(GuidHelper.Sotrudnik) as ChapterElement;
            if (sotrudnikElement == null)
            {
                sotrudnikElement = new ChapterElement(p.Config.MainChapter, "Sotrudnik", "Сотрудники");
                sotrudnikElement.Connector = DataSchema.Instance.Connector;
                sotrudnikElement.InitNew();
                sotrudnikElement.Part = p;
                sotrudnikElement.ProductId = GuidHelper.Sotrudnik;
                sotrudnikElement.VersionId = Guid.NewGuid();
                sotrudnikElement.ObjectId = sotrudnikElement.VersionId;
                // The icon is resolved through usersElement's type, which is ChapterElement, the
                // same type as sotrudnikElement.
                sotrudnikElement.Image = ImageHelper.LoadImage(usersElement.GetType(), "Calculation.Database.Icons.sotrudnik.png");
                sotrudnikElement.ChapterType = ChapterType.Element;
                PropertyTemplate prop = sotrudnikElement.Properties["Name"];
                if (prop == null)
                {
                    prop = new PropertyTemplate("Name", "ФИО");
                    prop.Type = PropertyType.String;
                    sotrudnikElement.Properties.Add(prop);
                }

                prop = sotrudnikElement.Properties["TabelNomer"];
                if (prop == null)
                {
                    prop = new PropertyTemplate("TabelNomer", "Табельный номер");
                    prop.Type = PropertyType.String;
                    sotrudnikElement.Properties.Add(prop);
                }

                prop = sotrudnikElement.Properties["Profession"];
                if (prop == null)
                {
                    prop = new PropertyTemplate("Profession", "Профессия");
                    prop.Type = PropertyType.String;
                    sotrudnikElement.Properties.Add(prop);
                }

                prop = sotrudnikElement.Properties["UserName"];
                if (prop == null)
                {
                    prop = new PropertyTemplate("UserName", "Имя пользователя");
                    prop.Type = PropertyType.String;
                    sotrudnikElement.Properties.Add(prop);
                }
                prop = sotrudnikElement.Properties["ShortName"];
                if (prop == null)
                {
                    prop = new PropertyTemplate("ShortName", "Краткое наименование");
                    prop.Type = PropertyType.String;
                    sotrudnikElement.Properties.Add(prop);
                }

                prop = sotrudnikElement.Properties["Caption"];
                if (prop == null)
                {
                    prop = new PropertyTemplate("Caption", "Заголовок");
                    prop.Type = PropertyType.String;
                    prop.AutoCalculate = true;
                    prop.Calculated = true;
                    // Caption takes ShortName when it is not empty, and Name otherwise. For
                    // example, with ShortName empty and Name filled, Caption equals Name.
                    prop.ScriptString = ScriptHelper.FromEditor("if (ShortName != '')" + Environment.NewLine +
                        "res = ShortName;" + Environment.NewLine +
                        "else" + Environment.NewLine +
                        "res = Name; ");
                    sotrudnikElement.Properties.Add(prop);
                }


                // UserName was already added above, so this lookup finds it and adds nothing.
                prop = sotrudnikElement.Properties["UserName"];
                if (prop == null)
                {
                    prop = new PropertyTemplate("UserName", "Имя пользователя");
                    prop.Type = PropertyType.String;
                    sotrudnikElement.Properties.Add(prop);
                }

                prop = sotrudnikElement.Properties["Users"];
                if (prop == null)
                {
                    prop = new PropertyTemplate("Users", "Пользователь");
                    prop.Type = PropertyType.Chapter;
                    // The link to Users is stored as the Users Guid in text form, the same way
                    // Users refers to Role.
                    prop.PropChapterGuid = GuidHelper.Users.ToString();
                    sotrudnikElement.Properties.Add(prop);
                }
                sotrudnikElement.ScriptName = "SotrudnikForm.Script";
                sotrudnikElement.FormName = "SotrudnikForm";
                // The element joins the main chapter's list before Create, as the other sections
                // do.
                p.Config.MainChapter.Chapters.Add(sotrudnikElement);
                sotrudnikElement.Create();
            }
        }

        /// <summary>
        /// Runs the full set of system tables on the main connection first and then, when
        /// Connection1 is set, on the second one, in the same order.
        /// </summary>
        public void UpdateMainTables()
        {
            UpdateMainTables(LConnector.Connection);
            if (LConnector.Connection1 != null)
                UpdateMainTables(LConnector.Connection1);
        }


        /// <summary>
        /// Creates or updates the shared system tables on one connection. Objects and Links come
        /// first with their indexes; the other tables follow and are independent of each other.
        /// </summary>
        public void UpdateMainTables(DbConnection connection)
        {
            // Objects gets a null chapter and Links a null link template. With null, the column
            // and index helpers build the layout of the shared tables, for example the composite
            // link indexes.
            CreateObjectsTable("Objects", null, connection);
            CreateLinkTable("Links", null, connection);
            // The index helpers run on every update, and CreateIndex first checks IndexExist and
            // ignores errors, so indexes that already exist are left as they are.
            CreateLinksIndexes(connection, null, "Links");
            CreateObjectsIndexes(connection, "Objects", null);

            // Parts, UserProps and Users are created only when missing and are never altered
            // afterwards.
            CreatePartTable(connection);
            CreatePropertiesTable(connection);
            CreateUserPropsTable(connection);
            // The history table is created on the first run; on every later run its OldValue and
            // NewValue columns are altered again.
            CreateHistoryTable(connection);

            CreateUsersTable(connection);
            // Barcode and worker position tables follow; an existing barcode table only gets its
            // ObjectId index checked.
            CreateBarcodeTable(connection);
            CreateWorkerPosTable(connection);
        }

        /// <summary>
        /// Checks whether a table exists. Access reads the provider schema, while SQL Server and
        /// Firebird query Information_Schema. Any other engine reports false, so callers will try
        /// to create the table.
        /// </summary>
        private bool TableExist(DbConnection connection, string tableName)
        {
            if (LConnector.DataBaseType == DBType.Access)
            {
                // A fresh Tables snapshot is fetched and filtered with DataTable.Select on
                // Table_Name; finding any matching row means the table exists.
                DataTable schema = GetSchema(connection, "Tables");
                DataRow[] rows = schema.Select("Table_Name = '" + tableName + "'");
                return rows.Length > 0;
            }
            else if (LConnector.DataBaseType == DBType.SQLServer)
            {
                // SQL Server and Firebird run the same parameterised Information_Schema query.
                // ExecuteScalar returns null when no row matches, so any non-null result means the
                // table exists.
                using (DbCommand com = LConnector.LC.CreateCommand())
                {
                    com.CommandType = CommandType.Text;
                    string script = string.Format("SELECT 1 FROM Information_Schema.Tables WHERE TABLE_NAME = @tableName");
                    com.Parameters.Add(LocalConnectorHelper.CreateParam(DbType.AnsiStringFixedLength, "tableName", tableName));
                    // MySqlDialect leaves SELECT statements unchanged, so passing the text through
                    // it here does not alter the query.
                    com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                    com.Connection = connection;

                    object o = com.ExecuteScalar();
                    return o != null;
                }
            }
            else if (LConnector.DataBaseType == DBType.Firebird)
            {
                using (DbCommand com = LConnector.LC.CreateCommand())
                {
                    com.CommandType = CommandType.Text;
                    string script = string.Format("SELECT 1 FROM Information_Schema.Tables WHERE TABLE_NAME = @tableName");
                    com.Parameters.Add(LocalConnectorHelper.CreateParam(DbType.AnsiStringFixedLength, "tableName", tableName));
                    com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                    com.Connection = connection;
                    object o = com.ExecuteScalar();
                    return o != null;
                }
            }
            else if (LConnector.DataBaseType == DBType.MySql)
            {
                // The MariaDB query is restricted to the current database through DATABASE(), so
                // tables of the same name in other schemas do not count.
                return MySqlSchemaExists(connection, "SELECT 1 FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @tableName", "tableName", tableName);
            }
            return false;
        }

        /// <summary>
        /// Drops every cached schema snapshot for the connection. Needed after DDL, since the
        /// snapshots are not refreshed.
        /// </summary>
        private void RemoveSchemas(DbConnection con)
        {
            // Matches are collected first and removed in a second pass, because removing items
            // from a List<T> inside foreach over that list throws.
            List<DBSchema> remList = new List<DBSchema>();
            foreach (DBSchema schem in schemas)
            {
                if (schem.Connection == con)
                {
                    remList.Add(schem);
                }
            }
            foreach (DBSchema schem in remList)
            {
                schemas.Remove(schem);
            }
        }

        /// <summary>
        /// Whether a query of MariaDB's information schema finds a row; the parameters come as name,
        /// value pairs.
        /// </summary>
        private bool MySqlSchemaExists(DbConnection connection, string script, params string[] parameters)
        {
            using (DbCommand com = LConnector.LC.CreateCommand())
            {
                com.CommandType = CommandType.Text;
                // Parameters are read in pairs, for example ("tableName", "Users") becomes one
                // parameter named tableName with the value Users. An odd count makes the last
                // parameters[i + 1] go out of range.
                for (int i = 0; i < parameters.Length; i += 2)
                    com.Parameters.Add(LocalConnectorHelper.CreateParam(DbType.AnsiStringFixedLength, parameters[i], parameters[i + 1]));
                // The text is not passed through MySqlDialect, since the callers already write it
                // in MariaDB syntax.
                com.CommandText = LConnector.LC.SetCommandText(script);
                com.Connection = connection;
                return com.ExecuteScalar() != null;
            }
        }

        /// <summary>
        /// MariaDB takes the SQL Server DDL of this class with its own type names: GUIDs as CHAR(36),
        /// binary data as LONGBLOB, unlimited text as LONGTEXT, bit as TINYINT(1), times with
        /// milliseconds, unnamed inline primary keys, MODIFY for ALTER COLUMN, RENAME COLUMN for
        /// sp_rename and OPTIMIZE TABLE for an index rebuild. Other statements and other engines pass unchanged.
        /// </summary>
        internal static string MySqlDialect(string script)
        {
            // The engine test and the null test come first, so on SQL Server, Access or Firebird
            // every script comes back exactly as given.
            if (DatabaseHelper.DBType != DBType.MySql || script == null)
                return script;
            // Leading whitespace is trimmed so that scripts starting with a newline, such as the
            // Properties and Users CREATE TABLE, still match the prefixes. Any rewritten statement
            // is returned trimmed.
            string text = script.TrimStart();
            // Only these four prefixes are rewritten. SELECT, INSERT, UPDATE, DELETE, DROP TABLE,
            // DROP INDEX and CREATE INDEX are returned as written.
            if (!(text.StartsWith("CREATE TABLE", StringComparison.OrdinalIgnoreCase) || text.StartsWith("ALTER TABLE", StringComparison.OrdinalIgnoreCase)
                || text.StartsWith("EXEC sp_rename", StringComparison.OrdinalIgnoreCase) || text.StartsWith("ALTER INDEX", StringComparison.OrdinalIgnoreCase)))
                return script;
            RegexOptions o = RegexOptions.IgnoreCase;
            // Example: ALTER INDEX PK ON Objects REBUILD becomes OPTIMIZE TABLE Objects. The
            // anchors make this apply only when that is the whole statement.
            text = Regex.Replace(text, @"^ALTER INDEX \w+ ON (\w+) REBUILD$", "OPTIMIZE TABLE $1", o);
            // Example: EXEC sp_rename 'Links.Object', 'ObjectData', 'COLUMN'; becomes ALTER TABLE
            // Links RENAME COLUMN Object TO ObjectData.
            text = Regex.Replace(text, @"EXEC sp_rename '(\w+)\.(\w+)', '(\w+)', 'COLUMN';?", "ALTER TABLE $1 RENAME COLUMN $2 TO $3", o);
            // The word boundaries keep longer identifiers intact, so a name such as ImageId does
            // not match image.
            text = Regex.Replace(text, @"\buniqueidentifier\b", "CHAR(36)", o);
            text = Regex.Replace(text, @"\bimage\b", "LONGBLOB", o);
            // Spaces inside the parentheses are allowed, so nvarchar( max ) is also replaced,
            // while a sized nvarchar(255) is left as it is.
            text = Regex.Replace(text, @"\bnvarchar\s*\(\s*max\s*\)", "LONGTEXT", o);
            // Example: Active bit in the Users table becomes Active TINYINT(1).
            text = Regex.Replace(text, @"\bbit\b", "TINYINT(1)", o);
            text = Regex.Replace(text, @"\bdatetime\b", "DATETIME(3)", o);
            // the object model's stored flags (ObjectFlags) reach past 16 bits, e.g. ToUpdate that the imports set
            text = Regex.Replace(text, @"\bObjectFlags\s+SMALLINT\b", "ObjectFlags INT", o);
            // Example: Id int CONSTRAINT ID_Objects PRIMARY KEY becomes Id int PRIMARY KEY, so the
            // key is declared inline without a name.
            text = Regex.Replace(text, @"CONSTRAINT\s+\w+\s+PRIMARY\s+KEY", "PRIMARY KEY", o);
            // Example: ALTER TABLE Properties ALTER COLUMN ParentType nvarchar(50) NULL becomes
            // ALTER TABLE Properties MODIFY COLUMN ParentType nvarchar(50) NULL.
            text = Regex.Replace(text, @"\bALTER\s+COLUMN\b", "MODIFY COLUMN", o);
            // Removes a comma that comes just before the closing parenthesis at the end of the
            // statement. For example, the barcode table's ObjectId CHAR(36) ,) becomes ObjectId
            // CHAR(36) ). This pattern runs without IgnoreCase because it contains no letters.
            text = Regex.Replace(text, @",\s*\)\s*$", ")");
            return text;
        }

        /// <summary>
        /// Every call fetches a fresh schema and also appends it to the cache list.
        /// </summary>
        private DataTable GetSchema(DbConnection con, string name)
        {
            // DbConnection.GetSchema takes a collection name such as Tables, Columns or Indexes
            // and requires an open connection.
            DataTable schema = con.GetSchema(name);
            DBSchema sch = new DBSchema { Schema = schema, Connection = con, Name = name };
            schemas.Add(sch);
            return sch.Schema;
        }

        /// <summary>
        /// On Access a constraint is looked up in the index schema by its name. The fieldName
        /// argument is the constraint name, not a column.
        /// </summary>
        internal bool ForeignKeyExist(DbConnection connection, string tableName, string fieldName)
        {
            if (LConnector.DataBaseType == DBType.Access)
            {
                DataTable schema = GetSchema(connection, "Indexes");
                DataRow[] rows = schema.Select(string.Format("TABLE_NAME = '{0}'", tableName));
                // Only the row that matches both the table and the constraint name decides the
                // result.
                DataRow[] rowst = schema.Select(string.Format("TABLE_NAME = '{0}' AND INDEX_NAME = '{1}'", tableName, fieldName));
                return rowst.Length > 0;
            }
            else if (LConnector.DataBaseType == DBType.SQLServer)
            {
                using (DbCommand com = LConnector.LC.CreateCommand())
                {
                    com.CommandType = CommandType.Text;
                    // TABLE_CONSTRAINTS lists every constraint type, so a primary key or unique
                    // constraint with this name also counts as present.
                    string script = string.Format("SELECT 1 FROM Information_Schema.TABLE_CONSTRAINTS WHERE TABLE_NAME = @tableName " +
                            " AND  CONSTRAINT_NAME = @fieldName");
                    com.Parameters.Add(LocalConnectorHelper.CreateParam(DbType.AnsiStringFixedLength, "tableName", tableName));
                    com.Parameters.Add(LocalConnectorHelper.CreateParam(DbType.AnsiStringFixedLength, "fieldName", fieldName));
                    com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                    com.Connection = connection;
                    object o = com.ExecuteScalar();
                    return o != null;
                }
            }
            else if (LConnector.DataBaseType == DBType.Firebird)
            {
                using (DbCommand com = LConnector.LC.CreateCommand())
                {
                    com.CommandType = CommandType.Text;
                    string script = string.Format("SELECT 1 FROM Information_Schema.Referential_Constarints WHERE CONSTRAINT_TABLE_NAME = @tableName " +
                            " AND  CONSTRAINT_NAME = @fieldName");
                    com.Parameters.Add(LocalConnectorHelper.CreateParam(DbType.AnsiStringFixedLength, "tableName", tableName));
                    com.Parameters.Add(LocalConnectorHelper.CreateParam(DbType.AnsiStringFixedLength, "fieldName", fieldName));
                    com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                    com.Connection = connection;
                    object o = com.ExecuteScalar();
                    return o != null;
                }
            }
            else if (LConnector.DataBaseType == DBType.MySql)
            {
                // On MariaDB the search covers the current database only and takes the table and
                // constraint names as a name, value parameter list.
                return MySqlSchemaExists(connection, "SELECT 1 FROM information_schema.TABLE_CONSTRAINTS WHERE CONSTRAINT_SCHEMA = DATABASE() AND TABLE_NAME = @tableName AND CONSTRAINT_NAME = @fieldName", "tableName", tableName, "fieldName", fieldName);
            }
            return false;
        }

        /// <summary>
        /// Reports whether a column exists. Access checks a fresh Columns snapshot and the server
        /// engines run one query per call. Any other engine reports false, so UpdateTableColumns
        /// then tries to add the column.
        /// </summary>
        internal bool FieldExist(DbConnection connection, string tableName, string fieldName)
        {
            if (LConnector.DataBaseType == DBType.Access)
            {
                DataTable schema = GetSchema(connection, "Columns");
                // On Access both names are matched inside a DataTable.Select expression, while the
                // server branches pass them as parameters.
                DataRow[] rows = schema.Select(string.Format("COLUMN_NAME = '{0}' AND TABLE_NAME = '{1}'", fieldName, tableName));
                return rows.Length > 0;
            }
            else if (LConnector.DataBaseType == DBType.Firebird)
            {
                using (DbCommand com = LConnector.LC.CreateCommand())
                {
                    com.CommandType = CommandType.Text;
                    string script = string.Format("SELECT 1 FROM Information_Schema.Columns WHERE TABLE_NAME = @tableName " +
                            " AND  COLUMN_NAME = @fieldName");
                    com.Parameters.Add(LocalConnectorHelper.CreateParam(DbType.AnsiStringFixedLength, "tableName", tableName));
                    com.Parameters.Add(LocalConnectorHelper.CreateParam(DbType.AnsiStringFixedLength, "fieldName", fieldName));
                    com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                    com.Connection = connection;
                    object o = com.ExecuteScalar();
                    return o != null;
                }
            }
            else if (LConnector.DataBaseType == DBType.SQLServer)
            {
                using (DbCommand com = LConnector.LC.CreateCommand())
                {
                    com.CommandType = CommandType.Text;
                    string script = string.Format("SELECT 1 FROM Information_Schema.Columns WHERE TABLE_NAME = @tableName " +
                            " AND  COLUMN_NAME = @fieldName");
                    com.Parameters.Add(LocalConnectorHelper.CreateParam(DbType.AnsiStringFixedLength, "tableName", tableName));
                    com.Parameters.Add(LocalConnectorHelper.CreateParam(DbType.AnsiStringFixedLength, "fieldName", fieldName));
                    com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                    com.Connection = connection;
                    object o = com.ExecuteScalar();
                    return o != null;
                }
            }
            else if (LConnector.DataBaseType == DBType.MySql)
            {
                return MySqlSchemaExists(connection, "SELECT 1 FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @tableName AND COLUMN_NAME = @fieldName", "tableName", tableName, "fieldName", fieldName);
            }
            return false;
        }

        /// <summary>
        /// Reads the whole column list and matches the name by exact case.
        /// </summary>
        private bool ColumnExist(DbConnection connection, string tableName, string columnName)
        {
            List<string> columns = TableFields(connection, tableName);
            // List<string>.Contains compares with ordinal equality, so ObjectID and ObjectId count
            // as different names.
            return columns.Contains(columnName);
        }

        /// <summary>
        /// Returns the column names of a table. With a missing table, or an engine not handled
        /// here, the list is empty.
        /// </summary>
        private List<string> TableFields(DbConnection connection, string tableName)
        {
            List<string> columns = new List<string>();
            if (LConnector.DataBaseType == DBType.Access)
            {
                DataTable schema = GetSchema(connection, "Columns");
                DataRow[] rows = schema.Select(string.Format("TABLE_NAME = '{0}'", tableName));
                // The Access branch adds one entry for each row of the Columns snapshot that
                // belongs to the table.
                if (rows != null)
                {
                    foreach (DataRow r in rows)
                    {
                        columns.Add(Convert.ToString(r["COLUMN_NAME"]));
                    }
                }
            }
            // The engine checks are separate if statements rather than else-if, but DataBaseType
            // matches only one of them, so at most one branch adds names.
            if (LConnector.DataBaseType == DBType.SQLServer)
            {
                using (DbCommand com = LConnector.LC.CreateCommand())
                {
                    com.CommandType = CommandType.Text;
                    string script = string.Format("SELECT COLUMN_NAME FROM Information_Schema.Columns WHERE TABLE_NAME = @tableName");
                    com.Parameters.Add(LocalConnectorHelper.CreateParam(DbType.AnsiStringFixedLength, "tableName", tableName));
                    com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                    com.Connection = connection;
                    DbDataReader da = com.ExecuteReader1();
                    while (da.Read())
                    {
                        // Empty names are skipped, and the reader is closed explicitly before the
                        // using block disposes the command.
                        string s = Convert.ToString(da[0]);
                        if (s != null && s != string.Empty)
                            columns.Add(s);
                    }
                    da.Close();
                }
            }
            if (LConnector.DataBaseType == DBType.Firebird)
            {
                using (DbCommand com = LConnector.LC.CreateCommand())
                {
                    com.CommandType = CommandType.Text;
                    string script = string.Format("SELECT COLUMN_NAME FROM Information_Schema.Columns WHERE TABLE_NAME = @tableName");
                    com.Parameters.Add(LocalConnectorHelper.CreateParam(DbType.AnsiStringFixedLength, "tableName", tableName));
                    com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                    com.Connection = connection;
                    DbDataReader da = com.ExecuteReader1();
                    while (da.Read())
                    {
                        string s = Convert.ToString(da[0]);
                        if (s != null && s != string.Empty)
                            columns.Add(s);

                    }
                    da.Close();
                }
            }
            if (LConnector.DataBaseType == DBType.MySql)
            {
                using (DbCommand com = LConnector.LC.CreateCommand())
                {
                    com.CommandType = CommandType.Text;
                    // MariaDB returns the columns in ORDINAL_POSITION order; the other engines
                    // return them in whatever order their query produces.
                    string script = "SELECT COLUMN_NAME FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @tableName ORDER BY ORDINAL_POSITION";
                    com.Parameters.Add(LocalConnectorHelper.CreateParam(DbType.AnsiStringFixedLength, "tableName", tableName));
                    com.CommandText = LConnector.LC.SetCommandText(script);
                    com.Connection = connection;
                    DbDataReader da = com.ExecuteReader1();
                    while (da.Read())
                    {
                        string s = Convert.ToString(da[0]);
                        if (s != null && s != string.Empty)
                            columns.Add(s);
                    }
                    da.Close();
                }
            }
            return columns;
        }

        /// <summary>
        /// Reports whether an index with this name exists on the table. On SQL Server the name
        /// passed in must already carry the table prefix that CreateIndex and DropIndex add.
        /// </summary>
        internal bool IndexExist(DbConnection connection, string tableName, string indexName)
        {
            if (LConnector.DataBaseType == DBType.Access)
            {
                DataTable schema = GetSchema(connection, "Indexes");
                List<string> columns = new List<string>();
                // On Access the index name and table name are both matched inside the Indexes
                // snapshot.
                DataRow[] rows = schema.Select(string.Format("TABLE_NAME = '{0}' AND INDEX_NAME = '{1}'", tableName, indexName));
                return rows.Length > 0;
            }
            else if (LConnector.DataBaseType == DBType.SQLServer)
            {
                using (DbCommand com = LConnector.LC.CreateCommand())
                {
                    com.CommandType = CommandType.Text;
                    // sys.indexes is filtered by OBJECT_ID of the table name. For an unknown table
                    // OBJECT_ID gives NULL, so no row matches and the result is false.
                    string script = string.Format("SELECT 1 FROM sys.indexes " +
                        " WHERE name = @fieldName" +
                        " AND object_id = OBJECT_ID(@tableName)");
                    com.Parameters.Add(LocalConnectorHelper.CreateParam(DbType.AnsiStringFixedLength, "tableName", tableName));
                    com.Parameters.Add(LocalConnectorHelper.CreateParam(DbType.AnsiStringFixedLength, "fieldName", indexName));
                    com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                    com.Connection = connection;
                    object o = com.ExecuteScalar();
                    return o != null;
                }
            }
            else if (LConnector.DataBaseType == DBType.Firebird)
            {
                using (DbCommand com = LConnector.LC.CreateCommand())
                {
                    com.CommandType = CommandType.Text;
                    string script = string.Format("SELECT 1 FROM Information_Schema.Indexes WHERE TABLE_NAME = @tableName" +
                            " AND  INDEX_NAME = @indexName");
                    com.Parameters.Add(LocalConnectorHelper.CreateParam(DbType.AnsiStringFixedLength, "tableName", tableName));
                    com.Parameters.Add(LocalConnectorHelper.CreateParam(DbType.AnsiStringFixedLength, "indexName", indexName));
                    com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                    com.Connection = connection;
                    object o = com.ExecuteScalar();
                    return o != null;
                }
            }
            else if (LConnector.DataBaseType == DBType.MySql)
            {
                // MariaDB stores one STATISTICS row per indexed column; a single matching row is
                // enough for ExecuteScalar to return a value.
                return MySqlSchemaExists(connection, "SELECT 1 FROM information_schema.STATISTICS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @tableName AND INDEX_NAME = @indexName", "tableName", tableName, "indexName", indexName);
            }
            return false;
        }

        /// <summary>
        /// Creates the barcode table, or only makes sure its ObjectId index exists when the table
        /// is already there. Code is the primary key.
        /// </summary>
        private void CreateBarcodeTable(DbConnection connection)
        {
            string tableName = "Alneza_BarCodes";
            if (TableExist(connection, tableName))
            {
                // An existing table only gets its ObjectId index checked; its columns are not
                // compared with the script below.
                CreateIndex(connection, tableName, "ObjectIdIndex", "ObjectId");
            }
            else
            {
                using (DbCommand com = LConnector.LC.CreateCommand())
                {
                    com.Connection = connection;
                    string script = null;
                    if (DatabaseHelper.DBType == DBType.Access)
                    {
                        // Access sizes Code as TEXT(50) while the server engines use nvarchar(30),
                        // so the maximum code length depends on the engine.
                        script = string.Format("CREATE TABLE {0} (" +
                               "    Code TEXT(50)  CONSTRAINT Code PRIMARY KEY," +
                               "    ChapterId GUID," +
                               "    ChildChapterId GUID," +
                               "    ObjectId GUID)",
                         tableName);
                    }
                    if (DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.MySql)
                    {
                        // The key is named ID_ followed by the table name, here
                        // ID_Alneza_BarCodes. On MariaDB MySqlDialect drops the name and the comma
                        // before the closing parenthesis.
                        script = string.Format("CREATE TABLE {0} (" +
                               "    Code nvarchar(30)  CONSTRAINT {1} PRIMARY KEY," +
                               "    ChapterId uniqueidentifier ," +
                               "    ChildChapterId uniqueidentifier ," +
                               "    ObjectId uniqueidentifier ,)",
                         tableName, "ID_" + tableName);
                    }
                    com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                    com.ExecuteNonQuery1();
                }
            }
        }

        /// <summary>
        /// Creates an objects-shaped table with every system column, or adds and drops system
        /// columns on a table that already exists. The same layout serves both the shared Objects
        /// table and custom chapter tables.
        /// </summary>
        private void CreateObjectsTable(string tableName, ICustomTableChapter chapter, DbConnection connection)
        {
            bool exist = TableExist(connection, tableName);
            // The existence result is logged before the branch, so the update log shows which
            // tables were created and which were only updated.
            LogManager.Add("CreateObectsTable exists "+tableName + "  " + exist.ToString());
            if (exist)
            {
                // For an existing table, the chapter's load fields decide which optional system
                // columns are added or dropped.
                UpdateSystemObjectColumns(tableName, chapter, connection);
            }
            else
            {
                DbCommand com = LConnector.LC.CreateCommand();
                com.Connection = connection;
                string script = null;
                if (DatabaseHelper.DBType == DBType.Access)
                {
                    // The Access script uses GUID, OLEOBJECT and LONGBINARY where the server
                    // script uses uniqueidentifier and image. The column names and their order are
                    // the same in both.
                    script = string.Format("CREATE TABLE {0} (" +
                        "    Id INTEGER  CONSTRAINT {1} PRIMARY KEY," +
                        "    MainProductId GUID," +
                        "    ObjectId GUID," +
                        "    ProductId GUID," +
                        "    VersionId GUID," +
                        "    TypeId SMALLINT," +
                        "    ObjectData OLEOBJECT," +
                        "    ParentObjId INTEGER," +
                        "    ChapterId GUID," +
                        "    ParentId GUID," +
                        "    ObjectFlags SMALLINT," +
                        "    PartId INTEGER," +
                        "    OwnerId INTEGER," +
                        "    UserId INTEGER," +
                        "    CreationTime DATETIME," +
                        "    ChangedTime DATETIME," +
                        "    PrevId GUID," +
                        "    NextId GUID," +
                        "    Version INTEGER," +
                        "    Permission LONGBINARY," +
                        "    Deleted1 INTEGER," +
                        "    ReplacedId GUID," +
                        "    ParentLinkId INTEGER," +
                        "    DocumentID GUID," +
                        "    DocumentType GUID)",
                  tableName, "ID_" + tableName);
                }
                if (DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.MySql)
                {
                    // Both scripts name the primary key ID_ followed by the table name, for
                    // example ID_Objects. CreateForeignKey1 looks up this name before adding any
                    // key that references an Id column.
                    script = string.Format("CREATE TABLE {0} (" +
                        "    Id int  CONSTRAINT {1} PRIMARY KEY," +
                        "    MainProductId uniqueidentifier ," +
                        "    ObjectId uniqueidentifier ," +
                        "    ProductId uniqueidentifier ," +
                        "    VersionId uniqueidentifier ," +
                        "    TypeId SMALLINT," +
                        "    ObjectData image," +
                        "    ParentObjId int," +
                        "    ChapterId uniqueidentifier ," +
                        "    ParentId uniqueidentifier ," +
                        "    ObjectFlags SMALLINT," +
                        "    PartId int," +
                        "    OwnerId int," +
                        "    UserId int," +
                        "    CreationTime DATETIME," +
                        "    ChangedTime DATETIME," +
                        "    PrevId uniqueidentifier ," +
                        "    NextId uniqueidentifier ," +
                        "    Version int," +
                        "    Permission image," +
                        "    Deleted1 int," +
                        "    ReplacedId uniqueidentifier ," +
                        "    ParentLinkId int," +
                        "    DocumentID uniqueidentifier ," +
                        "    DocumentType uniqueidentifier )",
                  tableName, "ID_" + tableName);
                }
                com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                com.ExecuteNonQuery1();
                // Indexes are built only for a table created here. For an existing table they are
                // built by the column update.
                CreateObjectsIndexes(connection, tableName, chapter as BaseChapter);
            }
        }

        /// <summary>
        /// A custom chapter table is built with the same layout as the shared Objects table, with
        /// the chapter deciding its indexes and optional columns.
        /// </summary>
        internal void CreateCustomPropertyTable(string tableName, DbConnection connection, ICustomTableChapter chapter)
        {
            CreateObjectsTable(tableName, chapter, connection);
        }

        /// <summary>
        /// Creates a links-shaped table, or adjusts the system columns of one that already exists.
        /// lt is null for the shared Links table and decides which indexes are built.
        /// </summary>
        private void CreateLinkTable(string tableName, LinkTemplate lt, DbConnection connection)
        {
            if (TableExist(connection, tableName))
            {
                UpdateSystemLinkColumns(tableName, lt, connection);
            }
            else
            {
                DbCommand com = LConnector.LC.CreateCommand();
                com.Connection = connection;
                string script = null;
                if (DatabaseHelper.DBType == DBType.Access)
                {
                    // On Access the key constraint is named Id; the server scripts name it ID_
                    // followed by the table name.
                    script = string.Format("CREATE TABLE {0} (" +
                        "    Id INTEGER  CONSTRAINT Id PRIMARY KEY," +
                        "    ObjectId GUID," +
                        "    TypeId SMALLINT," +
                        "    ReplacedId GUID," +
                        "    SubstituteId GUID," +
                        "    ParentObjId INTEGER," +
                        "    ParentChapterId GUID," +
                        "    ChildObjId GUID," +
                        "    ChildChapterId GUID," +
                        "    ObjectData OLEOBJECT," +
                        "    ObjectFlags SMALLINT," +
                        "    PartId INTEGER," +
                        "    CreationTime DATETIME," +
                        "    DocumentID GUID," +
                        "    DocumentType GUID," +
                        "    UserId INTEGER)",
                  tableName);
                }
                if (DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.MySql)
                {
                    script = string.Format("CREATE TABLE {0} (" +
                        "    Id int  CONSTRAINT {1} PRIMARY KEY," +
                        "    ObjectId uniqueidentifier," +
                        "    TypeId SMALLINT," +
                        "    ReplacedId uniqueidentifier," +
                        "    SubstituteId uniqueidentifier," +
                        "    ParentObjId int," +
                        "    ParentChapterId uniqueidentifier," +
                        "    ChildObjId uniqueidentifier," +
                        "    ChildChapterId uniqueidentifier," +
                        "    ObjectData image," +
                        "    ObjectFlags SMALLINT," +
                        "    PartId int," +
                        "    CreationTime DATETIME," +
                        "    DocumentID uniqueidentifier," +
                        "    DocumentType uniqueidentifier," +
                        "    UserId int)",
                  tableName, "ID_" + tableName);
                }
                com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                com.ExecuteNonQuery1();
                // Indexes are built here only for a table created by this call. An existing table
                // gets them from UpdateMainTables or, for custom link tables, from
                // UpdateTableColumns.
                CreateLinksIndexes(connection, lt, tableName);
            }
        }

        /// <summary>
        /// Creates the Parts table only when it is missing; an existing table is never altered. The
        /// table has no primary key or index.
        /// </summary>
        private void CreatePartTable(DbConnection connection)
        {
            if (TableExist(connection, "Parts")) return;

            DbCommand com = LConnector.LC.CreateCommand();
            com.Connection = connection;
            string script = null;
            if (DatabaseHelper.DBType == DBType.Access)
            {
                script = string.Format("CREATE TABLE {0} (" +
                        "    Id INTEGER," +
                        "    Object OLEOBJECT," +
                        "    Config OLEOBJECT," +
                        "    OwnerId INTEGER," +
                        "    UserId INTEGER)",
                 "Parts");
            }
            if (DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.MySql)
            {
                script = string.Format("CREATE TABLE {0} (" +
                        "    Id int," +
                        "    Object image," +
                        "    Config image," +
                        "    OwnerId int," +
                        "    UserId int)",
                 "Parts");
            }
            com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
            com.ExecuteNonQuery1();
        }

        /// <summary>
        /// Widens ParentType and changes PropDoubleValue to numeric(20, 10) on server engines. It
        /// runs on every update and leaves Access unchanged.
        /// </summary>
        private void UpdatePropertiesTable(DbConnection connection)
        {
            DbCommand com = LConnector.LC.CreateCommand();
            com.Connection = connection;
            string script = null;
            if (DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.MySql)
            {
                // This ALTER runs on every update, even when the column already has this type. On
                // MariaDB it is rewritten to MODIFY COLUMN.
                script = "ALTER TABLE Properties ALTER COLUMN ParentType nvarchar(50) NULL";
                com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                com.ExecuteNonQuery1();
            }
            // A second command is created for the second ALTER rather than reusing the first.
            com = LConnector.LC.CreateCommand();
            com.Connection = connection;
            script = null;
            if (DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.MySql)
            {
                script = "ALTER TABLE Properties ALTER COLUMN PropDoubleValue  numeric(20, 10) NULL";
                com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                com.ExecuteNonQuery1();
            }
        }

        /// <summary>
        /// The WPos table is created only on SQL Server. On the other engines the script stays
        /// null.
        /// </summary>
        private void CreateWorkerPosTable(DbConnection connection)
        {
            if (TableExist(connection, "WPos"))
            {
            }
            else
            {
                DbCommand com = LConnector.LC.CreateCommand();
                com.Connection = connection;
                string script = null;
                if (DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql)
                {
                    // The Id column is a uniqueidentifier with a key named Id_Key, and the
                    // coordinates are NUMERIC(20, 5). On MariaDB the key name is dropped and Id
                    // becomes CHAR(36).
                    script = string.Format(@"CREATE TABLE {0} (
    Id uniqueidentifier CONSTRAINT Id_Key PRIMARY KEY,
    WorkerId nvarchar(255),
    BeaconId nvarchar(255),
    Date DATETIME,
    X NUMERIC(20, 5),
    Y NUMERIC(20, 5),
    Z NUMERIC(20, 5),
    Updated int)", "WPos");
                }
                com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                com.ExecuteNonQuery1();
                // The index and its column are both named Updated; on SQL Server the index becomes
                // WPos_Updated.
                CreateIndex(connection, "WPos", "Updated", "Updated");
            }
        }

        /// <summary>
        /// Creates Properties with indexes on ParentObjId and PropName, or, when the table exists,
        /// runs the column changes in UpdatePropertiesTable.
        /// </summary>
        private void CreatePropertiesTable(DbConnection connection)
        {
            if (TableExist(connection, "Properties"))
            {
                UpdatePropertiesTable(connection);
            }
            else
            {
                DbCommand com = LConnector.LC.CreateCommand();
                com.Connection = connection;
                string script = null;
                if (DatabaseHelper.DBType == DBType.Access)
                {
                    // On Access PropDoubleValue stays INTEGER for good, because
                    // UpdatePropertiesTable makes no change on Access.
                    script = string.Format(@"
CREATE TABLE [Properties] (
    Id GUID CONSTRAINT Id PRIMARY KEY,
    ParentObjId INTEGER,
    ParentType  TEXT(30),
    TypeId SMALLINT,
    PropName TEXT(255),
    PropValue OLEOBJECT,
    PropStringValue TEXT(255),
    PropDoubleValue INTEGER,
    PropLinkValue GUID,
    ObjectFlags SMALLINT,
    PropDateValue DATETIME)", "Properties");
                }
                if (DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.MySql)
                {
                    // A new server table starts with ParentType nvarchar(30) and PropDoubleValue
                    // int. The next update widens them to nvarchar(50) and numeric(20, 10).
                    script = string.Format(@"
CREATE TABLE {0} (
    Id uniqueidentifier CONSTRAINT Id PRIMARY KEY,
    ParentObjId int,
    ParentType  nvarchar(30),
    TypeId SMALLINT,
    PropName nvarchar(255),
    PropValue image,
    PropStringValue nvarchar(255),
    PropDoubleValue int,
    PropLinkValue uniqueidentifier,
    ObjectFlags SMALLINT,
    PropDateValue DATETIME)", "Properties");
                }
                com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                com.ExecuteNonQuery1();
                // On SQL Server these two indexes are named Properties_ParentObjId and
                // Properties_PropName.
                CreateIndex(connection, "Properties", "ParentObjId", "ParentObjId");
                CreateIndex(connection, "Properties", "PropName", "PropName");
            }
        }

        /// <summary>
        /// Creates UserProps only when it is missing. Its one index is composite, UserId first and
        /// then PropKey, and is named PropKey.
        /// </summary>
        private void CreateUserPropsTable(DbConnection connection)
        {
            if (TableExist(connection, "UserProps")) return;
            DbCommand com = LConnector.LC.CreateCommand();
            com.Connection = connection;
            string script = null;
            if (DatabaseHelper.DBType == DBType.Access)
            {
                script = string.Format(@"
CREATE TABLE [UserProps] (
    UserId INTEGER,
    PropKey TEXT(255),
    PropValue  OLEOBJECT)", "UserProps");
            }
            if (DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.MySql)
            {
                script = string.Format(@"
CREATE TABLE {0} (
    UserId int,
    PropKey nvarchar(255),
    PropValue  image)", "UserProps");
            }
            com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
            com.ExecuteNonQuery1();
            CreateIndex(connection, "UserProps", "PropKey", "UserId, PropKey");
        }

        /// <summary>
        /// On an existing history table OldValue and NewValue are widened to unlimited text. A new
        /// table starts at 255 characters and is widened on the next run.
        /// </summary>
        private void CreateHistoryTable(DbConnection connection)
        {
            if (TableExist(connection, "ObjectsHistory"))
            {
                DbCommand com = LConnector.LC.CreateCommand();
                com.Connection = connection;
                string script = null;
                if (DatabaseHelper.DBType == DBType.Access)
                {
                    // Both ALTER statements run on every update. On MariaDB nvarchar(max) becomes
                    // LONGTEXT and ALTER COLUMN becomes MODIFY COLUMN.
                    script = "ALTER TABLE ObjectsHistory  ALTER COLUMN OldValue LONGTEXT";
                }
                if (DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.MySql)
                {
                    script = "ALTER TABLE ObjectsHistory  ALTER COLUMN OldValue nvarchar(max)";
                }
                com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                com.ExecuteNonQuery1();

                com = LConnector.LC.CreateCommand();
                com.Connection = connection;
                script = null;
                if (DatabaseHelper.DBType == DBType.Access)
                {
                    script = "ALTER TABLE ObjectsHistory  ALTER COLUMN NewValue LONGTEXT";
                }
                if (DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.MySql)
                {
                    script = "ALTER TABLE ObjectsHistory  ALTER COLUMN NewValue nvarchar(max)";
                }
                com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                com.ExecuteNonQuery1();
            }
            else
            {
                DbCommand com = LConnector.LC.CreateCommand();
                com.Connection = connection;
                string script = null;
                if (DatabaseHelper.DBType == DBType.Access)
                {
                    script = string.Format(@"
CREATE TABLE [ObjectsHistory] (
    ObjectId GUID,
    UserId INTEGER,
    ChangeDate  DATETIME,
    ChangeType  TEXT(255),
    ChangeText  TEXT(255),
    OldValue  TEXT(255),
    NewValue  TEXT(255))", "ObjectsHistory");
                }
                if (DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.MySql)
                {
                    script = string.Format(@"
CREATE TABLE {0} (
    ObjectId uniqueidentifier,
    UserId int,
    ChangeDate  DATETIME,
    ChangeType  nvarchar(255),
    ChangeText  nvarchar(255),
    OldValue  nvarchar(255),
    NewValue  nvarchar(255))", "ObjectsHistory");
                }
                com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                com.ExecuteNonQuery1();
                // ObjectsHistory gets a single index on ObjectId, named ObjectsHistoryKey, or
                // ObjectsHistory_ObjectsHistoryKey on SQL Server.
                CreateIndex(connection, "ObjectsHistory", "ObjectsHistoryKey", "ObjectId");
            }
        }

        /// <summary>
        /// Inserts user 1 as Admin with group -1, after making sure the Users table exists.
        /// </summary>
        internal void CreateSystemUser(DbConnection connection)
        {
            // The Users table is created first, so the insert never targets a missing table.
            CreateUsersTable(connection);

            DbCommand com = LConnector.LC.CreateCommand();
            com.Connection = connection;
            // The row has Id 1, GroupId -1 and Caption Admin; no Password value is written.
            string script = string.Format("INSERT INTO Users (`Id`, `GroupId`, `Active`, `Caption`) VALUES (1, -1, {0}, 'Admin')",
                LocalConnectorHelper.CreateParam(DbType.Boolean, false));
            com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
            com.ExecuteNonQuery1();
        }

        /// <summary>
        /// Creates Users only when it is missing and with no primary key. Active is bit on the
        /// servers, which MariaDB receives as TINYINT(1).
        /// </summary>
        private void CreateUsersTable(DbConnection connection)
        {
            if (TableExist(connection, "Users")) return;
            DbCommand com = LConnector.LC.CreateCommand();
            com.Connection = connection;
            string script = null;
            if (DatabaseHelper.DBType == DBType.Access)
            {
                script = string.Format(@"
CREATE TABLE [Users] (
    Id INTEGER,
    Object OLEOBJECT,
    Properties OLEOBJECT,
    Active BOOLEAN,
    GroupId INTEGER,
    Password TEXT(255),
    Caption TEXT(255),
    Permission  OLEOBJECT)", "Users");
            }
            if (DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.MySql)
            {
                script = string.Format(@"
CREATE TABLE {0} (
    Id int,
    Object image,
    Properties image,
    Active bit,
    GroupId int,
    Password nvarchar(255),
    Caption nvarchar(255),
    Permission  image)", "Users");
            }
            com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
            com.ExecuteNonQuery1();
        }

        /// <summary>
        /// A custom link table is built with the same layout as the shared Links table, with the
        /// link template deciding its indexes.
        /// </summary>
        internal void CreateCustomPropertyTable1(string tableName, DbConnection connection, LinkTemplate lt)
        {
            CreateLinkTable(tableName, lt, connection);
        }

        /// <summary>
        /// Creates the table behind a chapter or link. Custom chapters and custom links get the
        /// full system layout. Any other table gets only a ParentObjId primary key, and its
        /// property columns are added later. KoefChapter gets no table.
        /// </summary>
        internal void CreatePropertyTable(string tableName, DbConnection connection, ICustomTableChapter chapter, LinkTemplate lt)
        {
            if (chapter != null && chapter is KoefChapter) return;
            LogManager.Add("CreatePropertyTable " + tableName);
            // A custom chapter is checked first, so when both chapter and lt are passed, only the
            // chapter decides the layout.
            if (chapter != null && chapter.IsCustom)
            {
                CreateCustomPropertyTable(tableName, connection, chapter);
            }
            else if (lt != null && lt.IsCustomTable())
            {
                CreateCustomPropertyTable1(tableName, connection, lt);
            }
            else
            {
                DbCommand com = LConnector.LC.CreateCommand();
                com.Connection = connection;
                string script = null;
                if (DatabaseHelper.DBType == DBType.Access)
                {
                    // On Access the key is named ParentObjId, the name that
                    // UpdateSystemObjectColumns and UpdateSystemLinkColumns drop when they turn
                    // this table into a custom one.
                    script = "CREATE TABLE " + tableName + " (ParentObjId INTEGER CONSTRAINT ParentObjId PRIMARY KEY)";
                }
                if (DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql)
                {
                    // The key is named Key plus the table name, so the custom upgrade can drop it
                    // again by that name.
                    script = "CREATE TABLE " + tableName + " (ParentObjId INTEGER CONSTRAINT Key" + tableName + " PRIMARY KEY)";
                }
                if (DatabaseHelper.DBType == DBType.Firebird)
                {
                    // Firebird uses the same Key plus table name constraint as SQL Server and
                    // MariaDB.
                    script = "CREATE TABLE " + tableName + " (ParentObjId INTEGER CONSTRAINT Key" + tableName + " PRIMARY KEY)";
                }
                com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                com.ExecuteNonQuery1();
            }
        }

        /// <summary>
        /// Brings one data table in line with its property templates. If the table is missing it is
        /// created. When MoveData is set, or dropTable is passed, and the presence of an ObjectId
        /// column disagrees with the wanted custom layout, the rows are loaded, the table is
        /// dropped and recreated, and the rows are saved back. Any exception is caught at the
        /// bottom and shown as an error with the table name, so one failing table does not stop the
        /// outer loop over chapters.
        /// </summary>
        private void UpdateConfiguration(string tableName, PropertyTemplateList props, DbConnection connection, ICustomTableChapter chapter, LinkTemplate lt, bool dropTable)
        {
            try
            {
                bool oldOptions = false;
                // oldData stays null unless a move actually loads rows. Whether it is null later
                // decides whether rows, links and properties are written back and whether linked
                // tables are forced into a rebuild.
                DBObjectList oldData = null;
                // These lists start empty, so the write-back loops below can run even when nothing
                // was collected.
                LinkList oldLinks = new LinkList();
                BasePropertyList oldProperties = new BasePropertyList();
                bool exist = TableExist(connection, tableName);
                // The progress message shows the table name through the logging delegate, as a
                // status message.
                VelraTro.LogToDelegate("Обновляем таблицу " + tableName, global::Service.MessageType.StatusMessage1);
                LogManager.Add("UpdateConfiguration exists " + tableName + "  " + exist.ToString());
                if (!TableExist(connection, tableName))
                {
                    CreatePropertyTable(tableName, connection, chapter, lt);
                }
                else
                {
                    // An ObjectId column marks the custom layout; a plain table holds only
                    // ParentObjId and property columns.
                    bool objectIdColumn = FieldExist(connection, tableName, "ObjectId");
                    bool custom = false;
                    if (chapter != null && chapter.IsCustom)
                    {
                        custom = true;
                    }

                    if (lt != null && lt.IsCustomTable())
                    {
                        custom = true;
                    }

                    // In move mode, every chapter except KoefChapter and every link template
                    // counts as custom. A plain table without ObjectId then differs from the
                    // wanted layout.
                    if (MoveData)
                    {
                        if (chapter != null && !(chapter is KoefChapter)) custom = true;
                        if (lt != null) custom = true;
                    }
                    // The rebuild runs only when the ObjectId column is missing. If the column is
                    // present but the layout still differs, only the chapter's CustomTable flag is
                    // switched on.
                    if ((objectIdColumn != custom && MoveData) || dropTable)
                    {
                        // This branch is for a table without ObjectId, the only case in which rows
                        // are loaded, the table is dropped and the table is recreated.
                        if (!objectIdColumn)
                        {
                            // The object type read from this connection is passed to the queries
                            // that load the old rows and links.
                            ObjectType ot = (DataSchema.Instance.Connector as LocalConnector).GetObjectType(connection);
                            // Only a chapter table has its rows loaded here. For a link table
                            // oldData stays null, so the write-back after the rebuild is skipped.
                            if (chapter != null)
                            {
                                // The old rows have to be read through the object layer before the
                                // DROP, because the DROP destroys them. Each row is deleted from
                                // the shared tables and then saved again as new once the custom
                                // table exists.
                                oldData = new DBObjectList((Query.Create(string.Format("SELECT * FROM ({0}).{1}", (chapter as ChapterElement).PartId,
                                        (chapter as ChapterElement).Type), ot)).LoadRows());
                                // With zero rows, no links or properties are collected, but
                                // oldData is still not null, so linked tables are still forced
                                // into a rebuild further down.
                                if (oldData.Count > 0)
                                {
                                    // Searchable is switched on before the FindById lookups on
                                    // oldData that follow.
                                    oldData.Searchable = true;
                                    // Properties whose parent is among the moved rows are taken
                                    // out of properties1. A later table therefore never claims the
                                    // same property twice.
                                    if (properties1 != null)
                                    {
                                        foreach (BaseProperty prop in properties1)
                                        {
                                            // Example: a property whose ParentId matches a loaded
                                            // row gets that row as its Parent and goes into
                                            // oldProperties; properties that match no row stay in
                                            // properties1 for later tables.
                                            DBObject ob = oldData.FindById(prop.ParentId);
                                            if (ob != null)
                                            {
                                                prop.Parent = ob;
                                                oldProperties.Add(prop);
                                            }
                                        }
                                        // Removal runs after the scan, because properties1 cannot
                                        // change while it is being enumerated.
                                        foreach (BaseProperty prop in oldProperties)
                                        {
                                            properties1.Remove(prop);
                                        }
                                    }
                                    foreach (LinkTemplate lt1 in (chapter as ChapterElement).ConsistedChapters)
                                    {
                                        if (lt1.ChildChapter != null)
                                        {
                                            // The query path is part id, parent type and child
                                            // type; for example PartId 2, parent type Order and
                                            // child type Line give SELECT * FROM (2).Order.Line.
                                            // Only the links are loaded, without their parent or
                                            // child objects.
                                            Query que = Query.Create(string.Format("SELECT * FROM ({0}).{1}.{2}", (lt1.ParentChapter as ChapterElement).PartId,
                                             (lt1.ParentChapter as ChapterElement).Type, lt1.ChildChapter.Type), ot);
                                            que.LoadParents = false;
                                            que.LoadChilds = false;
                                            LinkList links = que.LoadLinks();
                                            foreach (BaseLink link in links)
                                            {
                                                // A link is kept only when its RowId is one of the
                                                // loaded rows, so links of rows outside this table
                                                // are left alone.
                                                if (oldData.FindById(link.RowId) != null)
                                                    oldLinks.Add(link);
                                            }
                                        }
                                    }
                                }
                            }

                            if (oldData != null)
                            {
                                // moveData is switched on around each delete so that the connector
                                // handles the row as part of a move. Deleted is set back to false
                                // afterwards so that the same object can be saved again as new.
                                foreach (DBObject d in oldData)
                                {
                                    (d.Connector as LocalConnector).moveData = true;
                                    // Only ObjectBase entries are deleted and have Deleted reset;
                                    // any other entry in oldData is skipped.
                                    if (d is ObjectBase)
                                    {
                                        ((d as ObjectBase).Connector as LocalConnector).DeleteObject(d, false, true, false);
                                        (d as ObjectBase).Delete();
                                        d.Deleted = false;
                                    }
                                    (d.Connector as LocalConnector).moveData = false;
                                }
                                // Links go through the same connector delete with moveData on, but
                                // Delete is not called on them.
                                foreach (DBObject l in oldLinks)
                                {
                                    (l.Connector as LocalConnector).moveData = true;
                                    if (l is BaseLink)
                                    {
                                        ((l as BaseLink).Connector as LocalConnector).DeleteObject(l, false, true, false);
                                        l.Deleted = false;
                                    }
                                    (l.Connector as LocalConnector).moveData = false;
                                }
                            }
                            DbCommand com = LConnector.LC.CreateCommand();
                            com.Connection = connection;
                            string script = "";
                            // For a chapter table, by this point the rows exist only in oldData,
                            // oldLinks and oldProperties.
                            script = "DROP TABLE " + tableName;
                            // The CustomTable flags are set before CreatePropertyTable runs. That
                            // way the recreated table gets the custom layout with the full system
                            // columns, not the plain ParentObjId key.
                            if (MoveData)
                            {
                                if (chapter != null)
                                {
                                    oldOptions = chapter.IsCustom;
                                    (chapter as ChapterElement).OptimizationOptions.CustomTable = true;
                                }
                                if (lt != null)
                                {
                                    oldOptions = lt.OptimizationOptions.CustomTable;
                                    lt.OptimizationOptions.CustomTable = true;
                                    lt.OptimizationOptions.CustomTable1 = true;
                                }
                            }
                            if (script != "")
                            {
                                com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                                com.ExecuteNonQuery1();
                                // Schema snapshots cached for this connection are thrown away
                                // after the DROP, so that Access lookups made later do not see the
                                // old table.
                                RemoveSchemas(connection);
                            }
                            // The new table is empty; UpdateTableColumns below adds its property
                            // columns before the rows are written back.
                            CreatePropertyTable(tableName, connection, chapter, lt);
                        }
                        else
                        {
                            // ObjectId is already present, so no rows move and no table is
                            // dropped. A KoefChapter or a link table passes through here
                            // unchanged.
                            if (chapter is ChapterElement && !(chapter is KoefChapter))
                            {
                                (chapter as ChapterElement).OptimizationOptions.CustomTable = true;
                                (chapter as ChapterElement).IsChanged = true;
                                (chapter as ChapterElement).Save();
                            }
                        }
                    }
                }
                // Columns are brought in line after any rebuild, so that the property columns
                // exist before the old rows are written back.
                UpdateTableColumns(tableName, props, connection, chapter, lt);
                // Linked tables are updated after their parent, so the parent table already exists
                // in its new layout when their foreign keys are added to reference it.
                if (MoveData && chapter is ChapterElement)
                {
                    foreach (LinkTemplate consisted in (chapter as ChapterElement).ConsistedChapters)
                    {
                        if (consisted.ChildChapter != null)
                        {
                            // A linked table is forced into a rebuild only when its parent's rows
                            // were actually loaded for a move. Its links then go back into the new
                            // parent table.
                            bool dropTable1 = oldData != null;
                            tableName = DatabaseHelper.GetTableName(consisted);
                            // The recursive call passes chapter as null, so it does not recurse
                            // further. The link table's rows come back through the parent's
                            // oldLinks, not through a load of its own.
                            UpdateConfiguration(tableName, consisted.Properties, connection, null, consisted, dropTable1);
                        }
                    }
                }
                // Write-back runs only when rows were loaded, after the table and its columns
                // exist again and after the linked tables have been rebuilt.
                if (oldData != null)
                {
                    foreach (DBObject d in oldData)
                    {
                        (d.Connector as LocalConnector).moveData = true;
                        if (d is ObjectBase)
                        {
                            ObjectBase o = d as ObjectBase;
                            // Only objects with a non-negative Id are saved again.
                            if (o.Id >= 0)
                            {
                                // IsNew is set before Save so the object is saved as new into the
                                // recreated table.
                                o.IsNew = true;
                                o.Save();
                            }
                        }
                        if (d is BaseLink)
                        {
                            try
                            {
                                BaseLink l = d as BaseLink;
                                // Links are saved only when both ends are loaded, and a failure is
                                // logged rather than thrown. One broken link therefore does not
                                // abort the whole move.
                                if (l.Row != null && l.ChildRow != null)
                                {
                                    l.IsNew = true;
                                    (l.Connector as LocalConnector).SaveLink(l, false, true, connection);
                                }
                            }
                            catch (Exception ex)
                            {
                                LogManager.Add("MoveDataException " + ex.Message);
                            }
                        }
                        (d.Connector as LocalConnector).moveData = false;
                    }
                    // Properties are saved with moveData turned off, unlike objects and links.
                    foreach (BaseProperty p in oldProperties)
                    {
                        (p.Parent.Connector as LocalConnector).moveData = false;
                        (p.Parent.Connector as LocalConnector).SaveProperty(p, false, connection);
                        (p.Parent.Connector as LocalConnector).moveData = false;
                    }
                    // Links collected from the child tables are saved last, after their parent
                    // rows exist again. A failure is logged and the loop continues.
                    foreach (DBObject d in oldLinks)
                    {
                        (d.Connector as LocalConnector).moveData = true;
                        if (d is BaseLink)
                        {
                            try
                            {
                                BaseLink l = d as BaseLink;
                                l.IsNew = true;
                                (l.Connector as LocalConnector).SaveLink(l, false, true, connection);
                            }
                            catch (Exception ex)
                            {
                                LogManager.Add("MoveDataException " + ex.Message);
                            }
                        }
                        (d.Connector as LocalConnector).moveData = false;
                    }
                }
                // A full collection is forced after a move to release the object graph of the
                // copied rows before the next table is processed.
                if (MoveData && oldData != null)
                {
                    System.GC.Collect();
                    System.GC.WaitForPendingFinalizers();
                    System.GC.WaitForFullGCComplete();
                }
            }
            catch (Exception e)
            {
                // The error text is the table name followed by the exception message. The method
                // then returns normally, so the caller moves on to the next table.
                IxsafenMessage.ShowError(string.Format("{0} {1}",tableName, e.Message));
            }
        }

        /// <summary>
        /// Drops the indexes whose columns the chapter's load fields leave out. The creation-time
        /// index follows the ProductId flag, matching CreateObjectsIndexes.
        /// </summary>
        private void DropObjectsIndexes(DbConnection connection, string tableName, BaseChapter chapter)
        {
            ObjectLoadFields of = LConnector.LC.GetObjectLoadFields(chapter as ICustomTableChapter);
            if (!of.ParentLinkId) DropIndex(connection, tableName, "ParentLinkIdIndex");
            if (!of.ProductId) DropIndex(connection, tableName, "ProductIdIndex");
            if (!of.ParentObjId) DropIndex(connection, tableName, "ParentObjIdIndex");
            if (!of.ProductId) DropIndex(connection, tableName, "CreationTimeIndex");
        }

        /// <summary>
        /// Builds the indexes that match the load fields. ObjectIdIndex is built for every
        /// objects-shaped table, the others only when their flag is set, and CreationTime is
        /// indexed descending.
        /// </summary>
        private void CreateObjectsIndexes(DbConnection connection, string tableName, BaseChapter chapter)
        {
            ObjectLoadFields of = LConnector.LC.GetObjectLoadFields(chapter as ICustomTableChapter);

            if (of.DocumentID)
            {
                CreateIndex(connection, tableName, "DocumentIDIndex", "DocumentID");
            }
            if (of.ParentLinkId) CreateIndex(connection, tableName, "ParentLinkIdIndex", "ParentLinkId");
            if (of.ProductId) CreateIndex(connection, tableName, "ProductIdIndex", "ProductId");
            CreateIndex(connection, tableName, "ObjectIdIndex", "ObjectId");
            if (of.ParentObjId) CreateIndex(connection, tableName, "ParentObjIdIndex", "ParentObjId");
            if (of.ProductId) CreateIndex(connection, tableName, "CreationTimeIndex", "CreationTime", true);
        }

        /// <summary>
        /// For a custom link table, removes the composite indexes of the shared layout;
        /// CreateLinksIndexes then adds ParentObjIdIndex1 on ParentObjId alone.
        /// </summary>
        private void DropLinksIndexes(DbConnection connection, LinkTemplate lt, string tableName)
        {
            if (lt != null)
            {
                DropIndex(connection, tableName, "ParentObjIdIndex");
                DropIndex(connection, tableName, "ChapterIdIndex");
            }
        }

        private void CreateLinksIndexes(DbConnection connection, LinkTemplate lt, string tableName)
        {
            if (lt == null)
            {
                // The shared Links table gets composite indexes for lookups by parent and by
                // chapter pair. A custom link table keeps only the parent object index.
                CreateIndex(connection, tableName, "ParentObjIdIndex", "ParentObjId, ParentChapterId, ChildChapterId");
                CreateIndex(connection, tableName, "ChapterIdIndex", "ParentChapterId, ChildChapterId");
            }
            else
            {
                CreateIndex(connection, tableName, "ParentObjIdIndex1", "ParentObjId");
            }
            // Both the shared Links table and every custom link table get an index on ChildObjId.
            CreateIndex(connection, tableName, "ChildObjIdIndex", "ChildObjId");
        }


        /// <summary>
        /// Adds a foreign key when one is missing. If adding it fails, child rows with no parent
        /// row are deleted and the key is tried once more. A second failure is silently ignored.
        /// </summary>
        private void CreateForeignKey(DbConnection connection, string parenttableName, string childTableName, string indexName,
            string parentfieldName, string childfieldName,
            bool cascadeUpdate, bool cascadeDelete)
        {
            // The existence check takes the child table and the constraint name, so a key already
            // in place is left untouched.
            bool exist = ForeignKeyExist(connection, childTableName, indexName);
            // res starts as true, so when the key already exists the cleanup and retry below are
            // skipped.
            bool res = true;
            if (!exist)
            {
                try
                {
                    CreateForeignKey1(connection, parenttableName, childTableName, indexName,
                        parentfieldName, childfieldName, cascadeUpdate, cascadeDelete);
                    res = true;
                }
                catch (Exception)
                {
                    res = false;
                }
            }
            if (!res)
            {
                try
                {
                    DbCommand com = LConnector.LC.CreateCommand();
                    com.Connection = connection;
                    string script = null;
                    if (DatabaseHelper.DBType == DBType.Access)
                    {
                        // Example: with child CH_7, field ParentObjId, parent Objects and field
                        // Id, every CH_7 row whose ParentObjId has no matching Objects.Id is
                        // deleted. Errors here are ignored.
                        script = string.Format("DELETE FROM  {0} WHERE {0}.{1} IN " +
                          "( SELECT {0}.{1} FROM {0} LEFT JOIN {2} ON {0}.{1} = {2}.{3} " +
                          " WHERE {2}.{3} IS NULL)",
                       childTableName, childfieldName, parenttableName, parentfieldName);
                    }
                    if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql)
                    {
                        script = string.Format("DELETE FROM  {0} WHERE {0}.{1} IN " +
                           "( SELECT {0}.{1} FROM {0} LEFT JOIN {2} ON {0}.{1} = {2}.{3} " +
                           " WHERE {2}.{3} IS NULL)",
                        childTableName, childfieldName, parenttableName, parentfieldName);
                    }
                    com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                    com.ExecuteNonQuery1();
                }
                catch
                { }
                try
                {
                    // The second attempt runs whether or not the delete succeeded, and its failure
                    // is swallowed in the same way.
                    CreateForeignKey1(connection, parenttableName, childTableName, indexName,
                    parentfieldName, childfieldName, cascadeUpdate, cascadeDelete);
                    res = true;
                }
                catch (Exception)
                {
                    res = false;
                }
            }
        }

        /// <summary>
        /// Builds a single ALTER TABLE ADD CONSTRAINT with ON UPDATE CASCADE and ON DELETE CASCADE.
        /// Errors propagate to CreateForeignKey, which decides whether to retry.
        /// </summary>
        private void CreateForeignKey1(DbConnection connection, string parenttableName, string childTableName, string indexName,
            string parentfieldName, string childfieldName,
            bool cascadeUpdate, bool cascadeDelete)
        {
            DbCommand com = LConnector.LC.CreateCommand();
            com.Connection = connection;
            string script = null;

            // A key to an Id column is skipped when the parent table lacks its ID_ primary key,
            // because the reference would have no key to point to.
            if (parentfieldName == "Id" && !IndexExist(connection, parenttableName, "ID_" + parenttableName))
            {
            }
            else
            {
                if (DatabaseHelper.DBType == DBType.Access)
                {
                    // Example: child CH_7, constraint ParentObjIdFK1CH_7, parent Objects gives
                    // ALTER TABLE CH_7 ADD CONSTRAINT ParentObjIdFK1CH_7 FOREIGN KEY (ParentObjId)
                    // REFERENCES Objects(Id) ON UPDATE CASCADE ON DELETE CASCADE.
                    script = string.Format("ALTER TABLE {0} ADD CONSTRAINT {1} FOREIGN KEY ({2}) REFERENCES {3}({4}) ON UPDATE CASCADE ON DELETE CASCADE",
                        childTableName, indexName, childfieldName, parenttableName, parentfieldName);
                }
                if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql)
                {
                    script = string.Format("ALTER TABLE {0} ADD CONSTRAINT {1} FOREIGN KEY ({2}) REFERENCES {3}({4}) ON UPDATE CASCADE ON DELETE CASCADE",
                        childTableName, indexName, childfieldName, parenttableName, parentfieldName);
                }
                com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                com.ExecuteNonQuery1();
            }
        }

        /// <summary>
        /// Issues ALTER TABLE DROP CONSTRAINT for the named key on the table. Errors are not caught
        /// in this method.
        /// </summary>
        private void DropForeignKey(DbConnection connection, string tableName, string indexName)
        {
            bool exist = ForeignKeyExist(connection, tableName, indexName);
            DbCommand com = LConnector.LC.CreateCommand();
            com.Connection = connection;
            string script = null;
            if (DatabaseHelper.DBType == DBType.Access)
            {
                script = string.Format("ALTER TABLE {0} DROP CONSTRAINT {1}", tableName, indexName);
            }
            if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql)
            {
                script = string.Format("ALTER TABLE {0} DROP CONSTRAINT {1}", tableName, indexName);
            }
            com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
            com.ExecuteNonQuery1();
        }

        /// <summary>
        /// On SQL Server index names are prefixed with the table name, matching CreateIndex. Errors
        /// are swallowed.
        /// </summary>
        private void DropIndex(DbConnection connection, string tableName, string indexName)
        {
            if (DatabaseHelper.DBType == DBType.SQLServer)
                indexName = tableName + "_" + indexName;
            try
            {
                // The index is dropped only when it exists. Example: on SQL Server, dropping
                // ParentObjIdIndex on CH_5 looks for and drops CH_5_ParentObjIdIndex.
                if (IndexExist(connection, tableName, indexName))
                {
                    DbCommand com = LConnector.LC.CreateCommand();
                    com.Connection = connection;
                    string script = null;
                    if (DatabaseHelper.DBType == DBType.Access)
                    {
                        script = string.Format("DROP INDEX {0} ON {1}", indexName, tableName);
                    }
                    if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql)
                    {
                        script = string.Format("DROP INDEX {0} ON {1}", indexName, tableName);
                    }
                    com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                    com.ExecuteNonQuery1();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Creates the index if missing; desc sorts descending. On SQL Server the name becomes
        /// table_index, for example Properties_PropName. Failures are ignored.
        /// </summary>
        private void CreateIndex(DbConnection connection, string tableName, string indexName, string fieldName, bool desc = false)
        {
            if (DatabaseHelper.DBType == DBType.SQLServer)
                indexName = tableName + "_" + indexName;
            try
            {
                // fieldName can list several comma-separated columns, such as UserId, PropKey.
                // With desc set, DESC then applies only to the last column in the list.
                if (!IndexExist(connection, tableName, indexName))
                {
                    DbCommand com = LConnector.LC.CreateCommand();
                    com.Connection = connection;
                    string script = null;
                    if (DatabaseHelper.DBType == DBType.Access)
                    {
                        if (desc)
                        {
                            // Example: CreationTimeIndex on Objects with desc gives CREATE INDEX
                            // Objects_CreationTimeIndex ON Objects (CreationTime DESC) on SQL
                            // Server.
                            script = string.Format("CREATE INDEX {0} ON {1} ({2} DESC)", indexName, tableName, fieldName);
                        }
                        else
                        {
                            script = string.Format("CREATE INDEX {0} ON {1} ({2})", indexName, tableName, fieldName);
                        }
                    }
                    if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql)
                    {
                        if (desc)
                        {
                            script = string.Format("CREATE INDEX {0} ON {1} ({2} DESC)", indexName, tableName, fieldName);
                        }
                        else
                        {
                            script = string.Format("CREATE INDEX {0} ON {1} ({2})", indexName, tableName, fieldName);
                        }
                    }
                    com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                    com.ExecuteNonQuery1();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Adjusts the system columns of an existing links-shaped table. A custom table that lacks
        /// Id gets the whole set added; otherwise old column names are renamed, and each optional
        /// column is added or dropped according to the link's load fields.
        /// </summary>
        private void UpdateSystemLinkColumns(string tableName, LinkTemplate lt, DbConnection connection)
        {
            List<string> columns = new List<string>();
            // The column list is read once. Columns added or renamed below are not reflected in
            // it.
            columns = TableFields(connection, tableName);

            bool custom = false;
            if (lt != null && lt.IsCustomTable())
            {
                custom = true;
            }

            // A custom link table that is missing Id is upgraded in place. The plain ParentObjId
            // key is dropped first, then the system columns are added; on server engines Id starts
            // as 0 and is NOT NULL. Both steps ignore errors.
            if (custom && !columns.Contains(Fields.Id.ToString()))
            {
                try
                {
                    string script = "";
                    DbCommand com = LConnector.LC.CreateCommand();
                    com.Connection = connection;
                    if (DatabaseHelper.DBType == DBType.Access)
                    {
                        // On Access the constraint dropped is ParentObjId, the name
                        // CreatePropertyTable gives the plain key. On MariaDB no script is built,
                        // so its key stays.
                        script = string.Format(" ALTER TABLE {0} DROP CONSTRAINT ParentObjId", tableName);
                    }
                    if (DatabaseHelper.DBType == DBType.SQLServer)
                    {
                        script = string.Format(" ALTER TABLE {0} DROP CONSTRAINT Key{0}", tableName);
                    }
                    if (DatabaseHelper.DBType == DBType.Firebird)
                    {
                        script = string.Format(" ALTER TABLE {0} DROP CONSTRAINT Key{0}", tableName);
                    }
                    if (script != "")
                    {
                        com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                        com.ExecuteNonQuery1();
                    }
                }
                catch { }
                try
                {
                    string script = "";
                    DbCommand com = LConnector.LC.CreateCommand();
                    com.Connection = connection;
                    if (DatabaseHelper.DBType == DBType.Access)
                    {
                        // ParentObjId is left out of the list because the plain table already has
                        // it; Access makes Id the new primary key in the same statement.
                        script = string.Format(" ALTER TABLE {0} " +
                           " ADD COLUMN" +
                           "  Id INTEGER  CONSTRAINT Id PRIMARY KEY," +
                           "    ObjectId GUID," +
                           "    TypeId SMALLINT," +
                           "    ReplacedId GUID," +
                           "    SubstituteId GUID," +
                           "    ParentChapterId GUID," +
                           "    ChildObjId GUID," +
                           "    ChildChapterId GUID," +
                           "    ObjectData OLEOBJECT," +
                           "    ObjectFlags SMALLINT," +
                           "    PartId INTEGER," +
                           "    CreationTime DATETIME," +
                           "    DocumentID GUID," +
                           "    DocumentType GUID," +
                           "    UserId INTEGER"
                            , tableName);
                    }
                    if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql)
                    {

                        // Id is NOT NULL DEFAULT 0, so every existing row gets Id 0, while
                        // ObjectId and the other columns start as NULL.
                        script = string.Format(" ALTER TABLE {0} " +
                            " ADD" +
                           "   Id int NOT NULL DEFAULT 0," +
                           "    ObjectId uniqueidentifier NULL," +
                           "    TypeId SMALLINT NULL," +
                           "    ReplacedId uniqueidentifier NULL," +
                           "    SubstituteId uniqueidentifier NULL," +
                           "    ParentChapterId uniqueidentifier NULL," +
                           "    ChildObjId uniqueidentifier NULL," +
                           "    ChildChapterId uniqueidentifier NULL," +
                           "    ObjectData image NULL," +
                           "    ObjectFlags SMALLINT NULL," +
                           "    PartId int NULL," +
                           "    CreationTime DATETIME NULL," +
                           "    DocumentID uniqueidentifier NULL," +
                           "    DocumentType uniqueidentifier NULL," +
                           "    UserId int NULL"
                            , tableName);
                    }
                    if (script != "")
                    {
                        com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                        com.ExecuteNonQuery1();
                    }
                }
                catch { }
            }
            else
            {
                // The old Object and Object1 columns are renamed to ObjectData, on SQL Server
                // only.
                if (columns.Contains(LinkFields.Object.ToString()))
                {
                    string script = "";
                    DbCommand com = LConnector.LC.CreateCommand();
                    com.Connection = connection;
                    if (DatabaseHelper.DBType == DBType.SQLServer)
                    {
                        script = string.Format("EXEC sp_rename '{0}.Object', 'ObjectData', 'COLUMN';", tableName);
                    }

                    if (script != "")
                    {
                        com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                        com.ExecuteNonQuery1();
                    }
                }
                if (columns.Contains("Object1"))
                {
                    string script = "";
                    DbCommand com = LConnector.LC.CreateCommand();
                    com.Connection = connection;
                    if (DatabaseHelper.DBType == DBType.SQLServer)
                    {
                        script = string.Format("EXEC sp_rename '{0}.Object1', 'ObjectData', 'COLUMN';", tableName);
                    }

                    if (script != "")
                    {
                        com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                        com.ExecuteNonQuery1();
                    }
                }

                LinkLoadFields linkFields = LConnector.LC.GetLinkLoadFields(lt);
                // Each system column is dropped when the load fields turn it off, and added when
                // missing. DocumentID and DocumentType are dropped only if they hold no data.
                UpdateSystemColumn("TypeId", tableName, "SMALLINT", columns, !linkFields.TypeId, false, connection);
                UpdateSystemColumn("ReplacedId", tableName, "uniqueidentifier", columns, !linkFields.ReplacedId, false, connection);
                UpdateSystemColumn("SubstituteId", tableName, "uniqueidentifier", columns, !linkFields.SubstituteId, false, connection);
                UpdateSystemColumn("ParentChapterId", tableName, "uniqueidentifier", columns, !linkFields.ParentChapterId, false, connection);
                UpdateSystemColumn("ChildChapterId", tableName, "uniqueidentifier", columns, !linkFields.ChildChapterId, false, connection);
                UpdateSystemColumn("PartId", tableName, "int", columns, !linkFields.PartId, false, connection);
                // Example: with DocumentID turned off and one row holding a non-empty DocumentID,
                // the drop is refused and logged, and the column stays.
                UpdateSystemColumn("DocumentID", tableName, "uniqueidentifier", columns, !linkFields.DocumentID, true, connection);
                UpdateSystemColumn("DocumentType", tableName, "uniqueidentifier", columns, !linkFields.DocumentType, true, connection);
                UpdateSystemColumn("UserId", tableName, "int", columns, !linkFields.UserId, false, connection);
            }
        }

        /// <summary>
        /// Object-table counterpart of UpdateSystemLinkColumns. The whole body ignores errors, so a
        /// failed change leaves the table partly updated.
        /// </summary>
        private void UpdateSystemObjectColumns(string tableName, ICustomTableChapter chapter, DbConnection connection)
        {
            bool custom = false;
            if (chapter != null && chapter.IsCustom)
            {
                custom = true;
            }
            List<string> columns = new List<string>();
            columns = TableFields(connection, tableName);
            try
            {


                // This is the same in-place upgrade as for links, used when a custom chapter table
                // still has the plain layout without an Id column.
                if (custom && !columns.Contains(Fields.Id.ToString()))
                {
                    try
                    {
                        string script = "";
                        DbCommand com = LConnector.LC.CreateCommand();
                        com.Connection = connection;
                        if (DatabaseHelper.DBType == DBType.Access)
                        {
                            // Access drops the ParentObjId key and the servers drop Key followed
                            // by the table name, the names CreatePropertyTable gave them.
                            script = string.Format(" ALTER TABLE {0} DROP CONSTRAINT ParentObjId", tableName);
                        }
                        if (DatabaseHelper.DBType == DBType.SQLServer)
                        {
                            script = string.Format(" ALTER TABLE {0} DROP CONSTRAINT Key{0}", tableName);
                        }
                        if (DatabaseHelper.DBType == DBType.Firebird)
                        {
                            script = string.Format(" ALTER TABLE {0} DROP CONSTRAINT Key{0}", tableName);
                        }
                        if (script != "")
                        {
                            com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                            com.ExecuteNonQuery1();
                        }
                    }
                    catch { }
                    try
                    {
                        string script = "";
                        DbCommand com = LConnector.LC.CreateCommand();
                        com.Connection = connection;
                        if (DatabaseHelper.DBType == DBType.Access)
                        {
                            script = string.Format(" ALTER TABLE {0} " +
                                " ADD COLUMN" +
                                "  Id INTEGER," +
                                "    MainProductId GUID NULL," +
                                "    ObjectId GUID," +
                                "    ProductId GUID," +
                                "    VersionId GUID," +
                                "    TypeId SMALLINT," +
                                "    ObjectData OLEOBJECT," +
                                "    ChapterId GUID," +
                                "    ParentId GUID NULL," +
                                "    ObjectFlags SMALLINT NULL," +
                                "    PartId INTEGER," +
                                "    OwnerId INTEGER," +
                                "    UserId INTEGER," +
                                "    CreationTime DATETIME," +
                                "    ChangedTime DATETIME," +
                                "    PrevId GUID NULL," +
                                "    NextId GUID NULL," +
                                "    Version INTEGER," +
                                "    Permission LONGBINARY," +
                                "    Deleted1 INTEGER," +
                                "    ReplacedId GUID NULL," +
                                "    ParentLinkId INTEGER NULL," +
                                "    DocumentID GUID NULL," +
                                "    DocumentType GUID NULL"
                                , tableName);
                        }
                        if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql)
                        {
                            // Every existing row gets Id 0. On Access the same column has no
                            // default and no key.
                            script = string.Format(" ALTER TABLE {0} " +
                                " ADD" +
                                "   Id int NOT NULL DEFAULT 0," +
                                "    MainProductId uniqueidentifier NULL," +
                                "    ObjectId uniqueidentifier NULL," +
                                "    ProductId uniqueidentifier NULL," +
                                "    VersionId uniqueidentifier NULL," +
                                "    TypeId SMALLINT NULL," +
                                "    ObjectData image NULL," +
                                "    ChapterId uniqueidentifier NULL," +
                                "    ParentId uniqueidentifier NULL," +
                                "    ObjectFlags SMALLINT NULL," +
                                "    PartId int NULL," +
                                "    OwnerId int NULL," +
                                "    UserId int NULL," +
                                "    CreationTime DATETIME NULL," +
                                "    ChangedTime DATETIME NULL," +
                                "    PrevId uniqueidentifier NULL," +
                                "    NextId uniqueidentifier NULL," +
                                "    Version int NULL," +
                                "    Permission image NULL," +
                                "    Deleted1 int," +
                                "    ReplacedId uniqueidentifier ," +
                                "    ParentLinkId int NULL," +
                                "    DocumentID uniqueidentifier NULL," +
                                "    DocumentType uniqueidentifier NULL"
                                , tableName, "ID_" + tableName);
                        }
                        if (script != "")
                        {
                            com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                            com.ExecuteNonQuery1();
                        }
                    }
                    catch { }
                }
                else
                {
                    // The chapter's options decide which optional columns stay; for the shared
                    // Objects table the chapter is null.
                    ObjectLoadFields of = LConnector.LC.GetObjectLoadFields(chapter);
                    // An old Object or Object1 column is renamed to ObjectData only on SQL Server;
                    // on other engines such a column keeps its name.
                    if (columns.Contains(Fields.Object.ToString()))
                    {
                        string script = "";
                        DbCommand com = LConnector.LC.CreateCommand();
                        com.Connection = connection;
                        if (DatabaseHelper.DBType == DBType.SQLServer)
                        {
                            script = string.Format("EXEC sp_rename '{0}.Object', 'ObjectData', 'COLUMN'", tableName);
                        }
                        if (script != "")
                        {
                            com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                            com.ExecuteNonQuery1();
                        }
                    }
                    if (columns.Contains("Object1"))
                    {
                        string script = "";
                        DbCommand com = LConnector.LC.CreateCommand();
                        com.Connection = connection;
                        if (DatabaseHelper.DBType == DBType.SQLServer)
                        {
                            script = string.Format("EXEC sp_rename '{0}.Object1', 'ObjectData', 'COLUMN';", tableName);
                        }
                        if (script != "")
                        {
                            com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                            com.ExecuteNonQuery1();
                        }
                    }
                    // checkEmpty is true only for ProductId, VersionId, ParentObjId, DocumentID
                    // and DocumentType, so those columns are dropped only when they hold nothing
                    // beyond their default values.
                    UpdateSystemColumn(Fields.MainProductId.ToString(), tableName, "uniqueidentifier", columns, !of.MainProductId, false, connection);
                    // Example: a ProductId equal to ObjectId in every row counts as empty, because
                    // FieldIsEmpty compares ProductId with ObjectId.
                    UpdateSystemColumn(Fields.ProductId.ToString(), tableName, "uniqueidentifier", columns, !of.ProductId, true, connection);
                    UpdateSystemColumn(Fields.VersionId.ToString(), tableName, "uniqueidentifier", columns, !of.VersionId, true, connection);
                    UpdateSystemColumn(Fields.TypeId.ToString(), tableName, "SMALLINT", columns, !of.TypeId, false, connection);
                    UpdateSystemColumn(Fields.ParentObjId.ToString(), tableName, "int", columns, !of.ParentObjId, true, connection);
                    Guid? defaultValue = null;
                    if (chapter != null) defaultValue = (chapter as BaseChapter).ProductId;
                    // A new ChapterId column is filled with the chapter's ProductId. Without a
                    // chapter it is filled with Guid.Empty.
                    UpdateSystemColumn(Fields.ChapterId.ToString(), tableName, "uniqueidentifier", columns, !of.ChapterId, false, connection, defaultValue);
                    UpdateSystemColumn(Fields.ParentId.ToString(), tableName, "uniqueidentifier", columns, !of.ParentId, false, connection);
                    UpdateSystemColumn(Fields.PartId.ToString(), tableName, "int", columns, !of.PartId, false, connection);
                    UpdateSystemColumn(Fields.UserId.ToString(), tableName, "int", columns, !of.UserId, false, connection);
                    UpdateSystemColumn(Fields.PrevId.ToString(), tableName, "uniqueidentifier", columns, !of.PrevId, false, connection);
                    UpdateSystemColumn(Fields.NextId.ToString(), tableName, "uniqueidentifier", columns, !of.NextId, false, connection);
                    UpdateSystemColumn(Fields.Deleted1.ToString(), tableName, "int", columns, !of.Deleted1, false, connection);
                    UpdateSystemColumn(Fields.ReplacedId.ToString(), tableName, "uniqueidentifier", columns, !of.ReplacedId, false, connection);
                    UpdateSystemColumn(Fields.DocumentID.ToString(), tableName, "uniqueidentifier", columns, !of.DocumentID, true, connection);
                    UpdateSystemColumn(Fields.DocumentType.ToString(), tableName, "uniqueidentifier", columns, !of.DocumentType, true, connection);
                    UpdateSystemColumn(Fields.ParentLinkId.ToString(), tableName, "int", columns, !of.ParentLinkId, false, connection);
                }
            }
            catch { }
        }

        /// <summary>
        /// Maps a server type name to its Access name. For int, uniqueidentifier and DATETIME on
        /// other engines it returns an empty string; any other type name is returned unchanged.
        /// </summary>
        private string GetColumnType(string mssqlType)
        {
            switch (mssqlType)
            {
                // Example: int gives INTEGER on Access and an empty string on SQL Server, while
                // SMALLINT stays SMALLINT on every engine. Only the Access branch of
                // UpdateSystemColumn calls this method.
                case "int":
                    if (DatabaseHelper.DBType == DBType.Access)
                    {
                        return "INTEGER";
                    }
                    break;
                case "uniqueidentifier":
                    if (DatabaseHelper.DBType == DBType.Access)
                    {
                        return "GUID";
                    }
                    break;
                case "DATETIME":
                    if (DatabaseHelper.DBType == DBType.Access)
                    {
                        return "DATETIME";
                    }
                    break;
                default:
                    return mssqlType;
            }
            return "";
        }

        /// <summary>
        /// True when no row holds a meaningful value. ProductId and VersionId count as empty when
        /// they equal ObjectId; other columns when they equal 0, Guid.Empty or the minimum database
        /// date. Types not handled here always count as empty.
        /// </summary>
        private bool FieldIsEmpty(string columnName, string tableName, string mssqlType, DbConnection connection)
        {
            string script = "";
            DbCommand com = LConnector.LC.CreateCommand();
            com.Connection = connection;
            // DbType.Object remains for SMALLINT and any other unlisted type, which leads to the
            // early return of true below.
            DbType dbType = DbType.Object;
            switch (mssqlType)
            {
                case "int":
                    dbType = DbType.Int32;
                    break;
                case "uniqueidentifier":
                    dbType = DbType.Guid;
                    break;
                case "DATETIME":
                    dbType = DbType.DateTime;
                    break;
            }
            if (columnName == Fields.ProductId.ToString() || columnName == Fields.VersionId.ToString())
            {
                // Any row whose ProductId or VersionId is set and differs from ObjectId gives
                // ExecuteScalar a row to return, so the column counts as non-empty.
                script = "SELECT * FROM " + tableName + " WHERE " + columnName + " IS NOT NULL AND " + columnName
                    + " <> ObjectId";
                com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                return com.ExecuteScalar() == null;
            }
            else
            {
                // Example: for UserId the query is SELECT * FROM t WHERE UserId IS NOT NULL AND
                // UserId <> @UserId, with @UserId set to 0; one row with UserId 5 makes the column
                // non-empty.
                script = "SELECT * FROM " + tableName + " WHERE " + columnName + " IS NOT NULL AND " + columnName
                     + " <> @" + columnName;
                com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                switch (dbType)
                {
                    case DbType.Guid:
                        com.Parameters.Add(LocalConnectorBase.CreateParam(dbType, "@" + columnName, Guid.Empty));
                        break;
                    case DbType.Int32:
                        com.Parameters.Add(LocalConnectorBase.CreateParam(dbType, "@" + columnName, 0));
                        break;
                    case DbType.DateTime:
                        com.Parameters.Add(LocalConnectorBase.CreateParam(dbType, "@" + columnName, IxsafenDateTime.MinDataBaseValue));
                        break;
                    default:
                        return true;
                }
                return com.ExecuteScalar() == null;
            }
        }

        /// <summary>
        /// Adds or drops one system column. When a column is added, several of them are back-filled
        /// so existing rows do not keep nulls. Returns false when a drop is refused because of
        /// data, or when any error occurs.
        /// </summary>
        private bool UpdateSystemColumn(string columnName, string tableName, string columnType,
            List<string> columns, bool drop, bool checkEmpty, DbConnection connection, object defaultValue = null)
        {
            bool res = true;
            try
            {
                string script = "";
                DbCommand com = LConnector.LC.CreateCommand();
                com.Connection = connection;
                if (drop)
                {
                    // Dropping a column that is not in the list does nothing and still returns
                    // true.
                    if (columns.Contains(columnName))
                    {
                        if (checkEmpty)
                        {
                            bool empty = FieldIsEmpty(columnName, tableName, columnType, connection);
                            if (!empty)
                            {
                                // The refused drop is logged with the table and column name, and
                                // false is returned without touching the table.
                                LogManager.Add(string.Format("Не удалось удалить столбец, данные не пустые {0}.{1}", tableName, columnName));
                                return false;
                            }
                        }
                        script = "ALTER TABLE " + tableName + " DROP COLUMN " + columnName;
                    }
                    if (script != "")
                    {
                        com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                        com.ExecuteNonQuery1();
                    }
                }
                else
                {
                    // A column that already exists is left as it is; this method never changes a
                    // column's type.
                    if (!columns.Contains(columnName))
                    {
                        if (DatabaseHelper.DBType == DBType.Access)
                        {
                            // Example: on Access, ChapterId with uniqueidentifier gives ALTER
                            // TABLE t ADD COLUMN ChapterId GUID NULL.
                            script = "ALTER TABLE " + tableName + " ADD COLUMN " + columnName + " " + GetColumnType(columnType) + " NULL";
                        }
                        if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql)
                        {
                            // Example: ADD DocumentID uniqueidentifier NULL is sent as is to SQL
                            // Server and Firebird, and MySqlDialect turns the type into CHAR(36)
                            // on MariaDB.
                            script = "ALTER TABLE " + tableName + " ADD " + columnName + " " + columnType + " NULL";
                        }
                    }
                    if (script != "")
                    {
                        com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                        com.ExecuteNonQuery1();
                        // ParentObjId must be filled with default values
                        if (columnName == Fields.ParentObjId.ToString())
                        {
                            SetDefaultValues(columnName, tableName, columnType, defaultValue, connection);
                        }
                        // ChapterId, ProductId, VersionId, UserId and Deleted1 are back-filled in
                        // the same way. Among the calls in this class, only ChapterId receives a
                        // defaultValue.
                        if (columnName == Fields.ChapterId.ToString())
                        {
                            SetDefaultValues(columnName, tableName, columnType, defaultValue, connection);
                        }
                        if (columnName == Fields.ProductId.ToString())
                        {
                            SetDefaultValues(columnName, tableName, columnType, defaultValue, connection);
                        }
                        if (columnName == Fields.VersionId.ToString())
                        {
                            SetDefaultValues(columnName, tableName, columnType, defaultValue, connection);
                        }
                        if (columnName == Fields.UserId.ToString())
                        {
                            SetDefaultValues(columnName, tableName, columnType, defaultValue, connection);
                        }
                        if (columnName == Fields.Deleted1.ToString())
                        {
                            SetDefaultValues(columnName, tableName, columnType, defaultValue, connection);
                        }
                    }
                }
            }
            catch
            {
                // Any exception from the check, the drop, the add or the back-fill leads to false;
                // the callers in this class ignore the result.
                return false;
            }
            return res;
        }

        /// <summary>
        /// Fills nulls in a newly added column. ProductId and VersionId are copied from ObjectId;
        /// others get defaultValue or the type's zero. On Access no script is built.
        /// </summary>
        private void SetDefaultValues(string columnName, string tableName, string columnType, object defaultValue, DbConnection connection)
        {
            bool res = true;
            string script = "";
            DbCommand com = LConnector.LC.CreateCommand();
            com.Connection = connection;
            DbType dbType = DbType.Object;
            switch (columnType)
            {
                case "int":
                    dbType = DbType.Int32;
                    break;
                case "uniqueidentifier":
                    dbType = DbType.Guid;
                    break;
                case "DATETIME":
                    dbType = DbType.DateTime;
                    break;
            }
            if (columnName == Fields.ProductId.ToString() || columnName == Fields.VersionId.ToString())
            {
                if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql)
                {
                    // Example: UPDATE CH_5 SET VersionId = ObjectId WHERE VersionId IS NULL copies
                    // each row's ObjectId into the new column.
                    script = "UPDATE " + tableName + " SET " + columnName + " = ObjectId" + " WHERE " + columnName + " IS NULL";
                }
            }
            else
            {
                if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql)
                {
                    // Example: for ChapterId, with defaultValue set to the chapter's ProductId,
                    // every null ChapterId receives that Guid; without a defaultValue it receives
                    // Guid.Empty.
                    script = "UPDATE " + tableName + " SET " + columnName + " = @" + columnName + " WHERE " + columnName + " IS NULL";
                }
                // The parameter is added whatever the engine, including Access, where no script is
                // built.
                switch (dbType)
                {
                    case DbType.Guid:
                        com.Parameters.Add(LocalConnectorBase.CreateParam(dbType, "@" + columnName, defaultValue != null ? defaultValue : Guid.Empty));
                        break;
                    case DbType.Int32:
                        com.Parameters.Add(LocalConnectorBase.CreateParam(dbType, "@" + columnName, defaultValue != null ? defaultValue : 0));
                        break;
                    case DbType.DateTime:
                        com.Parameters.Add(LocalConnectorBase.CreateParam(dbType, "@" + columnName, defaultValue != null ? defaultValue : IxsafenDateTime.MinDataBaseValue));
                        break;
                }
            }
            com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
            com.ExecuteNonQuery1();
        }

        /// <summary>
        /// Makes the table's columns match the templates. Each saveable property gets a value
        /// column, a _F flag column, a _V column for multi-value and a _C column for captions.
        /// Every column left in the list at the end, not claimed by a template or the system set,
        /// is dropped, together with its data.
        /// </summary>
        private void UpdateTableColumns(string tableName, PropertyTemplateList props, DbConnection connection,
                                             ICustomTableChapter chapter, LinkTemplate lt)
        {
            bool custom = false;
            if (chapter != null && chapter.IsCustom)
            {
                custom = true;
            }
            if (lt != null && lt.IsCustomTable())
            {
                custom = true;
            }

            List<string> columns = new List<string>();
            // The list is read before any change in this call, so columns added below never enter
            // it and are never dropped by the final pass.
            columns = TableFields(connection, tableName);
            if (chapter != null && chapter.IsCustom)
            {
                // For a custom chapter table, indexes that are no longer wanted are dropped before
                // the columns change; the kept ones are ensured later by CreateObjectsIndexes.
                DropObjectsIndexes(connection, tableName, chapter as BaseChapter);
            }
            if (lt != null)
            {
                if (lt.IsCustomTable())
                {
                    DropLinksIndexes(connection, lt, tableName);
                }
            }

            // The system columns of a custom table are adjusted after the index drops and before
            // the drop list is trimmed.
            if (chapter != null & custom) UpdateSystemObjectColumns(tableName, chapter, connection);
            if (lt != null & custom) UpdateSystemLinkColumns(tableName, lt, connection);


            // A plain table keeps its ParentObjId key out of the drop list.
            if (!custom) columns.Remove(Fields.ParentObjId.ToString());

            if (chapter != null && chapter.IsCustom)
            {
                // Every name of the Fields enum is taken out of the drop list, so the system
                // columns of a custom chapter table survive the final pass, and so do Object and
                // Object1.
                List<string> standard = new List<string>();
                standard.AddRange(Enum.GetNames(typeof(Fields)));
                foreach (string s in standard)
                {
                    columns.Remove(s);
                }
                if (columns.Contains(Fields.Object.ToString()))
                    columns.Remove(Fields.Object.ToString());
                if (columns.Contains("Object1"))
                    columns.Remove("Object1");
                CreateObjectsIndexes(connection, tableName, chapter as BaseChapter);
            }

            if (lt != null)
            {
                if (lt.IsCustomTable())
                {
                    ICustomTableChapter parChapter = lt.ParentChapter as ICustomTableChapter;
                    // Example: a custom link table CH_7 whose parent chapter has its own table
                    // CH_3 gets ParentObjIdFK1CH_7 referencing CH_3(Id); otherwise the key
                    // references Objects(Id).
                    string pname = "Objects";
                    if (parChapter != null && (parChapter.IsCustom || MoveData))
                    {
                        pname = DatabaseHelper.GetTableName(lt.ParentChapter);
                    }
                    // The parent is Objects, unless the parent chapter has its own table or is
                    // being moved.
                    CreateForeignKey(connection, pname, tableName, "ParentObjIdFK1" + tableName,
                        "Id", "ParentObjId", true, true);
                }
            }

            // For a custom link table, the LinkFields names are kept out of the drop list in the
            // same way, and its indexes are ensured.
            if (lt != null && lt.IsCustomTable())
            {
                List<string> standard = new List<string>();
                standard.AddRange(Enum.GetNames(typeof(LinkFields)));
                foreach (string s in standard)
                {
                    columns.Remove(s);
                }
                if (columns.Contains(LinkFields.Object.ToString()))
                    columns.Remove(LinkFields.Object.ToString());
                if (columns.Contains("Object1"))
                    columns.Remove("Object1");
                CreateLinksIndexes(connection, lt, tableName);
            }

            // For a KoefChapter no template claims a column, so every column still in the list is
            // dropped by the final pass.
            if (chapter == null || !(chapter is KoefChapter))
            {
                foreach (PropertyTemplate prop in (List<PropertyTemplate>)props)
                {
                    // A template without a name is skipped and claims no column.
                    if (prop.Name == "" || prop.Name == null)
                    {
                    }
                    else
                    {
                        DbCommand com = LConnector.LC.CreateCommand();
                        com.Connection = connection;
                        string script = "";
                        string propName = prop.Name;
                        // The column is claimed before the existence check, so even an unsaveable
                        // property keeps its name out of the final pass; its column is dropped in
                        // this block instead.
                        if (columns.Contains(propName)) columns.Remove(propName);
                        // FieldExist asks the database again rather than consulting columns, so it
                        // sees changes made earlier in this call.
                        bool propExist = FieldExist(connection, tableName, propName);
                        if (prop.Saveble)
                        {
                            // A missing column is added. An existing one gets ALTER COLUMN to the
                            // current type on every run, which becomes MODIFY COLUMN on MariaDB.
                            if (!propExist)
                            {
                                if (DatabaseHelper.DBType == DBType.Access)
                                {
                                    // Access needs ADD COLUMN where the server engines accept a
                                    // bare ADD.
                                    script = "ALTER TABLE " + tableName + " ADD COLUMN " + propName + " " + GetPropTypeString(prop);
                                }
                                if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql)
                                {
                                    script = "ALTER TABLE " + tableName + " ADD " + propName + " " + GetPropTypeString(prop);
                                }
                            }
                            else
                            {
                                if (DatabaseHelper.DBType == DBType.Access)
                                {
                                    // On Access an existing Password column is never altered, and
                                    // its _F column is kept.
                                    if (propName == "Password")
                                    {
                                        if (columns.Contains("Password_F")) columns.Remove("Password_F");
                                        continue;
                                    }
                                    script = "ALTER TABLE " + tableName + " ALTER COLUMN " + propName + " " + GetPropTypeString(prop);
                                }
                                if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql)
                                {
                                    script = "ALTER TABLE " + tableName + " ALTER COLUMN " + propName + " " + GetPropTypeString(prop);
                                }
                            }
                        }
                        else
                        {
                            // An unsaveable property loses its value column here. Its companion
                            // columns are dropped either in the blocks below or by the final pass.
                            if (propExist)
                            {
                                script = "ALTER TABLE " + tableName + " DROP COLUMN " + propName;
                            }
                        }
                        if (script != "")
                        {
                            try
                            {
                                com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                                com.ExecuteNonQuery1();
                            }
                            catch (Exception)
                            {
                                bool shouldThrow = true;
                                // For these known columns a failed ALTER is retried by dropping
                                // and re-adding the column, which loses its data. Other failures
                                // are rethrown to the caller.
                                if (tableName == "CH_2_Izdelie")
                                {
                                    if (propName.Contains("Parameter"))
                                    {
                                        script = "ALTER TABLE " + tableName + " DROP COLUMN " + propName;
                                        com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                                        com.ExecuteNonQuery1();
                                        script = "ALTER TABLE " + tableName + " ADD " + propName + " " + GetPropTypeString(prop);
                                        com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                                        com.ExecuteNonQuery1();
                                        shouldThrow = false;
                                    }
                                }

                                if (propName == "KIM" || propName == "Waste" || propName == "Vidano"
                                    || propName == "ParentPartia")
                                {
                                    script = "ALTER TABLE " + tableName + " DROP COLUMN " + propName;
                                    com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                                    com.ExecuteNonQuery1();
                                    script = "ALTER TABLE " + tableName + " ADD " + propName + " " + GetPropTypeString(prop);
                                    com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                                    com.ExecuteNonQuery1();
                                    shouldThrow = false;
                                }
                                // throw; rethrows the original exception, which the per-table
                                // UpdateConfiguration catches and shows with the table name.
                                if (shouldThrow) throw;
                            }
                        }
                        if (prop.Saveble)
                        {
                            // A property optimised for UserInterface gets an index named after the
                            // property plus Index, for example NameIndex, or CH_5_NameIndex on SQL
                            // Server. Any other optimisation drops that index.
                            if (prop.OptimizationType == OptimizationType.UserInterface)
                                CreateIndex(connection, tableName, propName + "Index", propName);
                            else
                            {
                                DropIndex(connection, tableName, propName + "Index");
                            }
                        }
                        // Flag columns are kept for non-custom tables, or for custom ones with
                        // SaveFlags set.
                        if (!(chapter != null && chapter.IsCustom) || chapter.SaveFlags)
                        {
                            script = "";
                            // Example: property Price gives the flag column Price_F, a tinyint on
                            // the servers and an INTEGER on Access.
                            propName = prop.Name + "_F";
                            if (columns.Contains(propName)) columns.Remove(propName);
                            propExist = FieldExist(connection, tableName, propName);
                            if (prop.Saveble)
                            {
                                if (!propExist)
                                {
                                    if (DatabaseHelper.DBType == DBType.Access)
                                    {
                                        script = "ALTER TABLE " + tableName + " ADD COLUMN " + propName + " INTEGER";
                                    }
                                    if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql)
                                    {
                                        script = "ALTER TABLE " + tableName + " ADD " + propName + " tinyint";
                                    }
                                }
                                else
                                {
                                    if (DatabaseHelper.DBType == DBType.Access)
                                    {
                                        script = "ALTER TABLE " + tableName + " ALTER COLUMN " + propName + " INTEGER";
                                    }
                                    if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql)
                                    {
                                        script = "ALTER TABLE " + tableName + " ALTER COLUMN " + propName + " tinyint";
                                    }
                                }
                            }
                            else
                            {
                                if (propExist)
                                {
                                    script = "ALTER TABLE " + tableName + " DROP COLUMN " + propName;
                                }
                            }
                            if (script != "")
                            {
                                com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                                com.ExecuteNonQuery1();
                            }
                        }
                        // Example: a multi-value property Tags gives Tags_V as nvarchar(max),
                        // which is LONGTEXT on Access and, after the dialect rewrite, on MariaDB.
                        if (prop.MultiValue)
                        {

                            script = "";
                            propName = prop.Name + "_V";
                            if (columns.Contains(propName)) columns.Remove(propName);
                            // length is unused here; multi-value columns are unlimited text.
                            int length = 2000;
                            string ttype = "";
                            if (DatabaseHelper.DBType == DBType.Access) ttype = "LONGTEXT";
                            if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql) ttype = "nvarchar(max)";
                            propExist = FieldExist(connection, tableName, propName);
                            if (prop.Saveble)
                            {
                                if (!propExist)
                                {
                                    if (DatabaseHelper.DBType == DBType.Access)
                                    {
                                        script = "ALTER TABLE " + tableName + " ADD COLUMN " + propName + " " + ttype;
                                    }
                                    if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql)
                                    {
                                        script = "ALTER TABLE " + tableName + " ADD " + propName + " " + ttype;
                                    }
                                }
                                else
                                {
                                    if (DatabaseHelper.DBType == DBType.Access)
                                    {
                                        script = "ALTER TABLE " + tableName + " ALTER COLUMN " + propName + " " + ttype;
                                    }
                                    if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql)
                                    {
                                        script = "ALTER TABLE " + tableName + " ALTER COLUMN " + propName + " " + ttype;
                                    }
                                }
                            }
                            else
                            {
                                if (propExist)
                                {
                                    script = "ALTER TABLE " + tableName + " DROP COLUMN " + propName;
                                }
                            }
                            if (script != "")
                            {
                                com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                                com.ExecuteNonQuery1();
                            }
                        }
                        // The _C column holds 255 characters on every engine, TEXT(255) on Access
                        // and nvarchar(255) elsewhere.
                        if (prop.SaveLinkCaptions)
                        {
                            script = "";
                            propName = prop.Name + "_C";
                            if (columns.Contains(propName)) columns.Remove(propName);
                            int length = 255;
                            string ttype = "";
                            if (DatabaseHelper.DBType == DBType.Access) ttype = "TEXT(" + length.ToString() + ")";
                            if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql) ttype = "nvarchar(" + length.ToString() + ")";
                            propExist = FieldExist(connection, tableName, propName);
                            if (prop.Saveble)
                            {
                                if (!propExist)
                                {
                                    if (DatabaseHelper.DBType == DBType.Access)
                                    {
                                        script = "ALTER TABLE " + tableName + " ADD COLUMN " + propName + " " + ttype;
                                    }
                                    if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql)
                                    {
                                        script = "ALTER TABLE " + tableName + " ADD " + propName + " " + ttype;
                                    }
                                }
                                else
                                {
                                    if (DatabaseHelper.DBType == DBType.Access)
                                    {
                                        script = "ALTER TABLE " + tableName + " ALTER COLUMN " + propName + " " + ttype;
                                    }
                                    if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql)
                                    {
                                        script = "ALTER TABLE " + tableName + " ALTER COLUMN " + propName + " " + ttype;
                                    }
                                }
                            }
                            else
                            {
                                if (propExist)
                                {
                                    script = "ALTER TABLE " + tableName + " DROP COLUMN " + propName;
                                }
                            }
                            if (script != "")
                            {
                                com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                                com.ExecuteNonQuery1();
                            }
                        }
                    }
                }
            }
            // Everything still in the list is dropped together with its data. This includes the
            // column of a template that was renamed or deleted. Errors here are not caught in this
            // method.
            foreach (string re in columns)
            {
                DbCommand com = LConnector.LC.CreateCommand();
                com.Connection = connection;
                string script = "";
                script = "ALTER TABLE " + tableName + " DROP COLUMN " + re;
                if (script != "")
                {
                    com.CommandText = LConnector.LC.SetCommandText(MySqlDialect(script));
                    com.ExecuteNonQuery1();
                }
            }
        }

        /// <summary>
        /// Maps a links-table column name to its Access type, for example ParentObjId to INTEGER
        /// and ChildObjId to GUID. An unknown name gives an empty string.
        /// </summary>
        private string GetLinkFieldType(string field)
        {
            string res = "";
            switch (field)
            {
                case "Id":
                    res = "INTEGER";
                    break;
                case "ObjectId":
                    res = "GUID";
                    break;
                case "TypeId":
                    res = "SMALLINT";
                    break;
                case "ReplacedId":
                    res = "GUID";
                    break;
                case "SubstituteId":
                    res = "GUID";
                    break;
                case "ParentObjId":
                    res = "INTEGER";
                    break;
                case "ParentChapterId":
                    res = "GUID";
                    break;
                case "ChildObjId":
                    res = "GUID";
                    break;
                case "ChildChapterId":
                    res = "GUID";
                    break;
                case "ObjectData":
                    res = "OLEOBJECT";
                    break;
                case "ObjectFlags":
                    res = "SMALLINT";
                    break;
                case "PartId":
                    res = "INTEGER";
                    break;
                case "CreationTime":
                    res = "DATETIME";
                    break;
                case "DocumentID":
                    res = "GUID";
                    break;
                case "DocumentType":
                    res = "GUID";
                    break;
                case "UserId":
                    res = "INTEGER";
                    break;
                default:
                    break;

            }
            return res;
        }

        /// <summary>
        /// Maps an objects-table column name to its Access type, for example Permission to
        /// LONGBINARY and ChangedTime to DATETIME. An unknown name gives an empty string.
        /// </summary>
        private string GetObjectFieldType(string field)
        {
            string res = "";
            switch (field)
            {
                case "Id":
                    res = "INTEGER";
                    break;
                case "MainProductId":
                    res = "GUID";
                    break;
                case "ObjectId":
                    res = "GUID";
                    break;
                case "ProductId":
                    res = "GUID";
                    break;
                case "VersionId":
                    res = "GUID";
                    break;
                case "TypeId":
                    res = "SMALLINT";
                    break;
                case "ObjectData":
                    res = "OLEOBJECT";
                    break;
                case "ParentObjId":
                    res = "INTEGER";
                    break;
                case "ChapterId":
                    res = "GUID";
                    break;
                case "ParentId":
                    res = "GUID";
                    break;
                case "ObjectFlags":
                    res = "SMALLINT";
                    break;
                case "PartId":
                    res = "INTEGER";
                    break;
                case "OwnerId":
                    res = "INTEGER";
                    break;
                case "UserId":
                    res = "INTEGER";
                    break;
                case "CreationTime":
                    res = "DATETIME";
                    break;
                case "ChangedTime":
                    res = "DATETIME";
                    break;
                case "PrevId":
                    res = "GUID";
                    break;
                case "NextId":
                    res = "GUID";
                    break;
                case "Version":
                    res = "INTEGER";
                    break;
                case "Permission":
                    res = "LONGBINARY";
                    break;
                case "Deleted1":
                    res = "INTEGER";
                    break;
                case "ReplacedId":
                    res = "GUID";
                    break;
                case "DocumentID":
                    res = "GUID";
                    break;
                case "DocumentType":
                    res = "GUID";
                    break;
                default:
                    break;
            }
            return res;
        }

        /// <summary>
        /// Maps a property type to its column type. Decimal keeps its DigitsCount as the scale, for
        /// example NUMERIC(20,4). Strings default to 255 characters and use DigitsCount only when
        /// it is above 10. On Access 255 becomes TEXT(250), and 255 or more becomes LONGTEXT; on
        /// servers anything above 4000 is nvarchar(max). Types not handled here return an empty
        /// string.
        /// </summary>
        private string GetPropTypeString(PropertyTemplate template)
        {
            string res = "";
            switch (template.Type)
            {
                // ByteBool and ByteEnum share one mapping, BYTE on Access and tinyint on the
                // servers.
                case PropertyType.ByteBool:
                    if (DatabaseHelper.DBType == DBType.Access) res = "BYTE";
                    if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql) res = "tinyint";
                    break;
                case PropertyType.ByteEnum:
                    if (DatabaseHelper.DBType == DBType.Access) res = "BYTE";
                    if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql) res = "tinyint";
                    break;
                case PropertyType.Decimal:
                    // Example: DigitsCount 4 gives NUMERIC(20,4); Money below uses a scale of 0
                    // whatever DigitsCount is.
                    if (DatabaseHelper.DBType == DBType.Access) res = "NUMERIC(20," + template.DigitsCount.ToString() + ")";
                    if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql) res = "NUMERIC(20," + template.DigitsCount.ToString() + ")";
                    break;
                case PropertyType.Int:
                    if (DatabaseHelper.DBType == DBType.Access) res = "INTEGER";
                    if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql) res = "int";
                    break;
                case PropertyType.Long:
                    if (DatabaseHelper.DBType == DBType.Access) res = "LONG";
                    // Long is stored as LONG on Access and as bigint on the server engines.
                    if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql) res = "bigint";
                    break;
                case PropertyType.Money:
                    if (DatabaseHelper.DBType == DBType.Access) res = "NUMERIC(20,0)";
                    if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql) res = "NUMERIC(20,0)";
                    break;
                case PropertyType.Time:
                case PropertyType.Date:
                case PropertyType.DateTime:
                    if (DatabaseHelper.DBType == DBType.Access) res = "DATETIME";
                    // The lowercase datetime is also matched by MySqlDialect, so MariaDB receives
                    // DATETIME(3).
                    if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql) res = "datetime";
                    break;
                case PropertyType.Chapter:
                case PropertyType.Link:
                    if (DatabaseHelper.DBType == DBType.Access) res = "GUID";
                    if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql) res = "uniqueidentifier";
                    break;
                case PropertyType.String:
                    // Example: DigitsCount 5 keeps 255, DigitsCount 100 gives nvarchar(100) and
                    // DigitsCount 8000 gives nvarchar(max). On Access, 100 gives TEXT(100), the
                    // default 255 gives TEXT(250) and 300 gives LONGTEXT.
                    int length = 255;
                    if (template.DigitsCount > 10) length = template.DigitsCount;
                    if (DatabaseHelper.DBType == DBType.Access)
                    {
                        if (length == 255) length = 250;
                        if (length < 255) res = "TEXT(" + length.ToString() + ")";
                        else res = "LONGTEXT";
                    }
                    if (DatabaseHelper.DBType == DBType.Firebird || DatabaseHelper.DBType == DBType.SQLServer || DatabaseHelper.DBType == DBType.MySql)
                    {
                        if (length > 4000)
                        {
                            res = "nvarchar(max)";
                        }
                        else
                        {
                            res = "nvarchar(" + length.ToString() + ")";
                        }
                    }
                    break;
                default:
                    break;
            }
            return res;
        }

    }
}
