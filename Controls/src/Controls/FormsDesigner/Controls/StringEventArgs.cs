/*
 * Event data carrying one string, which is null until set.
 */
using System;
namespace Calculation.Controls.FormsDesigner.Controls
{
    public class StringEventArgs : EventArgs
    {
        private string value = null;
        public String Value { get => value; set => this.value = value; }
    }
}  
