/*
 * Extension helpers for the WinForms UI cover document printing, converting chapter images to
 * bytes, exception reporting, redraw suppression and walks over the control tree. Exception
 * handling moves to the UI thread, writes the log, then picks a dialog by exception type.
 * SuspendDrawing and ResumeDrawing are meant as a pair around bulk changes.
 */
using Calculation.Controls;
using Calculation.Database;
using Calculation.Dialogs;
using Calculation.Editors;
using Calculation.Service;
using Service;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Calculation.Controls
{
	public static class ExtensionsHelper
	{
		[DllImport("user32.dll")]
		public static extern int SendMessage(IntPtr hWnd, Int32 wMsg, bool wParam, Int32 lParam);
		private const int WM_SETREDRAW = 11;

		public static void Print(this Document doc, bool showPrintDialog, short copies = 1)
		{
			DocEditor.Instance.PrintDoc(doc, showPrintDialog, copies);
		}
		public static Image GetImage(this BaseChapter chapter)
		{
			return new Bitmap(new IxsafenStream(chapter.ImageSource));
		}
		/// <summary>
		/// A null image clears ImageSource; otherwise the TypeConverter for the image's type
		/// serializes it to a byte array.
		/// </summary>
		public static void SetImage(this BaseChapter chapter, Image image)
		{
			byte[] bytes = null;

			if (image != null)
			{
				TypeConverter cv = System.ComponentModel.TypeDescriptor.GetConverter(image.GetType());
				bytes = (byte[])cv.ConvertTo(image, typeof(byte[]));
			}
			chapter.ImageSource = bytes;
		}
		public static void Show(this Exception e, string additionalText = "")
		{
			// Off the UI thread the call re-enters itself on MainForm's thread, where
			// InvokeRequired is false; with no MainForm the comparison with true fails and it runs
			// on the current thread.
			if (ServiceManager.Instance?.MainForm?.InvokeRequired == true)
			{
				ServiceManager.Instance.MainForm.Invoke(new MethodInvoker(() =>
				{
					Show(e, additionalText);
				}));
			}
			else
			{
				string exStr = CommonErrorDialog.GetErrorText(e);
				string msg = additionalText;
				if (msg != "")
					msg += Environment.NewLine;
				// This holds only the prefix: "Save failed" becomes "Save failed" plus a newline,
				// and an empty text stays empty. A NotifyException shows this prefix before its
				// own message.
				string tmpMSG = msg;

				msg += e.Message;
				if (e.InnerException != null)
				{
					msg += Environment.NewLine + e.InnerException.Message;
				}

				// Both entries are logged before the ShowUI check, so errors are recorded even
				// when no dialog is shown.
				LogManager.Add("COMMONEXCEPTION " + msg, true);
				LogManager.Add(exStr, true);

				if (!ApplicationOptions.ShowUI)
					return;


				// Types that match no branch fall back to the full dialog, which is built from the
				// original exception.
				Exception resultException = e.GetException();

				if (resultException is NotifyException)
				{
					IxsafenMessage.ShowError(tmpMSG + resultException.Message);
				}
				else if (resultException is AccessDeniedException)
				{
					AccessDeniedException accessDenied = (AccessDeniedException)resultException;
					AccessDeniedErrorDialog dlg = new AccessDeniedErrorDialog(accessDenied);
					dlg.ShowDialog();
				}
				else if (resultException is SilentException)
				{
					API.PrintOutput((SilentException)resultException, additionalText);
				}
				else
				{
					CommonErrorDialog dlg = new CommonErrorDialog(e, additionalText);
					dlg.ShowDialog(ServiceManager.Instance?.MainForm);
				}
			}
		}
		public static void SuspendDrawing(this Control parent)
		{
			// Redraw stays off until ResumeDrawing sends true.
			SendMessage(parent.Handle, WM_SETREDRAW, false, 0);
		}
		public static void ResumeDrawing(this Control parent)
		{
			SendMessage(parent.Handle, WM_SETREDRAW, true, 0);
			// Turning redraw back on does not repaint what changed in the meantime, so Refresh
			// forces the repaint.
			parent.Refresh();
		}
		public static List<Control> GetChildControls(this Control parent)
		{
			// Depth-first pre-order that leaves out the parent: a panel holding a button yields
			// [panel, button].
			List<Control> controls = new List<Control>();
			foreach (Control control in parent.Controls)
			{
				controls.Add(control);
				controls.AddRange(GetChildControls(control));
			}
			return controls;
		}
		public static IEnumerable<Component> GetComponents(this Control parent)
		{
			// Evaluated lazily: fields of the runtime type whose type is Component or a subclass
			// are read during enumeration, and null fields are skipped.
			return from field in parent.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
				   where typeof(Component).IsAssignableFrom(field.FieldType)
				   select new
				   {
					   field,
					   component = (Component)field.GetValue(parent)
				   } into b
				   where b.component != null
				   select b.component;
		}
		public static bool IsFocusedControl(this Control control)
		{
			return control.GetFocusedControl() != null;
		}
		public static Form GetOwnerForm(this Control control)
		{
			// The walk starts at Parent, so a Form passed in never returns itself; the result is
			// null when no Form encloses the control.
			for (Control parent = control.Parent; parent != null; parent = parent.Parent)
			{
				if (parent is Form)
					return parent as Form;
			}
			return null;
		}
		public static Control GetFocusedControl(this Control parent)
		{
			// Checks a control before its children and returns the first focused one found, or
			// null if none has focus.
			if (parent.Focused)
				return parent;

			foreach (Control control in parent.Controls)
			{

				Control findedControl = control.GetFocusedControl();
				if (findedControl != null)
					return findedControl;
			}
			return null;
		}
	}
}
