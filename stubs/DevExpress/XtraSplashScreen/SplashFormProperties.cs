// Stands in for DevExpress.XtraSplashScreen.SplashFormProperties: the owner form and fade settings of a splash screen manager.
using System.Windows.Forms;

namespace DevExpress.XtraSplashScreen
{
    public class SplashFormProperties
    {
        public SplashFormProperties()
        {
        }

        public SplashFormProperties(Form parentForm, bool useFadeInEffect, bool useFadeOutEffect, bool allowGlowEffect)
        {
            ParentForm = parentForm;
            UseFadeInEffect = useFadeInEffect;
            UseFadeOutEffect = useFadeOutEffect;
            AllowGlowEffect = allowGlowEffect;
        }

        public Form ParentForm { get; set; }

        public bool UseFadeInEffect { get; set; } = true;

        public bool UseFadeOutEffect { get; set; } = true;

        public bool AllowGlowEffect { get; set; }
    }
}
