using DevExpress.XtraWaitForm;

namespace Calculation.Controls.Service
{
  /// <summary>
  /// The wait form WaitProvider shows while long work runs.
  /// </summary>
  public class WaitForm1 : WaitForm
  {
  }
}
