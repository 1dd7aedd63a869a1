namespace Calculation.Interfaces
{
	public interface ICommand
	{
		#region ICommand Members

		/// <summary>
		/// Marks that a separator group starts at this command.
		/// </summary>
		bool BeginGroup
		{
			get;
			set;
		}


		// Summary:
		//     Получить или установить признак проверки на выполнение команды.
		// Returns:
		//     Значение признака.
		bool Checked
		{
			get;
			set;
		}

		// Summary:
		//     Получить или установить представление комманды пользователю.
		// Returns:
		//     Строковое представление комманды.
		string Caption
		{
			get;
			set;
		}

		
		// Summary:
		//     Получить или установить уникальное имя комманды.
		// Returns:
		//     Уникальное имя комманды.
		string CommandName
		{
			get;
			set;
		}

		
		// Summary:
		//     Получить или установить возможно–сть вызолва комманды.
		// Returns:
		//     Указатель на возможность вызова комманды.
		bool Enabled
		{
			get;
			set;
		}

		
		// Summary:
		//     Получить или установить клавишы, вызывающие комаду.
		// Returns:
		//     Битовая маска комбинации клавишей.
		int HotKey
		{
			// The hotkey is kept as a bit mask of a key combination, so it is compared as a whole
			// value, not as a single key code.
			get;
			set;
		}
		
		// Summary:
		//     Определить или узнать признак включения комбинации клавиш.
		// Returns:
		//     Признак включения комбинации клавиш.
		bool HotKeyEnabled
		{
			// Lets the key combination be switched off without clearing the HotKey mask.
			get;
			set;
		}
		
		// Summary:
		//     Получить или установить иконку комманды.
		// Returns:
		//     Иконка комманды.
		object Image
		{
			// Typed as object so this contract does not depend on a UI library.
			get;
			set;
		}
		
		// Summary:
		//     Получить или установить менеджер комманды.
		// Returns:
		//     Ссылка на менеджера комманды.
		ICommandManager Manager
		{
			// The manager runs the command and reports its status; a command without one has
			// nothing to dispatch to.
			get;
			set;
		}

		
		// Summary:
		//     Получить или установить признак видимости комманды.
		// Returns:
		//     Признак видимости комманды.
		bool Visible
		{
			get;
			set;
		}

		#endregion
	}
}
