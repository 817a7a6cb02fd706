/*
 * Holds the bindable title, cancel-button flag and content of a custom window, and raises
 * PropertyChanged when they change. The cancel command goes through Close, which runs the
 * caller-supplied OperationOnClosing callback only if one is set. No code here closes a window
 * itself.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

using Dratalix.CS.KnxEtsAppLibrary.Framework;

namespace Dratalix.CS.KnxEtsAppLibrary.CustomWindows.ViewModels
{
	public class CustomWindowViewModel : INotifyPropertyChanged
	{
		#region Constants

		private const string sDEFAULT_TITLE = "Title";

		#endregion

		#region Attributes

		private string m_sTitle;
		private bool m_fBtnCancelVisibility;
		private object m_content;

		#endregion

		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Constructor
		public CustomWindowViewModel()
			: base()
		{
			m_sTitle = sDEFAULT_TITLE;
			m_fBtnCancelVisibility = true;
			m_content = null;

			// The command is created once with a private setter, so bindings always see the same
			// instance, and it ignores its parameter.
			CommandBtnCancel = new RelayCommand((param) => OnBtnCancel_Clicked());
		}

		#endregion

		#region PublicProperties

		public string Title
		{
			get
			{
				return m_sTitle;
			}
			set
			{
				if (m_sTitle != value)
				{
					m_sTitle = value;
					OnPropertyChanged("Title");
				}
			}
		}

		public bool BtnCancelVisibility
		{
			get
			{
				return m_fBtnCancelVisibility;
			}
			set
			{
				// Unlike Title and Content, this setter raises PropertyChanged even when the value
				// is unchanged.
				m_fBtnCancelVisibility = value;
				OnPropertyChanged("BtnCancelVisibility");
			}
		}

		public object Content
		{
			get
			{
				return m_content;
			}
			set
			{
				if (m_content != value)
				{
					m_content = value;
					OnPropertyChanged("Content");
				}
			}
		}

		public Action OperationOnClosing
		{
			get;
			set;
		}

		#endregion

		#region Commands

		public ICommand CommandBtnCancel
		{
			get;
			private set;
		}

		#endregion

		#region Events

		protected virtual void OnPropertyChanged(string propertyName)
		{
			// The handler is copied to a local so that a subscriber removed between the null check
			// and the call cannot cause a null invocation.
			PropertyChangedEventHandler ev = this.PropertyChanged;
			if (ev != null)
			{
				PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
				ev(this, e);
			}
		}

		private void OnBtnCancel_Clicked()
		{
			Close();
		}

		private void Close()
		{
			if (OperationOnClosing != null)
			{
				OperationOnClosing.Invoke();
			}
		}

		#endregion
	}
}
