/*
 * Finds the selected database objects for whatever the user is working in. First it asks the
 * active document window, or the Child of an AppWindow, for its selection. If that gives no
 * non-null list, it tries the main form's focused control and then each of its parents, and
 * returns null when none implements ISelectedItems.
 */
using Calculation.Database;

namespace Calculation.Controls.Interfaces
{
  public class ISelectedItemsService
  {
    public static DBObjectList SelectedItems
    {
      get
      {
        ISelectedItems selectedItems = ServiceManager.Instance.ActiveDocumentWindow as ISelectedItems;

        if (selectedItems == null)
        {
          if (ServiceManager.Instance.ActiveDocumentWindow is Calculation.Controls.CommonControls.AppWindow)
          {
            selectedItems = (ServiceManager.Instance.ActiveDocumentWindow as Calculation.Controls.CommonControls.AppWindow).Child as ISelectedItems;
          }
        }

        if (selectedItems != null)
        {
          if (selectedItems.SelectedItems != null) return selectedItems.SelectedItems;
        }
        
        // MainForm must be a ContainerControl; the explicit cast throws InvalidCastException
        // otherwise.
        var c = ((System.Windows.Forms.ContainerControl)ServiceManager.Instance.MainForm).ActiveControl;

        if (c != null)
        {
          c = c.GetFocusedControl();
        }

        while (c != null)
        {
          // The first ancestor implementing the interface wins even if its list is null; the walk
          // does not continue above it.
          if (c is ISelectedItems)
          {
            return (c as ISelectedItems).SelectedItems;
          }
          c = c.Parent;
        }

        return null;
      }
    }
  }
}
