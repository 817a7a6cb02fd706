/*
 * Places this control inside a new CustomWindow on each OnShow, with an empty title, the requested
 * placement, and the caller's closing callback and cancel-button flag. The window is shown
 * modally, so OnShow does not return until it closes. OnClose acts on the window from the last
 * OnShow, which is the only place m_window is assigned.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Dratalix.CS.KnxEtsAppLibrary.CustomWindows;

namespace Dratalix.CS.KnxEtsAppLibrary.MessageBoxes.Views
{
	public partial class EtsMessageBoxView : UserControl
	{
		#region Attributes

		private CustomWindow m_window;

		#endregion

		#region Constructor
		public EtsMessageBoxView()
		{
			InitializeComponent();
		}
		#endregion

		#region Private Methods

		internal void OnShow(object sender, MessageBoxEventArgs e)
		{
			m_window = new CustomWindow();
			m_window.Title = string.Empty;
			m_window.Content = this;

			switch (e.Position)
			{
				case MessageBoxPosition.CenterScreen:
					m_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
					break;
				case MessageBoxPosition.CenterOwner:
					// When no owner is given, CenterOwner is ignored and the window opens at its
					// default placement.
					if (e.Owner != null)
					{
						m_window.Owner = e.Owner;
						m_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
					}
					break;
				case MessageBoxPosition.NoCenter:
					break;
				default:
					break;
			}

			m_window.OperationOnClosing = e.OperationOnClosing;
			m_window.BtnCancelVisibility = e.CanBeCanceled;
			m_window.ShowDialog();
		}

		internal void OnClose(object sender, EventArgs e)
		{
			m_window.Close();
		}
		#endregion
	}
}
