/*
 * Runs through every chapter of every part in the data schema and saves each ChapterElement whose
 * LoadDefaultProperties returns true. Parts whose config has no chapter list are skipped, and
 * other chapter types are ignored.
 */
using Calculation.Database;

namespace CalculationServer
{
    class Updater
    {
        //внесение изменений в предыдущих запусках (разовое изменение)
        internal static void Update()
        {
            foreach (Part part in DataSchema.Instance.Parts)
            {
                if (part.Config.AllChapters == null)
                    continue;
                BaseChapterList chapters = part.Config.AllChapters.GetAllChapters();
                foreach (BaseChapter chapter in chapters)
                {
                    var ch = chapter as ChapterElement;
                    if (ch != null && ch.LoadDefaultProperties())
                    {
                        ch.Save(true);
                    }
                }
            }
        }
    }
}
