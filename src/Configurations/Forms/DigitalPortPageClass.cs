/*
 * Builds and runs the settings page for one digital measuring port. The constructor lays out a
 * mode combo box, a name box and nested subpanels, and the selected mode index (0 to 5) decides
 * which subpanel is visible. Refresh(channelNumber) binds the page to one entry of the device's
 * DigitalPorts and fills the controls. Every handler, RefreshMeasuringRangeButton, ValidateData
 * and UpdateData then work on that bound entry, so Refresh must run first. ValidateData marks
 * invalid inputs, and UpdateData writes back the fields that the selected mode uses. A click on
 * any range button only records RequestedMeasuringRange.
 */
using System;
using System.Collections.Generic;
using MelriNo.Forms;
using MelriNo.Hmg4k.Device.Configurations;
using MelriNo.Hmg4k.Device.Forms;

namespace MelriNo.Hmg4k.Device.Configurations.Forms
{
	/// <summary>
	/// Diese Typ steht für eine Einstellungsseite für digitale Messports.
	/// </summary>
	public class DigitalPortPageClass
	{
		#region Felder

			/// <summary>
			/// Owning dialog, reached only through Device.
			/// </summary>
			private DeviceDialogClass parent;

		#endregion

		#region Properties

			/// <summary>
			/// Diese Methode gibt die Parentreferenz zum Messgerät zurück.
			/// </summary>
			private Hmg4kDeviceClass Device
			{
				// Null when no parent was passed, and Refresh dereferences the result without a
				// check, so the parent must be set.
				get
				{
					Hmg4kDeviceClass result = null;
					if(parent != null)
						result = parent.Device;
					return result;
				}
			}

			/// <summary>
			/// Diese Eigenschaft enthält die angezeigten Kanaldaten.
			/// </summary>
			private DigitalPortConfigurationClass DigitalPort { get; set; }
		
			/// <summary>
			/// Diese Eigenschaft steht für den angeforderten Set-Messbereich.
			/// </summary>
			public MeasuringRangeClass RequestedMeasuringRange { get; private set; }

			/// <summary>
			/// Diese Eigenschaft steht für die Seite.
			/// </summary>
			public PageClass Page { get; private set; }

		#endregion

		#region Konstruktoren

			/// <summary>
			/// Dieser Konstruktor instanziiert ein neues Objekt vom Typ DigitalPortPageClass.
			/// </summary>
			public DigitalPortPageClass(DeviceDialogClass parent)
			{
				this.parent = parent;

				// Starts with no pending request; null means no range button has been clicked
				// since the last reset.
				ResetRequestedMeasuringRange();

				Page = new PageClass("DigitalPortPage",
				                     Texts.Configuration,
				                     2);
				// Layout calls that take no control name, such as SetWidthGroup, Anchor and the
				// event registrations, act on the control inserted just before them, so their
				// order ties each setting to its control.
				Page.InsertCaptionLabel("PortModeCaption",
				                        Texts.Mode);
				Page.SetWidthGroup("Caption");
				Page.InsertComboListBox("PortModeComboListBox",
				                        -1,
				                        35,
				                        GetPortModeComboListBoxItems());
				Page.Anchor();
				Page.AddIndexChangedEvent(PortModeComboListBoxChanged);

				Page.InsertCaptionLabel("NameCaption",
				                        Texts.Name);
				Page.SetWidthGroup("Caption");
				Page.InsertTextBox("NameTextBox",
				                   "",
				                   35);
				Page.Anchor();

				// NIT
				Page.BeginCoveredSubpanel("OnlyMeasuringRangeSubpanel",
				                          2,
				                          2);
				// The covered subpanel opened above is shown for modes 1, 2 and 4. It holds a
				// range button and the nested KFactorSubpanel, and the two EndSubPanel calls below
				// close the inner panel, then the outer one.
				Page.InsertCaptionLabel("MeasuringRangeCaption",
				                        Texts.MeasuringRange);
				Page.SetWidthGroup("Caption");
				Page.InsertButton("MeasuringRangeButton",
				                  "",
				                  35,
				                  true);
				Page.Anchor();
				// All three range buttons share one handler, since each mode shows only one of
				// them and all three display the same range.
				Page.AddClickEvent(MeasuringRangeButtonClick);
				Page.BeginSubpanel("KFactorSubpanel",
				                   2,
				                   2);
				Page.InsertCaptionLabel("KFactorCaptionLabel",
				                        Texts.KFactor);
				Page.SetWidthGroup("Caption");
				Page.InsertTextBox("KFactorTextBox",
				                   "",
				                   35);
				Page.Anchor();
				Page.EndSubPanel();
				Page.EndSubPanel();

				// TIM
				Page.BeginCoveredSubpanel("TimeSubpanel",
				                          2,
				                          2);
				// Panel for time mode (3): its own range button and a time mode combo filled from
				// the same list as ExtendedTimeModeComboListBox.
				Page.InsertCaptionLabel("TimeMeasuringRangeCaption",
				                        Texts.MeasuringRange);
				Page.SetWidthGroup("Caption");
				Page.InsertButton("TimeMeasuringRangeButton",
				                  "",
				                  35,
				                  true);
				Page.Anchor();
				Page.AddClickEvent(MeasuringRangeButtonClick);

				Page.InsertCaptionLabel("TimeModeCaptionLabel",
				                        Texts.TimeModeCaption);
				Page.SetWidthGroup("Caption");
				Page.InsertComboListBox<string>("TimeModeComboListBox",
				                                -1,
				                                35,
				                                GetTimeModeComboListBoxItems());
				Page.Anchor();
				Page.EndSubPanel();

				// EXT
				Page.BeginSubpanel("ExtendedSubpanel",
				                   2,
				                   2);
				// Panel for extended mode (5). It stays open until the final EndSubPanel, so
				// TimeoutSubpanel and ExtendedTimeModeSubpanel are nested inside it.
				Page.InsertCaptionLabel("ExtendedMeasuringRangeCaption",
				                        Texts.MeasuringRange);
				Page.SetWidthGroup("Caption");
				Page.InsertButton("ExtendedMeasuringRangeButton",
				                  "",
				                  35,
				                  true);
				Page.Anchor();
				Page.AddClickEvent(MeasuringRangeButtonClick);

				Page.InsertCaptionLabel("ExtendedModeCaptionLabel",
				                        Texts.ExtendedModeCaption);
				Page.SetWidthGroup("Caption");
				Page.InsertComboListBox<string>("ExtendedModeComboListBox",
				                                -1,
				                                35,
				                                GetExtendedModeComboListBoxItems());
				Page.AddIndexChangedEvent(ExtendedModeComboListBoxIndexChanged);
				Page.Anchor();

				Page.InsertCaptionLabel("ScaleFactorCaptionLabel",
				                        Texts.ScaleFactor);
				Page.SetWidthGroup("Caption");
				Page.InsertTextBox("ScaleFactorTextBox",
				                   "",
				                   35);
				Page.Anchor();

				Page.InsertCaptionLabel("OffsetCaptionLabel",
				                        Texts.Offset);
				Page.SetWidthGroup("Caption");
				Page.InsertTextBox("OffsetTextBox",
				                   "",
				                   35);
				Page.Anchor();

				Page.BeginCoveredSubpanel("TimeoutSubpanel",
				                          2,
				                          2);
				// The timeout is entered in whole seconds, as its tooltip shows, and ValidateData
				// accepts 1 to 100.
				Page.InsertCaptionLabel("TimeoutCaptionLabel",
				                        Texts.Timeout);
				Page.SetWidthGroup("Caption");
				Page.InsertTextBox("TimeoutTextBox",
				                   "",
				                   35);
				Page.SetTooltip("TimeoutTextBox",
				                "[s]");
				Page.Anchor();
				Page.EndSubPanel();

				Page.BeginSubpanel("ExtendedTimeModeSubpanel",
				                   2,
				                   2);
				Page.InsertCaptionLabel("ExtendedTimeModeCaptionLabel",
				                        Texts.ExtendedTimeModeCaption);
				Page.SetWidthGroup("Caption");
				Page.InsertComboListBox<string>("ExtendedTimeModeComboListBox",
				                                -1,
				                                35,
				                                GetTimeModeComboListBoxItems());
				Page.Anchor();
				Page.EndSubPanel();
				
				// Closes ExtendedSubpanel; each of the six Begin calls above has exactly one
				// matching EndSubPanel.
				Page.EndSubPanel();
			}

		#endregion

		#region Methoden

			#region private

				/// <summary>
				/// Diese Methode hole die Einträge für die Combobox für den erweiterten Messmodus.
				/// </summary>
				private IList<string> GetExtendedModeComboListBoxItems()
				{
					// Positions are 0 frequency, 1 pulse count, 2 time and 3 PWM. The index is
					// stored as ExtendedMode, and 0 and 3 are the modes that use the timeout.
					List<string> result = new List<string>();
					result.Add(Texts.ExtendedModeFrequency);
					result.Add(Texts.ExtendedModePulsCount);
					result.Add(Texts.ExtendedModeTime);
					result.Add(Texts.ExtendedModePwm);
					return result;
				}

				/// <summary>
				/// Diese Methode holt die Einträge für den Modus.
				/// </summary>
				private IList<string> GetTimeModeComboListBoxItems()
				{
					// Shared by the time mode combo and the extended time mode combo; the selected
					// position is stored unchanged in TimeMode or ExtendedTimeMode.
					List<string> result = new List<string>();
					result.Add(Texts.TimeModeCyclicalTime);
					result.Add(Texts.TimeModeCyclicalSwitchOnTime);
					result.Add(Texts.TimeModeCyclicalSwitchOffTime);
					result.Add(Texts.TimeModeSummarySwitchOnTime);
					result.Add(Texts.TimeModeSummarySwitchOffTime);
					return result;
				}

				/// <summary>
				/// Diese Methode wird aufgerufen, wenn sich die Auswahl der Combobox verändert.
				/// </summary>
				private void PortModeComboListBoxChanged(PageClass sender,
				                                         PageEventArgs e)
				{
					// Mode to panel mapping: 1, 2 and 4 show OnlyMeasuringRangeSubpanel, 3 shows
					// TimeSubpanel, 5 shows ExtendedSubpanel, and 0 shows none. DigitalPort must
					// already be bound by Refresh.
					int mode = sender.GetSelectedIndex(e.Name);
					DigitalPort.UpdateUnit(mode);
					sender.SetVisibility("OnlyMeasuringRangeSubpanel", mode == 1 || mode == 2 || mode == 4);
					sender.SetVisibility("TimeSubpanel", mode == 3);
					sender.SetVisibility("ExtendedSubpanel", mode == 5);
					// Runs after UpdateUnit, so the redraw reads whatever range that call left on
					// the bound port.
					RefreshMeasuringRangeButton();
				}

				/// <summary>
				/// Diese Methode wird aufgerufen, wenn sich die Auswahl der Combobox für den erweiterten Messmodus verändert.
				/// </summary>
				private void ExtendedModeComboListBoxIndexChanged(PageClass sender,
				                                                  PageEventArgs e)
				{
					// Extended mode 2 shows the time mode row; modes 0 and 3 show the timeout row;
					// mode 1 shows neither. UpdateData and ValidateData use the same 0-or-3 test
					// for the timeout.
					int mode = sender.GetSelectedIndex(e.Name);
					sender.SetVisibility("ExtendedTimeModeSubpanel", mode == 2);
					sender.SetVisibility("TimeoutSubpanel", mode == 0 || mode == 3);
				}

				/// <summary>
				/// Diese Methode setzt den angeforderten Set-Messbereich zurück.
				/// </summary>
				public void ResetRequestedMeasuringRange()
				{
					// MeasuringRangeButtonClick is the only place that sets it to a value other
					// than null.
					RequestedMeasuringRange = null;
				}

				/// <summary>
				/// Diese Methode holt die aktuell nutzbare Einheitenliste.
				/// </summary>
				public IList<string> GetCurrentUnitList()
				{
					// Reads the unsaved combo selection, not the stored PortMode. Mode 1 gives
					// frequency units, 2 pulses, 3 time units and 4 percent, while 0, 5 or no
					// selection give null, so callers must handle null.
					int mode = Page.GetSelectedIndex("PortModeComboListBox");
					if(mode == 1)
						return GetFrequancyUnitList();
					else if(mode == 2)
						return GetPulsCountUnitList();
					else if(mode == 3)
						return GetTimeUnitList();
					else if(mode == 4)
						return GetPwmUnitList();
					return null;
				}

				/// <summary>
				/// Diese Methode holt die Frequenzeinheiten.
				/// </summary>
				private IList<string> GetFrequancyUnitList()
				{
					// UpdateData stores a frequency unit as its position here: Hz 0, U/min 1,
					// l/min 2, USG/min 3. The last two enable the K factor, matched by exact
					// string.
					List<string> result = new List<string>();
					result.Add("Hz");
					result.Add("U/min");
					result.Add("l/min");
					result.Add("USG/min");
					return result;
				}

				/// <summary>
				/// Diese Methode holt die Pulsanzahleinheiten.
				/// </summary>
				private IList<string> GetPulsCountUnitList()
				{
					List<string> result = new List<string>();
					result.Add(Texts.Pulses);
					return result;
				}

				/// <summary>
				/// Diese Methode holt die Zeiteinheiten.
				/// </summary>
				private IList<string> GetTimeUnitList()
				{
					// UpdateData stores the position as TimeUnit: s 0, min 1, h 2.
					List<string> result = new List<string>();
					result.Add("s");
					result.Add("min");
					result.Add("h");
					return result;
				}

				/// <summary>
				/// Diese Methode holt die PWM-Einheiten.
				/// </summary>
				private IList<string> GetPwmUnitList()
				{
					List<string> result = new List<string>();
					result.Add("%");
					return result;
				}

				/// <summary>
				/// Diese Methode wird aufgerufen, wenn der Messbereichsbutton angeklickt wird.
				/// </summary>
				private void MeasuringRangeButtonClick(PageClass sender,
				                                       PageEventArgs e)
				{
					// Stores the bound port's range object, so the request is the same whichever
					// of the three buttons was clicked.
					RequestedMeasuringRange = DigitalPort.MeasuringRange;
				}

			#endregion

			#region internal

				/// <summary>
				/// Diese Methode holt die Einträge für den Porttyp.
				/// </summary>
				private IList<string> GetPortModeComboListBoxItems()
				{
					// This order defines PortMode: 0 digital state, 1 frequency, 2 pulse counter,
					// 3 time, 4 PWM, 5 extended. Every numeric mode test in this class depends on
					// it.
					List<string> result = new List<string>();
					result.Add(Texts.PortModeDigitalState);
					result.Add(Texts.PortModeFrequence);
					result.Add(Texts.PortModePulsCounter);
					result.Add(Texts.PortModeTime);
					result.Add(Texts.PortModePwm);
					result.Add(Texts.PortModeExtendedMeasuring);
					return result;
				}

				/// <summary>
				/// Diese Methode aktualisiert die Anzeige.
				/// </summary>
				public void Refresh(int channelNumber)
				{
					// The index must be valid for DigitalPorts, and the binding lasts until the
					// next Refresh.
					DigitalPort = this.Device.SensorConfiguration.DigitalPorts[channelNumber];
					// Caption letter is 'I' + channelNumber as a char, so channel 0 shows 'I',
					// channel 1 'J'.
					Page.ReplaceText(string.Format(Texts.ConfigurationChannelMask,
					                               (char)('I' + channelNumber)));
					// The mode is selected before RefreshMeasuringRangeButton because that method
					// reads the mode from the combo box.
					Page.SetSelectedIndex("PortModeComboListBox",
					                      DigitalPort.PortMode);
					Page.SetText("NameTextBox",
					             DigitalPort.Name);

					RefreshMeasuringRangeButton();

					Page.SetSelectedIndex("ExtendedModeComboListBox",
					                      DigitalPort.ExtendedMode);
					Page.SetSelectedIndex("TimeModeComboListBox",
					                      DigitalPort.TimeMode);
					Page.SetSelectedIndex("ExtendedTimeModeComboListBox",
					                      DigitalPort.ExtendedTimeMode);
					// Numeric fields are filled regardless of mode, so hidden panels also hold the
					// stored values.
					Page.SetText("TimeoutTextBox",
					             DigitalPort.ExtendedTimeout.Format());
					Page.SetText("OffsetTextBox",
					             DigitalPort.Offset.Format());
					Page.SetText("ScaleFactorTextBox",
					             DigitalPort.ScaleFactor.Format());
					Page.SetText("KFactorTextBox",
					             DigitalPort.KFactor.Format());
				}

				/// <summary>
				/// Diese Methode steht für die Aktualisierung des Messbereichsbutton.
				/// </summary>
				public void RefreshMeasuringRangeButton()
				{
					// All three buttons get the same text whatever the mode, since only one of
					// them is visible at a time.
					Page.SetText("MeasuringRangeButton",
					             DigitalPort.MeasuringRange.ToString());
					Page.SetText("TimeMeasuringRangeButton",
					             DigitalPort.MeasuringRange.ToString());
					Page.SetText("ExtendedMeasuringRangeButton",
					             DigitalPort.MeasuringRange.ToString());

					int mode = Page.GetSelectedIndex("PortModeComboListBox");

					// Starts as success; only modes above 0 run the range check, so digital state
					// (0) or no selection never shows a range error.
					ResultClass result = true;
					if(mode > 0)
						result = DigitalPort.MeasuringRange.Check();

					bool usesKFactor = false;
					// The K factor row depends on both mode and unit. Mode 1 with unit l/min shows
					// it with tooltip KFactorUnitPulsesPl, USG/min uses KFactorUnitPulsesPusg, and
					// Hz or any other mode hides it.
					if(mode == 1)
					{
						usesKFactor = DigitalPort.MeasuringRange.Unit == "l/min" || DigitalPort.MeasuringRange.Unit == "USG/min";

						if(usesKFactor)
						{
							if(DigitalPort.MeasuringRange.Unit == "l/min")
								Page.SetTooltip("KFactorTextBox", Texts.KFactorUnitPulsesPl);
							else
								Page.SetTooltip("KFactorTextBox", Texts.KFactorUnitPulsesPusg);
						}
					}
					Page.SetVisibility("KFactorSubpanel", usesKFactor);

					Page.SetError("MeasuringRangeButton",
					              "",
					              result.ErrorMessage);
					Page.SetError("TimeMeasuringRangeButton",
					              "",
					              result.ErrorMessage);
					Page.SetError("ExtendedMeasuringRangeButton",
					              "",
					              result.ErrorMessage);
					// With unit Hz, for example, the scale and offset tooltips read [Hz]; a null
					// or empty unit clears both tooltips.
					if(!string.IsNullOrEmpty(DigitalPort.MeasuringRange.Unit))
					{
						Page.SetTooltip("ScaleFactorTextBox",
						                string.Format("[{0}]",
						                              DigitalPort.MeasuringRange.Unit));
						Page.SetTooltip("OffsetTextBox",
						                string.Format("[{0}]",
						                              DigitalPort.MeasuringRange.Unit));
					}
					else
					{
						Page.SetTooltip("ScaleFactorTextBox",
						                "");
						Page.SetTooltip("OffsetTextBox",
						                "");
					}
				}

				/// <summary>
				/// Diese Methode aktualilisiert die Daten.
				/// </summary>
				public void UpdateData()
				{
					// Mode and name are always stored; the remaining fields are written only for
					// the modes that show them, leaving the rest of the port unchanged.
					DigitalPort.PortMode = Page.GetSelectedIndex("PortModeComboListBox");
					DigitalPort.Name = Page.GetText("NameTextBox");

					// Extended mode stores scale, offset and extended time mode, plus the timeout
					// only for extended modes 0 and 3, the same cases in which its panel is
					// visible.
					if(DigitalPort.PortMode == 5)
					{
						DigitalPort.ExtendedMode = Page.GetSelectedIndex("ExtendedModeComboListBox");
						// The text fields parsed here are those ValidateData checks under the same
						// mode conditions.
						DigitalPort.ScaleFactor = Page.GetText("ScaleFactorTextBox").ParseDouble();
						DigitalPort.Offset = Page.GetText("OffsetTextBox").ParseDouble();
						DigitalPort.ExtendedTimeMode = Page.GetSelectedIndex("ExtendedTimeModeComboListBox");
						if(DigitalPort.ExtendedMode == 0 || DigitalPort.ExtendedMode == 3)
						{
							DigitalPort.ExtendedTimeout = Page.GetText("TimeoutTextBox").ParseInt32();
						}
					}
					else if(DigitalPort.PortMode == 1)
					{
						// The unit comes from the range, not from a control: USG/min gives
						// FrequencyUnit 3, and a unit missing from the list gives -1 through
						// IndexOf.
						DigitalPort.FrequencyUnit = GetFrequancyUnitList().IndexOf(DigitalPort.MeasuringRange.Unit);
						bool usesKFactor = DigitalPort.MeasuringRange.Unit == "l/min" || DigitalPort.MeasuringRange.Unit == "USG/min";
						if(usesKFactor)
							DigitalPort.KFactor = Page.GetText("KFactorTextBox").ParseDouble();
					}
					else if(DigitalPort.PortMode == 3)
						DigitalPort.TimeUnit = GetTimeUnitList().IndexOf(DigitalPort.MeasuringRange.Unit);
					// In time mode the unit position was taken from GetTimeUnitList above (min
					// gives 1), and the time mode selection is stored here.
					if(DigitalPort.PortMode == 3)
						DigitalPort.TimeMode = Page.GetSelectedIndex("TimeModeComboListBox");
				}

				/// <summary>
				/// Diese Methode validiert die Daten auf der Seite.
				/// </summary>
				public bool ValidateData()
				{
					// Errors are cleared first so that a field which is now valid loses its old
					// mark.
					Page.ClearAllErrors();

					string input = Page.GetText("NameTextBox");
					// The name length must lie between 0 and MaxNameLength.
					ResultClass valid = Validator.ValidateInputLength(input, 0, DigitalPortConfigurationClass.MaxNameLength);
					Page.SetError("NameTextBox", "", valid.ErrorMessage);

					int mode = Page.GetSelectedIndex("PortModeComboListBox");
					if(mode == 5)
					{
						// Scale factor and offset must lie within plus or minus
						// MeasuringRangeClass.Limit; the timeout must be an integer from 1 to 100
						// and is checked only for extended modes 0 and 3.
						valid = Validator.ValidateFloatInput(Page.GetText("ScaleFactorTextBox"), -MeasuringRangeClass.Limit, MeasuringRangeClass.Limit);
						Page.SetError("ScaleFactorTextBox", "", valid.ErrorMessage);
						valid = Validator.ValidateFloatInput(Page.GetText("OffsetTextBox"), -MeasuringRangeClass.Limit, MeasuringRangeClass.Limit);
						Page.SetError("OffsetTextBox", "", valid.ErrorMessage);
						int extendedMode = Page.GetSelectedIndex("ExtendedModeComboListBox");
						if(extendedMode == 0 || extendedMode == 3)
						{
							valid = Validator.ValidateIntegerInput(Page.GetText("TimeoutTextBox"), 1m, 100m);
							Page.SetError("TimeoutTextBox", "", valid.ErrorMessage);
						}
					}
					else if(mode == 1)
					{
						// The mode comes from the combo box, but the flow unit test uses the bound
						// port's range. A K factor must lie between 1e-06 and Limit, so zero and
						// negative values fail.
						bool usesKFactor = DigitalPort.MeasuringRange.Unit == "l/min" || DigitalPort.MeasuringRange.Unit == "USG/min";
						if(usesKFactor)
						{
							valid = Validator.ValidateFloatInput(Page.GetText("KFactorTextBox"), 1e-06, MeasuringRangeClass.Limit);
							Page.SetError("KFactorTextBox", "", valid.ErrorMessage);
						}
					}

					// True only when the checks above left no error on the page.
					return !Page.HasError();
				}

				/// <summary>
				/// Diese Methode löscht alle Fehler der Seite.
				/// </summary>
				public void ClearErrors()
				{
					Page.ClearAllErrors();
				}
			
			#endregion

		#endregion

	}
}
