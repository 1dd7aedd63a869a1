/*
 * Defines the chapter that holds command rows: GetDataType makes it create CommandRow items, and
 * InitNew runs Update and then sets the new chapter's edit mode, type, caption, icon and product
 * id. Update builds the property templates that CommandRow reads through its string-keyed indexer,
 * so the template names here must match the keys used there. The chapter's fixed type id 4020 is
 * separate from the row's own 1015.
 */
using System;
using Calculation.Interfaces;
using System.ComponentModel;
using Service;

namespace Calculation.Database
{
    public class CommandChapter : ChapterElement, IType, IUpdatableChapter
    {
        public CommandChapter()
        {
        }

        /// <summary>
        /// Rows of this chapter are CommandRow instances, whose getters read the templates added by
        /// Update.
        /// </summary>
        public override Type GetDataType()
        {
            return typeof(CommandRow);
        }

        /// <summary>
        /// Функция инициализации при создании новой главы
        /// </summary>
        public override void InitNew()
        {
            // base.InitNew runs first so that base initialization is done before Update adds
            // templates to Properties.
            base.InitNew();

            Update();

            ChapterEditMode = EditMode.InBase;
            Type = "Commands";
            this.Caption = "Команды";
            // The ImageSource getter loads the same embedded icon when the stored image is null,
            // so a chapter loaded without an image still gets this icon.
            this.ImageSource = ImageResourceLoader.LoadImage(this.GetType(), "Calculation.Database.Icons.Control-Interactive Button.png");
            this.ProductId = GuidHelper.Commands;
        }

        /// <summary>
        /// Свойство, возвращающее присвоенный данному объекту идентификатор типа в системе.
        /// </summary>
        int IType.TypeId
        {
            get
            {
                // A constant id, distinct from 4021 used by ToolBarChapter and 4019 used by
                // MainCommandsChapter.
                return 4020;
            }
        }

        /// <summary>
        /// Свойство, возвращающее или задающее изображение, содержащееся в данном объекте.
        /// </summary>
        public override byte[] ImageSource
        {
            get
            {
                // Lazy fallback: when no image is stored, the embedded icon is loaded and cached
                // in the base property, and later reads return the cached bytes.
                if (base.ImageSource == null)
                {
                    base.ImageSource = ImageResourceLoader.LoadImage(this.GetType(), "Calculation.Database.Icons.Control-Interactive Button.png");
                }
                return base.ImageSource;
            }
            set { base.ImageSource = value; }
        }

        /// <summary>
        /// Each template is looked up by name and added only when absent, so running Update on an
        /// existing chapter keeps the templates it already has, adds only the missing ones and
        /// creates no duplicates on repeated calls.
        /// </summary>
        public void Update()
        {
            PropertyTemplate p;
            
            // Command_Name, Command_Caption and Command_ManagerName hold the command's name, its
            // caption and the name of the script that CommandRow looks up in the ScriptManager on
            // each execute or status call.
            p = Properties["Command_Name"];
            if (p == null)
            {
                p = new PropertyTemplate("Command_Name", "Наименование");
                p.Type = PropertyType.String;
                Properties.Add(p);
            }

            p = Properties["Command_Caption"];
            if (p == null)
            {
                p = new PropertyTemplate("Command_Caption", "Заголовок");
                p.Type = PropertyType.String;
                Properties.Add(p);
            }

            p = Properties["Command_ManagerName"];
            if (p == null)
            {
                p = new PropertyTemplate("Command_ManagerName", "Наименование скрипта исполнения");
                p.Type = PropertyType.String;
                Properties.Add(p);
            }

            // The *In and *Before templates are plain strings naming the toolbar, menu and
            // context-menu elements that place the command, and nothing here checks that a named
            // element exists.
            p = Properties["Command_ToolBar"];
            if (p == null)
            {
                p = new PropertyTemplate("Command_ToolBar", "Тулбар в котором находится текущий");
                p.Type = PropertyType.String;
                Properties.Add(p);
            }

            p = Properties["Command_ToolBarIn"];
            if (p == null)
            {
                p = new PropertyTemplate("Command_ToolBarIn", "Элемент тулбара в котором находится текущий");
                p.Type = PropertyType.String;
                Properties.Add(p);
            }

            p = Properties["Command_ToolBarBefore"];
            if (p == null)
            {
                p = new PropertyTemplate("Command_ToolBarBefore", "Элемент тулбара перед которым идет текущий");
                p.Type = PropertyType.String;
                Properties.Add(p);
            }

            p = Properties["Command_MainMenuIn"];
            if (p == null)
            {
                p = new PropertyTemplate("Command_MainMenuIn", "Элемент меню в котором находится текущий");
                p.Type = PropertyType.String;
                Properties.Add(p);
            }

            p = Properties["Command_MainMenuBefore"];
            if (p == null)
            {
                p = new PropertyTemplate("Command_MainMenuBefore", "Элемент меню перед которым идет текущий");
                p.Type = PropertyType.String;
                Properties.Add(p);
            }

            p = Properties["Command_ContextMenuIn"];
            if (p == null)
            {
                p = new PropertyTemplate("Command_ContextMenuIn", "Элемент контекстного меню в котором находится текущий");
                p.Type = PropertyType.String;
                Properties.Add(p);
            }

            p = Properties["Command_ContextMenuBefore"];
            if (p == null)
            {
                p = new PropertyTemplate("Command_ContextMenuBefore", "Элемент контекстного меню перед которым идет текущий");
                p.Type = PropertyType.String;
                Properties.Add(p);
            }

            p = Properties["Command_BeginGroup"];
            if (p == null)
            {
                p = new PropertyTemplate("Command_BeginGroup", "Начинать новую группу");
                p.Type = PropertyType.Boolean;
                Properties.Add(p);
            }

            p = Properties["Command_CreateToolbar"];
            if (p == null)
            {
                p = new PropertyTemplate("Command_CreateToolbar", "Создать элемент тулбара");
                p.Type = PropertyType.Boolean;
                Properties.Add(p);
            }
            // The default is assigned outside the if, so every Update reapplies it, even to a
            // template that already existed; for example, an existing Command_CreateToolbar with
            // another default is reset to "Да".
            p.DefaultValue = "Да";

            p = Properties["Command_CreateMainMenu"];
            if (p == null)
            {
                p = new PropertyTemplate("Command_CreateMainMenu", "Создать элемент меню");
                p.Type = PropertyType.Boolean;
                Properties.Add(p);
            }
            p.DefaultValue = "Да";

            p = Properties["Command_CreateContextMenu"];
            if (p == null)
            {
                p = new PropertyTemplate("Command_CreateContextMenu", "Создать элемент контекстного меню");
                p.Type = PropertyType.Boolean;
                Properties.Add(p);
            }
            // The context-menu flag defaults to "Нет", unlike the toolbar and main-menu flags
            // above.
            p.DefaultValue = "Нет";

            p = Properties["Command_HotKey"];
            if (p == null)
            {
                p = new PropertyTemplate("Command_HotKey", "Горячая клавиша");
                p.Type = PropertyType.Integer;
                // Browsable is set to false only when the template is created; CommandRow exposes
                // this value through its own browsable HotKey property, which reads and writes it
                // as an integer.
                p.Browsable = false;
                Properties.Add(p);
            }
        }
    }
}
