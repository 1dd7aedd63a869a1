using Service;

namespace Calculation.Database.Service
{
    /// <summary>
    /// Forwards to the converter registered under the name "LinkTemplateParentConverter".
    /// </summary>
    public class LinkTemplateParentConverter : UIHelperConverter
    {
        public LinkTemplateParentConverter()
        {
            Name = "LinkTemplateParentConverter";
        }
    }
}
