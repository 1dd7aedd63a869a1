using System;

namespace Calculation.BaseControls
{
    /// <summary>
    /// The two colours of a wizard step's header, as the designer stores them in the form's resources.
    /// </summary>
    [Serializable]
    public class ColorPair
    {
    }
}
