using MelriNo.Common;
using MelriNo.Forms;
using MelriNo.Graphic;
using MelriNo.Recording;
using MelriNo.Recording.Channels;
using MelriNo.Recording.Device.EventRecording;
using MelriNo.Recording.Forms;
using MelriNo.Recording.Presentation;
using MelriNo.Hmg4k.Device.OnlineRecording;

using System;
using System.Drawing;
using System.Windows.Forms;
using MelriNo.Hmg4k.Device.Forms;
using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Device.Configurations.Forms
{
    /// <summary>
    /// The online recording page class implements the presentation of an online recording as a graphic view
    /// </summary>
    public class OnlineRecordingPageClass
    {

        #region Declarations

        private FormsGraphicViewClass graphicView;

        private PictureBox graphicViewPictureBox;
        private PictureBox legendPictureBox;

        private PictureBox recordingInformationPictureBox;
        private OnlineRecordingClass onlineRecording;
        private GraphicToolClass graphicTool = new GraphicToolClass();
        private FormsOnlineRecordingInformationDrawer onlineRecordingInformationDrawer;
        private DeviceDialogClass parent;
        /// <summary>
        /// The context menu built last; it is released when the next one is built
        /// </summary>
        private ContextMenuStrip lastContextMenu;

        /// <summary>
        /// Returns null without a parent; the constructor and the zoom menu read
        /// RecordingConfiguration from it, so a parent dialog holding a device is required.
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

        /// <summary>
        /// The graphic view
        /// </summary>
        public FormsGraphicViewClass GraphicView
        {
            get { return graphicView; }
        }

        #endregion Declarations


        #region Constructor

        /// <summary>
        /// Construct th page class
        /// </summary>
        /// <param name="parent">the device dialog class instance, that holds the device</param>
        /// <param name="onlineRecording">the online recording to be presented</param>
        public OnlineRecordingPageClass(DeviceDialogClass parent, OnlineRecordingClass onlineRecording)
        {
            this.parent = parent;
            this.onlineRecording = onlineRecording;

            // Two columns: the chart beside the scrollable legend, then a subpanel across both
            // columns for the recording information.
            Page = new PageClass("OnlineRecordingPage", "", 2);
            graphicViewPictureBox = Page.InsertPictureBox("RecordingPictureBox", 500, 400, true);
            graphicViewPictureBox.MouseClick += new MouseEventHandler(GraphicViewPictureBoxMouseClick);



            Page.Anchor();
            Page.AnchorVertical();

            Panel panelScrollPanel = Page.InsertPanel("ScrollPanel", 150, 400);
            panelScrollPanel.AutoScroll = true;
            panelScrollPanel.BackColor = Color.White;

            // The legend box is added to the scroll panel by hand so that a legend taller than the
            // panel can be scrolled.
            legendPictureBox = new PictureBox();
            legendPictureBox.Parent = panelScrollPanel;
            // Starts at the panel's size; if it needs more room, the graphic view has to resize it
            // for scrolling to work.
            legendPictureBox.Size = panelScrollPanel.Size;
            legendPictureBox.MouseClick += new MouseEventHandler(LegendPictureBoxMouseClick);

            Page.AnchorVertical();
            Page.BeginSubpanel("", 2, 1);

            this.recordingInformationPictureBox = Page.InsertPictureBox("RecordingInformationPictureBox", 650, 60);

            Page.Stretch();
            Page.Anchor();
            Page.EndSubPanel();

            // Built after the layout is finished, so the view and the drawer get controls that are
            // already placed.
            this.graphicView = new FormsGraphicViewClass(this.graphicViewPictureBox, this.legendPictureBox, this.onlineRecording.ViewManager.SelectedView);
            this.onlineRecordingInformationDrawer = new FormsOnlineRecordingInformationDrawer(
                    this.recordingInformationPictureBox, this.onlineRecording, this.Device.RecordingConfiguration);

            // Set before the first tool change and refresh, so the chart is never drawn with line
            // points.
            this.graphicView.SuppressLinePoints = true;
            // Starts in Normal mode, so no zoom or shift tool is active until the user picks one.
            SetGraphicTool(GraphicToolEnum.Normal);
        }

        #endregion Constructor

        /// <summary>
        /// Set the graphic tool
        /// </summary>
        /// <param name="mode">The mode to set</param>
        private void SetGraphicTool(GraphicToolEnum mode)
        {
            this.graphicTool.Mode = mode;
            this.graphicView.SetGraphicTool(this.graphicTool.Mode);
        }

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
        void GraphicViewPictureBoxMouseClick(object sender, MouseEventArgs e)
        {
            if (graphicView == null)
            {
                return;
            }

            // Give the focus to the control, which triggered the click event. 
            (sender as PictureBox).Focus();

            if (e.Button == MouseButtons.Right)
            {
                PointStruct mousePoint = new PointStruct(e.X, e.Y);

                Point showPoint = new Point(e.X, e.Y);
                
                // Graph area, left axis and right axis are tested in that order, and only the
                // first match opens a menu; a click on none of them shows nothing.
                if (this.graphicView.IsMouseOverGraphs(mousePoint))
                {
                    this.ShowGraphicContextMenu(showPoint);
                    return;
                }

                if (this.graphicView.IsMouseOverLeftYAxis(mousePoint))
                {
                    this.ShowLeftYAxisContextMenu(showPoint);
                    return;
                }

                if (this.graphicView.IsMouseOverRightYAxis(mousePoint))
                {
                    this.ShowRightYAxisContextMenu(showPoint);
                }
            }
        }

        /// <summary>
        /// Handle mouse click events on the legend
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event args</param>
        void LegendPictureBoxMouseClick(object sender, MouseEventArgs e)
        {
            if (graphicView == null)
            {
                return;
            }

            if (e.Button == MouseButtons.Right)
            {
                PointStruct mousePoint = new PointStruct(e.X, e.Y);
                Point showPoint = new Point(e.X, e.Y);
                // Null when the click is not on a channel entry of the legend.
                int? channelIndex = graphicView.GetLegendChannelIndex(mousePoint);
                int pageIndex = 0;

                if (channelIndex != null)
                {
                    // Compute index of recording config
                    pageIndex = channelIndex.Value + 3;
                }
                this.ShowLegendContextMenu(showPoint, pageIndex);
            }


        }

        /// <summary>
        /// Show context menu with whose these properties
        /// </summary>
        /// <param name="p">The position to show</param>
        /// <param name="pageIndex">The index of the recording view page to show first</param>
        private void ShowLegendContextMenu(Point p, int pageIndex)
        {
            ContextMenuStrip contextm = CreateLegendContextMenu(pageIndex);
            contextm.Show(this.legendPictureBox.PointToScreen(p));
        }

        /// <summary>
        /// Create the context menu for the legend area
        /// </summary>
        /// <returns>the context menu</returns>
        private ContextMenuStrip CreateLegendContextMenu(int pageIndex)
        {
            ContextMenuStrip menu = this.CreateContextMenu();

            ToolStripMenuItem item = new ToolStripMenuItem(Texts.OrpSettings);
            item.Name = string.Format("SettingsItem");
            // The target index goes in Tag so the click handler can open the settings for that
            // channel.
            item.Tag = pageIndex;
            item.Click += new EventHandler(LegendChannelClick);
            menu.Items.Add(item);
            
            return menu;
        }

        /// <summary>
        /// Show Recording View Dialog
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Args object</param>
        private void LegendChannelClick(object sender, EventArgs e)
        {
            // The dialog result is not used; the chart is not refreshed here after the dialog
            // closes.
            RecordingViewDialog rvd = new RecordingViewDialog(this.onlineRecording.ViewManager.SelectedView, 0,
                (int)((ToolStripMenuItem)sender).Tag, Texts.OrpRvdCaption, false);
            rvd.ShowModal();

            
        }

        /// <summary>
        /// Show the graphic context menu
        /// </summary>
        /// <param name="mousePoint">position of mous</param>
        private void ShowGraphicContextMenu(Point mousePoint)
        {
            ContextMenuStrip contextMenuStrip = this.CreateGraphicContextMenu();
            contextMenuStrip.Show(this.graphicViewPictureBox.PointToScreen(mousePoint));
        }

        /// <summary>
        /// Create the context menu for the graphic area
        /// </summary>
        /// <returns>the context menu</returns>
        private ContextMenuStrip CreateGraphicContextMenu()
        {
            ContextMenuStrip menu = this.CreateContextMenu();


            ToolStripMenuItem item = new ToolStripMenuItem(Texts.OrpFullScale);
            item.Click += new EventHandler(FullScaleContextItemClick);
            menu.Items.Add(item);
            menu.Items.Add("-");

            // The zoom-range toggle is offered only when the recording configuration has a zoom
            // range above zero.
            if (this.Device.RecordingConfiguration.ZoomRange > 0)
            {
                item = new ToolStripMenuItem(Texts.ZoomRange);
                item.Name = "ZoomInCheckBoxItem";
                item.CheckOnClick = true;
                // The check mark is taken from the recording each time, because the menu is
                // rebuilt on every right-click.
                item.Checked = onlineRecording.ZoomActive;
                item.CheckedChanged += new EventHandler(ToolCheckBoxCheckedChanged);

                menu.Items.Add(item);
                menu.Items.Add("-");
            }

            item = new ToolStripMenuItem(Texts.OrpZoomY);
            item.Click += new EventHandler(ZoomYItemClick);
            item.CheckOnClick = true;
            // Each mode item is checked when that tool is active. Clicking the active tool's item
            // goes back to Normal, so the two items act as exclusive toggles.
            item.Checked = graphicTool.Mode == GraphicToolEnum.ZoomY;
            menu.Items.Add(item);
            item = new ToolStripMenuItem(Texts.OrpMoveY);
            item.Click += new EventHandler(ShiftYtemClick);
            item.CheckOnClick = true;
            item.Checked = graphicTool.Mode == GraphicToolEnum.ShiftY;
            menu.Items.Add(item);

            return menu;
        }

        /// <summary>
        /// Set the graphic tool to full scale and show all graphs at full scale
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event args</param>
        private void FullScaleContextItemClick(object sender, EventArgs e)
        {
            this.SetGraphicTool(GraphicToolEnum.Normal);
            // Zoom is switched off before FullScale, so the full scale is not limited to the zoom
            // range.
            if (this.onlineRecording.ZoomActive)
            {
                this.onlineRecording.ZoomActive = false;
            }
            onlineRecording.ViewManager.SelectedView.FullScale();
        }

        /// <summary>
        /// Set the graphic tool to zoom y
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event args</param>
        private void ZoomYItemClick(object sender, EventArgs e)
        {
            if (this.graphicTool.Mode == GraphicToolEnum.ZoomY)
            {
                this.SetGraphicTool(GraphicToolEnum.Normal);
            }
            else
            {
                this.SetGraphicTool(GraphicToolEnum.ZoomY);
            }
        }

        /// <summary>
        /// Set the graphic tool to shift y
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event args</param>
        private void ShiftYtemClick(object sender, EventArgs e)
        {
            if (this.graphicTool.Mode == GraphicToolEnum.ShiftY)
            {
                this.SetGraphicTool(GraphicToolEnum.Normal);
            }
            else
            {
                this.SetGraphicTool(GraphicToolEnum.ShiftY);
            }
        }

        /// <summary>
        /// Handle the checkbox checked changed event from a toolbar item
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event args</param>
        private void ToolCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            ToolStripMenuItem toolStripMenuItem = sender as ToolStripMenuItem;

            // Only the zoom item is handled by name here; any other sender just causes a redraw.
            if (toolStripMenuItem.Name == "ZoomInCheckBoxItem")
            {
                this.onlineRecording.ZoomActive = toolStripMenuItem.Checked;
            }

            // Redraw is necessary
            this.graphicView.Refresh();
        }

        /// <summary>
        /// Create the context menu for the right Y Axis
        /// </summary>
        /// <returns>the context menu</returns>
        private ContextMenuStrip CreateRightYAxisContextMenu()
        {
            ContextMenuStrip menu = this.CreateContextMenu();

            // One item per channel of the selected view. The item name carries the channel index,
            // and YAxisItemCheckedChanged reads it back, so the two name formats must match.
            for (int i = 0; i < onlineRecording.ViewManager.SelectedView.Common.MetaData.ChannelCount; i++)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(
                    onlineRecording.ViewManager.SelectedView.GetChannel(i).MetaData.Caption);

                item.Name = string.Format("RightItemChannel{0}", i);
                item.CheckOnClick = true;
                // A channel counts as showing its scale only if it is also visible, so hidden
                // channels appear unchecked.
                item.Checked = onlineRecording.ViewManager.SelectedView.GetChannel(i).ShowRightScale &&
                    onlineRecording.ViewManager.SelectedView.GetChannel(i).IsVisible;
                item.CheckedChanged += new EventHandler(YAxisItemCheckedChanged);
                menu.Items.Add(item);
            }

            return menu;
        }

        /// <summary>
        /// Show the context menu of the right Y Axis
        /// </summary>
        /// <param name="p">the position</param>
        private void ShowRightYAxisContextMenu(Point p)
        {
            ContextMenuStrip contextm = this.CreateRightYAxisContextMenu();
            contextm.Show(this.graphicViewPictureBox.PointToScreen(p));
        }

        /// <summary>
        /// Create the context menu for the left Y Axis
        /// </summary>
        /// <returns></returns>
        private ContextMenuStrip CreateLeftYAxisContextMenu()
        {
            ContextMenuStrip menu = this.CreateContextMenu();

            for (int i = 0; i < onlineRecording.ViewManager.SelectedView.Common.MetaData.ChannelCount; i++)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(
                    onlineRecording.ViewManager.SelectedView.GetChannel(i).MetaData.Caption);

                item.Name = string.Format("LeftItemChannel{0}", i);
                item.CheckOnClick = true;
                item.Checked = onlineRecording.ViewManager.SelectedView.GetChannel(i).ShowLeftScale &&
                    onlineRecording.ViewManager.SelectedView.GetChannel(i).IsVisible;
                item.CheckedChanged += new EventHandler(YAxisItemCheckedChanged);
                menu.Items.Add(item);
            }

            return menu;
        }

        /// <summary>
        /// Show the context menu of the left Y Axis
        /// </summary>
        /// <param name="p">the position</param>
        private void ShowLeftYAxisContextMenu(Point p)
        {
            ContextMenuStrip contextm =  this.CreateLeftYAxisContextMenu();
            contextm.Show(this.graphicViewPictureBox.PointToScreen(p));
        }

        /// <summary>
        /// Create a context menu
        /// </summary>
        /// <returns></returns>
        private ContextMenuStrip CreateContextMenu()
        {
            // A new menu comes with a new right-click, so the last one is closed by now.
            if (this.lastContextMenu != null)
            {
                this.lastContextMenu.Dispose();
            }
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.BackColor = SystemColors.Control;
            this.lastContextMenu = menu;
            return menu;
        }

        /// <summary>
        /// Event handler for yAxisItem checked changed events
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The event data</param>
        private void YAxisItemCheckedChanged(object sender, EventArgs e)
        {
            // Finds the channel by comparing the item name with each index's left and right name
            // formats; an item that matches neither changes nothing.
            for (int i = 0; i < onlineRecording.ViewManager.SelectedView.Common.MetaData.ChannelCount; i++)
            {
                ToolStripMenuItem item = sender as ToolStripMenuItem;
                if (item.Name == string.Format("LeftItemChannel{0}", i))
                {
                    onlineRecording.ViewManager.SelectedView.GetChannel(i).ShowLeftScale = item.Checked;
                }
                else if (item.Name == string.Format("RightItemChannel{0}", i))
                {
                    onlineRecording.ViewManager.SelectedView.GetChannel(i).ShowRightScale = item.Checked;
                }
            }
            // The picture box is only invalidated to repaint the axes; the view is not rebuilt
            // with SetInvalid as in Refresh.
            this.graphicViewPictureBox.Invalidate();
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
        /// Refreshed the online graphic and the online information
        /// </summary>
        public void Refresh()
        {
            // Invalidate and redraw happen under the recording's lock so drawing does not run
            // while the recording data is being changed.
            lock (onlineRecording.MyRecordingLocker)
            {
                this.graphicView.SetInvalid();
                this.graphicView.Refresh();
            }

            // Called outside the lock, unlike the table page, which refreshes the information
            // strip inside its lock.
            this.onlineRecordingInformationDrawer.Refresh();
        }


        #endregion Public Methods
    }
}
