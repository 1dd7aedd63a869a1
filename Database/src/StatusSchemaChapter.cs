/*
 * Defines the status-schema chapter, whose rows are StatusSchemaRow. InitNew runs Update and then
 * sets edit mode, type, caption, icon and product id. Update adds name and caption templates and
 * an ObjectId-type link template to the status chapter, each only when missing.
 */
using System;
using Calculation.Interfaces;
using Calculation.Service;
using System.Xml.Serialization;
using Service;



namespace Calculation.Database
{
    public class StatusSchemaChapter : ChapterElement, IType, IUpdatableChapter
    {
        public StatusSchemaChapter()
        {            
        }

        public override Type GetDataType()
        {
            return typeof(StatusSchemaRow);
        }

        public override void InitNew()
        {
            base.InitNew();
            Update();
            this.ChapterEditMode = EditMode.InBase;
            this.Type = "StatusSchema";
            this.Caption = "Схема статусов объекта";
            ImageSource = global::Service.ImageResourceLoader.LoadImage(this.GetType(), "Calculation.Database.Icons.components.png");
            this.ProductId = GuidHelper.StatusSchema;
        }

        /// <summary>
        /// Repeated calls add nothing, because each template and the link template are added only
        /// when they are not found.
        /// </summary>
        public void Update()
        {
            PropertyTemplate pt = Properties["Schema_Name"];
            if (pt == null)
            {
                pt = new PropertyTemplate("Schema_Name", "Наименование");
                pt.Type = PropertyType.String;
                Properties.Add(pt);
            }

            pt = Properties["Schema_Caption"];
            if (pt == null)
            {
                pt = new PropertyTemplate("Schema_Caption", "Заголовок");
                pt.Type = PropertyType.String;
                Properties.Add(pt);
            }


            if (ConsistedChapters.FindByChildChapterId(GuidHelper.Status, true) == null)
            {
                //связь с состояниями раздела
                LinkTemplate linkTempl = new LinkTemplate();
                linkTempl.ChildChapterId = GuidHelper.Status;

                //первичные запросы таблицы "Схемы статусов объекта" делались по ChapterId, поэтому задаем такую связь раздела
                linkTempl.LinkTemplateType = LinkTemplateType.ObjectId;
                ConsistedChapters.Add(linkTempl);
            }
        }

        #region IType Members
        int IType.TypeId
        {
            get
            {
                return 4030;
            }
        }
        #endregion
    }    
}
