using System;

using Dratalix.CS.Controls;

namespace Dratalix.CS.ServiceApp.Events
{
	/// <summary>
	/// Event arguments is needed to pass actual CS device TreeView item from Plugin to ServiceApp.
	/// </summary>
	public class SelectedTreeViewItemChangedEventArgs : EventArgs
	{
		#region Fields
		
		/// <summary>
		/// The TreeView item argument.
		/// </summary>
		private TreeListViewItem m_tvi;
		
		#endregion
		#region Constructors

		/// <summary>
		/// Create an new SelectedTreeViewItemChanged Event Args instance.
		/// Set selected TreeView item to "null" if none of them must be selected.
		/// </summary>
		public SelectedTreeViewItemChangedEventArgs() : this(null)
		{
		}

		/// <summary>
		/// Create an new SelectedTreeViewItemChanged Event Args instance.
		/// </summary>
		/// <param name="_tvi"> The provided selected TreeView item. </param>
		public SelectedTreeViewItemChangedEventArgs(TreeListViewItem _tvi)
		{
			m_tvi = _tvi;
		}
		
		#endregion
		#region Properties
		
		/// <summary>
		/// Gets the current selected TreeView item.
		/// </summary>
		public TreeListViewItem TreeViewItem
		{
			get { return m_tvi; }
		}
		
		#endregion
	}
}
