using System;
using System.Drawing;
using System.Windows.Forms;


using MelriNo.Forms;
using MelriNo.Document;
using MelriNo.Recording.Reference;
using MelriNo.Hsi.Device;
using MelriNo.Hmg4k;
using MelriNo.Hmg4k.Device;
using MelriNo.Hmg4k.Device.Configurations.Forms;
using MelriNo.Hmg4k.Jobs;

namespace MelriNo.Hmg4k.Device.Forms
{
	/// <summary>
	/// Zeigt die Messwerte eines Gerätes an.
	/// </summary>
	public class MeasurementValuesDialogClass : DeviceDialogClass
	{

		#region private fields

		/// <summary>
		/// Gibt an, ob der Dialog die Messwerte regelmäßig aktualisieren soll.
		/// </summary>
		private bool refreshData;

		/// <summary>
		/// Messwert-Einstellungen, die der Dialog verwendet.
		/// </summary>
		private MeasurementSettingsClass measurementSettings;

		/// <summary>
		/// Seite für die Anzeige der Messwerte.
		/// </summary>
		private MeasurementValuesPageClass measurementValuesPage;

		/// <summary>
		/// Dokumenten-Manager.
		/// </summary>
		private DocumentManagerClass documentManager;


		/// <summary>
		/// This is set when Start is pressed while a job is still running. OnTransmitterReady
		/// clears it and schedules the configuration request then, so two jobs are never scheduled
		/// at once.
		/// </summary>
		private bool receiveExtendedRecordingConfigurationJobRequest;

		private string parentText;

		/// <summary>
		/// This is true for any ComVersion other than 2. In that case no measurement page, no
		/// application buttons and no polling are set up, only a notice page.
		/// </summary>
		private bool deviceNotSupported;

		private ReferenceRecordingManagerClass referenceRecordingManager;

		private StartRecordingDialogClass startRecordingDialog;
		#endregion

		#region private methods
		/// <summary>
		/// Darstellung einer Fehlermeldung, wenn das Gerät keine Messwerte liefert!
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PaintDeviceNotSupportedMessage(PageClass sender, PagePaintEventArgs e)
		{
			e.Canvas.TextAlignment = Graphic.AlignmentEnum.Center | Graphic.AlignmentEnum.Middle;
			e.Canvas.SetFontSize(15);
			// The notice fills the whole canvas and is formatted with the device id.
			e.Canvas.DrawText(0, 0, e.Canvas.Width, e.Canvas.Height, string.Format(Texts.MvHmgReleaseNotSupported, device.DeviceId.Value));
		}

		/// <summary>
		/// Darstellung einer Fehlermeldung, wenn der HmgWin Version kleiner 3.0 ist!
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PaintHmgWinNotSupportedMessage(PageClass sender, PagePaintEventArgs e)
		{
			e.Canvas.TextAlignment = Graphic.AlignmentEnum.Center | Graphic.AlignmentEnum.Middle;
			e.Canvas.SetFontSize(15);
			// This uses the same layout as the unsupported-device notice, but a different text.
			e.Canvas.DrawText(0, 0, e.Canvas.Width, e.Canvas.Height, string.Format(Texts.MvHmgWinReleaseNotSupported, device.DeviceId.Value));
		}
		#endregion
		#region closing
		/// <summary>
		/// Wird aufgerufen, wenn der Anwender versucht, den Messwert-Dialog zu schließen.
		/// ist die Start-Dialog (online-Recording) noch offen so wird eine Messagebox angezeigt und dem Anwender
		/// mitgeteilt, das die online-Aufzeichnung noch aktiv ist. Beim klick auf den OK-Button schließt der Messwert-
		/// und der Start-Dialog.
		/// </summary>
		private void DialogClosing(DialogClass sender, DialogCancelEventArgs e)
		{
			// Closing is cancelled only while an online recording is active and the
			// start-recording dialog is still open. Otherwise every dialog registered under this
			// dialog's name prefix is closed as well.
			bool close = true;
			bool openStartDialog = DialogManager.IsOpen(Name + ".StartRecordingDialog");
			// Both conditions must hold. A recording with no open start dialog does not block
			// closing.
			if (device.OnlineRecordingActive == true & openStartDialog == true)
			{
				StandardWindows.ShowMessage(MessageIconEnum.Warning,
					Texts.WarningCloseOnlineRecordingActiveCaption,
					Texts.WarningCloseOnlineRecordingActive, MessageButtonsEnum.Ok);
				close = false;
			}
			// Setting Cancel keeps the form open, so the user has to end the recording before
			// closing.
			e.Cancel = !close;
			if (close == true)
			{
				// The trailing dot limits this to child dialogs named "<Name>.<child>", such as
				// the start-recording and sensor-configuration dialogs.
				DialogManager.CloseByNamePath(Name + ".");
				// The closed dialog no longer follows the recording state on idle.
				Application.Idle -= new EventHandler(Application_Idle);
			}

			

			// Nehme Einstellungen mit in den Schließvorgang des Dialoges!
			measurementSettings.WriteToApplicationSettings("MeasurementValuesSettings", "");
		}
		#endregion

		#region application methods
		/// <summary>
		/// Tote Zeiten zur Durchführung einer allgemeinen Tätigkeit.
		/// </summary>
		/// <param name="sender">Objekt, welches das Ereignis auslöste.</param>
		/// <param name="e">Die Ereignisparameter.</param>
		private void Application_Idle(object sender, EventArgs e)
		{
			RefreshFooterButtons();
		}
		#endregion
		#region footer methods
		/// <summary>
		/// Aktualisiert die FooterButtons abhängig davon ob eine Aufzeichnung gestartet oder
		/// gestoppt wurde.
		/// </summary>
		private void RefreshFooterButtons()
		{
			if (deviceNotSupported == false)
			{
				// Start and reset are disabled while an online recording runs. When the device is
				// unsupported these buttons do not exist, which is why the method checks first.
				BaseDialog.Footer.SetEnabled(FooterButtonEnum.ApplicationSpecific1, device.OnlineRecordingActive != true); //Start- / StopRecording
				BaseDialog.Footer.SetEnabled(FooterButtonEnum.ApplicationSpecific2, device.OnlineRecordingActive != true); //ResetMinMax
			}
		}
		#endregion

		#region public methods
		/// <summary>
		/// Sorgt dafür, dass der Messwert-Dialog nach vorne geholt wird.
		/// </summary>
		public void Focus()
		{
			// Fokus setzen
			BaseDialog.Form.Focus();
		}


		//---------------------------------------------------------------------------------------------------------
		/// <summary>
		/// Erstellt eine neue Instanz von <see cref="MeasurementValuesDialogClass"/>.
		/// </summary>
		/// <param name="parentText">Übergabeparameter für parentText (Ggf. Workspace-name)</param>
		/// <param name="name">Name, den der Dialog im <see cref="DialogManagerClass"/> aufweist.</param>
		/// <param name="device">Gerät, mit dem der Dialog verknüpft ist.</param>
		/// <param name="documentManager">Der Dokumenten-Manager</param>
		/// <param name="dialogClosed">Die Callback-Methode, die aufgerufen wird, wenn der Dialog geschlossen ist.</param>
		public MeasurementValuesDialogClass(string parentText, string name, Hmg4kDeviceClass device, DialogEventHandler dialogClosed, MelriNo.Document.DocumentManagerClass documentManager, ReferenceRecordingManagerClass referenceRecordingManager)
			: base(name, device, true)
		{
			this.parentText = parentText;
			this.documentManager = documentManager;
			this.referenceRecordingManager = referenceRecordingManager;

			// Dialog-Text setzen
			BaseDialog.Form.Text = parentText + " - " + device.DeviceId.Family + " - " + Texts.MvCaption;
			if (Application.OpenForms.Count > 0)
			{
				BaseDialog.Form.Icon = Application.OpenForms[0].Icon;
			}
			// Caption des Headers setzen
			BaseDialog.Header.Caption = device.DeviceId.Family + " - " + Texts.MvCaption;

			// Messwert-Einstellungen erstellen
			measurementSettings = new MeasurementSettingsClass();
			// This reads from the same key and section that DialogClosing writes back, so the
			// display settings persist between sessions.
			measurementSettings.ReadFromApplicationSettings("MeasurementValuesSettings", "");

			// Check ob ein unterstütztes Gerät angeschlossen ist
			deviceNotSupported = !(device.ComVersion == 2);

			// Dialog-Startgröße setzen
			Size dialogSize = new Size(800, 560);
			// Setting the minimum to the start size prevents the dialog from shrinking below
			// 800x560.
			BaseDialog.StartSize = dialogSize;
			BaseDialog.MinimumSize = dialogSize;
			BaseDialog.Header.Icon = Icons.MeasurementValues_32;

			// Button states are recomputed on every idle pass while the dialog is open, so they
			// follow OnlineRecordingActive without an explicit event.
			Application.Idle += new EventHandler(Application_Idle);


			// wenn Device unterstützt wird...
			if (deviceNotSupported == false)
			{
				// Seite für die Anzeige der Messwerte erstellen
				measurementValuesPage = new MeasurementValuesPageClass(this, measurementSettings);
				// Seite in den Bereich der Seiten einfügen
				BaseDialog.PageBox.Add(measurementValuesPage.Page);

				// Footer-Buttons initialisieren
				BaseDialog.Footer.InsertApplicationSpecificButton(Texts.MvSettingsResetMinMaxValues, FooterButtonEnum.ApplicationSpecific2);
				// Buttons are inserted in this order: ApplicationSpecific2, then 1, then the
				// settings button. FooterButtonClick dispatches on these enum values.
				BaseDialog.Footer.InsertApplicationSpecificButton(Texts.StartRecording, FooterButtonEnum.ApplicationSpecific1);
				BaseDialog.Footer.InsertApplicationSpecificButton(Texts.MvSettings, FooterButtonEnum.ApplicationSpecific);
			}
			else // wenn Device NICHT unterstützt wird...
			{
				// Seite für die Anzeige einer NotSupported-Message-Bildes anlegen (2.5 Hmg 4000 unterstützt kein Messwertmonitoring)
				PageClass devicenotsupported = new PageClass("", "", 1);

				// Bitmapcontrol für das Bild einfügen
				devicenotsupported.InsertPictureBox("DeviceNotSupportedPictureBox", 750, 510);
				// PaintMethode zur Darstellung der Messwerte aufrufen
				if (device.ComVersion < 2)
				{
					// ComVersion below 2 gets the device message. Any other unsupported value
					// (above 2) gets the HmgWin message.
					devicenotsupported.AddPaintEvent(PaintDeviceNotSupportedMessage);
				}
				else
				{
					devicenotsupported.AddPaintEvent(PaintHmgWinNotSupportedMessage);
				}
				// Seite nun vertikal und horizontal skalieren (anchoren)
				devicenotsupported.Anchor();
				// The page is anchored in both directions so the centred notice follows dialog
				// resizing.
				devicenotsupported.AnchorVertical();

				// Seite in den Bereich der Seiten einfügen
				BaseDialog.PageBox.Add(devicenotsupported);
			}

			// Button OK anzeigen
			BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Ok);


			BaseDialog.Footer.ButtonClick += new FooterEventHandler(FooterButtonClick);


			// Polling is enabled only for a supported device. OnRefresh and OnTransmitterReady
			// both depend on this flag.
			refreshData = !deviceNotSupported;

			// Scrollbar wird momentan nicht mehr benutzt, da die Graphicdarstellung bei Seite 2 die ganze Seite einnimmt
			BaseDialog.PageBox.AutoScroll = false;

			// This sets the interval at which OnRefresh is called.
			SetRefreshInterval(50);

			BaseDialog.Closed += dialogClosed;
			BaseDialog.Closing += DialogClosing;

			// No configuration request is pending at start.
			receiveExtendedRecordingConfigurationJobRequest = false;
		}
		#endregion
		#region footer events
		/// <summary>
		/// Wird aufgerufen, wenn ein Footer-Button gedrückt wird.
		/// </summary>
		/// <param name="sender">Objekt, welches das Ereignis auslöste.</param>
		/// <param name="e">Die Ereignisparameter.</param>
		private void FooterButtonClick(FooterClass sender, FooterEventArgs e)
		{
			if (e.Button == FooterButtonEnum.Ok)
			{
				BaseDialog.Close();
			}
			else if (e.Button == FooterButtonEnum.ApplicationSpecific)
			{
				// Dialog für die Einstellungen der Messwertanzeige öffnen
				SensorConfigurationDialogClass dlg = new SensorConfigurationDialogClass(parentText,
					Name + ".SensorConfigurationDialog", device, measurementSettings);
				dlg.ShowModal();
			}
			else if (e.Button == FooterButtonEnum.ApplicationSpecific1)
			{
				// Show returns false when no start dialog with this name is open. In that case the
				// recording configuration is fetched first, and the dialog is created in
				// OnTransmissionSuccess.
				if (!DialogManager.Show(Name + ".StartRecordingDialog"))
				{
					// refreshData true means no measurement job is in flight, so the request can
					// be scheduled right away.
					if (refreshData == true)
					{
						Schedule(new ReceiveExtendedRecordingConfigurationJobClass(device));
					}
					else
					{
						// A job is running. The request is deferred until the transmitter is
						// ready.
						this.receiveExtendedRecordingConfigurationJobRequest = true;
					}
				}
			}
			else if (e.Button == FooterButtonEnum.ApplicationSpecific2)
			{
				// Setze die Device Eigenschaft Reset Min und Maximum auf true, da der User
				// den ResetBtn geklickt hat
				this.Device.ResetMinMaxValues = true;
			}
		}
		#endregion
		#region protected methods
		/// <summary>
		/// Fragt Messwerte ab
		/// </summary>
		protected override void OnRefresh()
		{
			// refreshData works as a "transmitter idle" flag. It is cleared when a job is
			// scheduled and set again in OnTransmitterReady, so at most one read job is
			// outstanding.
			if (refreshData == true)
			{
				// Fallunterscheidung, wann die Messwerte von
				// Hmgwin angefordert werden sollen

				if (measurementValuesPage != null)
				{
					if (BaseDialog.PageBox.CurrentPage == measurementValuesPage.Page)
					{
						// During an online recording no read job is scheduled here; the page is
						// only redrawn.
						if (device.OnlineRecordingActive == true)
						{
							//	fordert Messwerte vom Gerät an
							measurementValuesPage.Refresh();

						}
						else
						{

							// Reading this property clears the page's flag. A changed filter is
							// therefore sent with exactly one read job.
							if (measurementValuesPage.TransmitReadOutFilterSettings == true)
							{
								Schedule(new ReceiveExtendedMeasurementValuesJobClass(Device, true));
							}
							else
							{
								Schedule(new ReceiveExtendedMeasurementValuesJobClass(Device));
							}
							// Polling pauses until OnTransmitterReady re-enables it.
							refreshData = false;
						}
					}
				}
			}
		}
		/// <summary>
		/// Wird aufgerufen, wenn der Job erfolgreich verarbeitet wurde.
		/// </summary>
		protected override void OnTransmissionSuccess()
		{
			if (CurrentJob is ReceiveExtendedMeasurementValuesJobClass)
			{
				if (measurementValuesPage != null)
				{
					measurementValuesPage.Refresh();
				}
			}
			else if (CurrentJob is ReceiveExtendedRecordingConfigurationJobClass)
			{
				// The start dialog is opened only after the recording configuration has been
				// received successfully.
				startRecordingDialog = new StartRecordingDialogClass(parentText, Name + ".StartRecordingDialog",
					device, documentManager, measurementSettings, referenceRecordingManager);
				startRecordingDialog.Show();
			}
		}
		/// <summary>
		/// Wird aufgerufen, wenn es bei der Durchführung des Jobs einen Fehler gegeben hat.
		/// </summary>
		protected override void OnTransmissionError()
		{
			// On any job error, polling stops and the dialog closes. DialogClosing still runs, so
			// the settings are saved.
			refreshData = false;

			Close();
		}
		/// <summary>
		/// Wird aufgerufen, wenn der Transmitter, der die Jobs verarbeitet, bereit zur Durchführung weiterer Jobs ist.
		/// </summary>
		protected override void OnTransmitterReady()
		{
			// A deferred configuration request takes precedence over resuming measurement polling.
			if (receiveExtendedRecordingConfigurationJobRequest == true)
			{
				receiveExtendedRecordingConfigurationJobRequest = false;
				Schedule(new ReceiveExtendedRecordingConfigurationJobClass(device));
			}
			else
			{
				// Das Messwert-Abholen starten
				refreshData = true;
			}
		}
		#endregion
	}
}
