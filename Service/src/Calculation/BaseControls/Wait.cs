/*
 * Forwards wait-form requests to whatever IWaitProvider is registered with the service registry,
 * and looks it up again on every access. When no provider is registered, the setters and the show
 * and hide calls do nothing, Form reads null and Visible reads false. Creating a Wait instance
 * shows the form at once.
 */
namespace Calculation.BaseControls
{
    public class Wait
    {
        public Wait()
        {
            ShowWaitForm();
        }

        /// <summary>
        /// Returns null until an IWaitProvider is registered. It is not cached, so a provider
        /// registered or replaced later is used on the next call.
        /// </summary>
        private static IWaitProvider Provider
        {
            get { return global::Service.ServiceProvider.GetService<IWaitProvider>(); }
        }

        public static object Form
        {
            set
            {
                if (Provider != null)
                    Provider.Form = value;
            }
            get
            {
                if (Provider != null)
                    return Provider.Form;
                return null;
            }
        }

        public static bool Visible
        {
            set
            {
                if (Provider != null)
                    Provider.Visible = value;
            }
            get
            {
                return Provider != null ? Provider.Visible : false;
            }
        }
 

        /// <summary>
        /// The caption overload and the parameterless overload both pass fadeIn as true.
        /// </summary>
        public static void ShowWaitForm(string caption)
        {
            ShowWaitForm(true, caption);
        }

        public static void ShowWaitForm()
        {
            ShowWaitForm(true, "");
        }

        /// <summary>
        /// Perform show wait form operation
        /// </summary>
        /// <param name="fadeIn">fade in or show with fade out</param>
        /// <param name="caption">caption of form</param>
        public static void ShowWaitForm(bool fadeIn, string caption="")
        {
            if (Provider != null)
                Provider.ShowWaitForm(fadeIn, caption);
        }

        /// <summary>
        /// Defaults fadeOut to true, matching the fade-in default used by the ShowWaitForm
        /// overloads.
        /// </summary>
        public static void HideWaitForm()
        {
            HideWaitForm(true);
        }

        /// <summary>
        /// Perform hide wait form 
        /// </summary>
        /// <param name="fadeOut">fade out or hide without fade out</param>
        public static void HideWaitForm(bool fadeOut)
        {
            if (Provider != null)
                Provider.HideWaitForm(fadeOut);
        }



    }
}
