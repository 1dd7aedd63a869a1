/*
 * Represents one bar of a chart series: a start–end time span with a user key, caption, tooltip
 * and drawing style (fill colour, optional hatch, border colour and width). Elements form trees
 * through Elements and ParentElement, and chains through NextElement and PrevElement. AddElement
 * fills in a child's Series, fill colour and parent from this element, so this element's Series
 * must be set first. ApplyStyle copies a shared ElementColor onto the element's own style fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;

namespace GanttChart {
    public class Element : BaseItem {
        /// <summary>
        /// These neighbour links are only stored here; nothing in this class sets or keeps them
        /// consistent.
        /// </summary>
        private Element nextElement;                
        private Element prevElement;
        private Element parentElement;
        private String caption;
        private Series series;        
        private DateTime start;
        private DateTime end;
        private Object key;
        private String notifyMessage = null;
        /// <summary>
        /// Copied from ElementColor.Width by ApplyStyle; defaults to 1.
        /// </summary>
        private Single width = 1.0f;
        private TopElementStyle topElement = TopElementStyle.Normal;
        private List<Element> elements = new List<Element>();
        private ElementStyle foreStyle = ElementStyle.None;        
        private Color color = Color.WhiteSmoke;
        /// <summary>
        /// Null means the element has no hatch pattern.
        /// </summary>
        private HatchStyle? hatchStyle = null;
        private Color hatchColor = Color.Transparent;
        private Boolean gradient = false;
        private Color borderColor = Color.Black;
        private Boolean inGroup = false;
        private String toolTip = String.Empty;
        
        /// <summary>
        /// Start and end are stored as given; nothing checks that start comes before end.
        /// </summary>
        public Element(DateTime start, DateTime end, Object key)
        {
            this.Start = start;
            this.End = end;
            this.Key = key;
        }        

        public void ApplyStyle(ElementColor style) {
            // BorderColor must be assigned before HatchColor because its setter overwrites
            // HatchColor; the later line restores the style's hatch colour.
            this.BorderColor = style.BorderColor;
            this.Color = style.Color;
            this.HatchColor = style.HatchColor;
            this.HatchStyle = style.HatchStyle;
            this.Width = style.Width; 
        }
        
        /// <summary>
        /// Notify message.
        /// </summary>
        public String NotifyMessage {
            get { return notifyMessage; }
            set { notifyMessage = value; }
        }
        /// <summary>
        /// Element width.
        /// </summary>
        public Single Width {
            get { return width; }
            set { width = value; }
        }

        public TopElementStyle TopElement {
            get { return topElement; }
            set { topElement = value; }
        }

        /// <summary>
        /// Inner collection of Elements.
        /// </summary>
        public List<Element> Elements {
            get { return elements; }
            // Assigning a whole list does not set ParentElement, Series or Color on the new
            // children, unlike AddElement.
            set { elements = value; }
        }
        /// <summary>
        /// Add new element to inner collection.
        /// </summary>
        /// <param name="elem">Element.</param>
        public void AddElement(Element elem)
        {
            // Needs this element's Series set, since the child takes Series.Color as its fill
            // colour. Nothing stops the same child being added twice; it would then appear twice
            // in the list.
            elem.Series = this.Series;
            elem.Color = this.Series.Color;
            elem.ParentElement = this;
            elements.Add(elem); 
        }

        public override string ToString() {
            // Gives the start date and time, a semicolon, then the end date and time, all in the
            // current culture's short formats.
            return Start.ToShortDateString() + " " + Start.ToShortTimeString() + ";  " +
                End.ToShortDateString() + " " + End.ToShortTimeString();
        }

        public ElementStyle ForeStyle {
            get { return foreStyle; }
            set { foreStyle = value; }
        }

        public Color Color {
            get { return color; }
            set { color = value; }
        }

        public HatchStyle? HatchStyle {
            get { return hatchStyle; }
            set { hatchStyle = value; }
        }

        public Color HatchColor {
            get { return hatchColor; }
            set { hatchColor = value; }
        }

        public Boolean Gradient {
            get { return gradient; }
            set { gradient = value; }
        }

        public Color BorderColor {
            get { return borderColor; }
            // Setting the border also copies the current fill colour into HatchColor, replacing
            // any hatch colour set earlier.
            set { borderColor = value; this.HatchColor = color; }
        }

        /// <summary>
        /// Browsable(false) keeps these links out of property grids.
        /// </summary>
        [Browsable(false)]
        public Element NextElement {
            get { return nextElement; }
            set { nextElement = value; }
        }
        
        [Browsable(false)]
        public Element PrevElement {
            get { return prevElement; }
            set { prevElement = value; }
        }
        
        [Browsable(false)]
        public Element ParentElement {
            get { return parentElement; }
            set { parentElement = value; }
        }
        
        public Boolean InGroup {
            get { return inGroup; }
            set { inGroup = value; }
        }
        /// <summary>
        /// Element caption.
        /// </summary>
        public String Caption {
            get { return caption; }
            set { caption = value; }
        }
        /// <summary>
        /// ToolTip on Element.
        /// </summary>
        public String ToolTip {
            get {
                // The empty default falls back to Caption, which may itself be null; a tooltip
                // explicitly set to null is returned as null.
                if (toolTip == string.Empty) return Caption;
                else return toolTip;
            }
            set { toolTip = value; }
        }
        /// <summary>
        /// Series.
        /// </summary>
        public Series Series {
            get { return series; }
            set { series = value; }
        }
        /// <summary>
        /// Datetime start of Element.
        /// </summary>
        public DateTime Start {
            get { return start; }
            set { start = value; }
        }
        /// <summary>
        /// Datetime end of Element.
        /// </summary>
        public DateTime End {
            get { return end; }
            set { end = value; }
        }
        /// <summary>
        /// User defined key property.
        /// </summary>
        public Object Key {
            get { return key; }
            set { key = value; }
        }
    }
}
