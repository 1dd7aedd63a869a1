/*
 * Serializable set of flags passed when an object is created, each a plain get/set property. By
 * default CreateLinks, CreateParentLinks, CreateObjects and CreateProperties are on, CreateClone,
 * SetAsParent and Edit are off, and Time is DateTime.MinValue.
 */
using System;

namespace Calculation.Database
{
	[Serializable]
	public class ObjectCreateOptions
	{
        bool createClone = false;
        public bool CreateClone
        {
            get => createClone;
            set => createClone = value;
        }
		bool setAsParent=false;
		/// <summary>
		/// Gets/Sets the SetAsParent property
		/// </summary>
		public bool SetAsParent
		{
			get { return setAsParent; }
			set { setAsParent = value; }
		}
		bool edit=false;
        public bool Edit
		{
			get { return edit; }
			set { edit = value; }
		}
		DateTime time=DateTime.MinValue;
		public DateTime Time
		{
			get
			{
				return time;
			}
			set
			{
				time=value;
			}
		}	
		bool createParentLinks=true;
		public bool CreateParentLinks
		{
			get { return createParentLinks; }
			set { createParentLinks = value; }
		}
		bool createLinks=true;
		public bool CreateLinks
		{
			get { return createLinks; }
			set { createLinks = value; }
		}
		bool createObjects=true;
		public bool CreateObjects
		{
			get { return createObjects; }
			set { createObjects = value; }
		}
		bool createProperties=true;
		public bool CreateProperties
		{
			get { return createProperties; }
			set { createProperties = value; }
		}
		public ObjectCreateOptions()
		{
		}
		/// <summary>
		/// Sets only the links, objects and properties flags; the others keep their defaults, so
		/// new ObjectCreateOptions(false, false, false) still has CreateParentLinks true.
		/// </summary>
		public ObjectCreateOptions(bool createLinks,bool createObjects,bool createProperties)
		{
			this.createLinks = createLinks;
			this.createObjects=createObjects;
			this.createProperties=createProperties;
		}
	}
}
