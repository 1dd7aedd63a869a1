/*
 * Groups files as one install unit owned by a feature, with conditions for overwriting and for
 * deletion on uninstall; by default files may be overwritten and are deleted on uninstall.
 */
using System;
using System.Collections.Generic;

namespace Setup.Elements
{
    internal class Component: ElementBase
    {
        List<File> files = new List<File>();
        internal List< File> Files
        {
            get
            { return files; }
            set
            { files = value; }
        }
        internal void AddFile(File comp)
        { 
            files.Add(comp);
        }

        Condition neverOverwrite = new FalseCondition();

        internal Condition NeverOverwrite
        {
            get
            { return neverOverwrite; }
            set
            { neverOverwrite = value;  }
        }

        Condition deleteOnUninstall = new TrueCondition();

        internal Condition DeleteOnUninstall
        {
            get
            { return deleteOnUninstall; }
            set
            { deleteOnUninstall = value; }
        }

        Feature feature;

        internal Feature Feature
        {
            get
            { return feature; }
            set
            {
                // A null feature throws an exception whose message is just "Feature".
                if (value == null)
                    throw new Exception("Feature");
                feature = value;
                // The component adds itself to the new feature; setting the property again leaves
                // it in the previous feature as well.
                feature.AddComponent(this);

            }
        }
        
    }
}
