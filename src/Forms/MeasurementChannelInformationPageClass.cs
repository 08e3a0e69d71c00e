using MelriNo.Forms;
using MelriNo.Graphic;
using MelriNo.Graphic.Forms;

namespace MelriNo.Hmg4k.Device.Forms
{
	/// <summary>
	/// Page showing the measurement channel information in a scrollable table.
	/// </summary>
	public class MeasurementChannelInformationPageClass
	{
		/// <summary>
		/// Gets the graphic page.
		/// </summary>
		public PageClass Page { get; private set; }

		MeasurementChannelInformationTableClass tableView;

		/// <summary>
		/// The table drawer
		/// </summary>
		private FormsTableDrawerClass tableDrawer;

		private Hmg4kDeviceClass device;

		/// <summary>
		/// Default constructor. Initializes the page for the measurement channel information.
		/// </summary>
		public MeasurementChannelInformationPageClass(Hmg4kDeviceClass device)
		{
			this.device = device;
			Page = CreatePage();
		}

		/// <summary>
		/// Creates the main page.
		/// </summary>
		/// <returns>New <see cref="Page">page object.</see></returns>
		private PageClass CreatePage()
		{
			var page = new PageClass("MeasurementChannelInformationPage", "Messkanalinformationen");
            var controls = page.InsertTableControl("Table");
            page.Anchor();
            page.AnchorVertical();

            // The table view is built once from the channel list obtained at page creation.
            tableView = new MeasurementChannelInformationTableClass(device.GetMeasurementChannelInformations());
            tableDrawer = new FormsTableDrawerClass(controls.TablePictureBox, controls.VerticalScrollBar, controls.HorizontalScrollBar, tableView);
			return page;
		}

		/// <summary>
		/// Refreshes this page.
		/// </summary>
		public void Refresh()
		{
			// Redraws the table through the drawer.
			tableDrawer.Refresh();
		}
    }
}
