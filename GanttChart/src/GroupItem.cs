/*
 * Bundles several elements under one key and caption so they can be shown as a single row;
 * GroupItemUI draws them as stacked stripes. Start and End belong to the first element, not to the
 * whole group.
 */
using System;
using System.Collections.Generic;

namespace GanttChart
{
    public class GroupItem : BaseItem
    {
        private string caption;
        List<Element> elements = new List<Element>();

        public GroupItem(object key)
        {
            this.Key = key;
        }

        public string Caption
        {
            get { return caption; }
            set { this.caption = value; }
        }

        public List<Element> Elements
        {
            get { return this.elements; }
            set { this.elements = value; }
        }
	        
        /// <summary>
        /// Marks the element as grouped before storing it; the element's series and neighbor links
        /// are left untouched.
        /// </summary>
        public void AddElement(Element elem)
        {
            elem.InGroup = true;
            elements.Add(elem);
        }

        object key;

        public object Key
        {
            get { return this.key; }
            set { this.key = value; }
        }
	
        /// <summary>
        /// Reads and writes the first element only; on an empty group both Start and End throw an
        /// out-of-range exception.
        /// </summary>
        public DateTime Start
        {
            get { return this.Elements[0].Start; }
            set { this.Elements[0].Start = value; }
        }


        public DateTime End
        {
            get { return this.Elements[0].End; }
            set { this.Elements[0].End = value; }
        }
    }
}
