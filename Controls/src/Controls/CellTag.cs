/*
 * Holds per-cell display settings for a grid cell: optional font style, foreground and two
 * background colours, an image and state text, together with the cell's value, display text,
 * column name, source object and property descriptor. Every member is a plain read/write property
 * with no validation, and the nullable style and colour properties stay null until set.
 */
using System;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Drawing;
using Calculation.Database;

namespace Calculation.Controls
{
	public class CellTag
	{
		private Image image;
        private FontStyle? fontStyle;
		private Color? foreColor;
		private Color? backColor;
        private Color? backColor2;
		private object tag;
		private object value;
		private string displayText;
		private string stateText = null;
		private string columnName;
		private object obj;
		private PropertyDescriptor pd;
		
		public CellTag()
		{
			
		}

        public FontStyle? FontStyle
		{
			get {return fontStyle;}
			set {fontStyle = value;}
		}
		
		public Color? ForeColor
		{
			get {return foreColor;}
			set {foreColor = value;}
		}
        
        public Color? BackColor
		{
			get {return backColor;}
			set {backColor = value;}
        }
        /// <summary>
        /// Falls back to BackColor while no second colour has been set, so setting only BackColor
        /// to Red makes both properties read Red; assigning null brings the fallback back.
        /// </summary>
        public Color? BackColor2
        {
            get {if (!backColor2.HasValue) return BackColor; else return backColor2;}
            set { backColor2 = value; }
        }
        public object Tag
		{
			get {return tag;}
			set {tag = value;}
		}

		public object Value
		{
			get {return value;}
			set {this.value = value;}
		}

		public string DisplayText
		{
			get {return displayText;}
			set {displayText = value;}
		}
		
		public string StateText
		{
			get {return stateText;}
			set {stateText = value;}
		}
		
		public string ColumnName
		{
			get {return columnName;}
			set {columnName = value;}
		}
		
		public object Object
		{
			get {return obj;}
			set {obj = value;}
		}
		
		public PropertyDescriptor PropertyDescriptor
		{
			get {return pd;}
			set {pd = value;}
		}

        public Image Image { get => image; set => image = value; }
    }
}
