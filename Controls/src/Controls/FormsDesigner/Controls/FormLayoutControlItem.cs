/*
 * Hosts a form control inside a DevExpress layout item. When that control exposes a property
 * descriptor, the item derives its caption, tooltip, icon and caption boldness from the descriptor
 * and from the property flags of the element behind it. Alt-click opens a flags editor, and
 * Ctrl-click outside design mode clears the Edit flag; both paths then refresh the hosted control.
 * The item listens to the hosted control's VisibleChanged event and mirrors the control's own
 * hidden state into its layout visibility. Caption alignment follows the global AutoSizeCaptions
 * view option.
 */
using System;
using System.Drawing;

using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;

using Calculation.BaseControls;
using System.Windows.Forms;
using System.ComponentModel;
using Calculation.Database;
using ActiproSoftware.Text;
using Service;

namespace Calculation.Controls.FormsDesigner.Controls
{
    public class FormLayoutControlItem : LayoutControlItem
    {
        
        /// <summary>
        /// Nesting depth of BeginInit/EndInit pairs: incremented after base.BeginInit and
        /// decremented before base.EndInit.
        /// </summary>
        private int initCount = 0;

        public FormLayoutControlItem()
            :base()
        {
            Init();
        }

        public FormLayoutControlItem(LayoutControlGroup parent)
            : base(parent)
        {
            Init();
        }
        public FormLayoutControlItem(LayoutControl layoutControl, Control control)
            : base(layoutControl, control)
        {
            Init();
        }

        /// <summary>
        /// Shared by all three constructors. Reading AppearanceItemCaption here goes through the
        /// override below, so a property control passed to the third constructor already gets its
        /// caption font style set.
        /// </summary>
        private void Init()
        {
            Click += new EventHandler(FormLayoutControlItem_Click);
            AppearanceItemCaption.BackColor = Color.Transparent;
            AppearanceItemCaption.BackColor2 = Color.Transparent;
        }

        /// <summary>
        /// ModifierKeys is compared with ==, so only Alt alone or Ctrl alone triggers a branch.
        /// Alt+Shift or Ctrl+Alt does nothing, and the two branches can never both run.
        /// </summary>
        void FormLayoutControlItem_Click(object sender, EventArgs e)
        {
            if (Control.ModifierKeys == Keys.Alt)
            {
                IPropertyDescriptorItem item = Control as IPropertyDescriptorItem;
                EditFlags(item);
            }

            if (Control.ModifierKeys == Keys.Control)
            {
                // Only the Ctrl reset is blocked in design mode; the Alt editor opens either way.
                if (!DesignMode)
                {
                    IPropertyDescriptorItem item = Control as IPropertyDescriptorItem;
                    if (item != null && item.PropertyDescriptor is PropPropertyDescriptor)
                    {
                        (item.PropertyDescriptor as PropPropertyDescriptor).Elem.ResetPropertyFlag(item.PropName, PropertyFlags.Edit);
                        (item as BaseFormControl).Refresh();
                    }
                }
            }

        }

        /// <summary>
        /// Reads the current flags for the property, lets FlagsEditor produce a new value, and
        /// stores it on the element. It then passes both old and new values to the element's
        /// PropertyFlagChanged before refreshing the control. Controls without a
        /// PropPropertyDescriptor are ignored.
        /// </summary>
        internal static void EditFlags(IPropertyDescriptorItem elem)
        {
            if (elem != null && elem.PropertyDescriptor is PropPropertyDescriptor)
            {
                FlagsEditor editor = new FlagsEditor();
                PropertyFlags curr = (elem.PropertyDescriptor as PropPropertyDescriptor).Elem.GetPropertyFlags(elem.PropName);
                PropertyFlags val = editor.EditValue<PropertyFlags>(curr);
                (elem.PropertyDescriptor as PropPropertyDescriptor).Elem.SetPropertyFlags(elem.PropName, val);
                ((elem.PropertyDescriptor as PropPropertyDescriptor).Elem as DBObject).PropertyFlagChanged(elem.PropName, curr, val, PropertyFlags.None, true);
                (elem as BaseFormControl).Refresh();
            }
        }

        protected override void OnItemHiding()
        {
            base.OnItemHiding();
        }

        protected override void OnItemRestored()
        {
            base.OnItemRestored();
        }

        /// <summary>
        /// True maps to LayoutVisibility.Never and false to Always; Visibility is only written when
        /// the mapped value differs from the current one.
        /// </summary>
        public bool Hidded
        {
            get
            {
                return Visibility == LayoutVisibility.Never;
            }
            set
            {
                LayoutVisibility val = LayoutVisibility.Always;
                if (!value)
                    val = LayoutVisibility.Always;
                else
                    val = LayoutVisibility.Never;
                if (Visibility != val)
                {
                    Visibility = val;
                }
            }
        }

        /// <summary>
        /// Lets code in the same assembly force the item to re-run the base ComplexUpdate.
        /// </summary>
        internal void UpdateSize()
        {
            ComplexUpdate(true, true, true);
        }

        protected override void UpdateVisibility()
        {
            base.UpdateVisibility();

        }



        public override void BeginInit()
        {
            base.BeginInit();
            initCount++;
        }


        public override void EndInit()
        {
            initCount--;
            base.EndInit();
        }

        /// <summary>
        /// The setter moves the VisibleChanged subscription from the old control to the new one
        /// before passing it to the base, so only the current control is listened to. Re-assigning
        /// the same control unsubscribes and then resubscribes, which leaves exactly one handler.
        /// </summary>
        public override Control Control
        {
            get
            {
                return base.Control;
            }
            set
            {
                if (Control != null)
                {
                    Control.VisibleChanged -= Control_VisibleChanged;
                }
                if (value != null)
                    value.VisibleChanged += Control_VisibleChanged;

                base.Control = value;
            }
        }

        /// <summary>
        /// While AutoSizeCaptions is on, the getter reports AutoSize whatever was assigned. The
        /// setter still stores its value, and that value shows again once the option is turned off.
        /// </summary>
        public override TextAlignModeItem TextAlignMode
        {
            get
            {
                if (Calculation.Service.Options.Instance.ViewOptions.AutoSizeCaptions)
                {
                    return TextAlignModeItem.AutoSize;
                }
                else
                    return base.TextAlignMode;
            }
            set => base.TextAlignMode = value;
        }

        public override Size TextSize
        {
            get
            {
                return base.TextSize;
            }
            set
            {
                base.TextSize=value;
            }
        }
        

        public override int TextToControlDistance
        {
            get
            {
                return base.TextToControlDistance;
            }
            set
            {
                base.TextToControlDistance = value;
            }
        }

        /// <summary>
        /// Returns early when the owner is not a Control or is not visible, so items in a hidden
        /// layout keep their visibility. Otherwise the control's IShowElement.Hidded is mapped the
        /// same way as the Hidded property above: true becomes Never, false becomes Always.
        /// </summary>
        internal void CheckVisibility()
        {
            Control control1 = Owner as Control;
            if (control1 == null || !control1.Visible)
            {
                return;
            }
            FormUserControl form = (Owner as FormLayoutControl).FindFormUserControl();
            IShowElement elem = Control as IShowElement;
            if (elem != null)
            {
                LayoutVisibility val = LayoutVisibility.Always;
                if (!elem.Hidded)
                    val = LayoutVisibility.Always;
                else
                    val = LayoutVisibility.Never;
                if (Visibility != val)
                {
                    Visibility = val;
                }
            }

        }

        /// <summary>
        /// Raised by the hosted control because of the subscription made in the Control setter.
        /// </summary>
        void Control_VisibleChanged(object sender, EventArgs e)
        {
            CheckVisibility();
        }

        /// <summary>
        /// Removing Click with a new delegate works because delegate equality compares the target
        /// and the method, not the instance.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (Control != null)
                Control.VisibleChanged -= Control_VisibleChanged;
            Click -= new EventHandler(FormLayoutControlItem_Click);
        }

        /// <summary>
        /// The setter keeps the last assigned value in visibleDefault as well as passing it to the
        /// base.
        /// </summary>
        public override bool TextVisible
        {
            get
            {
                return base.TextVisible;
            }
            set
            {
                visibleDefault = value;
                base.TextVisible = value;
            }
        }

        bool visibleDefault = true;

        /// <summary>
        /// The tooltip is rewritten on every read for property controls. It uses the descriptor's
        /// Description, or the control's PropName when there is no descriptor. For example, a
        /// control with PropName "Width" and no descriptor gets the tooltip "Width".
        /// </summary>
        public override BaseLayoutItemOptionsToolTip OptionsToolTip
        {
            get
            {
                if ((Control is IPropertyDescriptorItem))
                {
                    PropertyDescriptor desc = (Control as IPropertyDescriptorItem).PropertyDescriptor;
                    string descr = "";
                    if (desc != null)
                    {
                        descr = desc.Description;
                    }
                    else
                        descr = (Control as IPropertyDescriptorItem).PropName;
                    base.OptionsToolTip.ToolTip=descr;
                    
                }
                return base.OptionsToolTip;
            }
            set
            {
                base.OptionsToolTip=value;
            }
        }

        /// <summary>
        /// Bold marks properties whose Edit flag is set, and regular marks the rest. The lookup
        /// uses the descriptor's Name, while the click handlers use the control's PropName.
        /// Controls without a PropPropertyDescriptor keep whatever style is already set.
        /// </summary>
        public override DevExpress.Utils.AppearanceObject AppearanceItemCaption
        {
            get
            {
                if ((Control is IPropertyDescriptorItem))
                {
                    PropPropertyDescriptor desc = ((Control as IPropertyDescriptorItem).PropertyDescriptor) as PropPropertyDescriptor;
                    if (desc != null)
                    {
                        if (desc.Elem.PropertyFlagExist(desc.Name, PropertyFlags.Edit))
                        {
                            base.AppearanceItemCaption.FontStyleDelta = FontStyle.Bold;
                        }
                        else
                        {
                            base.AppearanceItemCaption.FontStyleDelta = FontStyle.Regular;
                        }
                    }
                }
                return base.AppearanceItemCaption;
            }
        }


        /// <summary>
        /// CheckPropChanged takes priority over Import: with both flags set, the changed icon is
        /// shown. With neither flag, or without a PropPropertyDescriptor, the base image is
        /// returned.
        /// </summary>
        public override Image Image
        {
            get
            {
                if ((Control is IPropertyDescriptorItem))
                {
                    PropPropertyDescriptor desc = ((Control as IPropertyDescriptorItem).PropertyDescriptor) as PropPropertyDescriptor;
                    if (desc != null)
                    {
                        if (desc.Elem.PropertyFlagExist(desc.Name,PropertyFlags.CheckPropChanged))
                        {
                            return IxsafenIcons.ImportChanged;
                        }
                        else
                        if (desc.Elem.PropertyFlagExist(desc.Name, PropertyFlags.Import))
                        {
                            return IxsafenIcons.Imported;
                        }
                    }
                    return base.Image;
                }
                else
                    return base.Image;
            }
            set
            {
                base.Image = value;
            }
        }

        
        /// <summary>
        /// Caches the caption last pushed to base.Text, so the getter only writes base.Text when
        /// the derived caption actually changes.
        /// </summary>
        string caption1="";
        /// <summary>
        /// For property controls the getter derives the caption from DisplayName, or from PropName
        /// when there is no descriptor. A value assigned through the setter therefore lasts only
        /// until the next read differs from it.
        /// </summary>
        public override string Text
        {
            get
            {
                if ((Control is IPropertyDescriptorItem))
                {
                    PropertyDescriptor descr = (Control as IPropertyDescriptorItem).PropertyDescriptor;
                    string text="";
                    if (descr != null)
                    {
                        text = descr.DisplayName;
                    }
                    else
                        text = (Control as IPropertyDescriptorItem).PropName;
                    if (caption1 != text)
                    {
                        caption1 = text;
                        base.Text = text;
                    }
                    return base.Text;
                }
                else
                    return base.Text;
            }
            set
            {
                caption1 = value;
                base.Text = value;
            }
        }
    }


}
