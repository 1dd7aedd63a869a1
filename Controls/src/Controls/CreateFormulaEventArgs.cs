/*
 * Carries a Property to an event handler and returns the handler's answer: a Value plus Handled
 * and CanSelect flags, which stay false unless a handler sets them.
 */
using System;

using Calculation.Database;

namespace Calculation.Controls
{
  // Event argument used when a formula is created for a property.
  public class CreateFormulaEventArgs : EventArgs
  {
     bool handled = false;
     bool canSelect = false; 
     Property pr;
     object value;

    public CreateFormulaEventArgs(Property pr)
    {
      this.Property = pr;
    }

    public Property Property
    {
      set { this.pr = value; }
      get { return pr; }
    }

    public bool Handled
    {
      get { return handled; }
      set { handled = value; }
    }

    /// <summary>
    /// Untyped result slot; it stays null until a handler assigns it.
    /// </summary>
    public object Value
    {
      set { this.value = value; }
      get { return value; }
    }
    public bool CanSelect
    {
      get { return canSelect; }
      set { canSelect = value; }
    }
   
  }
}
