// Stands in for DevExpress.XtraSplashScreen.SplashScreenManager: shows a splash or wait form (created from its type) over an owner and closes it again.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraWaitForm;

namespace DevExpress.XtraSplashScreen
{
    public class SplashScreenManager
    {
        private static SplashScreenManager defaultManager;
        private readonly Type formType;
        private Form shown;

        public SplashScreenManager(Type formType, SplashFormProperties properties)
        {
            this.formType = formType;
            Properties = properties ?? new SplashFormProperties();
        }

        // The manager of the static ShowForm/CloseForm calls; null while none is shown.
        public static SplashScreenManager Default
        {
            get { return defaultManager; }
        }

        public SplashFormProperties Properties { get; }

        public SplashFormStartPosition SplashFormStartPosition { get; set; }

        public Point SplashFormLocation { get; set; }

        public bool IsSplashFormVisible
        {
            get { return shown != null && shown.Visible; }
        }

        public static void ShowForm(Type type)
        {
            ShowForm(null, type, true, true, SplashFormStartPosition.Default, Point.Empty);
        }

        public static void ShowForm(Form parentForm, Type type, bool useFadeIn, bool useFadeOut, SplashFormStartPosition startPos, Point loc)
        {
            CloseForm(false);
            defaultManager = new SplashScreenManager(type, new SplashFormProperties(parentForm, useFadeIn, useFadeOut, false))
            {
                SplashFormStartPosition = startPos,
                SplashFormLocation = loc
            };
            defaultManager.ShowWaitForm();
        }

        public static void CloseForm(bool throwExceptionIfAlreadyClosed)
        {
            if (defaultManager == null)
            {
                if (throwExceptionIfAlreadyClosed) throw new InvalidOperationException("Splash form is already closed.");
                return;
            }
            defaultManager.CloseWaitForm();
            defaultManager = null;
        }

        public void ShowWaitForm()
        {
            if (shown != null) return;
            shown = (Form)Activator.CreateInstance(formType);
            if (SplashFormStartPosition == SplashFormStartPosition.Manual)
            {
                shown.StartPosition = FormStartPosition.Manual;
                shown.Location = SplashFormLocation;
            }
            else if (Properties.ParentForm == null) shown.StartPosition = FormStartPosition.CenterScreen;
            shown.TopMost = Properties.ParentForm == null;
            if (Properties.ParentForm != null) shown.Show(Properties.ParentForm);
            else shown.Show();
            shown.Refresh();
        }

        public void CloseWaitForm()
        {
            if (shown == null) return;
            shown.Close();
            shown.Dispose();
            shown = null;
        }

        public void SetWaitFormCaption(string caption)
        {
            (shown as WaitForm)?.SetCaption(caption);
        }

        public void SetWaitFormDescription(string description)
        {
            (shown as WaitForm)?.SetDescription(description);
        }
    }
}
