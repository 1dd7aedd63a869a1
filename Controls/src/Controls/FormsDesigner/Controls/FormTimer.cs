/*
 * Thin subclasses of the Windows Forms Timer and the DevExpress BarManager that add no behavior.
 * The container constructor lets the base timer register with a designer container.
 */
using System.Windows.Forms;
using Calculation.Database;

namespace Calculation.Controls.FormsDesigner.Controls
{
   public class FormTimer:Timer
   {
       public FormTimer(System.ComponentModel.IContainer container)
           : base(container)
       {

       }
       public FormTimer()
       {

       }
       protected override void Dispose(bool disposing)
       {
           base.Dispose(disposing);
       }
   }
   public class FormBarManager : DevExpress.XtraBars.BarManager
   {
       
       public FormBarManager()
          
       {
    
       }
   }
}
