using Service;

namespace Calculation.Database.Service
{
    /// <summary>
    /// Forwards to the converter registered under the name "LinkTemplateChapterConverter".
    /// </summary>
    public class LinkTemplateChapterConverter : UIHelperConverter
    {
        public LinkTemplateChapterConverter()
        {
            Name = "LinkTemplateChapterConverter";
        }
    }
}
