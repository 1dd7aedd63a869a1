/*
 * An XtraTabControl subclass that adds nothing beyond a parameterless constructor.
 */
using DevExpress.XtraTab;

namespace Calculation.Controls.FormsDesigner.Controls
{ 
  public class FormTabControl1 : XtraTabControl
  {
    public FormTabControl1() { }
  }
}
