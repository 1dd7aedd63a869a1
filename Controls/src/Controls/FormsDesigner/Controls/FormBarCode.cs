/*
 * Design-time component that forwards each string passed to ReceiveData to the BarCodeReceived
 * subscribers, keeping no other state of its own.
 */
using System.Drawing;
using System.ComponentModel;
using Calculation.Controls.BarCodes;
using Service;

namespace Calculation.Controls.FormsDesigner.Controls
{
    [ToolboxBitmap(typeof(FormDate), "ToolBox.DB.png")]
    public class FormBarCode : System.ComponentModel.Component
    {
		#region .  Fields  .

		#endregion

		#region .  Events  .
		public event BarCodeReceivedEventHandler BarCodeReceived;
		#endregion

		#region .  ctor  .
		private System.ComponentModel.IContainer components = null;

		public FormBarCode()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Registers with the container before InitializeComponent runs; a null container throws
		/// NullReferenceException.
		/// </summary>
		public FormBarCode(System.ComponentModel.IContainer container)
		{
            container.Add(this);

			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{

		}
		#endregion

		#region .  Methods  .

		public void ReceiveData(string s)
		{
			// With no subscribers the string is silently dropped, because the null check skips
			// invoking the delegate.
			if ( BarCodeReceived != null )
                BarCodeReceived(s);
        }
		#endregion
	}
}
