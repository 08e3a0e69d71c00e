/*
 * Shows and edits one recording trigger on a form page: four event check boxes, each with a
 * button, plus lists for event combination and manual triggering. Refresh binds a trigger and
 * copies its values onto the controls, and it must run before any click handler, UpdateData or
 * RefreshTriggerEventButtons, because all of them read the bound trigger. A check-box click writes
 * that event's Active flag straight into the trigger and sets TransmitRequest. A button click only
 * sets RequestedEvent, which the caller reads and clears with ResetRequestedEvent. UpdateData
 * copies every control back into the trigger at once.
 */
using System.Collections.Generic;
using MelriNo.Forms;
using MelriNo.Hmg4k.Device.Forms;

namespace MelriNo.Hmg4k.Device.Configurations.Forms
{
    public class RecordingTriggerPageClass
    {
        private DeviceDialogClass parent;

        /// <summary>
        /// Set only by Refresh and kept as a reference, so every handler and UpdateData write into
        /// the caller's own trigger object.
        /// </summary>
        private RecordingTriggerClass trigger;

        /// <summary>
        /// Returns null while no parent dialog is set.
        /// </summary>
        private Hmg4kDeviceClass Device
        {
            get
            {
                Hmg4kDeviceClass result = null;
                if (parent != null)
                {
                    result = parent.Device;
                }
                return result;
            }
        }

        public RecordingTriggerPageClass(DeviceDialogClass parent)
        {
            this.parent = parent;

            // Runs before Page is assigned, so the null check in ResetRequestedEvent skips
            // ClearAllErrors and only RequestedEvent is cleared.
            ResetRequestedEvent();

            Page = new PageClass("RecordingTriggerPage", Texts.TriggerEvent, 2);
            Page.InsertCheckBox("Trigger1EventCheckBox", Texts.TriggerEvent1, false);
            // All four check boxes share this handler, which tells them apart by the control name
            // in e.Name.
            Page.AddClickEvent(TriggerEventCheckBoxClick);
            Page.SetWidthGroup("Caption");
            // The button names must keep their event digit right after "Trigger", because
            // TriggerEventButtonClick reads the digit from that position.
            Page.InsertButton("Trigger1EventButton", "", 35, true);
            Page.Anchor();
            Page.AddClickEvent(TriggerEventButtonClick);

            Page.InsertCheckBox("Trigger2EventCheckBox", Texts.TriggerEvent2, false);
            Page.AddClickEvent(TriggerEventCheckBoxClick);
            Page.SetWidthGroup("Caption");
            Page.InsertButton("Trigger2EventButton", "", 35, true);
            Page.Anchor();
            Page.AddClickEvent(TriggerEventButtonClick);

            Page.InsertCheckBox("Trigger3EventCheckBox", Texts.TriggerEvent3, false);
            Page.AddClickEvent(TriggerEventCheckBoxClick);
            Page.SetWidthGroup("Caption");
            Page.InsertButton("Trigger3EventButton", "", 35, true);
            Page.Anchor();
            Page.AddClickEvent(TriggerEventButtonClick);
            
            Page.InsertCheckBox("Trigger4EventCheckBox", Texts.TriggerEvent4, false);
            Page.AddClickEvent(TriggerEventCheckBoxClick);
            Page.SetWidthGroup("Caption");
            Page.InsertButton("Trigger4EventButton", "", 35, true);
            Page.Anchor();
            Page.AddClickEvent(TriggerEventButtonClick);
            
            Page.InsertCaptionLabel("EventCombinationCaptionLabel", Texts.EventCombination);
            Page.SetWidthGroup("Caption");
            // UpdateData stores the selected index as trigger.EventCombination, so the item order
            // defines the stored numbers.
            Page.InsertComboListBox("EventCombinationComboListBox", -1, 25, GetEventCombinationComboListBoxItems());
            Page.Anchor();
           
            Page.InsertCaptionLabel("ManualTriggerCaptionLabel",  Texts.ManualTrigger);
            Page.SetWidthGroup("Caption");
            Page.InsertComboListBox("ManualTriggerComboListBox", -1, 25, GetManualTriggerComboListBoxItems());
            Page.Anchor();
        }
        
        /// <summary>
        ///     Reaction if corresponding <i><b>TriggerEventCheckBox</b></i> change its check state.
        /// </summary>
        /// <param name="sender"> No value is supplied. </param>
        /// <param name="e"> No value is supplied. </param>
        /// <remarks>
        ///     Revision: 12.04.11<br />
        ///     Created: 22.08.08<br />
        /// </remarks>
        private void TriggerEventCheckBoxClick(PageClass sender, PageEventArgs e)
        {
            // Starts at 0, so "Trigger1EventCheckBox" and any name not matched below map to the
            // first event. For example, "Trigger3EventCheckBox" gives index 2.
            var eventNumber = 0;
            if (e.Name == "Trigger2EventCheckBox")
            {
                eventNumber = 1;
            }
            else if (e.Name == "Trigger3EventCheckBox")
            {
                eventNumber = 2;
            }
            else if (e.Name == "Trigger4EventCheckBox")
            {
                eventNumber = 3;
            }

            // The change goes into the bound trigger at once instead of waiting for UpdateData,
            // and TransmitRequest tells the caller that values changed.
            trigger.Events[eventNumber].Active = sender.GetChecked(e.Name);
            TransmitRequest = true;
        }
       
        /// <summary>
        ///     Reset the transmit request.
        /// </summary>
        /// <remarks>
        ///     Revision: 12.04.11<br />
        ///     Created: 19.08.08<br />
        /// </remarks>
        public void ResetTransmitRequest()
        {
            TransmitRequest = false;
        }

        /// <summary>
        ///     Value of <b>true</b>, if a request occur to transmit values
        ///     inside a trigger,event schedule or device configuration.
        /// </summary>
        /// <remarks>
        ///     Revision: 12.04.11<br />
        ///     Created: 19.08.08<br />
        /// </remarks>
        public bool TransmitRequest { get; private set; }

        /// <summary>
        /// Index 0 means manual triggering is not possible and index 1 means a toolbar icon; the
        /// index is stored as trigger.ManualTrigger.
        /// </summary>
        private IList<string> GetManualTriggerComboListBoxItems()
        {
            List<string> result = new List<string>();
            result.Add(Texts.ManualTriggerNotPossible);
            result.Add(Texts.ManualTriggerToolbarIcon);
            return result;
        }

        /// <summary>
        ///     Handle clicks of Trigger1EventButton to Trigger4EventButton.
        /// </summary>
        /// <param name="sender"> No value is supplied. </param>
        /// <param name="e"> No value is supplied. </param>
        /// <remarks>
        ///     Revision: 12.04.11<br />
        ///     Created: 19.08.08<br />
        /// </remarks>
        private void TriggerEventButtonClick(PageClass sender, PageEventArgs e)
        {
            // The character at index 7 follows the seven letters of "Trigger". For example,
            // "Trigger3EventButton" gives "3", which parses to 3, and subtracting 1 gives index 2.
            var eventNumber = e.Name.Substring(7, 1).ParseInt32() - 1;
            // This only records which event was asked for; the trigger and TransmitRequest stay
            // unchanged.
            RequestedEvent = trigger.Events[eventNumber];
        }

        /// <summary>
        /// Five items, with index 0 meaning no combination; the position of each item is the value
        /// stored in trigger.EventCombination.
        /// </summary>
        private IList<string> GetEventCombinationComboListBoxItems()
        {
            List<string> result = new List<string>();
            result.Add(Texts.None);
            result.Add(Texts.Event1And2);
            result.Add(Texts.Event12And3);
            result.Add(Texts.Event123And4);
            result.Add(Texts.Event1And2Or3And4);
            return result;
        }

        /// <summary>
        ///     Returns a event wich was pressed in page.
        /// </summary>
        /// <value>
        ///     Returns null, if no event detected.
        /// </value>
        /// <remarks>
        ///     Revision: 12.04.11<br />
        ///     Created: 20.08.08<br />
        /// </remarks>
        public RecordingEventClass RequestedEvent { get; private set; }

        /// <summary>
        ///     Resets the request event.
        /// </summary>
        /// <remarks>
        ///     Revision: 12.04.11<br />
        ///     Created: 20.08.08<br />
        /// </remarks>
        public void ResetRequestedEvent()
        {
            RequestedEvent = null;
            if (Page != null)
            {
                // Removes every error mark on the page, including the button errors from
                // RefreshTriggerEventButtons, until the next refresh sets them again.
                Page.ClearAllErrors();
            }
        }
        public PageClass Page { get; private set; }

        /// <summary>
        ///     Reads and refresh all values of a <see cref="RecordingTriggerClass" /> to the page.
        /// </summary>
        /// <param name="trigger"> The new recording trigger writes to page. </param>
        /// <remarks>
        ///     Revision: 12.04.11<br />
        ///     Created: 10.09.08<br />
        /// </remarks>
        public void Refresh(RecordingTriggerClass trigger)
        {
            // The trigger needs at least four entries in Events, because indexes 0 to 3 are read
            // here and in RefreshTriggerEventButtons.
            this.trigger = trigger;
            Page.SetChecked("Trigger1EventCheckBox", trigger.Events[0].Active);
            Page.SetChecked("Trigger2EventCheckBox", trigger.Events[1].Active);
            Page.SetChecked("Trigger3EventCheckBox", trigger.Events[2].Active);
            Page.SetChecked("Trigger4EventCheckBox", trigger.Events[3].Active); 
            Page.SetSelectedIndex("EventCombinationComboListBox", trigger.EventCombination);
            Page.SetSelectedIndex("ManualTriggerComboListBox", trigger.ManualTrigger);
            // The buttons are refreshed last, so their captions and error marks match the newly
            // bound trigger.
            RefreshTriggerEventButtons();
        }

        public void UpdateData()
        {
            // Overwrites all six values from the controls, including the Active flags that the
            // check-box handler may already have written.
            trigger.Events[0].Active = Page.GetChecked("Trigger1EventCheckBox");
            trigger.Events[1].Active = Page.GetChecked("Trigger2EventCheckBox");
            trigger.Events[2].Active = Page.GetChecked("Trigger3EventCheckBox");
            trigger.Events[3].Active = Page.GetChecked("Trigger4EventCheckBox");
            trigger.EventCombination = Page.GetSelectedIndex("EventCombinationComboListBox");
            trigger.ManualTrigger = Page.GetSelectedIndex("ManualTriggerComboListBox");
        }

        public bool ValidateData()
        {
            // The page has only check boxes and list selections, with no free text to parse, so
            // nothing is checked.
            return true;
        }

        public void RefreshTriggerEventButtons()
        {
            // For each event from 0 to 3, its Check result becomes the error mark of the button
            // with the matching digit, and its text becomes the caption.
            var result = trigger.Events[0].Check();
            Page.SetError("Trigger1EventButton", "", result.ErrorMessage);
            Page.SetText("Trigger1EventButton", trigger.Events[0].ToString());

            result = trigger.Events[1].Check();
            Page.SetError("Trigger2EventButton", "", result.ErrorMessage);
            Page.SetText("Trigger2EventButton", trigger.Events[1].ToString());
            
            result = trigger.Events[2].Check();
            Page.SetError("Trigger3EventButton", "", result.ErrorMessage);
            Page.SetText("Trigger3EventButton", trigger.Events[2].ToString());

            result = trigger.Events[3].Check();
            Page.SetError("Trigger4EventButton", "", result.ErrorMessage);
            Page.SetText("Trigger4EventButton", trigger.Events[3].ToString());
        }
    }
}
