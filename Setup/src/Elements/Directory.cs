/*
 * One node in a tree of install directories, each with a source folder, a destination name and a
 * flag to delete it on uninstall when empty. Setting Parent or Fragment also registers the
 * directory in that owner's list, and GetFullPath joins destination names up the parent chain.
 */
using System;
using System.Collections.Generic;

namespace Setup.Elements
{
    class Directory: ElementBase
    {
        ShortCut shortcut;

        internal ShortCut Shortcut
        {
            get { return shortcut; }
            set
            { shortcut = value; }
        }

        Fragment fragment;

        internal Fragment Fragment
        {
            get
            { return fragment; }
            set
             {
                 // Null throws; otherwise the directory adds itself to the fragment through
                 // AddDirectory.
                 if (value == null)
                     throw new Exception("Fragment");
                 fragment = value;
                 fragment.AddDirectory(this);

             }
        }
        /// <summary>
        /// Исходный каталог при установке.
        /// </summary>
        string sourceDir;
        public string SourceDir
        {
            get
            { return sourceDir; }
            set
            { sourceDir = value; }
        }

        /// <summary>
        /// Папка назначения при установке.
        /// </summary>
        string destnationDir;
        public string DestnationDir
        {
            get { return destnationDir; }
            set { destnationDir = value; }
        }

        /// <summary>
        /// Необходимо удалть папку при деинсталляции. Папка будет удалена если она пуста.
        /// </summary>
        bool removeUninstall=false;
        public bool RemoveUninstall
        {
            get
            { return removeUninstall; }
            set
            {
                removeUninstall = value;
            }
        }

        /// <summary>
        /// Вычисление полного пути. Полным путем считается путь в которую включается текущая директория и все ее родители.
        /// </summary>
        /// <returns></returns>
        public string GetFullPath()
        {
            string str = DestnationDir;
            Directory parent = Parent;
            while (parent != null)
            {
                // Each step prepends the parent's name and a backslash: "bin" under "App" under
                // "C:" gives "C:\App\bin" before Helper.CheckPath.
                str = str.Insert(0, parent.DestnationDir + "\\");
                parent = parent.Parent;
            }
            return Helper.CheckPath(str);
        }
        
        
        Directory parent;
        internal Directory Parent
        {
            get
            { return parent; }
            set
            {
                // Null throws with the message "Directory"; a root is a directory whose Parent was
                // never set.
                if (value == null)
                    throw new Exception("Directory");
                parent = value;
                // Re-parenting adds the directory to the new parent's list but leaves it in the
                // old one.
                parent.AddDirectory(this);

            }
        }

        List<Directory> directories = new List<Directory>();
        internal List<Directory> Directories
        {
            get
            { return directories; }
            // Assigning a new list does not set Parent on its directories, so GetFullPath on them
            // leaves this directory out.
            set
            { directories = value; }
        }
        internal void AddDirectory(Directory comp)
        {
            directories.Add(comp);
        }

    }
}
