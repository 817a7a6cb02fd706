using System;
using System.Windows.Input;

namespace Dratalix.CS.KnxEtsAppLibrary.Framework
{
	/// <summary>
	/// Command that relays Execute and CanExecute to delegates. CanExecute is re-queried whenever
	/// WPF's command manager suggests it.
	/// </summary>
	public class RelayCommand : ICommand
	{
		#region Attributes

		private readonly Action<object> m_execute;
		private readonly Predicate<object> m_canExecute;

		#endregion

		#region Constructor

		/// <summary>
		/// Creates a command that can always execute.
		/// </summary>
		/// <param name="_execute">Action to run on Execute.</param>
		public RelayCommand(Action<object> _execute)
			: this(_execute, null)
		{
		}

		/// <summary>
		/// Creates a command whose executability is decided by <paramref name="_canExecute"/>.
		/// </summary>
		/// <param name="_execute">Action to run on Execute.</param>
		/// <param name="_canExecute">Predicate for CanExecute; null means always executable.</param>
		public RelayCommand(Action<object> _execute, Predicate<object> _canExecute)
		{
			if (_execute == null)
			{
				throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_execute"));
			}

			m_execute = _execute;
			m_canExecute = _canExecute;
		}

		#endregion

		#region ICommand

		public event EventHandler CanExecuteChanged
		{
			add
			{
				CommandManager.RequerySuggested += value;
			}
			remove
			{
				CommandManager.RequerySuggested -= value;
			}
		}

		public bool CanExecute(object _parameter)
		{
			return m_canExecute == null || m_canExecute(_parameter);
		}

		public void Execute(object _parameter)
		{
			m_execute(_parameter);
		}

		#endregion
	}
}
