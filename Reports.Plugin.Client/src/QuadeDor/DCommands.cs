namespace QuadeDor
{
    /// <summary>
    /// Each constant's value equals its own name, so a command can be written to or read back from
    /// a plain string and still match; menus and handlers should compare against these fields
    /// rather than retyping the text.
    /// </summary>
    public class DCommands
    {
        // файл 
        /// <summary> Сохранить </summary>
        public const string Save = "Save";

        /// <summary> Загрузить </summary>
        public const string Open = "Open";

        /// <summary> Создать новый лист </summary>
        public const string NewPage = "NewPage";

        /// <summary> Колонтитул - пронумеровать страницы</summary>
        public const string PageNumber = "PageNumber";

        /// <summary> Удалить последнюю пустую страницу </summary>
        public const string RemovePage = "RemovePage";

        /// <summary> Вид документа </summary>
        public const string ViewDoc = "ViewDoc";

        /// <summary> Параметры печати </summary>
        public const string PrintSetup = "PrintSetup";

        /// <summary> Печать </summary>
        public const string Print = "Print";

        /// <summary> Сохранить как </summary>
        public const string SaveAs = "SaveAs";

        // опции
        /// <summary> Переключить в предварительный просмотр </summary>
        public const string Preview = "Preview";

        /// <summary> Удалить элемент </summary>
        public const string Delete = "Delete";

        /// <summary> Копировать элемент </summary>
        public const string Copy = "Copy";

        /// <summary> Вставить элемент </summary>
        public const string Paste = "Paste";

        /// <summary> Переместить элемент на задний план </summary>
        public const string SendToBack = "SendToBack";

        /// <summary> Переместить элемент на передний план </summary>
        public const string BringToFront = "BringToFront";

        /// <summary>
        /// Up and Down carry no summary; they sit between the layering commands, but the shown code
        /// does not fix what they move.
        /// </summary>
        public const string Up = "Up";
        public const string Down = "Down";

        // Цвет шрифта
        public const string ForeColor = "ForeColor";

        // Шрифт
        public const string Font = "Font";

        // Заливка элемента
        public const string Fill = "Fill";

        // Обводка элемента
        public const string Border = "Border";

        /// <summary> Выделить содержимое ячеек в таблице </summary>
        public const string SelectAllTextItems = "SelectAllTextItems";

        /// <summary>
        /// AddRow and AddColumn act on tables, next to the cell selection and table filling
        /// commands.
        /// </summary>
        public const string AddRow = "AddRow";
        public const string AddColumn = "AddColumn";

        /// <summary> Продолжить таблицу </summary>
        public const string Table_ContinueTable = "Table_ContinueTable";

        /// <summary> Выборочное заполнение колонок </summary>
        public const string Table_SelectColumns = "Table_SelectColumns";

        /// <summary> Выборочное заполнение всех таблиц колонками </summary>
        public const string Table_SelectAllColumns = "Table_SelectAllColumns";

        /// <summary> Переключить вывод реальных значений чисел </summary>
        public const string Report_ShowRealNumber = "Report_ShowRealNumber";

        // Изменение размера
        public const string Scale = "Scale";

        // перемещение
        public const string Move = "Move";

        /// <summary>
        /// Only the top row of alignments is defined; a new position needs its own constant with a
        /// matching string.
        /// </summary>
        public const string Align_Left_Top = "Align_Left_Top";
        public const string Align_Center_Top = "Align_Center_Top";
        /// <summary>
        /// The value keeps the spelling "Rigth" exactly; any handler matching on this string must
        /// use the same text, so correcting it here alone would stop the command from being
        /// recognised.
        /// </summary>
        public const string Align_Rigth_Top = "Align_Rigth_Top";
    }
}
