using System.Text;

namespace Calculation.Service
{
    /// <summary>
    /// Текст в байты для хранения в двоичных свойствах и обратно
    /// </summary>
    public static class TextConverter
    {
        public static byte[] FromString(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        public static string ToString(byte[] data)
        {
            return Encoding.UTF8.GetString(data);
        }
    }
}
