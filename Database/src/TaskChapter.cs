/*
 * Defines the chapter that stores scheduled tasks; its rows are TaskRow objects. InitNew sets up a
 * new chapter with five task properties, in-base editing, its type and caption, an icon and the
 * Tasks product id. The icon is loaded from an embedded resource in InitNew and again, on demand,
 * by the ImageSource getter whenever no image is stored.
 */
using System;
using Service;
using Calculation.Interfaces;

namespace Calculation.Database
{
    public class TaskChapter : ChapterElement, IType
    {
        public TaskChapter()
        {
        }

        public override Type GetDataType()
        {
            return typeof(TaskRow);
        }

        public override void InitNew()
        {
            base.InitNew();

            // These property names must match the keys TaskRow reads through its indexer.
            PropertyTemplate prop = new PropertyTemplate("Task_Name", "Наименование");
            prop.Type = PropertyType.String;
            this.Properties.Add(prop);

            prop = new PropertyTemplate("Task_Period", "Периодичность");
            // The period is stored as a number; TaskRow turns it into TaskPeriod with
            // Convert.ToInt32.
            prop.Type = PropertyType.Enum;
            this.Properties.Add(prop);

            // Free text that TaskRow reads by period: a time of day for daily tasks, minutes for
            // hourly tasks and seconds for per-minute tasks.
            prop = new PropertyTemplate("Task_Time", "Настройки запуска");
            prop.Type = PropertyType.String;
            this.Properties.Add(prop);

            prop = new PropertyTemplate("Task_LastStart", "Время запуска");
            prop.Type = PropertyType.DateTime;
            this.Properties.Add(prop);

            prop = new PropertyTemplate("Task_ScriptName", "Скрипт выполнения");
            prop.Type = PropertyType.String;
            this.Properties.Add(prop);

            ChapterEditMode = EditMode.InBase;
            Type = "Tasks";
            Caption = "Задачи";
            ImageSource = ImageResourceLoader.LoadImage(this.GetType(), "Calculation.Database.Icons.Task.png");

            // TaskManager looks up this chapter by this same GuidHelper.Tasks id.
            ProductId = GuidHelper.Tasks;
        }

        int IType.TypeId
        {
            get { return 4026; }
        }

        
        /// <summary>
        /// The getter fills in a missing image the first time it is read, so reading ImageSource
        /// can change the stored value.
        /// </summary>
        public override byte[] ImageSource
        {
            get
            {
                if (base.ImageSource == null)
                {
                    base.ImageSource = ImageResourceLoader.LoadImage(this.GetType(), "Calculation.Database.Icons.Task.png");
                }
                return base.ImageSource;
            }
            set
            {
                base.ImageSource = value;
            }
        }
    }
}
