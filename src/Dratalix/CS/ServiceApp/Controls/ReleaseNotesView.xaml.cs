/*
 * Shows release notes for selected devices: a combo box lists each device whose latest-firmware
 * release notes were found, and a flow-document viewer renders one entry as a version heading plus
 * change-log and release-note bullet lists. Init must supply the language source and the
 * update-data manager before UpdateDevicesComboBox is called, since that method throws without the
 * manager. Combo items are device-name/metadata pairs. Choosing one runs the selection handler,
 * which passes the pair's metadata through ShowReleaseNotesFromMetaData to ShowReleaseNotes, where
 * the document is rebuilt. Callers may also call either show method directly, without the combo
 * box.
 */
using Dratalix.CS.ServiceApp.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;



namespace Dratalix.CS.ServiceApp.Controls
{
	public partial class ReleaseNotesView : UserControl
	{
		#region Properties
		/// <summary>
		/// Provides the two-letter ISO language name used when requesting release notes; set only
		/// by Init.
		/// </summary>
		private IEtsInfo m_etsInfo;

		/// <summary>
		/// Appended to the version heading for latest-version metadata; it is empty until a caller
		/// sets it, so by default nothing is added.
		/// </summary>
		private string m_sTextExtLatestVersion;
		public string TextExtLatestVersion
		{
			get { return m_sTextExtLatestVersion; }
			set { m_sTextExtLatestVersion = value; }
		}

		private IUpdateDataManager m_updateDataManager;
		#endregion



		#region Constructor
		public ReleaseNotesView()
		{
			InitializeComponent();

			m_sTextExtLatestVersion = string.Empty;

			InitControls();
		}

		/// <summary>
		/// Both arguments are checked before either is stored, so a rejected call keeps the
		/// previous values.
		/// </summary>
		public void Init(IEtsInfo _etsInfo, IUpdateDataManager _updateDataManager)
		{
			if (_etsInfo == null)
			{
				throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']",
					nameof(_etsInfo)));
			}
			if (_updateDataManager == null)
			{
				throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']",
					nameof(_updateDataManager)));
			}

			m_etsInfo = _etsInfo;
			m_updateDataManager = _updateDataManager;
		}
		#endregion



		private void InitControls()
		{
			Clear();

			cbChooseDevice.SelectionChanged += new SelectionChangedEventHandler(OnCbChooseDevice_SelectionChanged);
			// Each combo item is a KeyValuePair, so SelectedValue yields the metadata and the list
			// shows the device name; nameof keeps these paths in step with the struct's property
			// names.
			cbChooseDevice.SelectedValuePath = nameof(KeyValuePair<string, CSMetaDataReleaseNotes>.Value);
			cbChooseDevice.DisplayMemberPath = nameof(KeyValuePair<string, CSMetaDataReleaseNotes>.Key);

			fdvReleaseNotes.Document = null;
		}

		public Border GetView()
		{
			return bdrReleaseNotesView;
		}

		public void Hide()
		{
			GetView().Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// A null list or fewer than two devices leaves the combo empty and disabled and renders
		/// nothing new. Devices whose metadata lookup returns null are skipped, so three devices
		/// with one lacking notes give two entries.
		/// </summary>
		public void UpdateDevicesComboBox(List<ICSDevice> _liUniqueSelectedDevices)
		{
			if (m_updateDataManager == null)
			{
				throw new InvalidOperationException(string.Format("Incorrect function call. ['{0}' is 'null', but it must be initialized before]",
					nameof(m_updateDataManager)));
			}

			cbChooseDevice.IsEnabled = false;
			// When an item was selected, clearing the selection raises SelectionChanged with no
			// item, which ends in ShowReleaseNotes(null) and hides the viewer.
			cbChooseDevice.SelectedIndex = -1;
			cbChooseDevice.Items.Clear();

			if ((_liUniqueSelectedDevices == null) ||
				(_liUniqueSelectedDevices.Count <= 1))
			{
				return;
			}

			// Read once and used for every device in the loop.
			string sTwoLetterISOLanguageName = m_etsInfo.GetActualTwoLetterISOLanguageName();
			foreach (ICSDevice csDevice in _liUniqueSelectedDevices)
			{
				CSMetaDataReleaseNotes metaDataReleaseNotes =
					m_updateDataManager.GetMetaDataReleaseNotesForLatestFirmwareVersionForDevice(csDevice,
						sTwoLetterISOLanguageName, null);
				if (metaDataReleaseNotes != null)
				{
					string sKey = csDevice.Device.Name;
					cbChooseDevice.Items.Add(new KeyValuePair<string, CSMetaDataReleaseNotes>(sKey, metaDataReleaseNotes));
				}
			}

			if (cbChooseDevice.Items.Count > 0)
			{
				cbChooseDevice.IsEnabled = true;
				SortDescription sortDescription = new SortDescription(nameof(KeyValuePair<string, CSMetaDataReleaseNotes>.Key),
					ListSortDirection.Ascending);
				cbChooseDevice.Items.SortDescriptions.Add(sortDescription);
				// Index 0 refers to the sorted view, so the alphabetically first device name is
				// selected, and its SelectionChanged renders that device's notes.
				cbChooseDevice.SelectedIndex = 0;

				ShowReleaseNotes(true);
			}
		}

		private void ShowReleaseNotes(bool _fShowCbChooseDevice)
		{
			spChooseDevice.Visibility = _fShowCbChooseDevice ? Visibility.Visible : Visibility.Collapsed;
			ShowReleaseNotes();
		}

		/// <summary>
		/// Hides the chooser panel and the viewer but keeps the combo items and the last document.
		/// </summary>
		public void Clear()
		{
			spChooseDevice.Visibility = Visibility.Collapsed;
			HideReleaseNotes();
		}

		private CSMetaDataReleaseNotes GetMetaDataReleaseNotesForSelectedDevice()
		{
			CSMetaDataReleaseNotes metaDataReleaseNotes = null;

			if (cbChooseDevice.SelectedItem != null)
			{
				// The cast holds because UpdateDevicesComboBox adds only pairs of this type.
				KeyValuePair<string, CSMetaDataReleaseNotes> entry = (KeyValuePair<string, CSMetaDataReleaseNotes>)cbChooseDevice.SelectedItem;
				if (entry.Key != null)
				{
					metaDataReleaseNotes = entry.Value;
				}
			}

			return metaDataReleaseNotes;
		}

		/// <summary>
		/// For example, AppVersion "2.1" with IsLatestVersion true and TextExtLatestVersion "
		/// (latest)" yields "2.1 (latest)". Null metadata passes null notes on, which only hides
		/// the viewer.
		/// </summary>
		public void ShowReleaseNotesFromMetaData(CSMetaDataReleaseNotes _metaDataReleaseNotes, bool _fShowLatestVersionExt = true)
		{
			CSLanguageDependentMetaReleaseNotes releaseNotes = null;
			string sVersion = string.Empty;

			if (_metaDataReleaseNotes != null)
			{
				releaseNotes = _metaDataReleaseNotes.ReleaseNotes;
				sVersion = _metaDataReleaseNotes.AppVersion;

				if ((_metaDataReleaseNotes.IsLatestVersion) &&
					(_fShowLatestVersionExt))
				{
					sVersion += m_sTextExtLatestVersion;
				}
			}

			ShowReleaseNotes(releaseNotes, sVersion);
		}

		public void ShowReleaseNotes(CSLanguageDependentMetaReleaseNotes _releaseNotes, string _sVersion = "")
		{
			// Hiding first means a null argument leaves the viewer hidden, with the previous
			// document still assigned.
			HideReleaseNotes();

			if (_releaseNotes == null)
			{
				return;
			}

			FlowDocument document = new FlowDocument();
			// Copying the header label's font makes the document text match the control's header.
			document.FontFamily = lblHeaderReleaseNotesView.FontFamily;
			document.FontSize = lblHeaderReleaseNotesView.FontSize;

			var sCaptionVersion = Properties.Resources.sCaptionVersion;
			// An empty version still yields the caption followed by a space.
			var paragraph = new Paragraph(new Bold(new Run(string.Format("{0} {1}", sCaptionVersion, _sVersion))));
			paragraph.FontSize = document.FontSize + 2;
			paragraph.TextAlignment = TextAlignment.Left;
			document.Blocks.Add(paragraph);

			var paragraphChangeLog = new Paragraph(new Bold(new Run(Properties.Resources.sCaptionChangeLog)));
			paragraphChangeLog.TextAlignment = TextAlignment.Left;
			document.Blocks.Add(paragraphChangeLog);

			var listChangelog = new List();
			// Changelog and ReleaseNotes must not be null, since foreach on null throws; an empty
			// list still shows its caption above an empty list.
			foreach(var itemChangelog in _releaseNotes.Changelog)
			{
				Paragraph paragraphListItem = new Paragraph(new Run(itemChangelog));
				paragraphListItem.TextAlignment = TextAlignment.Left;
				listChangelog.ListItems.Add(new ListItem(paragraphListItem));
			}
			document.Blocks.Add(listChangelog);

			var paragraphReleaseNotes = new Paragraph(new Bold(new Run(Properties.Resources.sCaptionReleaseNotes)));
			paragraphReleaseNotes.TextAlignment = TextAlignment.Left;
			document.Blocks.Add(paragraphReleaseNotes);

			var listReleaseNotes = new List();
			foreach(var itemReleaseNote in _releaseNotes.ReleaseNotes)
			{
				Paragraph paragraphListItem = new Paragraph(new Run(itemReleaseNote));
				paragraphListItem.TextAlignment = TextAlignment.Left;
				listReleaseNotes.ListItems.Add(new ListItem(paragraphListItem));
			}

			document.Blocks.Add(listReleaseNotes);

			// The complete document is assigned before the viewer is made visible.
			fdvReleaseNotes.Document = document;
			ShowReleaseNotes();
		}

		private void ShowReleaseNotes()
		{
			fdvReleaseNotes.Visibility = Visibility.Visible;
		}

		private void HideReleaseNotes()
		{
			fdvReleaseNotes.Visibility = Visibility.Collapsed;
		}

		private void OnCbChooseDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			CSMetaDataReleaseNotes metaDataReleaseNotes = GetMetaDataReleaseNotesForSelectedDevice();
			ShowReleaseNotesFromMetaData(metaDataReleaseNotes);
		}
	}
}
