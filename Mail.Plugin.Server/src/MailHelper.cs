/*
 * Formatting helpers for HTML mail text: a link of the form obj:product.id wrapping the row
 * caption, and an HTML line break.
 */
using Calculation.Database;
using Calculation.Service;

namespace Mail.Plugin.Server
{
    public class MailHelper
    {

        public static string GetObjectText(Row obj)
        {
            return string.Format("<a href = \"obj:{0}.{1}\">{2} </a>",
                                ((ObjectBase)obj.Chapter.IChapter).ProductId.ToString(),
                                obj.ObjectId.ToString(),
                                obj.Caption);
        }

        public static string GetNewLine()
        {
            return "<br>";
        }
    }
}
