/*
 * Groups a chain of elements drawn in one color: AddElement links each new element to the previous
 * last one through PrevElement and NextElement, which ElementUI follows for its connector lines.
 * Series may hold nested series, and SetSelected selects or clears a series together with all of
 * its nested series.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GanttChart
{
    [Serializable]
    public class Series:BaseItem
    {
        object tag;

        public List<Element> Elements
        {
            get { return this.elements; }
            set { this.elements = value; }
        }
	    List<Element>elements = new List<Element>();

        /// <summary>
        /// The element takes the series and its current color; later changes to Color are not
        /// copied into elements already added.
        /// </summary>
        public void AddElement(Element elem)
        {
            elem.Series = this;
            elem.Color = this.Color;
            Element prev = null;
            // The first element added gets no previous element; each later one is linked both ways
            // with the element that was last before it.
            if (elements.Count > 0)

                prev = elements[elements.Count - 1];

            if (prev != null)
            {
                elem.PrevElement = prev;
                prev.NextElement = elem;
            }

            elements.Add(elem);
        }

        

        bool drawSelectedLine=true;

        public bool DrawSelectedLine
        {
            get { return drawSelectedLine; }
            set { drawSelectedLine = value; }
        }

        /// <summary>
        /// Sets selection on every element through ElementUI.Selected, which already cascades into
        /// nested elements; when clearing, it also resets main selection on each element and each
        /// of its direct children, then repeats for every nested series.
        /// </summary>
        public void SetSelected(bool value)
        {
            foreach (Element e in this.Elements)
            {
                e.UI.Selected = value;
                if (!value)
                {
                    (e.UI as ElementUI).MainSelected = false;
                    foreach (Element e2 in e.Elements)
                    {
                        (e2.UI as ElementUI).MainSelected = false;
                    }
                }
            }
            foreach (Series s in this.NestedSeries)
            {
                s.SetSelected(value);
            }
        }

        List<Series> nestedSeries = new List<Series>();

        public List<Series> NestedSeries
        {
            get { return this.nestedSeries; }
            set { this.nestedSeries = value; }
        }

        public object Tag
        {
            get { return this.tag; }
            set { this.tag = value; }
        }

        Color color = Color.DarkGreen;

        public Color Color
        {
            get { return this.color; }
            set { this.color = value; }
        }

        Color borderColor = Color.Black;

        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; }
        }
        
    }
}
