using System;
using System.Runtime.Serialization;
using Calculation.Interfaces;
using Service;

namespace Calculation.Database
{
    /// <summary>
    /// Класс, представляющий главу пользовательских команд
    /// </summary>
    public class MainCommandsChapter : MainChapter, IType
    {
        /// <summary>
        /// Основной конструктор класса.
        /// </summary>
        /// <param name="info">Данные, необходимые для десериализации объекта.</param>
        /// <param name="context">Контекстная информация о десериализации.</param>
        protected MainCommandsChapter(SerializationInfo info, StreamingContext context):base(info, context){}

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public MainCommandsChapter()
        {
        }

        /// <summary>
        /// Конструктор класса для функции AddChapter
        /// </summary>
        /// <param name="parent">Ссылка на родительскую главу</param>
        /// <param name="type">Тип создаваемой главы</param>
        /// <param name="caption">Заголовок создаваемой главы</param>
        public MainCommandsChapter(BaseChapter parent, string type, string caption)
            : base(parent, type, caption)
        {
        }

        /// <summary>
        /// Функция инициализации
        /// </summary>
        public override void InitNew()
        {
            // ChapterType is set before base.InitNew runs, so the base initialisation already sees
            // an abstract chapter.
            ChapterType = ChapterType.Abstract;
            base.InitNew();

            // Type, Caption, image and ProductId are assigned after base.InitNew, so these values
            // override anything the base sets.
            Type                = "VisualSettings";
            this.Caption        = "Настройки";

            // The icon set here differs from the fallback in the ImageSource getter, which is used
            // only when no image is stored.
            this.ImageSource    = ImageResourceLoader.LoadImage(this.GetType(), "Calculation.Database.Icons.app_options.png");
            this.ProductId      = GuidHelper.MainCommands;
        }

        /// <summary>
        /// Свойство, возвращающее присвоенный данному объекту идентификатор типа в системе.
        /// </summary>
        int IType.TypeId
        {
            get
            {
                // Fixed type identifier; other chapters here use 4020 and 4021, so the value must
                // stay distinct.
                return 4019;
            }
        }

        /// <summary>
        /// Свойство, указывающее возможность удаления главы
        /// </summary>
        public override bool Deletable
        {
            // This chapter can never be deleted.
            get { return false; }
        }

        /// <summary>
        /// Свойство, возвращающее или задающее изображение, содержащееся в данном объекте.
        /// </summary>
        public override byte[] ImageSource
        {
            get
            {
                // Lazily loads a fallback icon on first read and stores it in the base property,
                // so later reads return the same array.
                if (base.ImageSource == null)
                {
                    base.ImageSource = ImageResourceLoader.LoadImage(this.GetType(), "Calculation.Database.Icons.certificate.png");
                }
                return base.ImageSource;
            }
            set { base.ImageSource = value; }
        }

        /// <summary>
        /// Метод, указывающий возможность создания глав внутри текущей главы.
        /// </summary>
        /// <returns>Ложь.</returns>
        public override bool CanCreateChapter()
        {
            return false;
        }

        /// <summary>
        /// Свойство, возвращающее или задающее элемент главы по индексу.
        /// </summary>
        /// <param name="i">Индекс объекта.</param>
        public override BaseChapter this[int i]
        {
            get
            {
                return Chapters[i];
            }
            set
            {
                // Assigning null is silently ignored and leaves the existing child in place.
                if (value != null)
                    Chapters[i] = value;
            }
        }

        /// <summary>
        /// Функция перезагрузки строчек
        /// </summary>
        /// <param name="time">Время, на которое производится загрузка</param>
        /// <returns>Всегда возвращает null</returns>
        public override ObjectBaseList ReloadRows(DateTime? time)
        {
            // This chapter has no rows of its own, so reloading always yields null; callers must
            // handle that.
            return null;
        }
    }
}
