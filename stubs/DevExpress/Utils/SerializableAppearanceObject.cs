// Stands in for DevExpress.Utils.SerializableAppearanceObject: an appearance that is saved with its owner (colours and font).

namespace DevExpress.Utils
{
    public class SerializableAppearanceObject : AppearanceObject
    {

    }
}
