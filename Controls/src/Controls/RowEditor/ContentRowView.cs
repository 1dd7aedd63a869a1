/*
 * Card view that shows an editor form for the card's current row. ShowView picks the form id: the
 * chapter element's EditorFormName, replaced by the link template's FormName when the card holds a
 * "Link" object; if neither is set, the id stays null. It also flags the card so the base form
 * view reuses cached controls. CanShowView needs a content row and at least one object.
 */
using System;
using System.Linq;
using Calculation.Database;
using Calculation.Controls.CardViews;

namespace Calculation.Controls.RowEditor
{
    class ContentRowView : FormCardView
    {
        // оставлено для конструктора
        public ContentRowView()
            : base()
        {
        }

        public ContentRowView(Card card, ObjectBaseList obj, bool init)
            : base(card, obj, init)
        {
            // Ordering and naming values read by the base card view.
            Order = 5;
            ViewCount = 1;
            ViewName = "ContentRowView";
        }


        public override void SetObjects()
        {
            base.SetObjects();
        }

        public override void ShowView()
        {
            String form = null;
            if (Objects[0] is Row)
            {
                ChapterElement chapterElement = (Objects[0] as Row).ChapterElement;
                // An empty EditorFormName is skipped; a non-empty link template form name below
                // then takes precedence.
                if (chapterElement != null && chapterElement.Options.EditorFormName != String.Empty)
                    form = chapterElement.Options.EditorFormName;
                if (card.CurrentObjectsDict.ContainsKey("Link"))
                {
                    Link link = card.CurrentObjectsDict["Link"] as Link;
                    if (link != null && link.LinkTemplate.FormName != String.Empty)
                        form = link.LinkTemplate.FormName;
                }
            }
            // Обрабатывается в FormCardView.GetFormName(); Всегда должно возвращать TRUE для Row!!!
            card.CurrentObjectsDict["FormCardViewGetCachedControl"] = true;
            // May be null when the object is not a Row or no form name is set.
            FormId = form;
            base.ShowView();
        }
        public override string ToString()
        {
            return "Форма Редактора";
        }
        protected override bool CanShowView()
        {
            // Without a content row or any object there is nothing to edit, so the view is hidden.
            if (card.ContentObjectRow == null || Objects.Count < 1)
                return false;
            return true;
        }
    }
}
