using System;
using System.Windows.Forms;

using Calculation.Controls;

namespace Calculation.Forms
{
	/// <summary>
	/// Окно вывода главного окна: текст и исключения API.PrintOutput (служба IOutput).
	/// </summary>
	public class OutputForm : IxsafenToolWindow, global::Interfaces.IOutput
	{
		private TextBox text = new TextBox();

		public OutputForm(BaseForm form)
			: base(form)
		{
			text.Multiline = true;
			text.ReadOnly = true;
			text.ScrollBars = ScrollBars.Both;
			text.Dock = DockStyle.Fill;
			Controls.Add(text);
			DockableAreas = DockAreas.AllExceptDocumented;
			ShowCloseButton = false;
			Height = 100;
			Text = "Вывод";
		}

		public void Print(string str)
		{
			// background tasks (the scheduler's loaders, imports) print too
			if (InvokeRequired)
				BeginInvoke(new Action<string>(Print), str);
			else
				text.AppendText(str + Environment.NewLine);
		}

		public void Print(Exception e)
		{
			Print(e.ToString());
		}

		public void Clear()
		{
			if (InvokeRequired)
				BeginInvoke(new Action(Clear));
			else
				text.Clear();
		}
	}
}
