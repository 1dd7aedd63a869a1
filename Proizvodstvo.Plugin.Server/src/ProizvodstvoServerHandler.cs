/*
 * Converts production priorities between a packed integer and a short digit string. The integer
 * holds up to three three-digit groups, each storing (digit + 1) * 50, so a zero group decodes to
 * -1, meaning no digit at that level. GetRealPrioretet packs digits or a string into that integer.
 * GetVisualPrioretet unpacks it and, for operation and batch rows, fills missing levels from the
 * row's batch or parent object before joining the digits into a string.
 */
using System;
using Calculation.Database;
namespace Proizvodstvo.Plugin.Server
{
	public class ProizvodstvoServerHandler
	{
        /// <summary>
        /// Only rows whose chapter element type is "Oper" or "IzdPartia" get a priority string; any
        /// other type yields an empty string.
        /// </summary>
        public static string GetVisualPrioretet(Row row, bool onlyReal = false)
        {
            if (row.ChapterElement.Type == "Oper")
                return GetVisualPrioretetOper(row, onlyReal);
            else if (row.ChapterElement.Type == "IzdPartia")
                return GetVisualPrioretetPartia(row, onlyReal);
            else
                return "";
        }


        private static string GetVisualPrioretetOper(Row oper, bool onlyReal = false)
        {
            // A fully packed operation priority decodes as order, batch, operation; with onlyReal
            // set, absent levels are printed as "-" instead of being looked up.
            int[] current = GetVisualPrioretet(((dynamic)oper).Prioretet);

            if ((current[1] == -1) && !onlyReal)
            {
                
                if (((dynamic)oper).IzdPartia == null)
                    throw new Exception("Не удалось получить приоритет, отсутствует партия " + ((dynamic)oper).Izdelie.Caption + " " + ((DBObject)oper).Caption);

                // Вытягиваем приоритет из партии
                int[] niz = GetVisualPrioretet(((dynamic)oper).IzdPartia.Prioretet);
                // A batch priority packed from two digits lands in the last two slots, e.g. (1, 2)
                // packs to 100150 and decodes to [-1, 1, 2], so niz[2] is the batch digit and
                // niz[1] the order digit.
                current[1] = niz[2];
                if (current[0] == -1)
                    current[0] = niz[1];
            }
            if ((current[0] == -1) && !onlyReal)
            {
                int[] niz = null;
                
                Row uchastok = ((dynamic)oper).GetUchastok();

                if (niz == null)
                {
                    // Вытягиваем приоритет из цеха
                    niz = GetVisualPrioretet(((dynamic)oper.ParentObject).Prioretet);
                    // A priority packed from one digit decodes into the last slot, e.g. 1 packs to
                    // 100 and decodes to [-1, -1, 1], so the order digit is taken from niz[2].
                    current[0] = niz[2];
                }
            }
            
            // Строка
            string res = "";
            // Digits are joined without separators, so each level is expected to be a single digit
            // for the string to read back through GetRealPrioretet(string).
            if (current[0] != -1)
                res = Convert.ToString(current[0]); // Заказ
            else if (onlyReal)
                res += "-";

            if (current[1] != -1)
                res += Convert.ToString(current[1]); // Партия
            else if (onlyReal)
                res += "-";

            if (current[2] != -1)
                res += Convert.ToString(current[2]); // Операция
            else if (onlyReal)
                res += "-";

            return res;
        }

        private static string GetVisualPrioretetPartia(Row partia, bool onlyReal = false)
        {
            int[] current = GetVisualPrioretet(((dynamic)partia).Prioretet);
            if ((current[1] == -1) && !onlyReal)
            {
                // Вытягиваем приоритет из заказа
                int[] niz = GetVisualPrioretet(((dynamic)partia.ParentObject).Prioretet);
                // For a batch, slots 1 and 2 hold order and batch, so a missing order digit is
                // taken from the parent's last slot.
                current[1] = niz[2];
            }

            // Строка
            string res = "";
            if (current[1] != -1)
                res = Convert.ToString(current[1]); // Партия
            else if (onlyReal)
                res = "-";

            if (current[2] != -1)
                res += Convert.ToString(current[2]); // Операция
            else if (onlyReal)
                res += "-";

            return res;
        }

        // Актуально для заказа. Заказ, Заказ/Партия, Заказ/Партия/Операция
        public static int[] GetVisualPrioretet(int val)
        {
            // Example: 100150200 splits into groups 100, 150 and 200, which decode to 1, 2 and 3.
            int zak = val / 1000000;
            int par = (val % 1000000) / 1000;
            int oper = val % 1000;
            int iZak = zak / 50 - 1;
            int iPar = par / 50 - 1;
            int iOper = oper / 50 - 1;
            return new int[] { iZak, iPar, iOper };
        }

        // Актуально для заказа. Заказ, Заказ/Партия, Заказ/Партия/Операция
        public static string GetVisualPrioretet(int val, bool onlyReal)
        {
            string res = "";
            int[] arr = GetVisualPrioretet(val);

            if (arr[0] != -1)
                res = Convert.ToString(arr[0]); // Заказ
            else if (onlyReal)
                res += "-";

            if (arr[1] != -1)
                res += Convert.ToString(arr[1]); // Партия
            else if (onlyReal)
                res += "-";

            if (arr[2] != -1)
                res += Convert.ToString(arr[2]); // Операция
            else if (onlyReal)
                res += "-";

            return res;
        }

        // Определенный режим ввода данных, разные форматы
        public static int GetRealPrioretet(string visualPrioritet)
        {
            // int.MinValue marks a level absent from the string so the packing overload uses fewer
            // groups; a character that is not a digit becomes -1, which packs to a zero group.
            int zak = int.MinValue, partia = int.MinValue, oper = int.MinValue;
            if (visualPrioritet.Length > 0)
            {
                if (!int.TryParse(Convert.ToString(visualPrioritet[0]), out zak))
                    zak = -1;
            }
            if (visualPrioritet.Length > 1)
            {
                if (!int.TryParse(Convert.ToString(visualPrioritet[1]), out partia))
                    partia = -1;
            }
            if (visualPrioritet.Length > 2)
            {
                if (!int.TryParse(Convert.ToString(visualPrioritet[2]), out oper))
                    oper = -1;
            }
            return GetRealPrioretet(zak, partia, oper);
        }

        // Приоритет в упрощенном режиме
        public static int GetRealPrioretet(int zak, int partia = int.MinValue, int oper = int.MinValue)
        {
            // Worked: (1, 2, 3) gives 100, 150 and 200 and packs to 100150200; (1, 2) packs to
            // 100150; (1) alone packs to 100.
            int zak2 = (zak + 1) * 50;
            int partia2 = (partia + 1) * 50;
            int oper2 = (oper + 1) * 50;
            int res = zak2;
            if (partia != int.MinValue)
            {
                res = zak2 * 1000 + partia2;
            }
            if (oper != int.MinValue)
            {
                res = zak2 * 1000000 + partia2 * 1000 + oper2;
            }
            return res;
        }
	}
}
