// Stands in for DevExpress.XtraLayout.BaseLayoutItem: an item of a layout control, placed at Location with Size inside its parent group.
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraLayout.ViewInfo;

namespace DevExpress.XtraLayout
{
    public class BaseLayoutItem : Component, ISupportInitialize
    {
        private LayoutVisibility visibility = LayoutVisibility.Always;
        private Point location;
        private Size size = new Size(100, 24);
        private string text = string.Empty;
        private bool textVisible = true;
        private Image image;
        private BaseLayoutItemOptionsToolTip optionsToolTip = new BaseLayoutItemOptionsToolTip();
        private int initCount;

        public BaseLayoutItem()
        {
            AppearanceItemCaption.Changed += (s, e) => OnChanged();
        }

        public string Name { get; set; }

        public string CustomizationFormText { get; set; }

        public object Tag { get; set; }

        public LayoutGroup Parent { get; internal set; }

        public virtual LayoutControl Owner
        {
            get { return Parent?.Owner; }
        }

        public Utils.Padding Padding { get; set; } = new Utils.Padding(5);

        public Utils.Padding Spacing { get; set; }

        public Point Location
        {
            get { return location; }
            set { location = value; OnChanged(); }
        }

        public Size Size
        {
            get { return size; }
            set { size = value; OnChanged(); }
        }

        public int Width
        {
            get { return size.Width; }
            set { Size = new Size(value, size.Height); }
        }

        public int Height
        {
            get { return size.Height; }
            set { Size = new Size(size.Width, value); }
        }

        public Rectangle Bounds
        {
            get { return new Rectangle(location, size); }
        }

        public LayoutVisibility Visibility
        {
            get { return visibility; }
            set
            {
                if (visibility == value) return;
                visibility = value;
                if (value == LayoutVisibility.Never) OnItemHiding();
                else OnItemRestored();
                UpdateVisibility();
                OnChanged();
            }
        }

        public bool IsHidden
        {
            get { return visibility == LayoutVisibility.Never || visibility == LayoutVisibility.OnlyInCustomization; }
        }

        public virtual string Text
        {
            get { return text; }
            set { text = value ?? string.Empty; OnChanged(); }
        }

        public virtual bool TextVisible
        {
            get { return textVisible; }
            set { textVisible = value; OnChanged(); }
        }

        public virtual Image Image
        {
            get { return image; }
            set { image = value; OnChanged(); }
        }

        public virtual BaseLayoutItemOptionsToolTip OptionsToolTip
        {
            get { return optionsToolTip; }
            set { optionsToolTip = value ?? new BaseLayoutItemOptionsToolTip(); }
        }

        public virtual AppearanceObject AppearanceItemCaption { get; } = new AppearanceObject();

        public bool IsLoading
        {
            get { return initCount > 0; }
        }

        public virtual void BeginInit()
        {
            initCount++;
        }

        public virtual void EndInit()
        {
            if (initCount > 0) initCount--;
            if (initCount == 0) OnChanged();
        }

        public virtual void Update()
        {
            OnChanged();
        }

        public event EventHandler Click;

        protected virtual void OnClick(EventArgs e)
        {
            Click?.Invoke(this, e);
        }

        // Places the item and the rest of the layout again.
        protected void ComplexUpdate(bool updateLayout, bool updateViewInfo, bool invalidate)
        {
            OnChanged();
            if (invalidate) Owner?.Invalidate();
        }

        protected virtual void OnItemHiding()
        {
        }

        protected virtual void OnItemRestored()
        {
        }

        // Shows or hides what the item places on the layout control.
        protected virtual void UpdateVisibility()
        {
        }

        protected virtual BaseLayoutItemViewInfo CreateViewInfo()
        {
            return new BaseLayoutItemViewInfo(this);
        }

        // Lets the layout control place the items again.
        protected void OnChanged()
        {
            if (initCount == 0) Owner?.PerformItemsLayout();
        }

        internal virtual void Arrange(LayoutControl control, Point origin, bool visible)
        {
        }
    }
}
