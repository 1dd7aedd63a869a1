using System;
using System.ComponentModel;
using System.Windows.Forms;
using Calculation.Database;

namespace Calculation.Controls.CardViews
{
    /// <summary>
    /// Properties of the link the object was opened from (the card's "Link" entry). The link is
    /// saved with the card.
    /// </summary>
    public class LinkPropsCardView : BaseCardView
    {
        public IxsafenPropertyGrid pgProps;

        public LinkPropsCardView(Card card, ObjectBaseList obj, bool init) : base(card, obj, init)
        {
            if (init)
            {
                pgProps = new IxsafenPropertyGrid();
                pgProps.Dock = DockStyle.Fill;
                pgProps.PropertyValueChanged += new PropertyValueChangedEventHandler(pgProps_PropertyValueChanged);
                Controls.Add(pgProps);
            }
            Order = 25;
        }

        private void pgProps_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            changed = true;
            card.OnChanged();
        }

        protected override bool CanShowView()
        {
            return base.CanShowView() && Link != null;
        }

        public override void ShowView()
        {
            base.ShowView();
            pgProps.SelectedObject = Link;
        }

        public override bool OnSave(CancelEventArgs e = null)
        {
            if (changed && Link != null && !card.UseCachedObject)
            {
                Link.Save();
                changed = false;
            }
            return base.OnSave(e);
        }

        public override string ToString()
        {
            return "Свойства связи";
        }
    }
}
