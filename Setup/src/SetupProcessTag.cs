/*
 * Holds one progress message for the setup window: the caption text, its kind as a
 * SetupProcessTagType, and a tooltip.
 */
using System;

namespace Setup
{
    class SetupProcessTag
    {
        string caption;
        SetupProcessTagType type;
        string toolTip;

        /// <summary>
        /// The tooltip starts out equal to the caption, and a caller can replace it afterwards
        /// through ToolTip.
        /// </summary>
        public SetupProcessTag(String caption, SetupProcessTagType type)
        {
            Caption = caption;
            ToolTip = caption;
            Type = type;
        }

        public String Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        internal SetupProcessTagType Type
        {
            get { return type; }
            set { type = value; }
        }

        public string ToolTip
        {
            get { return toolTip; }
            set { toolTip = value; }
        }
    }
}
