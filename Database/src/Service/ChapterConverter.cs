using Service;

namespace Calculation.Database.Service
{
    /// <summary>
    /// Forwards to the converter registered under the name "ChapterConverter".
    /// </summary>
    public class ChapterConverter : UIHelperConverter
    {
        public ChapterConverter()
        {
            Name = "ChapterConverter";
        }
    }
}
