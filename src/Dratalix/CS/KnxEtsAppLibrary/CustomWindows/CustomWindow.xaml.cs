using System;
using System.ComponentModel;
using System.Windows;

using Dratalix.CS.KnxEtsAppLibrary.CustomWindows.ViewModels;

namespace Dratalix.CS.KnxEtsAppLibrary.CustomWindows
{
	/// <summary>
	/// Window that hosts a view under an optional Cancel button; its data context is a
	/// <see cref="CustomWindowViewModel"/>.
	/// </summary>
	public partial class CustomWindow : Window
	{
		#region Attributes

		private readonly CustomWindowViewModel m_viewModel;

		#endregion

		#region Constructor

		public CustomWindow()
		{
			InitializeComponent();

			m_viewModel = new CustomWindowViewModel();
			this.DataContext = m_viewModel;
			this.Closing += OnWindowClosing;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Content shown below the Cancel button; it is held by the view model, so the Cancel
		/// button stays in place.
		/// </summary>
		public new object Content
		{
			get
			{
				return m_viewModel.Content;
			}
			set
			{
				m_viewModel.Content = value;
			}
		}

		/// <summary>
		/// Run by the Cancel button and when the window is closing.
		/// </summary>
		public Action OperationOnClosing
		{
			get
			{
				return m_viewModel.OperationOnClosing;
			}
			set
			{
				m_viewModel.OperationOnClosing = value;
			}
		}

		/// <summary>
		/// Determines whether the Cancel button is visible.
		/// </summary>
		public bool BtnCancelVisibility
		{
			get
			{
				return m_viewModel.BtnCancelVisibility;
			}
			set
			{
				m_viewModel.BtnCancelVisibility = value;
			}
		}

		#endregion

		#region Private Methods

		private void OnWindowClosing(object sender, CancelEventArgs e)
		{
			if (OperationOnClosing != null)
			{
				OperationOnClosing.Invoke();
			}
		}

		#endregion
	}
}
