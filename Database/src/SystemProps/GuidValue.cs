namespace Calculation.Database.SystemProps
{
    using System;

    /// <summary>
    /// Системное свойство для ссылка на видимую строку
    /// Существует в двух видах - GuidValue и DirectRowValue
    /// DirectRowValue - используется для
    /// без какого либо лишнего кода, в то же время обеспечивая автомат.
    /// подстановку наименований для отображения
    /// GuidValue - способ отображения значения по ссылке используемый
    /// для распределенной БД, хотя можно использовать и DirectRowValue
    /// для небольших объемов данных
    /// </summary>
    public class GuidValue
    {
        Guid value;


        /// <summary>
        /// Shown when no row text is available. An empty Guid means no reference was set, and any
        /// other Guid means the referenced row was not found.
        /// </summary>
        public override string ToString()
        {
            if (value == Guid.Empty)
                return "Пустое значение";
            else
                return "Объект не найден";
        }

        #region VirtualProperties
        public Guid Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }
        #endregion
        public GuidValue(Guid value)
        {
            Value = value;
        }
    }
}
