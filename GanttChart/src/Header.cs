/*
 * Models one row header of the chart: caption, color, a key, a tree position through Level,
 * ParentHeader and Childs, collapse and visibility flags, and two button elements. The key is
 * copied into both buttons whenever it is set, so the buttons can be traced back to their header.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GanttChart
{
    [Serializable]
    public class Header:BaseItem
    {
        /// <summary>
        /// Only stored here; nothing in this class sets or reads it.
        /// </summary>
        bool hasElement = false;

        public bool HasElements
        {
            get { return this.hasElement; }
            set { this.hasElement = value; }
        }


        Color color = Color.CadetBlue;

        public Color Color
        {
            get { return this.color; }
            set { this.color = value; }
        }
        object key;

        /// <summary>
        /// Assigning the key also pushes it to both buttons, replacing whatever key they were given
        /// at construction.
        /// </summary>
        public object Key
        {
            get { return this.key; }
            set
            {
                this.key = value;
                this.rightButton.Key = key;
                this.leftButton.Key = key;
            }
        }
        string caption;

        public string Caption
        {
            get { return this.caption; }
            set { this.caption = value; }
        }

        /// <summary>
        /// Tree depth; HeaderUI shifts the expand or collapse glyph right by 11 pixels per level.
        /// </summary>
        int level = 0;

        public int Level
        {
            get { return this.level; }
            set { this.level = value; }
        }

        bool collapsed = false;
        public bool Collapsed
        {
            get { return collapsed; }
            set { this.collapsed = value; }
        }

        List<Header> childs = new List<Header>(); 

        public List<Header> Childs
        {
            get { return this.childs; }
            set { this.childs = value; }
        }
        internal ButtonElement leftButton = new ButtonElement();
        internal ButtonElement rightButton = new ButtonElement();

        /// <summary>
        /// Key is still unset when the buttons are built, so they only get a real key once the Key
        /// setter runs. The right button is marked as not left; both start visible.
        /// </summary>
        public Header()
        {
            ButtonElement left = new ButtonElement();
            left.Key = this.Key;
            left.Visible = true;
            leftButton = left;
            ButtonElement right = new ButtonElement();
            right.Key = this.Key;
            right.Left = false;
            right.Visible = true;
            rightButton = right;
        }
	
        bool visible = true;
        public bool Visible
        {
            get { return this.visible; }
            set { this.visible = value; }
        }

        Header parentHeader;

        public Header ParentHeader
        {
            get { return this.parentHeader; }
            set { this.parentHeader = value; }
        }

        
        /// <summary>
        /// Returns the caption, which is null until one is assigned.
        /// </summary>
        public override string ToString()
        {
            return this.Caption;
        }
    }
}
