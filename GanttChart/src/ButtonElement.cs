/*
 * Holds the state of a clickable button: a user key, hot and pressed flags, a nullable visibility
 * and which side it belongs to.
 */
using System;

namespace GanttChart
{
    class ButtonElement : BaseItem
    {
        private Object key;
        private Nullable<Boolean> visible = false;
        private Boolean hot = false;
        private Boolean pressed = false;
        /// <summary>
        /// ButtonElementUI draws a Right-arrow glyph when this is true and a Left-arrow glyph when
        /// it is false.
        /// </summary>
        public Boolean Left = true;

        public Nullable<Boolean> Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public Boolean Hot
        {
            get { return hot; }
            set { hot = value; }
        }

        public Boolean Pressed
        {
            get { return pressed; }
            set { pressed = value; }
        }

        public Object Key
        {
            get { return key; }
            set { key = value; }
        }
    }
}
