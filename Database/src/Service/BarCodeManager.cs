namespace Calculation.Database.Service
{
    using System;

    /// <summary>
    /// Работа со штриход-кодами
    /// Требует следующие скрипты:
    /// 
    /// BarCode.cs
    /// 
    /// </summary>
    public class BarCodeManager
    {
        /// <summary>
        /// Найти СТРОКУ по штриход-коду
        /// </summary>
        /// <param name="barcode"></param>
        /// <param name="chapter"></param>
        /// <returns></returns>
        public static Row FindByBarCode(string barcode, BaseChapter chapter)
        {
            // CRLF pairs are removed first, then lone LF, so "12\r\n34" becomes "1234". A lone CR
            // is kept. A null barcode throws.
            barcode = barcode.Replace(Environment.NewLine, "");

            barcode = barcode.Replace("\n", "");

            // The call is bound at run time. If the chapter's actual type has no matching
            // FindByBarCode, a RuntimeBinderException is thrown.
            return ((dynamic)chapter).FindByBarCode(barcode);
        }

        /// <summary>
        /// Получить штриход-код
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public static string GetBarCode(Row row, ScriptManager manager = null)
        {
            // Without an explicit manager, the shared ScriptManager.Instance and its main script
            // are used.
            if (manager == null) manager = ScriptManager.Instance;

            return manager.MainScript.GetBarCode(row);
        }

        /// <summary>
        /// Найти СТРОКУ по штриход-коду (по умолчанию manager=ScriptManager.Instance)
        /// </summary>
        /// <param name="barcode"></param>
        /// <param name="manager"></param>
        /// <returns></returns>
        public static Row FindByBarCode(string barcode, ScriptManager manager = null)
        {
            // Same line-break cleanup as the chapter overload, so both lookups see the same text.
            barcode = barcode.Replace(Environment.NewLine, "");

            barcode = barcode.Replace("\n", "");

            if (manager == null) manager = ScriptManager.Instance;

            return manager.MainScript.CheckBarCode(barcode);
        }

        public static string GenerateQRCode(string[] lines)
        {
            // Lines are joined with LF only; for example, {"A","B"} becomes "A\nB".
            var le = "\n";
            string s = string.Join(le, lines);
            string qrString = "";
            for (int i = 0; i < s.Length; i++)
            {
                var letter = s[i];
                // Any character other than a digit, letter, ':', CR or LF becomes '.', so "A-1"
                // becomes "A.1".
                if (!(Char.IsDigit(letter) || Char.IsLetter(letter) || letter == ':' || letter == '\r' || letter == '\n'))
                    letter = '.';
                qrString = qrString + letter;
            }
            qrString = qrString.ToUpper();
            return qrString;
        }
    }
}
