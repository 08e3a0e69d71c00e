using MelriNo.Common;
using MelriNo.Forms;
using MelriNo.Graphic;
using MelriNo.Hmg4k.Device;
using MelriNo.Hmg4k.Device.Forms;
using MelriNo.Hmg4k.Device.OnlineRecording;
using MelriNo.Recording;
using MelriNo.Recording.Channels;
using MelriNo.Recording.Device.EventRecording;
using MelriNo.Recording.Forms;
using MelriNo.Recording.Presentation;

using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelriNo.Hmg4k.Device.Configurations.Forms
{
    /// <summary>
    /// The online recording table page class implements the presentation of an online recording as a table
    /// </summary>
    public class OnlineRecordingTablePageClass
    {
        #region Declarations

        private MelriNo.Forms.TableControl tableControl;
        /// <summary>
        /// Returns null when no parent dialog was given; the constructor reads
        /// RecordingConfiguration from it, so a parent is required.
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
        
        private OnlineRecordingClass onlineRecording;
        private FormsTableViewClass tableView;
        private PictureBox recordingInformationPictureBox;
        private FormsOnlineRecordingInformationDrawer onlineRecordingInformationDrawer;

        private DeviceDialogClass parent;
        /// <summary>
        /// The context menu built last; it is released when the next one is built
        /// </summary>
        private ContextMenuStrip lastContextMenu;

        /// <summary>
        /// The table view
        /// </summary>
        public FormsTableViewClass TableView
        {
            get { return tableView; }
        }

        #endregion Declarations


        #region Constructor

        /// <summary>
        /// Construct th page class
        /// </summary>
        /// <param name="parent">the device dialog class instance, that holds the device</param>
        /// <param name="onlineRecording">the online recording to be presented</param>
        public OnlineRecordingTablePageClass(
            DeviceDialogClass parent, OnlineRecordingClass onlineRecording)
        {
            this.parent = parent;
            this.onlineRecording = onlineRecording;

            // Single-column page; the table control takes the anchored, vertically growing area
            // and the information strip sits below it.
            Page = new PageClass("OnlineRecordingTablePage", "", 1);
            tableControl = Page.InsertTableControl("TableControl");
            tableControl.TablePictureBox.MouseClick += new MouseEventHandler(TablePictureBoxMouseClick);

            Page.Anchor();
            Page.AnchorVertical();

            Page.BeginSubpanel("", 1, 1);

            this.recordingInformationPictureBox = Page.InsertPictureBox("RecordingInformationPictureBox", 650, 60);

            Page.Stretch();
            Page.Anchor();
            Page.EndSubPanel();


            // The parent must already hold a device, since its recording configuration is read
            // here.
            this.onlineRecordingInformationDrawer = new FormsOnlineRecordingInformationDrawer(
                    this.recordingInformationPictureBox, this.onlineRecording, this.Device.RecordingConfiguration);


            // The table view shows whichever view was selected at construction; it does not follow
            // a later change of the selected view.
            tableView = new FormsTableViewClass(
                tableControl.TablePictureBox, 
                tableControl.VerticalScrollBar, 
                tableControl.HorizontalScrollBar, 
                this.onlineRecording.ViewManager.SelectedView,
                true);
        }

        #endregion Constructor


        #region Properties

        /// <summary>
        /// Tells if the user interface elements are initializede
        /// </summary>
        public bool RecordingInfortionDrawerInitialized
        {
            set
            {
                this.onlineRecordingInformationDrawer.RecordingInfortionDrawerInitialized = value;
            }
        }

        #endregion Properties


        #region Event Handling

        /// <summary>
        /// Handle mouse click events
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">event args</param>
        void TablePictureBoxMouseClick(object sender, MouseEventArgs e)
        {
            // No menu is shown while no view is selected, because the settings dialog works on the
            // view.
            if (onlineRecording.ViewManager.SelectedView == null) return;

            if (e.Button == MouseButtons.Right)
            {
                ShowContextMenu(new Point(e.X, e.Y));
            }
        }

        /// <summary>
        /// Show the context menu
        /// </summary>
        /// <param name="mousePoint">position of mous</param>
        private void ShowContextMenu(Point mousePoint)
        {
            ContextMenuStrip contextMenuStrip = CreateTableContextMenu();
            // The click point is relative to the picture box, so it is turned into screen
            // coordinates for the menu.
            contextMenuStrip.Show(tableControl.TablePictureBox.PointToScreen(mousePoint));
        }

        /// <summary>
        /// Create the context menu for the table area
        /// </summary>
        /// <returns>the context menu</returns>
        private ContextMenuStrip CreateTableContextMenu()
        {
            ContextMenuStrip menu = CreateContextMenu();

            ToolStripMenuItem item = new ToolStripMenuItem(Texts.OrtpSettings);
            item.Name = "ShowTableViewSettingsItem";
            item.CheckOnClick = false;
            item.Click += new EventHandler(ShowTableViewSettingsItemClick);
            menu.Items.Add(item);

            return menu;
        }

        /// <summary>
        /// Show the TableViewSettings
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event args</param>
        private void ShowTableViewSettingsItemClick(object sender, EventArgs e)
        {
            TableViewSettingsDialog tableViewSettingsDialog = new TableViewSettingsDialog(this.tableView);
            // Redraw only when the user confirmed the settings; a cancel leaves the table as it
            // was.
            if (tableViewSettingsDialog.ShowModal() == MessageResultEnum.Yes)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Creates a context menu
        /// </summary>
        /// <returns>The created context menu</returns>
        private ContextMenuStrip CreateContextMenu()
        {
            // A new menu comes with a new right-click, so the last one is closed by now.
            if (this.lastContextMenu != null)
            {
                this.lastContextMenu.Dispose();
            }
            ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
            contextMenuStrip.BackColor = SystemColors.Control;
            this.lastContextMenu = contextMenuStrip;

            return contextMenuStrip;
        }

        #endregion Event Handling


        #region Page

        /// <summary>
        /// Get the page class
        /// </summary>
        public PageClass Page
        {
            get;
            private set;
        }

        #endregion Page


        #region Public Methods

        /// <summary>
        /// Refreshed the online table and the online information
        /// </summary>
        public void Refresh()
        {
            // Locks the recording object, which is its MyRecordingLocker, so the table and the
            // information strip are not drawn while a job adds data.
            lock (onlineRecording)
            {
                tableView.RefreshOnline();
                onlineRecordingInformationDrawer.Refresh();
            }
        }


        #endregion Public Methods
    }
}
