/*
 * Models an installable feature tree, where each feature holds child features, components and
 * per-feature settings such as Install, the Setup condition, AllowCheck, Title and Description.
 * Links are built from the child side: assigning ParentFeature or Fragment stores the owner and
 * then appends this feature to the owner's list through AddFeature. The subclasses after Feature
 * add no members of their own, except FeatureGARVAREN, which overrides DefaultInstall to return
 * false.
 */
using System;
using System.Collections.Generic;

namespace Setup.Elements
{
    class Feature : ElementBase
    {
        /// <summary>
        /// Child features are filled as a side effect of each child's ParentFeature setter calling
        /// AddFeature.
        /// </summary>
        private List<Feature> features = new List<Feature>();
        internal List<Feature> Features
        {
            get { return this.features; }
            set { this.features = value; }
        }

        private Action action;
        internal Action Action
        {
            get { return this.action; }
            set { this.action = value; }
        }

        internal void AddFeature(Feature comp)
        {
            Features.Add(comp);
        }

        private Feature feature;
        internal Feature ParentFeature
        {
            get { return this.feature; }
            set
            {
                // A null parent is refused with an Exception whose message is the property name,
                // so the stored parent is left unchanged.
                if (value == null)
                {
                    throw new Exception("ParentFeature");
                }
                // The field is stored before registering, and each assignment calls AddFeature
                // again, so assigning the same parent twice lists this feature twice.
                this.feature = value;
                this.feature.AddFeature(this);
            }
        }

        private Fragment fragment;
        internal Fragment Fragment
        {
            get { return this.fragment; }
            set
            {
                if (value == null)
                {
                    throw new Exception("Fragment");
                }
                // Same order as ParentFeature: store first, then append this feature to the
                // fragment's Features list.
                this.fragment = value;
                this.fragment.AddFeature(this);
            }
        }

        private bool install = true;
        public bool Install
        {
            get { return this.install; }
            set { this.install = value; }
        }

        /// <summary>
        /// Starts as a TrueCondition instance rather than null, so a feature has a condition even
        /// when none is assigned.
        /// </summary>
        private Condition setup = new TrueCondition();
        public Condition Setup
        {
            get { return this.setup; }
            set { this.setup = value; }
        }

        private string title;
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        private string description;
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Filled only through AddComponent or by replacing the whole list with the setter.
        /// </summary>
        private List<Component> components = new List<Component>();
        internal List<Component> Components
        {
            get { return components; }
            set { components = value; }
        }

        internal void AddComponent(Component comp)
        {
            Components.Add(comp);
        }

        private bool allowCheck = true;
        public bool AllowCheck
        {
            get { return allowCheck; }
            set { allowCheck = value; }
        }

        /// <summary>
        /// True by default; subclasses override it to start unselected, as FeatureGARVAREN does.
        /// </summary>
        public virtual bool DefaultInstall
        {
            get { return true; }
        }

    }

    /// <summary>
    /// These subclasses inherit every member of Feature unchanged.
    /// </summary>
    class FeatureMain : Feature
    {
    }

    class FeatureClient : Feature
    {
    }

    class FeatureServer : Feature
    {
    }

    class FeatureServerService : Feature
    {
    }

    class FeaturePlugins : Feature
    {
    }

    class FeatureScrum : Feature
    {
    }

    class FeatureEk : Feature
    {
    }

    class Feature1C : Feature
    {
    }

    class FeatureGARVAREN : Feature
    {
        public override bool DefaultInstall
        {
            get { return false; }
        }
    }

    class FeaturePr : Feature
    {
    }
}
