/*
 * Builds a modal dialog in which the user picks a unit and enters a lower and an upper range for a
 * new analog signal. On Ok, the footer handler runs ValidateData, which checks each range against
 * the limits of the chosen unit and then checks the span between them. Only when the page shows no
 * error does UpdateData re-read the fields, build an AnalogSignalClass and add it to the list
 * given to the constructor. Any other footer button closes the dialog with No and adds nothing, so
 * ShowModal returns Yes only after a signal was added.
 */
using MelriNo.Forms;

using System;
using System.Collections.Generic;

namespace MelriNo.Hmg4k.Device.Configurations.Forms
{
    /// <summary>
    /// A Dialog where a new analog signal can be created
    /// </summary>
    public class AddAnalogSignalDialogClass : MelriNo.Forms.ManagedDialogClass
    {
        /// <summary>
        /// Holds the unit, lower range and upper range controls; ValidateData and UpdateData read
        /// them back by control name, so those names must match the ones inserted in the
        /// constructor.
        /// </summary>
        private PageClass page;

        #region Constructor

        /// <summary>
        /// Receives the new signal in UpdateData; the dialog only adds to it.
        /// </summary>
        private AnalogSignalListClass analogSignalList;

        /// <summary>
        /// Create a new instance
        /// </summary>
        /// <param name="name"></param>
        /// <param name="analogSignalList">the analog signal list which holds all signal definitions</param>
        public AddAnalogSignalDialogClass(string name, AnalogSignalListClass analogSignalList) : base(name)
        {
            this.analogSignalList = analogSignalList;

            page = new PageClass("AddAnalogSignalPage", Texts.NewAnalogSignal, 2);
            page.InsertCaptionLabel("UnitCaption", Texts.PhisicalSizeUnit);
            page.SetWidthGroup("Caption");
            page.InsertComboListBox<string>("UnitComboListBox", 0, 25, GetUnitComboListBoxItems());

            page.InsertCaptionLabel("LowerRangeCaption", Texts.LowerRangeCaption);
            page.SetWidthGroup("Caption");
            page.InsertTextBox("LowerRangeTextBox", "0", 25);

            page.InsertCaptionLabel("UpperRangeCaption", Texts.UpperRangeCaption);
            page.SetWidthGroup("Caption");
            page.InsertTextBox("UpperRangeTextBox", "1", 25);

            BaseDialog.PageBox.Add(page);

            BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Ok);
            BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Cancel);

            BaseDialog.Footer.ButtonClick += new FooterEventHandler(FooterButtonClick);

        }

        /// <summary>
        /// Returns the items for the unit combobox
        /// </summary>
        /// <returns>the list to be set</returns>
        private IList<string> GetUnitComboListBoxItems()
        {
            List<string> retVal = new List<string>();
            // The order of these entries matters: the selected index is compared with
            // AnalogSignalClass.UqCurrent during validation and stored as the signal's unit, so
            // reordering or inserting entries changes both.
            retVal.Add("V");
            retVal.Add("mA");

            return retVal;
        }

        #endregion

        /// <summary>
        /// Handle button press events
        /// Validate oder Cancel dialog
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">event arguments</param>
        private void FooterButtonClick(FooterClass sender, FooterEventArgs e)
        {
            if (e.Button == FooterButtonEnum.Ok)
            {
                ValidateData();
                if (this.BaseDialog.PageBox.HasError())
                {
                    this.BaseDialog.PageBox.ShowErrorMessages();
                    // Keeps the dialog open so the user can correct the marked fields; nothing is
                    // added to the list.
                    e.CloseDialog = false;
                }
                else
                {
                    // Runs only after validation passed, so the texts UpdateData parses have
                    // already been checked as numbers within the unit's limits.
                    UpdateData();
                    e.Dialog.CloseModal(MessageResultEnum.Yes);
                }
            }
            else
            {
                // Cancel, and any other footer button, ends with No and leaves the signal list
                // untouched.
                e.Dialog.CloseModal(MessageResultEnum.No);
            }
        }

        /// <summary>
        /// Validate the  data
        /// </summary>
        private void ValidateData()
        {
            int selectedUnit = page.GetSelectedIndex("UnitComboListBox");

            ResultClass result;
            // The limits follow the unit: current limits when the selected index equals
            // AnalogSignalClass.UqCurrent, voltage limits for every other index. Each field is
            // checked on its own here; their relation is checked below.
            if (selectedUnit == AnalogSignalClass.UqCurrent)
            {
                result = Validator.ValidateFloatInput
                    (page.GetText("LowerRangeTextBox"), AnalogSignalClass.MinCurrentValue.ToDouble(AnalogSignalClass.Decimals), AnalogSignalClass.MaxCurrentValue.ToDouble(AnalogSignalClass.Decimals));
                page.SetError("LowerRangeTextBox", "", result.ErrorMessage);

                result = Validator.ValidateFloatInput
                    (page.GetText("UpperRangeTextBox"), AnalogSignalClass.MinCurrentValue.ToDouble(AnalogSignalClass.Decimals), AnalogSignalClass.MaxCurrentValue.ToDouble(AnalogSignalClass.Decimals));
                page.SetError("UpperRangeTextBox", "", result.ErrorMessage);
            }
            else
            {
                result = Validator.ValidateFloatInput
                    (page.GetText("LowerRangeTextBox"), AnalogSignalClass.MinVoltageValue.ToDouble(AnalogSignalClass.Decimals), AnalogSignalClass.MaxVoltageValue.ToDouble(AnalogSignalClass.Decimals));
                page.SetError("LowerRangeTextBox", "", result.ErrorMessage);

                result = Validator.ValidateFloatInput
                    (page.GetText("UpperRangeTextBox"), AnalogSignalClass.MinVoltageValue.ToDouble(AnalogSignalClass.Decimals), AnalogSignalClass.MaxVoltageValue.ToDouble(AnalogSignalClass.Decimals));
                page.SetError("UpperRangeTextBox", "", result.ErrorMessage);
            }

            // The span check runs only once both texts passed, because it parses them and an
            // unparsable text would give no meaningful span.
            if (!page.HasError())
            {
                int lowerRange = page.GetText("LowerRangeTextBox").ParseDouble().ToInt32(AnalogSignalClass.Decimals, false);
                int upperRange = page.GetText("UpperRangeTextBox").ParseDouble().ToInt32(AnalogSignalClass.Decimals, false);
                // The absolute difference makes the field order irrelevant: entering 5 and 2
                // yields the same span as 2 and 5. Both values are integers converted with
                // AnalogSignalClass.Decimals, the same scale the span minimums are compared in.
                int span = Math.Abs(lowerRange - upperRange);
                result.ErrorMessage = "";

                if (selectedUnit == AnalogSignalClass.UqCurrent)
                {
                    if (span < AnalogSignalClass.MinCurrentSpan)
                    {
                        result.ErrorMessage = string.Format(Texts.RangeErrorMaskmA, AnalogSignalClass.MinCurrentSpan.ToDouble(AnalogSignalClass.Decimals).Format(FloatFormatEnum.Standard, AnalogSignalClass.Decimals));
                    }
                }
                else
                {
                    if (span < AnalogSignalClass.MinVoltageSpan)
                    {
                        result.ErrorMessage = string.Format(Texts.RangeErrorMaskVolt, AnalogSignalClass.MinVoltageSpan.ToDouble(AnalogSignalClass.Decimals).Format(FloatFormatEnum.Standard, AnalogSignalClass.Decimals));
                    }
                }
                // The span concerns both fields, so both get the same message and both are marked
                // when it is too small.
                page.SetError("LowerRangeTextBox", "", result.ErrorMessage);
                page.SetError("UpperRangeTextBox", "", result.ErrorMessage);
            }
        }

        /// <summary>
        /// Update the data
        /// </summary>
        private void UpdateData()
        {
            // Every signal created here gets the StCustom id; the unit is the raw combo index, so
            // the entry order in GetUnitComboListBoxItems is stored with the signal.
            int id = AnalogSignalClass.StCustom; 
            int unit = page.GetSelectedIndex("UnitComboListBox");
            int lowerRange = page.GetText("LowerRangeTextBox").ParseDouble().ToInt32(AnalogSignalClass.Decimals, false);
            int upperRange = page.GetText("UpperRangeTextBox").ParseDouble().ToInt32(AnalogSignalClass.Decimals, false);

            var analogSignal = new AnalogSignalClass(id, unit, lowerRange, upperRange);
            analogSignalList.AddSignal(analogSignal);
        }

        /// <summary>
        /// Lets the dialog appear modally
        /// </summary>
        /// <returns>the dialog result</returns>
        public MessageResultEnum ShowModal()
        {
            // Blocks until FooterButtonClick closes the dialog.
            return BaseDialog.ShowModal();
        }
    }
}
