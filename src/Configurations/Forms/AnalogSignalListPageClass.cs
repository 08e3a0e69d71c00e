/*
 * Builds a page that lists the device's analog signals as check boxes with Delete and Add buttons.
 * Deleting removes the checked signals from the device's list at once and raises DeleteRequest;
 * Add only raises AddAnalogSignalRequest. The page never rebuilds its own check boxes, so the
 * owner polls these flags, acts on them and clears them with the Reset methods.
 */
using System.Collections.Generic;
using MelriNo.Forms;
using MelriNo.Hmg4k.Device.Forms;

namespace MelriNo.Hmg4k.Device.Configurations.Forms
{
    public class AnalogSignalListPageClass
    {
        private DeviceDialogClass parent;
        private AnalogSignalListClass analogSignalList;

        /// <summary>
        /// Yields null when there is no parent, but the constructor reads through it directly, so a
        /// parent with a device is required.
        /// </summary>
        private Hmg4kDeviceClass Device
        {
            get
            {
                Hmg4kDeviceClass device = null;

                if (parent != null)
                {
                    device = parent.Device;
                }
                return device;
            }
        }

        public PageClass Page { get; private set; }

        public AnalogSignalListPageClass(DeviceDialogClass parent)
        {
            this.parent = parent;

            Page = new PageClass("AnalogSignalListPage", Texts.AnalogSignalList, 2);

            analogSignalList = Device.SensorConfiguration.AnalogSignalList;

            for (int i = 0; i < analogSignalList.Count; i++)
            {
                // Check box names carry the list position, e.g. "AnalogSignalListItem" plus 3 for
                // the fourth signal, so they match the list only until it changes.
                Page.InsertCheckBox("AnalogSignalListItem" + i.Format(), analogSignalList.GetSignal(i).ToString(), false);
                // Every check box shares one handler, which rescans all boxes to decide whether
                // Delete may be enabled.
                Page.AddCheckedChangedEvent(AnalogSignalCheckedChanged);
                // Signals the list marks as not deletable get a disabled box and so cannot be
                // selected for removal.
                Page.SetEnabled("AnalogSignalListItem" + i.Format(), analogSignalList.IsDeletable(i));
                Page.NextRow();
            }

            Page.BeginSubpanel("", 2, 2);

            Page.InsertButton("DeleteButton", Texts.Delete);
            Page.SetWidthGroup("Buttons");
            Page.AddClickEvent(DeleteButtonClick);
            // Delete starts disabled because no box is checked yet.
            Page.SetEnabled("DeleteButton", false);
            Page.InsertButton("AddButton", Texts.Add);
            Page.SetWidthGroup("Buttons");
            Page.AddClickEvent(AddButtonClick);

            Page.EndSubPanel();
        }

        public void ResetAddAnalogSignalRequest()
        {
            AddAnalogSignalRequest = false;
        }

        public bool AddAnalogSignalRequest { get; private set; }

        private void AddButtonClick(PageClass sender, PageEventArgs e)
        {
            AddAnalogSignalRequest = true;
        }

        public void ResetDeleteRequest()
        {
            DeleteRequest = false;
        }

        public bool DeleteRequest { get; private set; }

        private void DeleteButtonClick(PageClass sender, PageEventArgs e)
        {
            int count = analogSignalList.Count;
            // The signal objects are collected first and removed in one call, so positions do not
            // shift while the boxes are still being read by index.
            List<AnalogSignalClass> analogSignals = new List<AnalogSignalClass>();
            for (int i = 0; i < count; i++)
            {
                if (Page.GetChecked("AnalogSignalListItem" + i.Format()))
                {
                    analogSignals.Add(analogSignalList.GetSignal(i));
                }
            }
            analogSignalList.RemoveAnalogSignals(analogSignals);
            DeleteRequest = true;
        }

        /// <summary>
        /// Enables Delete as soon as one box is checked and disables it when none is, stopping at
        /// the first checked box.
        /// </summary>
        private void AnalogSignalCheckedChanged(PageClass sender, PageEventArgs e)
        {
            bool anythingToRemove = false;

            int count = analogSignalList.Count;
            for (int i = 0; i < count; i++)
            {
                if (sender.GetChecked("AnalogSignalListItem" + i.Format()))
                {
                    anythingToRemove = true;
                    break;
                }
            }
            sender.SetEnabled("DeleteButton", anythingToRemove);
        }
    }
}
