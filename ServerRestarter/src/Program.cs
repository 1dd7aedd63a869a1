using System;
using System.Windows.Forms;

namespace ServerRestarter
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new ProgramApplicationContext());
		}
	}
}
