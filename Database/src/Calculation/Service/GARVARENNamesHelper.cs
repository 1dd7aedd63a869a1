/*
 * Maps internal property names to their Russian display captions. A name without a mapping comes
 * back unchanged, so any name can be passed and still yields a caption.
 */
using Service;
using System.Security.Cryptography;

namespace Calculation.Service
{
    public class GARVARENNamesHelper
    {
        /// <summary>
        /// Constant Russian marker meaning that a code was absent.
        /// </summary>
        public const string NotExistCode = "Отсутствовал";

        /// <summary>
        /// Matching is exact and case-sensitive, and a null name reaches the default branch and is
        /// returned as null. Some entries, such as ProductId and Partia, map to the same text.
        /// </summary>
        public static string GetDisplayName(string name)
        {
            switch(name)
            {
                case "Oborud": return "Оборудование";
                case "ProductId": return "ProductId";
                case "Imported": return "Импортирован";
                case "UserId": return "Разрешено редактирование";
                case "Name": return "Наименование";
                case "Description": return "Обозначение";
                case "CreationTime": return "Время создания";
                case "NotExport": return "Не экспортировать";
                case "CheckNotAffected": return "Проверять состав";
                case "Kolvo": return "Количество";
                case "EdIzm": return "Единица измерения";
                case "ObjectTypeName": return "Название типа объекта";
                case "ObjectTypeId": return "ID типа объекта";
                case "ObjectType": return "Тип объекта";
                case "NomerOper": return "Номер операции";
                case "Partia": return "Partia";
                case "Razryd": return "Разряд";
                case "TPz": return "Тпз";
                case "TSht": return "Тшт";
                case "RelationId": return "ID связи";
                case "Id": return "ID объекта";
                case "TechObject": return "Технологический объект";
                case "Code": return "Код";
                case "C1NewCode": return "Старый код";
                case "Level": return "Уровень";
                case "KIM": return "КИМ";
                case "VidZagot": return "Вид заготовки";
                case "MainMaterial": return "Основной материал";
                case "Prefix": return "Группа 1С";
                default: return name;
            }
        }

    }
}
