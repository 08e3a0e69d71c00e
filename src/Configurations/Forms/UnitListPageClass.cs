using System;
using System.Collections.Generic;

using MelriNo;
using MelriNo.Collections;
using MelriNo.Forms;
using MelriNo.Hmg4k.Device;
using MelriNo.Hmg4k.Device.Forms;
using MelriNo.ForwardCommunication.Symbols;


namespace MelriNo.Hmg4k.Device.Configurations.Forms
{
    /// <summary>
    ///		Displays dialogs for manipulating unit lists.
    /// </summary>
    public class UnitListPageClass
    {
        #region Properties
        /// <summary>
        ///		The parent device dialog.
        /// </summary>
        private MelriNo.Hmg4k.Device.Forms.DeviceDialogClass parent;
        
        /// <summary>
        ///		Gets the list displyed by this page.
        /// </summary>
        private UnitListClass unitList;

        /// <summary>
        ///		Gets the connected device.
        /// </summary>
        private Hmg4kDeviceClass Device
        {
            get
            {
                Hmg4kDeviceClass result = null;

                if (this.parent != null)
                {
                    result = this.parent.Device;
                }

                return result;
            }
        }

        /// <summary>
        ///		Gets the page.
        /// </summary>
        public PageClass Page
        { get; private set; }
        #endregion Properties


        #region Construction and Destruction
        /// <summary>
        ///		Class constructor.
        /// </summary>
        /// <param name="parent">
        ///		The parent device dialog.
        /// </param>
        public UnitListPageClass
        (
            DeviceDialogClass	parent
        )
        {
            this.parent = parent;

            // The third argument is passed through to PageClass as given.
            this.Page = new PageClass("UnitListPage", Texts.UnitList, 2);
            
            // The parent must be non-null with a connected device, because a null Device here
            // throws a NullReferenceException.
            this.unitList = this.Device.SensorConfiguration.UnitList;
            
            // Insert Items
            for (int i = 0; i < this.unitList.Count; i ++)
            {
                // Checkbox names are "UnitListItem" plus the list index. UnitCheckedChanged and
                // DeleteButtonClick rebuild names the same way, so all three must keep this
                // scheme.
                this.Page.InsertCheckBox("UnitListItem" + i.Format(), this.unitList.GetUnit(i).ToString(), false);
                // Every unit checkbox shares one handler, which rescans all boxes rather than
                // tracking which one changed.
                this.Page.AddCheckedChangedEvent(this.UnitCheckedChanged);
                // Units that may not be deleted are still listed but disabled, so they cannot be
                // ticked.
                this.Page.SetEnabled("UnitListItem" + i.Format(), this.unitList.IsDeletable(i));

                this.Page.NextRow();
            }

            this.Page.BeginSubpanel("", 2, 2);

            // Insert delete button
            this.Page.InsertButton("DeleteButton", Texts.Delete);
            this.Page.SetWidthGroup("Buttons");
            this.Page.AddClickEvent(this.DeleteButtonClick);
            // Starts disabled because every checkbox starts unticked. UnitCheckedChanged enables
            // it once any box is ticked.
            this.Page.SetEnabled("DeleteButton", false);

            // Insert add button
            this.Page.InsertButton("AddButton", Texts.Add);
            this.Page.SetWidthGroup("Buttons");
            this.Page.AddClickEvent(this.AddButtonClick);

            this.Page.EndSubPanel();
        }
        #endregion Construction and Destruction


        #region Private Methods
        /// <summary>
        ///		Check changed event handler.
        /// </summary>
        /// <param name="sender">
        ///		The emmitting page.
        /// </param>
        /// <param name="e">
        ///		Event attributes
        /// </param>
        private void UnitCheckedChanged
        (
            PageClass		sender,
            PageEventArgs	e
        )
	    {
            bool checkedExists = false;

            // Stops at the first ticked box. An empty list, or no ticked box, leaves Delete
            // disabled.
            for (int count = this.unitList.Count, i = 0; i < count; i ++)
            {
                if (sender.GetChecked("UnitListItem" + i.Format()) == true)
                {
                    checkedExists = true;

                    break;
                }
            }

            sender.SetEnabled("DeleteButton", checkedExists);
	    }
        #endregion Private Methods


        #region Properties

        /// <summary>
        ///		Resets whether a row to be added has been requested.
        /// </summary>
        public void ResetAddUnitRequest()
        {
            // The owner clears this flag after acting on it. Nothing in this class clears it.
            this.AddUnitRequest = false;
        }

        /// <summary>
        ///		Gets whether a row shall be added.
        /// </summary>
        public bool AddUnitRequest
        { private set; get; }
        #endregion Properties


        #region Gui Events
        /// <summary>
        ///		Shall add button clicked event handler.
        /// </summary>
        private void AddButtonClick
        (
            PageClass			sender, 
            PageEventArgs		e
        )
        {
            // Only records the request. Whoever polls AddUnitRequest performs the actual add.
            this.AddUnitRequest = true;
        }
        #endregion Gui Events


        #region Properties

        /// <summary>
        ///		Resets whether data shall be deleted.
        /// </summary>
        public void ResetDeleteRequest()
        {
            this.DeleteRequest = false;
        }

        /// <summary>
        ///		Gets whether data shall be deleted.
        /// </summary>
        public bool DeleteRequest
        { private set; get; }
        #endregion Properties


        #region Event Handling
        /// <summary>
        ///		Delete button clicked event handler.
        /// </summary>
        private void DeleteButtonClick
        (
            PageClass			sender, 
            PageEventArgs		e
        )
        {
            // Units are collected first and removed in one call, so removing entries cannot shift
            // the indices the checkbox names are built from during the loop.
            int count = this.unitList.Count;

            List<UnitClass> unitsToDelete = new List<UnitClass>();

            for (int i = 0; i < count; i ++)
            {
                if (this.Page.GetChecked("UnitListItem" + i.Format()) == true)
                {
                    unitsToDelete.Add(this.unitList.GetUnit(i));
                }
            }

            this.unitList.RemoveUnits(unitsToDelete);

            // The checkboxes are not rebuilt here. The flag tells the owner that the list changed.
            this.DeleteRequest = true;
        }

        /// <summary>
        ///		Deletable item checked event handler.
        /// </summary>
        private void clb_ItemCheck
        (
            object					sender, 
            System.Windows.Forms.ItemCheckEventArgs		e
        )
        {
            // Forces a tick on a non-deletable unit back to unchecked before it is applied.
            if (this.unitList.IsDeletable(e.Index) == false)
            {
                e.NewValue = System.Windows.Forms.CheckState.Unchecked;
            }
        }
        #endregion Event Handling
    }
}
