/*
 * Describes files for the setup to place, along with an optional shortcut whose caption and
 * description each exist in a Russian and an English form. ShortCut picks the text to show by
 * checking SetupProcess.IsRussian on each call. File builds its destination path from its
 * Directory's full path and Name, and it falls back to Name when no separate source file name has
 * been set. Assigning Component registers the file with that component through AddFile, while
 * assigning Directory only stores the reference. RemovedFile adds nothing to File.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;

namespace Setup.Elements
{
    class ShortCut
    {
        private bool programMenu;
        public bool ProgramMenu
        {
            get { return programMenu; }
            set { programMenu = value; }
        }

        private bool desctop;
        public bool Desctop
        {
            get { return desctop; }
            set { desctop = value; }
        }

        public string GetCaption()
        {
            // The language is read on every call, so a change to SetupProcess.IsRussian affects
            // later captions.
            if (SetupProcess.IsRussian)
            {
                return Caption;
            }
            return this.CaptionEN;
        }

        public string GetDescription()
        {
            if (SetupProcess.IsRussian)
            {
                return Description;
            }
            return this.DescriptionEN;
        }

        private string caption = "";
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        private string captionEN = "";
        public string CaptionEN
        {
            get { return captionEN; }
            set { captionEN = value; }
        }

        private string description = "";
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        private string descriptionEN = "";
        public string DescriptionEN
        {
            get { return descriptionEN; }
            set { descriptionEN = value; }
        }
    }

    class File : ElementBase
    {
        private string name;
        public string DestPath
        {
            get
            {
                // Joins with a backslash. For example, a directory full path of C:\App and Name
                // a.dll give C:\App\a.dll. Reading this property throws a NullReferenceException
                // when Directory has not been set.
                return Directory.GetFullPath() + @"\" + Name;
            }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string source;
        public string SourceDirectory
        {
            get { return source; }
            set { source = value; }
        }

        private ShortCut shortcut;
        internal ShortCut Shortcut
        {
            get { return shortcut; }
            set { shortcut = value; }
        }

        private Directory directory;
        internal Directory Directory
        {
            get { return directory; }
            set
            {
                // The check runs before the store, so a failed assignment keeps the previous
                // directory.
                if (value == null)
                {
                    throw new Exception("Directory");
                }
                this.directory = value;
            }
        }

        private string sourceFile;
        public string SourceFile
        {
            get
            {
                // When no source name has been set, the file is looked up under its destination
                // Name; setting null restores this fallback.
                if (sourceFile == null)
                    return Name;
                else
                    return sourceFile;
            }
            set
            {
                this.sourceFile = value;
            }
        }

        private Component component;
        internal Component Component
        {
            get { return component; }
            set
            {
                if (value == null)
                {
                    throw new Exception("Component");
                }
                // The file is stored first and then added to the component's file list, once per
                // assignment.
                this.component = value;
                this.component.AddFile(this);
            }
        }
    }

    class RemovedFile : File { }
}
