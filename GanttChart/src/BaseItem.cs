/*
 * Holds an item's user-defined tag and the UI object that draws it; the UI link is left out when
 * the item is serialized.
 */
using System;

namespace GanttChart {
    [Serializable]
    public class BaseItem {
        [NonSerialized]
        private BaseUI ui;
        private Object tag;
        public BaseUI UI {
            get { return ui; }
            set { ui = value; }
        }
        public Object Tag {
            get { return tag; }
            set { tag = value; }
        }
    }
}
