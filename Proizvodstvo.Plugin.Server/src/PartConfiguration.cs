using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Calculation.Database;
using Calculation.Interfaces;
using Service;

namespace Proizvodstvo.Plugin.Server
{
    /// <summary>
    /// The configuration of the production part that the plugins read (Part_2.xml, embedded in this assembly): the part's
    /// code, its enums with their items and its chapters (objects, documents, registers) with their properties. What the
    /// part lacks of it is added.
    /// </summary>
    public static class PartConfiguration
    {
        public static XDocument Load()
        {
            using (Stream stream = typeof(PartConfiguration).Assembly.GetManifestResourceStream("Proizvodstvo.Plugin.Server.Part_2.xml"))
                return XDocument.Load(stream);
        }

        /// <summary>
        /// Adds the missing enums, chapters, properties and enum items to the part, then has the server update the
        /// tables and row classes. Returns false when nothing was missing.
        /// </summary>
        public static bool Apply(Part part, IDatabaseConnector connector)
        {
            XElement root = Load().Root;
            bool changed = false;
            if (string.IsNullOrEmpty(part.Code))
            {
                part.Code = (string)root.Attribute("Code");
                connector.SavePart(part);
                changed = true;
            }
            var created = new List<ChapterElement>();
            if (part.Config.EnumChapter == null)
                AddMainChapter(new MainEnumChapter(part.Config.AllChapters, "Enums", "Перечисления"), GuidHelper.MainEnum, part, connector);
            foreach (XElement e in root.Elements("Enum"))
                if (part.FindChapter((string)e.Attribute("Type")) == null)
                    created.Add(NewChapter(new EnumChapter(), part.Config.EnumChapter, e, part, connector));
            Func<string, BaseChapter> find = type => (BaseChapter)created.Find(c => c.Type == type) ?? part.FindChapter(type);
            if (part.Config.RegistrChapter == null)
                AddMainChapter(new MainRegistrChapter(part.Config.AllChapters, "Registrs", "Регистры"), GuidHelper.MainRegistr, part, connector);
            foreach (XElement e in root.Elements("Chapter"))
                if (part.FindChapter((string)e.Attribute("Type")) == null)
                {
                    string kind = (string)e.Attribute("Kind");
                    if (kind == "Register")
                        created.Add(NewChapter(new RegistrChapter(), part.Config.RegistrChapter, e, part, connector));
                    else if (e.Attribute("Parent") != null)
                        created.Add(NewChapter(new ChapterElement(), find((string)e.Attribute("Parent")), e, part, connector));
                    else
                        created.Add(NewChapter(new ChapterElement(), kind == "Document" ? part.Config.JournalsChapter : part.Config.MainChapter, e, part, connector));
                }
            foreach (XElement e in root.Elements("Chapter"))
            {
                var chapter = (ChapterElement)find((string)e.Attribute("Type"));
                // the chapters whose rows under a row of this one are its child rows (LoadedChapters, ';'-separated)
                string loaded = (string)e.Attribute("LoadedChapters");
                if (loaded != null && chapter.OptimizationOptions.LoadedChapters != loaded)
                {
                    chapter.OptimizationOptions.LoadedChapters = loaded;
                    changed |= SaveUnlessCreated(chapter, created);
                }
                foreach (XElement p in e.Elements("Property"))
                    if (chapter.Properties[(string)p.Attribute("Name")] == null)
                    {
                        var template = Template(p);
                        if (p.Attribute("Chapter") != null)
                            template.PropertyChapter = find((string)p.Attribute("Chapter"));
                        chapter.Properties.Add(template);
                        changed |= SaveUnlessCreated(chapter, created);
                    }
                // the chapters its rows consist of (their links), with the links' properties
                foreach (XElement l in e.Elements("Link"))
                {
                    var child = (ChapterElement)find((string)l.Attribute("Chapter"));
                    if (chapter.ConsistedChapters.FindByChildChapterId(child.ProductId, false) != null)
                        continue;
                    var link = new LinkTemplate(child);
                    foreach (XElement p in l.Elements("Property"))
                        link.Properties.Add(Template(p));
                    chapter.ConsistedChapters.Add(link);
                    changed |= SaveUnlessCreated(chapter, created);
                }
            }
            foreach (ChapterElement chapter in created)
                chapter.Create();
            if (changed || created.Count > 0)
            {
                ServiceProvider.GetService<IConfigChanged>().ReloadConfig(part.Id);
                // the server loads its parts anew
                part = (Part)DataSchema.Instance.Parts.FindById(part.Id);
            }
            foreach (XElement e in root.Elements("Enum"))
            {
                var chapter = (EnumChapter)part.FindChapter((string)e.Attribute("Type"));
                foreach (XElement item in e.Elements("Item"))
                    if (chapter.GetValue((string)item.Attribute("Name")) == -1)
                    {
                        var row = (EnumRow)chapter.CreateObject(connector);
                        row["Enum_Name"] = (string)item.Attribute("Name");
                        row["Enum_Caption"] = (string)item.Attribute("Caption");
                        row.Create();
                        changed = true;
                    }
            }
            // the part's coefficients (found by name; their templates are the Koef chapter's properties)
            foreach (XElement c in root.Elements("Coefficient"))
                if (part.Coefficients.FindByName((string)c.Attribute("Name")) == null)
                {
                    // the Koef chapter is abstract (CreateObject gives nothing), its rows are made as CreateObject does
                    var coef = new Coefficient { Part = part, Chapter = part.Config.KoefChapter, Connector = connector };
                    coef.InitNew();
                    coef.Name = (string)c.Attribute("Name");
                    coef.Create();
                    changed = true;
                }
            // the database forms and chapter scripts (DataForm rows found by name); a Chapter attribute makes the form
            // that chapter's script
            foreach (XElement f in root.Elements("Form"))
            {
                string name = (string)f.Attribute("Name");
                if (QueryCommands.GetObjectByCustomProperty("FormName", name, PropertyType.String, SystemConsts.EmptyPart, connector) == null)
                {
                    var form = (DataForm)part.FindChapter(GuidHelper.Forms).CreateObject(connector);
                    form.Name = name;
                    form.DesignScriptBody = System.Text.Encoding.Unicode.GetBytes((string)f.Element("Design") ?? "");
                    form.ScriptBody = System.Text.Encoding.Unicode.GetBytes((string)f.Element("Script") ?? "");
                    form.Create();
                    changed = true;
                }
                var scripted = f.Attribute("Chapter") == null ? null : (ChapterElement)part.FindChapter((string)f.Attribute("Chapter"));
                if (scripted != null && scripted.ScriptName != name)
                {
                    scripted.ScriptName = name;
                    scripted.IsChanged = true;
                    scripted.Save();
                    changed = true;
                }
            }
            if (changed || created.Count > 0)
                ServiceProvider.GetService<IConfigChanged>().ReloadConfig(part.Id);
            return changed || created.Count > 0;
        }

        // a property template from a <Property> element (its caption defaults to its name)
        private static PropertyTemplate Template(XElement p)
        {
            var template = new PropertyTemplate((string)p.Attribute("Name"), (string)p.Attribute("Caption") ?? (string)p.Attribute("Name"));
            template.Type = (PropertyType)Enum.Parse(typeof(PropertyType), (string)p.Attribute("Type"));
            template.DefaultValue = (string)p.Attribute("Default");
            // a property kept only in memory (Saveble="false") gets no column
            if (p.Attribute("Saveble") != null)
                template.Saveble = (bool)p.Attribute("Saveble");
            return template;
        }

        // a chapter that exists already is saved at once; a new one is saved when it is created
        private static bool SaveUnlessCreated(ChapterElement chapter, List<ChapterElement> created)
        {
            if (!created.Contains(chapter))
            {
                chapter.IsChanged = true;
                chapter.Save();
            }
            return true;
        }

        private static void AddMainChapter(MainChapter chapter, Guid productId, Part part, IDatabaseConnector connector)
        {
            chapter.Connector = connector;
            chapter.InitNew();
            chapter.Part = part;
            chapter.ProductId = productId;
            chapter.VersionId = Guid.NewGuid();
            chapter.ObjectId = chapter.VersionId;
            part.Config.AllChapters.Chapters.Add(chapter);
            chapter.Create();
        }

        private static ChapterElement NewChapter(ChapterElement chapter, BaseChapter parent, XElement e, Part part, IDatabaseConnector connector)
        {
            chapter.Connector = connector;
            chapter.InitNew();
            // after InitNew: under the configuration a chapter takes the optimization options kept for its ProductId, not yet set
            chapter.ParentChapter = parent;
            chapter.Type = (string)e.Attribute("Type");
            chapter.Caption = (string)e.Attribute("Caption");
            chapter.Part = part;
            chapter.ProductId = new Guid((string)e.Attribute("Id"));
            chapter.VersionId = Guid.NewGuid();
            chapter.ObjectId = chapter.VersionId;
            if (!(chapter is EnumChapter) && !(chapter is RegistrChapter))
                chapter.ChapterType = ChapterType.NonVersionable;
            if (e.Attribute("EditMode") != null)
                chapter.ChapterEditMode = (EditMode)Enum.Parse(typeof(EditMode), (string)e.Attribute("EditMode"));
            if (e.Attribute("CheckExistance") != null)
                chapter.OptimizationOptions.CheckExistance = (bool)e.Attribute("CheckExistance");
            parent.Chapters.Add(chapter);
            return chapter;
        }
    }
}
