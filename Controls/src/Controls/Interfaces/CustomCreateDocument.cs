/*
 * Wraps a named, captioned document-creation command around two delegates: Execute runs the action
 * delegate and CanExecute runs the optional availability delegate.
 */
using System.Windows.Forms;
using Calculation.Database.Interfaces;

namespace Calculation.Controls.Interfaces
{
	public class CustomCreateDocument : ICustomCreateDocument
	{
		#region Конструктор

		public CustomCreateDocument(string name, string caption, CustomCreateDocumentExecute execute, CanCustomCreateDocumentExecute canExecute)
		{
			this.name = name;
			this.caption = caption;
			this.execute = execute;
			this.canExecute = canExecute;
		}

		#endregion

		#region Делегаты

		public delegate void CustomCreateDocumentExecute();
		public delegate bool CanCustomCreateDocumentExecute();

		#endregion

		#region Поля

		private CanCustomCreateDocumentExecute canExecute;
		private CustomCreateDocumentExecute execute;

		#endregion

		#region Методы

		/// <summary>
		/// A null availability delegate means the command is always available.
		/// </summary>
		public bool CanExecute()
		{
			if (canExecute != null)
				return canExecute();
			else
				return true;
		}

		/// <summary>
		/// The action delegate is called without a null check, so a null execute passed to the
		/// constructor throws NullReferenceException here.
		/// </summary>
		public void Execute()
		{
			execute();
		}

		#endregion

		#region Публичные свойства

		private string caption;
    public string Caption
		{
			get { return caption; }
		}

		private string name;
    public string Name
    {
      get { return name; }
    }
		#endregion
	}
}
