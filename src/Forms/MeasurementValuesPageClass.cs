using System;

using System.Drawing;
using System.Windows.Forms;

using MelriNo.Graphic;
using MelriNo.Forms;
using MelriNo.Hsi;
using MelriNo.Hsi.Device;
using MelriNo.Hmg4k;
using MelriNo.Hmg4k.Device;
using MelriNo.Hmg4k.Device.Configurations.Forms;
using MelriNo.Hsi.Jobs;


namespace MelriNo.Hmg4k.Device.Forms
{
	/// <summary>
	/// Seite für die Anzeige der Messwerte.
	/// </summary>
	public class MeasurementValuesPageClass
	{
		#region private fields
		/// <summary>
		/// Einstellungen der Messwertanzeige.
		/// </summary>
		private MeasurementSettingsClass measurementSettings;

		/// <summary>
		/// Messwertbereichs-Zeichner.
		/// </summary>
		private FormsMeasurementValuesDrawerClass formsMeasurementValuesDrawer;

		/// <summary>
		/// Kennzeichnet, dass der Filter (Auswertefilter) des HMG-Sensors vom Anwender geändert wurde.
		/// </summary>
		private bool transmitReadOutFilterSettings;

		/// <summary>
		/// Tabellen-Control für die Anzeige der Messwerte.
		/// </summary>
		private TableControl mvc;

		/// <summary>
		/// Die Seite.
		/// </summary>
		private PageClass page;

		/// <summary>
		/// Übergeordneter Dialog.
		/// </summary>
		private DeviceDialogClass parent;

		/// <summary>
		/// Zuletzt angezeigtes Kontext-Menü der Einstellungen.
		/// </summary>
		private ContextMenuStrip settingsMenu;
		#endregion
		#region public properties
		/// <summary>
		/// Ermittelt, ob der Filter (Auswertefilter) des HMG4000 vom Anwender geändert wurde.
		/// </summary>
		public bool TransmitReadOutFilterSettings
		{
			// Reading this property also resets it, so it returns true at most once per filter
			// change. Read it only where the result is sent to the device.
			get
			{
				bool retWert = transmitReadOutFilterSettings;
				transmitReadOutFilterSettings = false;
				return retWert;
			}
		}
		#endregion
		#region private methods
		/// <summary>
		/// Wird aufgerufen, wenn der Anwender auf das Picture-Control geklickt hat.
		/// </summary>
		/// <param name="sender">Objekt, welches das Ereignis auslöste.</param>
		/// <param name="e">Die Ereignisparameter.</param>
		private void TablePictureBoxMouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				ShowSettingsContextMenu(new Point(e.X, e.Y));
			}
		}

		/// <summary>
		/// Erstellt das Kontext-Menü für die Einstellungen der Messwertanzeige
		/// </summary>
		/// <returns>Das erstellte Kontext-Menü</returns>
		private ContextMenuStrip CreateSettingsContextMenu()
		{
			// Kontext-Menü anlegen
			ContextMenuStrip menu = CreateContextMenu();

			// The read-out filter and min/max reset are offered only while no online recording
			// runs. The menu is rebuilt on every right-click, so this reflects the current state.
			if (parent.Device.OnlineRecordingActive != true) // Einstellungen nur einstellbar wenn keine OnlineRecord läuft
			{
				menu.Items.Add(CreateReadOutFilterItem());
				menu.Items.Add(CreateResetMinMaxItem());
			}

			// Anzeige der Paneleinblendung einstellen
			menu.Items.Add(CreatePanelIllustrationItem());

			// Min-/Maximum Werte anzeigen evtl.wird dieser Menüpunkt von dem Hmg4k nicht unterstützt!
			if (parent.Device.OnlineRecordingActive != true)
			{
				// The min/max display toggle is hidden during an online recording for the same
				// reason.
				menu.Items.Add(CreateShowMinMaxItem());
			}

			// Balken anzeigen
			menu.Items.Add(CreateShowBarsItem());

			return menu;
		}

		/// <summary>
		/// Erstellt das Untermenü-Item zur Einstellung der ResetMinMaxValues
		/// </summary>
		/// <returns>Erstelltes Infobutton-Menüitem</returns>
		private ToolStripMenuItem CreateResetMinMaxItem()
		{
			// Main-Item
			ToolStripMenuItem resetItem = new ToolStripMenuItem(Texts.MvSettingsResetMinMaxValues);
			// The item's name is used only for identification. The action is attached directly
			// through Click.
			resetItem.Name = "ResetMinMaxValues";
			resetItem.Click += ResetMinMaxValuesClicked;

			return resetItem;
		}

		/// <summary>
		/// Wird aufgerufen, um den Reset-MinMaxValue zurückzusetzen
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ResetMinMaxValuesClicked(object sender, EventArgs e)
		{
			// Reset-MinMaxValue sprich Min-und Max.Werte des HMG's zurücksetzen
			parent.Device.ResetMinMaxValues = true;
		}

		/// <summary>
		/// Erstellt das Untermenü-Item zur Einstellung, ob die Balken angezeigt werden sollen
		/// </summary>
		/// <returns>Erstelltes Infobutton-Menüitem</returns>
		private ToolStripMenuItem CreateShowBarsItem()
		{
			// Main-Item
			ToolStripMenuItem showItem = new ToolStripMenuItem(Texts.MvSettingsShowBars);
			showItem.Name = "ShowBars";
			// CheckOnClick toggles Checked before Click fires, so ShowBarsItemClicked reads the
			// new state.
			showItem.CheckOnClick = true;
			showItem.Checked = measurementSettings.ShowBars;
			showItem.Click += ShowBarsItemClicked;

			return showItem;
		}

		/// <summary>
		/// Wird aufgerufen, wenn das Menüitem für die Anzeige der Balken geklickt wurde.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ShowBarsItemClicked(object sender, EventArgs e)
		{
			ToolStripMenuItem menuItem = sender as ToolStripMenuItem;

			// Anzeigemodus bestimmen
			measurementSettings.ShowBars = menuItem.Checked;
		}

		/// <summary>
		/// Erstellt das Untermenü-Item zur Einstellung, ob MinMax-Werte angezeigt werden sollen
		/// </summary>
		/// <returns>Erstelltes Infobutton-Menüitem</returns>
		private ToolStripMenuItem CreateShowMinMaxItem()
		{
			// Main-Item
			ToolStripMenuItem showItem = new ToolStripMenuItem(Texts.MvSettingsShowMinMaxValues);
			showItem.Name = "ShowMinMax";
			// This toggles before Click, like the bars item, so the handler stores the new value.
			showItem.CheckOnClick = true;
			showItem.Checked = measurementSettings.ShowMinMaxValues;
			showItem.Click += ShowMinMaxItemClicked;

			return showItem;
		}
		/// <summary>
		/// Wird aufgerufen, wenn das Menüitem für den Anzeige-Modus von Max- und Minwerten geklickt wurde.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ShowMinMaxItemClicked(object sender, EventArgs e)
		{
			ToolStripMenuItem menuItem = sender as ToolStripMenuItem;

			// Anzeigemodus bestimmen
			measurementSettings.ShowMinMaxValues = menuItem.Checked;
		}

		/// <summary>
		/// Erstellt das Untermenü-Item zur Einstellung, ob die Panelabbildung angezeigt werden soll.
		/// </summary>
		/// <returns>Erstelltes Infobutton-Menüitem</returns>
		private ToolStripMenuItem CreatePanelIllustrationItem()
		{
			// Main-Item
			ToolStripMenuItem panelItem = new ToolStripMenuItem(Texts.MvSettingsPanelIllustration);
			panelItem.Name = "PanelIllustration";

			ToolStripMenuItem item = new ToolStripMenuItem(Texts.MvSettingsTable);
			// PanelIllustrationClicked recognises the choice by this exact name. Renaming one side
			// without the other selects the wrong mode.
			item.Name = "PanelIllustration0";
			// These items have no CheckOnClick. The check mark only shows the setting at the time
			// the menu was built, and the next right-click rebuilds it.
			item.Checked = measurementSettings.PanelIllustration == PanelIllustrationEnum.Table;
			item.Click += PanelIllustrationClicked;
			panelItem.DropDownItems.Add(item);

			item = new ToolStripMenuItem(Texts.MvSettingsPanelSizeM);
			item.Name = "PanelIllustration1";
			item.Checked = measurementSettings.PanelIllustration == PanelIllustrationEnum.Size_M;
			item.Click += PanelIllustrationClicked;
			panelItem.DropDownItems.Add(item);

			item = new ToolStripMenuItem(Texts.MvSettingsPanelSizeL);
			item.Name = "PanelIllustration2";
			item.Checked = measurementSettings.PanelIllustration == PanelIllustrationEnum.Size_L;
			item.Click += PanelIllustrationClicked;
			panelItem.DropDownItems.Add(item);

			item = new ToolStripMenuItem(Texts.MvSettingsPanelSizeXL);
			item.Name = "PanelIllustration3";
			item.Checked = measurementSettings.PanelIllustration == PanelIllustrationEnum.Size_XL;
			item.Click += PanelIllustrationClicked;
			panelItem.DropDownItems.Add(item);

			item = new ToolStripMenuItem(Texts.MvSettingsPanelSizeXXL);
			item.Name = "PanelIllustration4";
			item.Checked = measurementSettings.PanelIllustration == PanelIllustrationEnum.Size_XXL;
			item.Click += PanelIllustrationClicked;
			panelItem.DropDownItems.Add(item);

			return panelItem;
		}

		/// <summary>
		/// Wird aufgerufen, wenn ein Menüitem für den Anzeige-Modus der Panelabbildung geklickt wurde.
		/// </summary>
		/// <param name="sender">Objekt, welches das Ereignis auslöste.</param>
		/// <param name="e">Die Ereignisparameter.</param>
		private void PanelIllustrationClicked(object sender, EventArgs e)
		{
			ToolStripMenuItem menuItem = sender as ToolStripMenuItem;

			// Anzeigemodus bestimmen
			if (menuItem.Name == "PanelIllustration0")
			{
				measurementSettings.PanelIllustration = PanelIllustrationEnum.Table;
			}
			else if (menuItem.Name == "PanelIllustration1")
			{
				measurementSettings.PanelIllustration = PanelIllustrationEnum.Size_M;
			}
			else if (menuItem.Name == "PanelIllustration2")
			{
				measurementSettings.PanelIllustration = PanelIllustrationEnum.Size_L;
			}
			else if (menuItem.Name == "PanelIllustration3")
			{
				measurementSettings.PanelIllustration = PanelIllustrationEnum.Size_XL;
			}
			else
			{
				// Any name other than PanelIllustration0 through PanelIllustration3, including
				// PanelIllustration4, selects Size_XXL.
				measurementSettings.PanelIllustration = PanelIllustrationEnum.Size_XXL;
			}
		}

		/// <summary>
		/// Erstellt das Untermenü-Item zur Einstellung des Readoutfilters sprich des Auswertefilters für die Messwerte
		/// </summary>
		/// <returns>Erstelltes Infobutton-Menüitem</returns>
		private ToolStripMenuItem CreateReadOutFilterItem()
		{
			// Main-Item
			ToolStripMenuItem readOutFilterItem = new ToolStripMenuItem(Texts.MvSettingsReadoutFilter);
			readOutFilterItem.Name = "ReadOutFilter";

			ToolStripMenuItem item = new ToolStripMenuItem(Texts.MvSettingsReadoutFilterFast);
			// ReadOutFilterClicked maps names ReadOutFilter0 to ReadOutFilter4 to Fast, Medium,
			// Slow, Lazy and Off. Any unknown name falls through to Off.
			item.Name = "ReadOutFilter0";
			// The check mark mirrors the filter currently held by the device object, not a value
			// read from the device at menu time.
			item.Checked = parent.Device.ReadoutFilter == ReadoutFilterEnum.Fast;
			item.Click += ReadOutFilterClicked;
			readOutFilterItem.DropDownItems.Add(item);

			item = new ToolStripMenuItem(Texts.MvSettingsReadoutFilterMedium);
			item.Name = "ReadOutFilter1";
			item.Checked = parent.Device.ReadoutFilter == ReadoutFilterEnum.Medium;
			item.Click += ReadOutFilterClicked;
			readOutFilterItem.DropDownItems.Add(item);

			item = new ToolStripMenuItem(Texts.MvSettingsReadoutFilterSlow);
			item.Name = "ReadOutFilter2";
			item.Checked = parent.Device.ReadoutFilter == ReadoutFilterEnum.Slow;
			item.Click += ReadOutFilterClicked;
			readOutFilterItem.DropDownItems.Add(item);

			item = new ToolStripMenuItem(Texts.MvSettingsReadoutFilterdLazy);
			item.Name = "ReadOutFilter3";
			item.Checked = parent.Device.ReadoutFilter == ReadoutFilterEnum.Lazy;
			item.Click += ReadOutFilterClicked;
			readOutFilterItem.DropDownItems.Add(item);

			item = new ToolStripMenuItem(Texts.MvSettingsReadoutFilterdOff);
			item.Name = "ReadOutFilter4";
			item.Checked = parent.Device.ReadoutFilter == ReadoutFilterEnum.Off;
			item.Click += ReadOutFilterClicked;
			readOutFilterItem.DropDownItems.Add(item);

			return readOutFilterItem;
		}

		/// <summary>
		/// Wird aufgerufen, wenn ein Menüitem für den Readoutfilter geklickt wurde.
		/// </summary>
		/// <param name="sender">Objekt, welches das Ereignis auslöste.</param>
		/// <param name="e">Die Ereignisparameter.</param>
		private void ReadOutFilterClicked(object sender, EventArgs e)
		{
			// The filter value is changed on the device object immediately. It reaches the device
			// only with the next read job that consumes TransmitReadOutFilterSettings.
			ToolStripMenuItem menuItem = sender as ToolStripMenuItem;

			// Auswertefilter für die Sensorwerte
			if (menuItem.Name == "ReadOutFilter0")
				parent.Device.ReadoutFilter = ReadoutFilterEnum.Fast;
			else if (menuItem.Name == "ReadOutFilter1")
				parent.Device.ReadoutFilter = ReadoutFilterEnum.Medium;
			else if (menuItem.Name == "ReadOutFilter2")
				parent.Device.ReadoutFilter = ReadoutFilterEnum.Slow;
			else if (menuItem.Name == "ReadOutFilter3")
				parent.Device.ReadoutFilter = ReadoutFilterEnum.Lazy;
			else
				parent.Device.ReadoutFilter = ReadoutFilterEnum.Off;

			// Der Filter (Auswertefilter) des HMG4000 wurde vom Anwender geändert
			// hierdurch wird die Eigenschaft "TransmitReadOutFilterSettings" auf true
			// gesetzt, damit die neuen geänderten Filtereinstellungen auch an den HMG4000
			// übertragen werden können
			this.transmitReadOutFilterSettings = true;
		}

		/// <summary>
		/// Zeigt das Kontext-Menü der Einstellungen auf der angegebenen Koordinate an.
		/// </summary>
		/// <param name="p">Die Koordinate, an der das Kontext-Menü geöffnet werden soll.</param>
		private void ShowSettingsContextMenu(Point p)
		{
			// Das vorige Kontext-Menü freigeben
			if (settingsMenu != null)
			{
				settingsMenu.Dispose();
			}

			// Kontext-Menü erstellen.
			settingsMenu = CreateSettingsContextMenu();

			// Menü anzeigen
			settingsMenu.Show(mvc.TablePictureBox.PointToScreen(p));
		}

		/// <summary>
		/// Erstellt ein Kontext-Menü ohne Menüpunkte.
		/// </summary>
		/// <returns>Erstelltes Kontext-Menü</returns>
		private ContextMenuStrip CreateContextMenu()
		{

			// A fresh, empty menu is created on every call, so items and check states never carry
			// over between right-clicks.
			ContextMenuStrip menu = new ContextMenuStrip();
			menu.BackColor = SystemColors.Control;

			return menu;
		}
		#endregion
		#region public properties
		/// <summary>
		/// Die Seite.
		/// </summary>
		public PageClass Page
		{
			get
			{
				return page;
			}
		}
		#endregion
		#region public methods
		/// <summary>
		/// Zeichnet die Seite erneut.
		/// </summary>
		public void Refresh()
		{
			// Refresh-Methode der Zeichnungsklasse aufrufen
			formsMeasurementValuesDrawer.Refresh();
		}

		/// <summary>
		/// Erstellt eine neue Instanz von <see cref="MeasurementValuesPageClass"/>.
		/// </summary>
		/// <param name="parent">Übergeordneter Dialog mit dem Gerät.</param>
		/// <param name="measurementSettings">Einstellungen der Messwertanzeige.</param>
		public MeasurementValuesPageClass(DeviceDialogClass parent,
			MeasurementSettingsClass measurementSettings)
		{
			this.parent = parent;
			this.measurementSettings = measurementSettings;

			// Parent wird für den Filter benötigt
			// Auslesen und ändern des Auswertefilters

			// Seite anlegen und ihr einen Namen geben
			page = new PageClass("MeasurementValues", Texts.MvCaption, 1);

			// Tabellen-Control initialisieren
			mvc = page.InsertTableControl("MeasurementValuePictureBoxControl");

			// Controls vertikal und horizontal skalieren
			page.AnchorVertical();
			// The page is anchored in both directions so the table control grows with the dialog.
			page.Anchor();

			// Zeichner initialisieren
			formsMeasurementValuesDrawer = new FormsMeasurementValuesDrawerClass(mvc.TablePictureBox,
				mvc.VerticalScrollBar, mvc.HorizontalScrollBar, parent.Device, measurementSettings);

			// MouseClick-Event des TablePictureBoxes behandeln
			mvc.TablePictureBox.MouseClick += TablePictureBoxMouseClick;

			// Der Filter (Auswertefilter) des HMG4000 wurde noch nicht vom Anwender geändert
			// hierdurch wird die Eigenschaft "TransmitReadOutFilterSettings" auf false
			// gesetzt, damit die neuen geänderten Filtereinstellungen auch an den HMG4000
			// NICHT übertragen werden können
			this.transmitReadOutFilterSettings = false;
		}

		#endregion
	}
}
