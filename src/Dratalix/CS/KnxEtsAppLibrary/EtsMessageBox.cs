using System;
using System.Linq;
using System.Windows;

using Dratalix.CS.KnxEtsAppLibrary.MessageBoxes;
using Dratalix.CS.KnxEtsAppLibrary.MessageBoxes.Views;
using MessageBoxButton = Dratalix.CS.KnxEtsAppLibrary.MessageBoxes.MessageBoxButton;
using MessageBoxImage = Dratalix.CS.KnxEtsAppLibrary.MessageBoxes.MessageBoxImage;
using MessageBoxResult = Dratalix.CS.KnxEtsAppLibrary.MessageBoxes.MessageBoxResult;

namespace Dratalix.CS.KnxEtsAppLibrary
{
	/// <summary>
	/// Shows an <see cref="EtsMessageBoxView"/> modally in a custom window and returns the button
	/// clicked.
	/// </summary>
	public static class EtsMessageBox
	{
		#region Public Methods

		/// <summary>
		/// Shows a message box with the buttons of <paramref name="_eButton"/>.
		/// </summary>
		/// <param name="_sMessage">Message to be shown.</param>
		/// <param name="_sTitle">Title to be shown.</param>
		/// <param name="_sTitleExt">Extended text of the title.</param>
		/// <param name="_eButton">Buttons to be shown.</param>
		/// <param name="_eImage">Image to be shown.</param>
		/// <returns>The button clicked; Cancel (or No, or Ok when no such button exists) when the window is closed otherwise.</returns>
		public static MessageBoxResult Show(string _sMessage, string _sTitle, string _sTitleExt, MessageBoxButton _eButton, MessageBoxImage _eImage)
		{
			return ShowBox(_sMessage, _sTitle, _sTitleExt, _eButton, null, null, _eImage);
		}

		/// <summary>
		/// Shows a message box with an "OK" and a "Cancel" button labelled with the given texts.
		/// </summary>
		/// <param name="_sMessage">Message to be shown.</param>
		/// <param name="_sTitle">Title to be shown.</param>
		/// <param name="_sTitleExt">Extended text of the title.</param>
		/// <param name="_sTextBtnOk">Text of the "OK" button.</param>
		/// <param name="_sTextBtnCancel">Text of the "Cancel" button.</param>
		/// <param name="_eImage">Image to be shown.</param>
		/// <returns><see cref="MessageBoxResult.Ok"/> or <see cref="MessageBoxResult.Cancel"/>.</returns>
		public static MessageBoxResult ShowCustomOKCancel(string _sMessage, string _sTitle, string _sTitleExt, string _sTextBtnOk, string _sTextBtnCancel, MessageBoxImage _eImage)
		{
			return ShowBox(_sMessage, _sTitle, _sTitleExt, MessageBoxButton.OKCancel, _sTextBtnOk, _sTextBtnCancel, _eImage);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Fills the view, shows it modally and returns the button clicked. Null button texts keep
		/// the texts of the view.
		/// </summary>
		private static MessageBoxResult ShowBox(string _sMessage, string _sTitle, string _sTitleExt, MessageBoxButton _eButton, string _sTextBtnOk, string _sTextBtnCancel, MessageBoxImage _eImage)
		{
			EtsMessageBoxView view = new EtsMessageBoxView();
			view.tbTitle.Text = _sTitle;
			view.tbTitleExt.Text = _sTitleExt;
			view.tbMessage.Text = _sMessage;
			view.imgImage.Source = MessageBoxImages.GetImage(_eImage);

			bool fOk = (_eButton == MessageBoxButton.OK || _eButton == MessageBoxButton.OKCancel);
			bool fYesNo = (_eButton == MessageBoxButton.YesNo || _eButton == MessageBoxButton.YesNoCancel);
			bool fCancel = (_eButton == MessageBoxButton.OKCancel || _eButton == MessageBoxButton.YesNoCancel);
			view.btnOk.Visibility = fOk ? Visibility.Visible : Visibility.Collapsed;
			view.btnYes.Visibility = fYesNo ? Visibility.Visible : Visibility.Collapsed;
			view.btnNo.Visibility = fYesNo ? Visibility.Visible : Visibility.Collapsed;
			view.btnCancel.Visibility = fCancel ? Visibility.Visible : Visibility.Collapsed;
			if (_sTextBtnOk != null)
			{
				view.btnOk.Content = _sTextBtnOk;
			}
			if (_sTextBtnCancel != null)
			{
				view.btnCancel.Content = _sTextBtnCancel;
			}

			// Result when the window is closed without a button.
			MessageBoxResult eResult = fCancel ? MessageBoxResult.Cancel : (fYesNo ? MessageBoxResult.No : MessageBoxResult.Ok);

			view.btnOk.Click += (sender, e) => { eResult = MessageBoxResult.Ok; view.OnClose(view, EventArgs.Empty); };
			view.btnYes.Click += (sender, e) => { eResult = MessageBoxResult.Yes; view.OnClose(view, EventArgs.Empty); };
			view.btnNo.Click += (sender, e) => { eResult = MessageBoxResult.No; view.OnClose(view, EventArgs.Empty); };
			view.btnCancel.Click += (sender, e) => { eResult = MessageBoxResult.Cancel; view.OnClose(view, EventArgs.Empty); };

			// Blocks until the window is closed.
			Window wndOwner = GetActiveWindow();
			view.OnShow(null, new MessageBoxEventArgs()
			{
				Title = _sTitle,
				Position = (wndOwner != null) ? MessageBoxPosition.CenterOwner : MessageBoxPosition.CenterScreen,
				Owner = wndOwner,
				CanBeCanceled = false
			});

			return eResult;
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// The active window of the application, the owner of the boxes; null if there is none or
		/// the application runs on another thread.
		/// </summary>
		internal static Window GetActiveWindow()
		{
			if (Application.Current == null || !Application.Current.CheckAccess())
			{
				return null;
			}
			return Application.Current.Windows.OfType<Window>().FirstOrDefault(wnd => wnd.IsActive);
		}

		#endregion
	}
}
