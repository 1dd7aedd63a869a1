/*
 * Defines the chapter that holds toolbar rows: GetDataType makes it create ToolBarRow items, and
 * InitNew adds the three templates those rows read, then sets the chapter's edit mode, type,
 * caption, icon and product id.
 */
using System;
using Calculation.Interfaces;
using Service;

namespace Calculation.Database
{
    public class ToolBarChapter : ChapterElement, IType
    {
        public ToolBarChapter()
        {
        }

        public override Type GetDataType()
        {
            return typeof(ToolBarRow);
        }

        /// <summary>
        /// Функция инициализации при создании новой главы
        /// </summary>
        public override void InitNew()
        {
            // Unlike CommandChapter.Update, each template below is added without first looking it
            // up by name.
            base.InitNew();
            PropertyTemplate p;

            p = new PropertyTemplate("ToolBar_Name", "Наименование");
            p.Type = PropertyType.String;
            Properties.Add(p);

            // ToolBar_ToolBarBefore names the toolbar this one follows, and ToolBar_Y is an
            // integer level that ToolBarRow.ToolBarY reads with Convert.ToInt32.
            p = new PropertyTemplate("ToolBar_ToolBarBefore", "Тулбар после которого идет текущий");
            p.Type = PropertyType.String;
            Properties.Add(p);

            p = new PropertyTemplate("ToolBar_Y", "Уровень по вертикали");
            p.Type = PropertyType.Integer;
            Properties.Add(p);

            ChapterEditMode = EditMode.InBase;
            Type = "Toolbars";
            this.Caption = "Панели инструментов";
            this.ImageSource = ImageResourceLoader.LoadImage(this.GetType(), "Calculation.Database.Icons.Control-Toggle Button.png");
            this.ProductId = GuidHelper.ToolBars;
        }

        /// <summary>
        /// Свойство, возвращающее присвоенный данному объекту идентификатор типа в системе.
        /// </summary>
        int IType.TypeId
        {
            get
            {
                return 4021;
            }
        }

        /// <summary>
        /// Свойство, возвращающее или задающее изображение, содержащееся в данном объекте.
        /// </summary>
        public override byte[] ImageSource
        {
            get
            {
                // When no image is stored, the embedded icon is loaded and cached in the base
                // property, so later reads return the cached bytes.
                if (base.ImageSource == null)
                {
                    base.ImageSource = ImageResourceLoader.LoadImage(this.GetType(), "Calculation.Database.Icons.Control-Toggle Button.png");
                }
                return base.ImageSource;
            }
            set { base.ImageSource = value; }
        }
    }
}
