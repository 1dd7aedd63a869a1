/*
 * A converter derived from UIHelperConverter whose only own step is setting Name to
 * "ImageConverter".
 */
using Service;

namespace Calculation.Database.Service
{
    class ImageConverter : UIHelperConverter
    {
        public ImageConverter()
        {
            Name = "ImageConverter";
        }
  
    }
}
