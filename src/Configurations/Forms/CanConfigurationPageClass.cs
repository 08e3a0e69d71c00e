/*
 * Builds and runs the CAN bus settings page of a device dialog. The constructor lays out a mode
 * combo box and two subpanels: one holds 28 HCSI channel rows, and the other holds the port
 * settings and 28 CAN channel rows. The selected mode decides which subpanel, if either, is
 * visible. Refresh copies the device's SensorConfiguration into the controls, and UpdateData
 * copies them back, writing only the part that belongs to the selected mode. The event handlers do
 * not act on the device; they record requests (TransmitRequest and the zero-based requested
 * channel numbers), which stay set until the matching Reset method is called.
 */
using System;
using System.Collections.Generic;
using MelriNo.Forms;
using MelriNo.Hmg4k.Device.Configurations;
using MelriNo.Hmg4k.Device.Configurations.Forms;
using MelriNo.Hmg4k.Device.Forms;

namespace MelriNo.Hmg4k.Device.Configurations.Forms
{
	/// <summary>
	/// Diese Typ steht für die Can-Bus-Konfigurationsseite.
	/// </summary>
	public class CanConfigurationPageClass
	{
		#region Felder

			/// <summary>
			/// Owning dialog, read only through Device; the constructor stores it but does not use
			/// it.
			/// </summary>
			private DeviceDialogClass parent;

		#endregion
		
		#region Properties

			/// <summary>
			/// Diese Methode gibt die Parentreferenz zum Messgerät zurück.
			/// </summary>
			private Hmg4kDeviceClass Device
			{
				// Yields null when no parent was passed, and Refresh, UpdateData and RefreshHcsi
				// dereference the result without a check, so the parent and its Device must be set
				// before they run.
				get
				{
					Hmg4kDeviceClass result = null;
					if(parent != null)
						result = parent.Device;
					return result;
				}
			}

			/// <summary>
			/// Diese Eigenschaft steht für die Seite.
			/// </summary>
			public PageClass Page { get; private set; }

			/// <summary>
			/// Diese Eigenschaft gibt an, ob eine Übertragung benötigt wird.
			/// </summary>
			public bool TransmitRequest { get; private set; }

			/// <summary>
			/// Diese Eigenschaft steht für die angeforderte Kanalnumer einer direkten Kanalkonfiguration.
			/// </summary>
			public int RequestedChannelNumber { get; private set; }

			/// <summary>
			/// Diese Eigenschaft steht für die angeforderte Kanalnumer einer direkten HCSI-Kanalkonfiguration.
			/// </summary>
			public int RequestedHcsiChannelNumber { get; private set; }
		
		#endregion

		#region Konstruktoren

			/// <summary>
			/// Dieser Konstruktor instanziiert ein neues Objekt vom Typ CanConfigurationPageClass.
			/// </summary>
			public CanConfigurationPageClass(DeviceDialogClass parent)
			{
				this.parent = parent;

				Page = new PageClass("CanSettingsPage",
				                     Texts.ConfigurationCanBus,
				                     2);

				// The requests start in their reset state: -1 for both channel numbers, meaning no
				// button has been clicked, and false for TransmitRequest.
				ResetRequestedChannelNumber();
				ResetRequestedHcsiChannelNumber();
				ResetTransmitRequest();

				// Layout calls that take no control name, such as SetWidthGroup, Stretch and
				// AddIndexChangedEvent, act on the control inserted just before them, so
				// reordering these lines moves a setting to another control.
				Page.InsertCaptionLabel("ModeCaptionLabel",
				                        Texts.Mode);
				Page.SetWidthGroup("CaptionLabel");
				// The handler and UpdateData compare the raw selected index with CanPortMode
				// values, so the item order from GetModeComboListBoxItems must match that enum's
				// numbering.
				Page.InsertComboListBox("ModeComboListBox",
				                        -1,
				                        35,
				                        GetModeComboListBoxItems());
				Page.Stretch();
				Page.AddIndexChangedEvent(ModeComboListBoxIndexChanged);

				InsertHcsiSubpanel();
				InsertCanSubpanel();
			}

		#endregion

		#region Methoden

			#region private

				/// <summary>
				/// Diese Methode wird aufgerufen, wenn sich der Index der Porttypbox verändert.
				/// </summary>
				private void ModeComboListBoxIndexChanged(PageClass sender,
				                                          PageEventArgs e)
				{
					// With the index equal to CanPortMode.Hcsi only the HCSI subpanel shows, with
					// CanPortMode.Listen only the CAN subpanel shows, and with any other index
					// both are hidden.
					int index = sender.GetSelectedIndex(e.Name);
					Page.SetVisibility("HcsiSubpanel", index == (int)CanPortMode.Hcsi);
					Page.SetVisibility("CanSubpanel", index == (int)CanPortMode.Listen);

					// Any mode change raises the flag, even a change back to the stored mode, and
					// the flag stays true until ResetTransmitRequest runs.
					TransmitRequest = true;
				}

				/// <summary>
				/// Diese Methode instanziiert das CAN-Subpanel.
				/// </summary>
				private void InsertCanSubpanel()
				{
					// Rows are created in order: the baud rate, end resistor and acknowledge combo
					// boxes, then one checkbox and button pair per channel. EndSubPanel must close
					// this panel before the next one begins.
					Page.BeginSubpanel("CanSubpanel",
					                   2,
					                   3);
					Page.InsertCaptionLabel("BaudrateCaptionLabel",
					                        Texts.Baudrate);
					Page.SetWidthGroup("CaptionLabel");
					Page.InsertComboListBox("BaudrateComboListBox",
					                        -1,
					                        35,
					                        GetBaudrateComboListBoxItems());
					Page.Stretch();

					Page.InsertCaptionLabel("EndResistorModeLabel",
					                        Texts.InternalEndResistor);
					Page.SetWidthGroup("CaptionLabel");
					Page.InsertComboListBox("EndResistorModeComboListBox",
					                        -1,
					                        35,
					                        GetEndResistorComboListBoxItems());
					Page.Stretch();

					Page.InsertCaptionLabel("AcknowledgeModeLabel",
					                        Texts.CommonCanAcknowledge);
					Page.SetWidthGroup("CaptionLabel");
					Page.InsertComboListBox("AcknowledgeModeComboListBox",
					                        -1,
					                        35,
					                        GetAcknowledgeComboListBoxItems());
					Page.Stretch();

					// 28 rows with zero-based names Channel0 to Channel27, while the label formats
					// index + 1, so Channel0CheckBox is shown as channel 1; Refresh and UpdateData
					// use the same count and naming.
					for(int index = 0; index < 28; index++)
					{
						Page.InsertCheckBox(string.Format("Channel{0}CheckBox",
						                                  index),
						                    string.Format(Texts.ChannelKMask,
						                                  index + 1),
						                    false);
						Page.SetWidthGroup("CaptionLabel");
						// A click only flags a transmission; the checked state reaches the
						// configuration later, through UpdateData.
						Page.AddClickEvent(CheckboxClicked);
						Page.InsertButton(string.Format("Channel{0}Button",
						                                index),
						                  "",
						                  35,
						                  true);
						// The button caption is the channel configuration text written by Refresh;
						// a click records this row's index as RequestedChannelNumber.
						Page.AddClickEvent(ChannelButtonClicked);
						Page.Stretch();
					}
					Page.EndSubPanel();
				}

				/// <summary>
				/// Diese Methode holt die Einträge für die Quittierung.
				/// </summary>
				private IList<string> GetAcknowledgeComboListBoxItems()
				{
					// Index 0 is passive and 1 is active; UpdateData stores the selected index
					// unchanged in CanPort.AcknowledgeMode.
					List<string> result = new List<string>();
					result.Add(Texts.AcknowledgePassive);
					result.Add(Texts.AcknowledgeActive);
					return result;
				}

				/// <summary>
				/// Diese Methode steht für die Einträge des Bus-Endwiederstand.
				/// </summary>
				private IList<string> GetEndResistorComboListBoxItems()
				{
					// Index 0 is deactivated and 1 is activated; the selected index is written
					// unchanged into CanPort.EndResistorMode.
					List<string> result = new List<string>();
					result.Add(Texts.EndResistorDeactivated);
					result.Add(Texts.EndResistorActivated);
					return result;
				}

				/// <summary>
				/// Diese Methode steht für die Einträge der Baudratencombobox.
				/// </summary>
				private IList<string> GetBaudrateComboListBoxItems()
				{
					// CanPort.Baudrate stores the position in this list, so 0 selects the
					// Baudrate1Mbs entry and 8 selects Baudrate10Kbs; inserting an entry would
					// shift every stored value.
					List<string> result = new List<string>();
					result.Add(Texts.Baudrate1Mbs);
					result.Add(Texts.Baudrate800Kbs);
					result.Add(Texts.Baudrate500Kbs);
					result.Add(Texts.Baudrate250Kbs);
					result.Add(Texts.Baudrate125Kbs);
					result.Add(Texts.Baudrate100Kbs);
					result.Add(Texts.Baudrate50Kbs);
					result.Add(Texts.Baudrate20Kbs);
					result.Add(Texts.Baudrate10Kbs);
					return result;
				}

				/// <summary>
				/// Diese Methode instanziiert das HCSI-Subpanel.
				/// </summary>
				private void InsertHcsiSubpanel()
				{
					// Kanalauswahl
					Page.BeginCoveredSubpanel("HcsiSubpanel",
					                          2,
					                          2);
					// Same 28-row layout as the CAN subpanel, but with the HcsiChannel prefix, so
					// no name here equals a CAN control name.
					for(int index = 0; index < 28; index++)
					{
						Page.InsertCheckBox(string.Format("HcsiChannel{0}CheckBox",
						                                  index),
						                    string.Format(Texts.ChannelKMask,
						                                  index + 1),
						                    false);
						Page.SetWidthGroup("CaptionLabel");
						Page.AddClickEvent(HcsiCheckboxClicked);
						Page.InsertButton(string.Format("HcsiChannel{0}Button",
						                                index),
						                  "",
						                  35,
						                  true);
						Page.AddClickEvent(HcsiChannelButtonClicked);
						Page.Stretch();
					}
					Page.EndSubPanel();
				}

				/// <summary>
				/// Diese Methode wird aufgerufen, wenn ein Kanal-Button geclickt wird.
				/// </summary>
				private void HcsiChannelButtonClicked(PageClass sender,
				                                  PageEventArgs e)
				{
					// Linear search on the button name: HcsiChannel12Button matches at index 12
					// and sets RequestedHcsiChannelNumber to 12. A name that matches no row leaves
					// the previous value untouched.
					for(int index = 0; index < 28; index++)
					{
						if(e.Name == string.Format("HcsiChannel{0}Button",
						                           index))
						{
							RequestedHcsiChannelNumber = index;
							return;
						}
					}
				}

				/// <summary>
				/// Diese Methode wird aufgerufen, wenn ein HCSI-Kanal geclickt wird.
				/// </summary>
				private void HcsiCheckboxClicked(PageClass sender,
				                             PageEventArgs e)
				{
					// HCSI and CAN checkbox clicks share the single TransmitRequest flag.
					TransmitRequest = true;
				}

				/// <summary>
				/// Diese Methode steht für die Einträge der Modebox.
				/// </summary>
				private IList<string> GetModeComboListBoxItems()
				{
					// Positions are 0 switched off, 1 HCSI and 2 listen; with switched off
					// selected, UpdateData writes only the mode.
					List<string> result = new List<string>();
					result.Add(Texts.SwitchedOff);
					result.Add(Texts.CanPortMode1Hcsi);
					result.Add(Texts.CanPortMode2Listen);
					return result;
				}

				/// <summary>
				/// Diese Methode wird aufgerufen, wenn auf einen Kanal-Button geclickt wird.
				/// </summary>
				private void ChannelButtonClicked(PageClass sender,
				                                  PageEventArgs e)
				{
					// Exact string comparison, so Channel3Button matches only index 3 and never an
					// HcsiChannel button name; the loop returns on the first match.
					for(int index = 0; index < 28; index++)
					{
						if(e.Name == string.Format("Channel{0}Button",
						                           index))
						{
							RequestedChannelNumber = index;
							return;
						}
					}
				}

				/// <summary>
				/// Diese Methode wird aufgerufen, wenn auf eine Checkbox einer Kanaldatenzeile geclickt wird.
				/// </summary>
				private void CheckboxClicked(PageClass sender,
				                             PageEventArgs e)
				{
					TransmitRequest = true;
				}

			#endregion
			
			#region internal

				/// <summary>
				/// Diese Methode setzt die Übertragungsanforderung zurück.
				/// </summary>
				public void ResetTransmitRequest()
				{
					// The handlers only ever set the flag to true, so it stays raised until this
					// runs.
					TransmitRequest = false;
				}

				/// <summary>
				/// Diese Methode setzt die angeforderte Kanalnummer zurück.
				/// </summary>
				public void ResetRequestedChannelNumber()
				{
					// Valid requests are 0 to 27; -1 means no CAN channel button has been clicked
					// since the last reset.
					RequestedChannelNumber = -1;
				}
				
				/// <summary>
				/// Diese Methode setzt die angeforderte HCSI-Kanalnummer zurück.
				/// </summary>
				public void ResetRequestedHcsiChannelNumber()
				{
					// -1 likewise means no pending HCSI channel request.
					RequestedHcsiChannelNumber = -1;
				}

				/// <summary>
				/// Diese Methode aktualisiert die Darstellung.
				/// </summary>
				public void Refresh(bool onlySmartInformations)
				{
					// Every branch below reads this configuration, so Device must not be null
					// here.
					SensorConfigurationClass sensorConfiguration = this.Device.SensorConfiguration;

					// A full refresh rewrites selections, checkbox states, button texts and error
					// marks. The short path only rewrites button texts, so unsaved combo and
					// checkbox choices stay on screen.
					if(!onlySmartInformations)
					{
						Page.SetSelectedIndex("ModeComboListBox",
						                      sensorConfiguration.CanPort.PortMode);
						Page.SetSelectedIndex("BaudrateComboListBox",
						                      sensorConfiguration.CanPort.Baudrate);
						Page.SetSelectedIndex("EndResistorModeComboListBox",
						                      sensorConfiguration.CanPort.EndResistorMode);
						Page.SetSelectedIndex("AcknowledgeModeComboListBox",
						                      sensorConfiguration.CanPort.AcknowledgeMode);

						for(int index = 0; index < 28; index++)
						{
							// Both HcsiChannels and CanChannels are read at indices 0 to 27, so
							// each needs at least 28 entries.
							HcsiChannelConfigurationClass channelConfiguration = sensorConfiguration.HcsiChannels[index];
							Page.SetChecked(string.Format("HcsiChannel{0}CheckBox",
							                              index),
							                channelConfiguration.Active);
							Page.SetText(string.Format("HcsiChannel{0}Button",
							                           index),
							             channelConfiguration.ToString());
						}
						
						for(int index = 0; index < 28; index++)
						{
							CanChannelConfigurationClass channelConfiguration = sensorConfiguration.CanChannels[index];
							Page.SetChecked(string.Format("Channel{0}CheckBox",
							                              index),
							                channelConfiguration.Active);
							Page.SetText(string.Format("Channel{0}Button",
							                           index),
							             channelConfiguration.ToString());

							// Starts as a success value, so an inactive channel skips Check and
							// its button error is set from that default rather than from a
							// validation result.
							ResultClass result = true;
							if(channelConfiguration.Active)
								result = channelConfiguration.Check();

							Page.SetError(string.Format("Channel{0}Button",
							                            index),
							              "",
							              result.ErrorMessage);
						}
					}
					else
					{
						// Captions only, CAN rows first and then HCSI rows.
						for(int index = 0; index < 28; index++)
						{
							CanChannelConfigurationClass channelConfiguration = sensorConfiguration.CanChannels[index];
							Page.SetText(string.Format("Channel{0}Button",
							                           index),
							             channelConfiguration.ToString());
						}
						
						for(int index = 0; index < 28; index++)
						{
							HcsiChannelConfigurationClass channelConfiguration = sensorConfiguration.HcsiChannels[index];
							Page.SetText(string.Format("HcsiChannel{0}Button",
							                           index),
							             channelConfiguration.ToString());
						}
					}
				}

				/// <summary>
				/// Diese Methode aktualisiert die Daten.
				/// </summary>
				public void UpdateData()
				{
					SensorConfigurationClass sensorConfiguration = this.Device.SensorConfiguration;

					// The mode is always stored, but the port settings and channel flags are
					// written only for the mode that shows them. Switching to off or HCSI
					// therefore leaves the stored listen settings as they were, and the reverse
					// holds too.
					sensorConfiguration.CanPort.PortMode = Page.GetSelectedIndex("ModeComboListBox");

					if(sensorConfiguration.CanPort.PortMode == (int)CanPortMode.Listen)
					{
						sensorConfiguration.CanPort.Baudrate = Page.GetSelectedIndex("BaudrateComboListBox");
						sensorConfiguration.CanPort.EndResistorMode = Page.GetSelectedIndex("EndResistorModeComboListBox");
						sensorConfiguration.CanPort.AcknowledgeMode = Page.GetSelectedIndex("AcknowledgeModeComboListBox");

						// Only Active is copied from the page for each channel.
						for(int index = 0; index < 28; index++)
						{
							sensorConfiguration.CanChannels[index].Active = Page.GetChecked(string.Format("Channel{0}CheckBox",
							                                                                              index));
						}
					}
					else if(sensorConfiguration.CanPort.PortMode == (int)CanPortMode.Hcsi)
					{
						for(int index = 0; index < 28; index++)
						{
							sensorConfiguration.HcsiChannels[index].Active = Page.GetChecked(string.Format("HcsiChannel{0}CheckBox",
							                                                                               index));
						}
					}
				}

				/// <summary>
				/// Diese Eigenschaft gibt an, ob die aktuelle Ansicht einen Refresh der HCSI-Informationen erfordert.
				/// </summary>
				public bool RefreshHcsi
				{
					// Reads the stored configuration, not the combo box, so it reflects the mode
					// saved by the last UpdateData rather than an unsaved selection.
					get { return this.Device.SensorConfiguration.CanPort.PortMode == (int)CanPortMode.Hcsi; }
				}

			#endregion

		#endregion

	}
}
