/*
 * Shows and hides one application-wide wait form, and a separate splash form, through DevExpress
 * SplashScreenManager. All state is static, so every WaitProvider instance shares one visibility
 * flag and one owner form. With an owner form set, a manager bound to it centres the wait form
 * over that form. Otherwise WaitForm1 is shown through SplashScreenManager's static calls, and
 * showing the wait form closes any open splash first.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraSplashScreen;
using DevExpress.XtraPrinting;
using Calculation.BaseControls;

namespace Calculation.Controls.Service
{
  public class WaitProvider : IDisposable, IWaitProvider
  {
    private static bool visible = false;
    private static bool splashvisible = false;
    private static Form form = null, splashform = null;
    private static SplashScreenManager manager;
    private static SplashScreenManager SplashScreenManager;

    public object Form
    {
      get { return form; }
      set { form = (value as Form); }
    }

    public bool Visible
    {
      get { return visible; }
      set { visible = value; }
    }

    /// <summary>
    /// Created once, on the first access after Form is set, and then kept even if Form changes
    /// later; stays null while no form has been given.
    /// </summary>
    private static SplashScreenManager Manager
    {
      get
      {
        if (manager == null)
        {
          if (form != null)
            manager = new SplashScreenManager(typeof(WaitForm1), new SplashFormProperties(form, true, true, true));
        }
        return manager;
      }
    }

    public static void ShowSplashForm(Form parentForm, Type splashFormType, bool useFadeIn,
      bool useFadeOut, SplashFormStartPosition startPos, System.Drawing.Point loc)
    {
      SplashScreenManager.ShowForm(parentForm, splashFormType, useFadeIn, useFadeOut, startPos, loc);
      splashvisible = true;
    }

    public static void HideSplashForm()
    {
      if (!splashvisible)
        return;
      SplashScreenManager.CloseForm(false);
      splashvisible = false;
    }

    public void ShowWaitForm()
    {
      ShowWaitForm(true, "");
    }

    public void ShowWaitForm(bool fadeIn, string caption = "")
    {
      // A show request while already visible only updates a non-empty caption, so nested callers
      // can change the text without reopening the form.
      if (visible)
      {
        if (caption != "")
        {
          if (Manager != null)
            Manager.SetWaitFormCaption(caption);
          else
            SplashScreenManager.Default.SetWaitFormCaption(caption);
        }
        return;
      }

      if (splashvisible)
        HideSplashForm();

      System.Drawing.Size size = new System.Drawing.Size(272, 73);

      if (Manager != null)
      {
        // Centres the 272x73 form over the owner: for an owner at (100, 50) of size 800x600, X =
        // 100 + 528/2 = 364 and Y = 50 + 527/2 = 313 with integer division.
        System.Drawing.Point loc = new System.Drawing.Point(form.Location.X + (form.Width - size.Width) / 2, form.Location.Y + (form.Height - size.Height) / 2);
        Manager.SplashFormStartPosition = SplashFormStartPosition.Manual;
        Manager.SplashFormLocation = loc;
        Manager.Properties.UseFadeInEffect = fadeIn;
        Manager.ShowWaitForm();
        // The fade flag is restored to true after each show, and likewise after each close, so an
        // explicit false applies to one call only.
        Manager.Properties.UseFadeInEffect = true;
        if (caption != "")
          Manager.SetWaitFormCaption(caption);
      }
      else
      {
        SplashScreenManager.ShowForm(typeof(WaitForm1));
        if (caption != "")
          SplashScreenManager.Default.SetWaitFormCaption(caption);
      }
      visible = true;
    }

    public void HideWaitForm()
    {
      HideWaitForm(true);
    }

    public void HideWaitForm(bool fadeOut)
    {
      try
      {
        if (!visible)
          return;

        // Clearing the flag before closing means a failure while closing still leaves the provider
        // marked hidden; the catch swallows that failure.
        visible = false;
        if (Manager != null)
        {
          Manager.Properties.UseFadeOutEffect = fadeOut;
          Manager.CloseWaitForm();
          Manager.Properties.UseFadeOutEffect = true;
        }
        else
        {
          SplashScreenManager.CloseForm(false);
        }
        Application.UseWaitCursor = false;
      }
      catch
      {
      }
    }

    public void Dispose()
    {
      HideWaitForm();
    }
  }
}
