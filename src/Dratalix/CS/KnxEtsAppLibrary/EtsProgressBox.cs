using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

using Dratalix.CS.KnxEtsAppLibrary.MessageBoxes;
using Dratalix.CS.KnxEtsAppLibrary.MessageBoxes.ViewModels;
using Dratalix.CS.KnxEtsAppLibrary.MessageBoxes.Views;
using MessageBoxImage = Dratalix.CS.KnxEtsAppLibrary.MessageBoxes.MessageBoxImage;

namespace Dratalix.CS.KnxEtsAppLibrary
{
	/// <summary>
	/// Runs an operation in the background while an <see cref="EtsProgressBoxView"/> is shown
	/// modally.
	/// </summary>
	public static class EtsProgressBox
	{
		#region Properties

		/// <summary>
		/// View model of the progress box being shown; the running operation reports through its
		/// <see cref="ProgressBoxViewModel.ProgressContext"/>. Null when no box is shown.
		/// </summary>
		public static ProgressBoxViewModel Current
		{
			get;
			private set;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Shows the progress box until <paramref name="_operation"/> has finished.
		/// </summary>
		/// <param name="_sMessage">Message to be shown.</param>
		/// <param name="_sTitle">Title to be shown.</param>
		/// <param name="_sTitleExt">Extended text of the title.</param>
		/// <param name="_eImage">Image to be shown.</param>
		/// <param name="_operation">Work to perform in the background; its return value becomes the result.</param>
		/// <param name="_fCanBeCanceled">Determines whether the user can cancel the operation.</param>
		/// <returns>Result of the operation (result, cancelled or error).</returns>
		public static ProgressBoxResult Show(string _sMessage, string _sTitle, string _sTitleExt, MessageBoxImage _eImage, Func<object> _operation, bool _fCanBeCanceled = false)
		{
			using (ProgressBoxViewModel viewModel = new ProgressBoxViewModel())
			{
				viewModel.ProgressBoxButton = _fCanBeCanceled ? ProgressBoxButton.Cancel : ProgressBoxButton.None;
				viewModel.Owner = EtsMessageBox.GetActiveWindow();
				viewModel.Position = (viewModel.Owner != null) ? MessageBoxPosition.CenterOwner : MessageBoxPosition.CenterScreen;

				EtsProgressBoxView view = new EtsProgressBoxView();
				view.DataContext = viewModel;
				view.tbMessage.SetBinding(TextBlock.TextProperty, "Message");
				view.tbTitle.SetBinding(TextBlock.TextProperty, "Title");
				view.tbTitleExt.SetBinding(TextBlock.TextProperty, "TitleExt");
				view.imgImage.SetBinding(Image.SourceProperty, "Image");
				view.ProgressBar.SetBinding(ProgressBar.IsIndeterminateProperty, "IsIndeterminate");
				view.btnCancel.SetBinding(ButtonBase.CommandProperty, "CommandBtnCancel");
				view.btnCancel.SetBinding(UIElement.VisibilityProperty, new Binding("BtnCancelVisibility") { Converter = new BooleanToVisibilityConverter() });

				viewModel.ShowProgressBoxEventHandler += view.OnShow;
				viewModel.CloseProgressBoxEventHandler += view.OnClose;
				Current = viewModel;
				try
				{
					return viewModel.Show(_sMessage, _sTitle, _sTitleExt, _eImage, _operation);
				}
				finally
				{
					Current = null;
				}
			}
		}

		#endregion
	}
}
