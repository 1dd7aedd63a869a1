/*
 * Acts as a registry: ComponentsDict maps each element's Id to the element and refuses duplicate
 * Ids, while the Features and Directories lists are appended by AddFeature and AddDirectory.
 * Feature's Fragment setter is one caller of AddFeature. The static Instance returns one Fragment
 * created when the type is first used.
 */
using System;
using System.Collections.Generic;

namespace Setup.Elements
{
    class Fragment
    {
        internal Dictionary<string, ElementBase> ComponentsDict = new Dictionary<string, ElementBase>();

        internal void AddElement(ElementBase elem)
        {
            // A repeated Id throws an Exception whose message includes that Id, and the first
            // element stays registered.
            if (this.ComponentsDict.ContainsKey(elem.Id))
            {
                throw new Exception(string.Format("Элемент {0} уже существует", elem.Id));
            }
            this.ComponentsDict[elem.Id] = elem;
        }

        internal ElementBase GetElement(string name)
        {
            // The dictionary indexer throws KeyNotFoundException when no element has this Id.
            return this.ComponentsDict[name];
        }

        private List<Feature> features = new List<Feature>();
        internal List<Feature> Features
        {
            get { return this.features; }
            set { this.features = value; }
        }

        internal void AddFeature(Feature comp)
        {
            this.features.Add(comp);
        }

        private List<Directory> directories = new List<Directory>();
        internal List<Directory> Directories
        {
            get { return this.directories; }
            set { this.directories = value; }
        }

        internal void AddDirectory(Directory comp)
        {
            this.directories.Add(comp);
        }

        internal static Fragment instance = new Fragment();
        internal static Fragment Instance
        {
            get
            {
                // Every caller gets the same object, so all registrations accumulate in one
                // fragment.
                return Fragment.instance;
            }
        }
    }
}
