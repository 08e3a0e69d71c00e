/*
 * Builds a two-column settings page for one measuring range (decimal places, lower and upper
 * bound, unit) and moves data between that page and a MeasuringRangeClass. The constructor lays
 * out every control once, including two alternative unit subpanels. Refresh binds a range and
 * fills the controls: it uses the free-text unit combo box when no fixed unit list is passed, and
 * the fixed list box otherwise. Validate marks range and unit-length errors on the page.
 * UpdateData writes the controls back into the range bound by Refresh, so Refresh must run first.
 */
using System;
using System.Collections.Generic;

using MelriNo.Forms;
using MelriNo.Hmg4k.Device.Forms;

namespace MelriNo.Hmg4k.Device.Configurations.Forms
    {
    /// <summary>
    /// Seite mit den Einstellungen eines Messbereiches
    /// </summary>
    public class MeasuringRangePageClass
        {
        #region private Felder und Eigenschaften
        /// <summary>
        /// Source of Device. The other members use Device.SensorConfiguration without a null check,
        /// so they need a parent whose Device is set.
        /// </summary>
        DeviceDialogClass parent;
        /// <summary>
        /// Backing field, set through UnitListIsChangeable so that the visible subpanel always
        /// matches the flag.
        /// </summary>
        bool unitListIsChangeable;
        /// <summary>
        /// Bound by Refresh and written by UpdateData. It stays null until the first Refresh, so
        /// UpdateData requires an earlier Refresh.
        /// </summary>
        MeasuringRangeClass measuringRange;


        /// <summary>
        /// Yields null when there is no parent instead of throwing.
        /// </summary>
        Hmg4kDeviceClass Device
            {
            get
                {
                Hmg4kDeviceClass device = null;
                if (parent != null)
                    device = parent.Device;

                return device;
                }
            }
        #endregion

        #region public Konstruktoren
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="parent"></param>
        public MeasuringRangePageClass(DeviceDialogClass parent)
            {
            this.parent = parent;


            // The page must exist before the Insert calls below, which all add controls to it.
            Page = new PageClass("MeasuringRangePage", Texts.MeasuringRange, 2);


            Page.InsertCaptionLabel("DecimalsCaptionLabel", Texts.DecimalFormat);
            Page.SetWidthGroup("CaptionLabel");
            // The items run from 0 to 8 decimal places, so a selected index equals the number of
            // decimals; Refresh and UpdateData rely on this one-to-one mapping.
            Page.InsertComboListBox("DecimalsComboListBox", -1, 35, GetDecimalsComboListBoxItems());
            Page.Stretch();


            Page.InsertCaptionLabel("LowerValueCaptionLabel", Texts.LowerRange);
            Page.SetWidthGroup("CaptionLabel");
            Page.InsertTextBox("LowerValueTextBox", "", 35);
            Page.Stretch();


            Page.InsertCaptionLabel("UpperValueCaptionLabel", Texts.UpperRange);
            Page.SetWidthGroup("CaptionLabel");
            Page.InsertTextBox("UpperValueTextBox", "", 35);
            Page.Stretch();


            // Both subpanels carry the same unit caption, and only one is shown at a time. The
            // combo box accepts typed text, while the list box below only allows picking an entry.
            Page.BeginCoveredSubpanel("UnitListIsChangeableSubpanel", 2, 2);
            Page.InsertCaptionLabel("", Texts.Unit);
            Page.SetWidthGroup("CaptionLabel");
            // GetUnitComboBoxItems reads the device's unit list, so the device must already be
            // available when the page is constructed.
            Page.InsertComboBox("UnitComboBox", "", 35, GetUnitComboBoxItems());
            Page.Stretch();
            Page.EndSubPanel();

            Page.BeginSubpanel("UnitListIsFixSubpanel", 2, 2);
            Page.InsertCaptionLabel("", Texts.Unit);
            Page.SetWidthGroup("CaptionLabel");
            Page.InsertComboListBox("UnitComboListBox", -1, 35, GetUnitComboBoxItems());
            Page.Stretch();
            Page.EndSubPanel();
            }


        /// <summary>
        /// Liefert die Einträge für die Auswahl der Nachkommastellen
        /// </summary>
        /// <returns></returns>
        private IList<string> GetDecimalsComboListBoxItems()
            {
            List<string> items = new List<string>();
            items.Add(Texts.DecimalFormat0DecimalPlaces);
            items.Add(Texts.DecimalFormat1DecimalPlace);
            items.Add(Texts.DecimalFormat2DecimalPlaces);
            items.Add(Texts.DecimalFormat3DecimalPlaces);
            items.Add(Texts.DecimalFormat4DecimalPlaces);
            items.Add(Texts.DecimalFormat5DecimalPlaces);
            items.Add(Texts.DecimalFormat6DecimalPlaces);
            items.Add(Texts.DecimalFormat7DecimalPlaces);
            items.Add(Texts.DecimalFormat8DecimalPlaces);
            return items;
            }


        /// <summary>
        /// Liefert die Einträge für die Auswahl der Einheit
        /// </summary>
        /// <returns></returns>
        private IList<string> GetUnitComboBoxItems()
            {
            List<string> items = new List<string>();
            // Entry 0 stands for "no unit", and the loop skips unit-list index 0. A unit list with
            // Count 4 therefore gives the items NoUnit, unit 1, unit 2 and unit 3, and combo index
            // 0 always means an empty unit.
            items.Add(Texts.NoUnit);

            UnitListClass unitList = Device.SensorConfiguration.UnitList;
            for (int n = 1; n < unitList.Count; n++)
                items.Add((string)unitList.GetUnit(n));

            return items;
            }
        #endregion

        #region public Properties
        /// <summary>
        /// Die vorlagenbasierte Seite
        /// </summary>
        public PageClass Page
            {
            get;
            private set;
            }


        /// <summary>
        /// Prüft, ob die Einheitenliste änderbar ist.
        /// </summary>
        public bool UnitListIsChangeable
            {
            get
                {
                return unitListIsChangeable;
                }
            set
                {
                unitListIsChangeable = value;

                // The two subpanels are toggled in opposite directions, so exactly one unit
                // control is visible.
                Page.SetVisibility("UnitListIsChangeableSubpanel", value);
                Page.SetVisibility("UnitListIsFixSubpanel", !value);
                }
            }
        #endregion

        #region public Methoden
        /// <summary>
        /// Refreshed die Seite zur Anzeige der Daten eines bestimmten Messbereiches
        /// </summary>
        /// <param name="measuringRange">Der anzuzeigende Messbereich</param>
        /// <param name="previousPage">Die Vorgängerpage</param>
        public void Refresh(MeasuringRangeClass measuringRange, PageClass previousPage)
            {
            Refresh(measuringRange, previousPage, null);
            }


        /// <summary>
        /// Die Vorgängerpage
        /// </summary>
        public PageClass PreviousPage
            {
            get;
            private set;
            }


        /// <summary>
        /// Refreshed die Seite zur Anzeige der Daten eines bestimmten Messbereiches mit einer
        /// festen Einheitenliste
        /// </summary>
        /// <param name="measuringRange">Der anzuzeigende Messbereich</param>
        /// <param name="previousPage">Die Vorgängerpage</param>
        /// <param name="unitList">Feste Einheitenliste oder null, wenn die Einheit änderbar ist</param>
        public void Refresh(MeasuringRangeClass measuringRange, PageClass previousPage,
            IList<string> unitList)
            {
            // Setze die Parameter des Aufrufes
            this.measuringRange = measuringRange;
            this.PreviousPage = previousPage;


            // Decimals is used directly as the list index, following the item order built in
            // GetDecimalsComboListBoxItems.
            Page.SetSelectedIndex("DecimalsComboListBox", measuringRange.Decimals);
            // Both bounds are shown with the range's own decimal count.
            Page.SetText("LowerValueTextBox", measuringRange.LowerValue.Format(measuringRange.Decimals));
            Page.SetText("UpperValueTextBox", measuringRange.UpperValue.Format(measuringRange.Decimals));


            // A null list means the unit may be edited freely; a non-null list fixes the choices.
            UnitListIsChangeable = unitList == null;

            // The replacement happens after the flag has been set, so the flag still reflects the
            // caller's argument.
            if (unitList == null)
                unitList = GetUnitComboBoxItems();

            if (UnitListIsChangeable)
                {
                Page.SetListItems("UnitComboBox", unitList);

                // An empty unit selects the "no unit" entry at index 0 instead of writing empty
                // text into the box.
                if (measuringRange.Unit != "")
                    Page.SetText("UnitComboBox", measuringRange.Unit);
                else
                    Page.SetSelectedIndex("UnitComboBox", 0);
                }
            else
                {
                // The fixed list replaces the device's unit list for this page only; the device's
                // unit list is not changed.
                Page.SetListItems("UnitComboListBox", unitList);

                Page.SetSelectedItem("UnitComboListBox", measuringRange.Unit);
                }
            }


        /// <summary>
        /// Die Methode überträgt die Daten von der View- in die Model-Klasse
        /// </summary>
        public void UpdateData()
            {
            // Darstellungsformat
            measuringRange.Decimals = Page.GetSelectedIndex("DecimalsComboListBox");


            // Messbereich
            measuringRange.LowerValue = Page.GetText("LowerValueTextBox").ParseDouble();
            measuringRange.UpperValue = Page.GetText("UpperValueTextBox").ParseDouble();


            // Falls Lower- und Upper-Value falsch herum eingegeben werden, erfolgt eine automatische
            // Korrektur
            if (measuringRange.LowerValue > measuringRange.UpperValue)
                {
                // Reversed bounds are swapped; for example, lower 10 and upper 2 become lower 2
                // and upper 10. Equal bounds are left as they are.
                double temp = measuringRange.LowerValue;
                measuringRange.LowerValue = measuringRange.UpperValue;
                measuringRange.UpperValue = temp;
                }


            if (UnitListIsChangeable)
                {
                // Index 0 is the "no unit" entry, which maps to an empty unit. Any other index
                // takes the box text, which may be a newly typed unit.
                int index = Page.GetSelectedIndex("UnitComboBox");
                measuringRange.Unit = "";
                if (index != 0)
                    measuringRange.Unit = Page.GetText("UnitComboBox");



                // Falls erforderlich, wird die neue Einheit in die Liste aufgenommen
                UnitListClass unitList = Device.SensorConfiguration.UnitList;
                // Only a unit that is not yet listed is added, so repeated saves do not create
                // duplicate entries.
                if (!unitList.Contains(measuringRange.Unit))
                    unitList.AddUnit(measuringRange.Unit);
                }
            else
                measuringRange.Unit = Page.GetText("UnitComboListBox");
            }


        /// <summary>
        /// Die Methode führt eine Plausibilitätskontrolle der eingegebenen Daten auf der View durch.
        /// Im Ungültigkeitsfalle werden die Eingabefelder als fehlerhaft markiert.
        /// </summary>
        public void Validate()
            {
            // Clearing first keeps marks from an earlier run from surviving once an input has been
            // corrected.
            Page.ClearAllErrors();

            // range-check the values for the upper/lower value
            ResultClass result = Validator.ValidateFloatInput(Page.GetText("LowerValueTextBox"), -MeasuringRangeClass.Limit, MeasuringRangeClass.Limit);
            // Each bound is only range-checked between -Limit and Limit. Their order is not
            // checked here because UpdateData swaps reversed bounds.
            Page.SetError("LowerValueTextBox", "", result.ErrorMessage);
            result = Validator.ValidateFloatInput(Page.GetText("UpperValueTextBox"), -MeasuringRangeClass.Limit, MeasuringRangeClass.Limit);
            Page.SetError("UpperValueTextBox", "", result.ErrorMessage);


            if (UnitListIsChangeable)
                {
                if (Page.GetSelectedIndex("UnitComboBox") != 0)
                    {
                    string unitName = Page.GetText("UnitComboBox");
                    // Units already in the device list pass without checks; only a newly typed
                    // unit is checked against UnitListClass.MaxLength, the length limit for new
                    // list entries.
                    if (!Device.SensorConfiguration.UnitList.Contains(unitName))
                        {
                        result = Validator.ValidateInputLength(unitName, 0, UnitListClass.MaxLength);
                        Page.SetError("UnitComboBox", "", result.ErrorMessage);
                        }
                    }
                }
            }
        #endregion
        }
    }
