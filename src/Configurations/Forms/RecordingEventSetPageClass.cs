using System.Collections.Generic;
using MelriNo.Forms;
using MelriNo.Hmg4k.Device.Forms;

namespace MelriNo.Hmg4k.Device.Configurations.Forms
{
    /// <summary>
    /// Page for the start event, stop event, trigger, trigger position and repetition of one event
    /// set. Clicking a button only records which event or trigger to edit in RequestedEvent or
    /// RequestedTrigger. The parent dialog reads and resets these.
    /// </summary>
    public class RecordingEventSetPageClass
    {
        private DeviceDialogClass parent;

        private RecordingEventSetClass eventSet;

        /// <summary>
        /// Yields null while no parent dialog is set. RefreshButtons dereferences it without a
        /// check.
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

        public RecordingEventSetPageClass(DeviceDialogClass parent)
        {
            this.parent = parent;

            // These run before Page is created, which is why both reset methods test Page for
            // null.
            ResetRequestedEvent();
            ResetRequestedTrigger();

            Page = new PageClass("RecordingEventSetPage", Texts.RecordingEventCaption, 2);
            Page.InsertCheckBox("BeginEventCheckBox", Texts.BeginEvent, false);
            Page.AddClickEvent(BeginEventCheckBoxClick);
            Page.SetWidthGroup("Caption");
            Page.InsertButton("BeginEventButton", "", 35, true);
            Page.Anchor();
            Page.AddClickEvent(BeginEventButtonClick);
            

            Page.InsertCheckBox("EndEventCheckBox", Texts.EndEvent, false);
            Page.AddClickEvent(EndEventCheckBoxClick);
            Page.SetWidthGroup("Caption");
            Page.InsertButton("EndEventButton", "", 35, true);
            Page.Anchor();
            Page.AddClickEvent(EndEventButtonClick);
           
            // The name is that of a check box, but this is a caption label, so the trigger has no
            // check box and the trigger has no Active toggle on this page.
            Page.InsertCaptionLabel("TriggerCheckBox", Texts.TriggerEvent);
            Page.SetWidthGroup("Caption");
            Page.InsertButton("TriggerButton", "", 35, true);
            Page.Anchor();
            Page.AddClickEvent(TriggerButtonClick);
            
            Page.InsertCaptionLabel("TriggerPositionCaptionLabel", Texts.TriggerPosition);
            Page.SetWidthGroup("Caption");
            Page.InsertComboListBox("TriggerPositionComboListBox", -1, 25, GetTriggerPositionComboListBoxItems());
            Page.Anchor();
            
            Page.InsertCaptionLabel("RepeatingModeCaptionLabel", Texts.RepeatingModeCaption);
            Page.SetWidthGroup("Caption");
            Page.InsertComboListBox("RepeatingModeComboListBox", -1, 25, GetRepeatingModeComboListBoxItems());
            Page.Anchor();
            Page.AddIndexChangedEvent(RepeatingModeComboListBoxChanged);

            // Holds the repeat count, and RepeatingModeComboListBoxChanged shows it only for the
            // limited repeat mode.
            Page.BeginSubpanel("FiniteRepeatSubpanel", 2, 2);
            Page.InsertCaptionLabel("RepeatingCountCaptionLabel", Texts.RepeatingCount);
            Page.SetWidthGroup("Caption");
            Page.InsertTextBox("RepeatingCountTextBox", "", 25, false);
            Page.Anchor();
            // Two EndSubPanel calls close a single BeginSubpanel here.
            Page.EndSubPanel();      
            Page.EndSubPanel();
        }

        /// <summary>
        ///     Reaction if <i><b>EndEvent</b></i> change its check state.
        /// </summary>
        /// <param name="sender"> No value is supplied. </param>
        /// <param name="e"> No value is supplied. </param>
        /// <remarks>
        ///     Revision: 12.04.11<br />
        ///     Created: 22.08.08<br />
        /// </remarks>
        private void EndEventCheckBoxClick(PageClass sender, PageEventArgs e)
        {
            // Handlers like this use eventSet, so Refresh must have run before the page gets
            // clicks. Otherwise eventSet is null.
            eventSet.EndEvent.Active = Page.GetChecked(e.Name);
            // Raising TransmitRequest tells the owner that values must be sent again. The owner
            // clears it with ResetTransmitRequest.
            TransmitRequest = true;
        }

        /// <summary>
        ///     Invokes when check <i><b>BeginEvent</b></i> is changed.
        /// </summary>
        /// <param name="sender"> No value is supplied. </param>
        /// <param name="e"> No value is supplied. </param>
        /// <remarks>
        ///     Revision: 12.04.11<br />
        ///     Created: 22.08.08<br />
        /// </remarks>
        private void BeginEventCheckBoxClick(PageClass sender, PageEventArgs e)
        {
            eventSet.BeginEvent.Active = Page.GetChecked(e.Name);
            TransmitRequest = true;
        }

        private IList<string> GetTriggerPositionComboListBoxItems()
        {
            // Index 0 is everything after the trigger, indices 1 to 9 are pre/post splits in 10%
            // steps (index 3 is 30 / 70%), and index 10 is everything before. The index is stored
            // as TriggerPosition.
            List<string> result = new List<string>();
            result.Add(Texts.TriggerPositionAllBehindTrigger);
            result.Add("10 / 90%");
            result.Add("20 / 80%");
            result.Add("30 / 70%");
            result.Add("40 / 60%");
            result.Add("50 / 50%");
            result.Add("60 / 40%");
            result.Add("70 / 30%");
            result.Add("80 / 20%");
            result.Add("90 / 10%");
            result.Add(Texts.TriggerPositionAllBeforTrigger);
            return result;
        }


        /// <summary>
        ///     Changed repeating mode to visible or unvisible <i><b>FiniteRepeatSubpanel</b></i> .
        /// </summary>
        /// <param name="sender"> No value is supplied. </param>
        /// <param name="e"> No value is supplied. </param>
        /// <remarks>
        ///     Revision: 12.04.11<br />
        ///     Created: 20.11.08<br />
        /// </remarks>
        private void RepeatingModeComboListBoxChanged(PageClass sender, PageEventArgs e)
        {
            var selectedIndex = sender.GetSelectedIndex(e.Name);
            // Index 2 is the third item, RepeatingModeLimited. This is the only mode with a repeat
            // count.
            sender.SetVisibility("FiniteRepeatSubpanel", selectedIndex == 2);
        }

        private IList<string> GetRepeatingModeComboListBoxItems()
        {
            // The item order matches the RepeatingMode values: 0 stop, 1 infinite, 2 limited.
            // UpdateData and the visibility handler depend on this.
            List<string> result = new List<string>();
            result.Add(Texts.RepeatingModeStop);
            result.Add(Texts.RepeatingModeInfinity);
            result.Add(Texts.RepeatingModeLimited);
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
        ///     Created: 22.08.08<br />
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
            // Errors are cleared along with the request, which also removes error marks left by
            // RefreshButtons.
            RequestedEvent = null;
            if (Page != null)
            {
                Page.ClearAllErrors();
            }
        }

        /// <summary>
        ///     Returns a trigger wich was pressed in page.
        /// </summary>
        /// <value> Returns null, if no event detected. </value>
        /// <remarks>
        ///     Revision: 12.04.11<br />
        ///     Created: 22.08.08<br />
        /// </remarks>
        public RecordingTriggerClass RequestedTrigger { get; private set; }

        /// <summary>
        ///     Reset the transmit request.
        /// </summary>
        /// <remarks>
        ///     Revision: 12.04.11<br />
        ///     Created: 12.09.08<br />
        /// </remarks>
        public void ResetTransmitRequest()
        {
            TransmitRequest = false;
        }

        /// <summary>
        ///     Value of <b>true</b>, if a request occur to transmit values inside a trigger,eventset or device configuration.
        /// </summary>
        /// <remarks>
        ///     Revision: 12.04.11<br />
        ///     Created: 12.09.08<br />
        /// </remarks>
        public bool TransmitRequest { get; private set; }

        /// <summary>
        ///     Resets the request trigger.
        /// </summary>
        /// <remarks>
        ///     Revision: 12.04.11<br />
        ///     Created: 19.11.08<br />
        /// </remarks>
        public void ResetRequestedTrigger()
        {
            RequestedTrigger = null;
            if (Page != null)
            {
                Page.ClearAllErrors();
            }
        }

        /// <summary>
        ///     Activated if BeginEventButton is pressed.
        /// </summary>
        /// <param name="sender"> No value is supplied. </param>
        /// <param name="e"> No value is supplied. </param>
        /// <remarks>
        ///     Revision: 12.04.11<br />
        ///     Created: 22.08.08<br />
        /// </remarks>
        private void BeginEventButtonClick(PageClass sender, PageEventArgs e)
        {
            RequestedEvent = eventSet.BeginEvent;
        }

        /// <summary>
        ///     Activated if TriggerButton is pressed.
        /// </summary>
        /// <param name="sender"> No value is supplied. </param>
        /// <param name="e"> No value is supplied. </param>
        /// <remarks>
        ///     Revision: 12.04.11<br />
        ///     Created: 22.08.08<br />
        /// </remarks>
        private void TriggerButtonClick(PageClass sender, PageEventArgs e)
        {
            RequestedTrigger = eventSet.Trigger;
        }

        /// <summary>
        ///     Activated if EndEventButton is pressed.
        /// </summary>
        /// <param name="sender"> No value is supplied. </param>
        /// <param name="e"> No value is supplied. </param>
        /// <remarks>
        ///     Revision: 12.04.11<br />
        ///     Created: 22.08.08<br />
        /// </remarks>
        private void EndEventButtonClick(PageClass sender, PageEventArgs e)
        {
            RequestedEvent = eventSet.EndEvent;
        }
        public PageClass Page { get; private set; }
        /// <summary>
        /// Binds the page to the given event set. This must come before any handler, UpdateData or
        /// RefreshButtons runs.
        /// </summary>
        public void Refresh(RecordingEventSetClass eventSet)
        {
            this.eventSet = eventSet;

            // RefreshButtons already sets the trigger button text, so the SetText below writes the
            // same text again.
            RefreshButtons();
            Page.SetChecked("BeginEventCheckBox", eventSet.BeginEvent.Active);
            
            Page.SetText("TriggerButton", eventSet.Trigger.ToString());
            Page.SetChecked("EndEventCheckBox", eventSet.EndEvent.Active);
            Page.SetSelectedIndex("TriggerPositionComboListBox", eventSet.TriggerPosition);
            Page.SetSelectedIndex("RepeatingModeComboListBox", eventSet.RepeatingMode);
            Page.SetText("RepeatingCountTextBox", eventSet.RepeatingCount.Format());
        }

        /// <summary>
        ///     Set new values based on page content into a <b>RecordingEventSetClass</b>.
        /// </summary>
        /// <remarks>
        ///     Revision: 12.04.11<br />
        ///     Created: 20.08.08<br />
        /// </remarks>
        public void UpdateData()
        {
            eventSet.BeginEvent.Active = Page.GetChecked("BeginEventCheckBox");
            eventSet.EndEvent.Active = Page.GetChecked("EndEventCheckBox");
            eventSet.TriggerPosition = Page.GetSelectedIndex("TriggerPositionComboListBox");
            eventSet.RepeatingMode = Page.GetSelectedIndex("RepeatingModeComboListBox");

            // Only RepeatingMode 2 or more, the limited mode, reads the count. For other modes the
            // stored RepeatingCount stays as it was.
            if (eventSet.RepeatingMode > 0)
                if (eventSet.RepeatingMode > 1)
                {
                    // Parsing assumes ValidateData has passed. The text box holds the count only
                    // in limited mode.
                    eventSet.RepeatingCount = Page.GetText("RepeatingCountTextBox").ParseInt32();
                }
        }

        /// <summary>
        ///     Checks page values depending on every page type.
        /// </summary>
        /// <returns>
        ///     Returns true or false depending of validation.
        /// </returns>
        /// <remarks>
        ///     Revision: 12.04.11<br />
        ///     Created: 12.09.08<br />
        /// </remarks>
        public bool ValidateData()
        {
            Page.ClearAllErrors();
            string RepeatingCountText = Page.GetText("RepeatingCountTextBox");
            // The count must be an integer from 1 to 1000. It is only checked in the limited repeat
            // mode, the only one that shows the field and that UpdateData reads it in.
            if (Page.GetSelectedIndex("RepeatingModeComboListBox") > 1)
            {
                var result = Validator.ValidateIntegerInput(RepeatingCountText, 1, 1000);
                Page.SetError("RepeatingCountTextBox", "", result.ErrorMessage);
            }
            return !Page.HasError();
        }

        /// <summary>
        ///     Sets the text from <b>BeginEvent</b>, <b>Trigger</b> and
        ///     the <b>EndEvent</b> into thier clickable buttons on this page.
        /// </summary>
        /// <remarks>
        ///     Revision: 12.04.11<br />
        ///     Created: 23.08.08<br />
        /// </remarks>
        public void RefreshButtons()
        {
            // Check results are shown as error marks on each button, and the button text comes
            // from each object's ToString.
            var result = eventSet.BeginEvent.Check();
            Page.SetError("BeginEventButton", "", result.ErrorMessage);
            Page.SetText("BeginEventButton", eventSet.BeginEvent.ToString());

            result = eventSet.EndEvent.Check();
            Page.SetError("EndEventButton", "", result.ErrorMessage);
            Page.SetText("EndEventButton", eventSet.EndEvent.ToString());

            // The trigger check is told whether recording mode is Manual. Device must be non-null
            // here.
            result = eventSet.Trigger.Check((Device.RecordingConfiguration.RecordingMode == RecordingModeEnum.Manual));
            Page.SetError("TriggerButton", "", result.ErrorMessage);
            Page.SetText("TriggerButton", eventSet.Trigger.ToString());
        }
    }
}
