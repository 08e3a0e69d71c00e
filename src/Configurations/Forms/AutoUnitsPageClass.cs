/*
 * Builds a page with three combo boxes for choosing the pressure, temperature and flow units used
 * for automatic units, and moves the selections between the page and the device's auto-unit
 * configuration. Refresh loads the stored indices into the boxes and UpdateData writes the boxes
 * back. The three RangeIndex slots map to pressure, temperature and flow in that order, so both
 * methods must keep that order.
 */
using System.Collections.Generic;
using MelriNo.Forms;
using MelriNo.Hmg4k.Device.Forms;

namespace MelriNo.Hmg4k.Device.Configurations.Forms
{
    public class AutoUnitsPageClass
    {
        private DeviceDialogClass parent;

        public PageClass Page { get; private set; }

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

        public AutoUnitsPageClass(DeviceDialogClass parent)
        {
            this.parent = parent;

            Page = new PageClass("AutoUnitsPage", Texts.AutoUnitCaption, 2);

            Page.InsertCaptionLabel("PressureCaption", Texts.PressureUnit);
            Page.SetWidthGroup("Caption");
            // The box starts with index -1, which sets no selection until Refresh loads the stored
            // value.
            Page.InsertComboListBox("PressureComboListBox", -1, 35, GetPressureComboListBoxItems());
            Page.Anchor();

            Page.InsertCaptionLabel("TemperatureCaption", Texts.TemperatureUnit);
            Page.SetWidthGroup("Caption");
            Page.InsertComboListBox("TemperatureComboListBox", -1, 35, GetTemperatureComboListBoxItems());
            Page.Anchor();

            Page.InsertCaptionLabel("FlowCaption", Texts.FlowUnit);
            Page.SetWidthGroup("Caption");
            Page.InsertComboListBox("FlowComboListBox", -1, 35, GetFlowComboListBoxItems());
            Page.Anchor();
        }
    
        /// <summary>
        /// The first entry is the option to acquire the unit from the sensor, so stored index 0
        /// means that option and the fixed units follow. For example, selecting "USG/min" stores 2.
        /// </summary>
        private IList<string> GetFlowComboListBoxItems()
        {
            List<string> items = new List<string>();

            items.Add(Texts.AquireFromSensor);
            items.Add("l/min");
            items.Add("USG/min");

            return items;
        }

        private IList<string> GetTemperatureComboListBoxItems()
        {
            List<string> items = new List<string>();

            items.Add(Texts.AquireFromSensor);
            items.Add("°C");
            items.Add("°F");
            items.Add("Kelvin");

            return items;
        }

        private IList<string> GetPressureComboListBoxItems()
        {
            List<string> items = new List<string>();

            items.Add(Texts.AquireFromSensor);
            items.Add("bar");
            items.Add("psi");
            items.Add("MPa");

            return items;
        }

        /// <summary>
        /// Requires a parent with a device, since Device is null without one.
        /// </summary>
        public void Refresh()
        {
            AutoUnitsConfigurationClass autoUnits = Device.SensorConfiguration.AutoUnits;

            // Stored indices are passed to the boxes unchanged, so they must lie within each item
            // list: 0 to 3 for pressure and temperature, 0 to 2 for flow.
            Page.SetSelectedIndex("PressureComboListBox", autoUnits.RangeIndex[0]);
            Page.SetSelectedIndex("TemperatureComboListBox", autoUnits.RangeIndex[1]);
            Page.SetSelectedIndex("FlowComboListBox", autoUnits.RangeIndex[2]);
        }

        public void UpdateData()
        {
            AutoUnitsConfigurationClass autoUnits = Device.SensorConfiguration.AutoUnits;

            // The selected positions are stored directly, so the order of items in the Get methods
            // fixes the meaning of every stored value.
            autoUnits.RangeIndex[0] = Page.GetSelectedIndex("PressureComboListBox");
            autoUnits.RangeIndex[1] = Page.GetSelectedIndex("TemperatureComboListBox");
            autoUnits.RangeIndex[2] = Page.GetSelectedIndex("FlowComboListBox");
        }
    }
}
