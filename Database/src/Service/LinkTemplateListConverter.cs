using Service;

namespace Calculation.Database.Service
{
    /// <summary>
    /// Forwards to the converter registered under the name "LinkTemplateListConverter".
    /// </summary>
    public class LinkTemplateListConverter : UIHelperConverter
    {
        public LinkTemplateListConverter()
        {
            Name = "LinkTemplateListConverter";
        }
    }
}
