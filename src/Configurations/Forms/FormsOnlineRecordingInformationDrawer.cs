/*
 * Draws a summary panel of an online recording into a picture box: start time and record count on
 * the left, duration and state on the right, and a third row with the trigger state when there is
 * trigger text. Column widths and row height are measured once, stored in fields and reused by
 * later paints until a resize clears the initialized flag. Refresh only invalidates the picture
 * box, so the new values come from the next Paint event.
 */
using System;
using System.Windows.Forms;
using MelriNo.Forms;
using MelriNo.Graphic;
using MelriNo.Graphic.Forms;
using MelriNo.Hmg4k.Device.OnlineRecording;
using MelriNo.Recording;
using MelriNo.Recording.Forms;

namespace MelriNo.Hmg4k.Device.Configurations.Forms
{
    public class FormsOnlineRecordingInformationDrawer
    {
        private PictureBox pictureBox;
        private OnlineRecordingClass onlineRecording;
        private RecordingConfigurationClass recordingConfiguration;
        private float height;
        /// <summary>
        /// Four column widths: left captions, left values, right captions and right values, each
        /// including padding on both sides.
        /// </summary>
        private float[] widths = new float[4];

        public FormsOnlineRecordingInformationDrawer(PictureBox pictureBox, OnlineRecordingClass onlineRecording, RecordingConfigurationClass recordingConfiguration)
        {
            this.pictureBox = pictureBox;
            this.onlineRecording = onlineRecording;
            this.recordingConfiguration = recordingConfiguration;

            pictureBox.BackColor = System.Drawing.Color.White;
            // Resize clears the initialized flag and invalidates, so the layout widths and row
            // height are measured again at the new size.
            pictureBox.Resize += ChangeHandler;
            pictureBox.Paint += PaintHandler;
        }

        public void Refresh()
        {
            pictureBox.Invalidate(true);
        }

        private void ChangeHandler(object sender, EventArgs e)
        {
            RecordingInfortionDrawerInitialized = false;
            pictureBox.Invalidate(true);
        }

        private void PaintHandler(object sender, PaintEventArgs e)
        {
            // A new canvas wraps each paint's Graphics object, font and current size.
            CanvasClass canvas = new FormsCanvasClass(e.Graphics, pictureBox.Font, pictureBox.Size);
            Paint(canvas);
        }

        public bool RecordingInfortionDrawerInitialized
        {
            get; set;
        }

        private void Paint(CanvasClass canvas)
        {
            // The trigger text depends on whether the recording is one-shot and whether any
            // triggers are set; an empty result drops the third row.
            string triggerStateText = onlineRecording.GetTriggerStateText(recordingConfiguration.RecordingMode == RecordingModeEnum.OneShot, recordingConfiguration.EventSet.Trigger.HasTriggers());

            float space = 3;
        
            // Widths and row height are measured at the first paint and again after a resize,
            // from the canvas size.
            if (!RecordingInfortionDrawerInitialized)
            {
                canvas.SetBoldFont();
                widths[0] = canvas.GetTextWidth(Texts.RsStartTime);
                widths[0] = Math.Max(widths[0], canvas.GetTextWidth(Texts.RsRecordCountCaption));
                // The row height is set when the widths are measured, so three rows share the
                // height if trigger text exists then, and two otherwise. For example, a canvas 90
                // high gives rows 30 high, and each text rectangle is 24 high after padding.
                if (triggerStateText != "")
                {
                    widths[0] = Math.Max(widths[0], canvas.GetTextWidth(Texts.RsTriggerState));
                    height = canvas.Height / 3;
                }
                else
                {
                    height = canvas.Height / 2;
                }
                widths[0] += 2 * space;
                // The value columns take a quarter of the canvas width plus padding. On a canvas
                // 400 wide, that is 106 for each.
                widths[1] = canvas.Width / 4 + 2 * space;
                widths[2] = canvas.GetTextWidth(Texts.RsDuration);
                widths[2] = Math.Max(widths[2], canvas.GetTextWidth(Texts.RsState));
                widths[2] += 2 * space;
                widths[3] = widths[1];

                RecordingInfortionDrawerInitialized = true;
            }

            float left = space;
            float top = space;

            canvas.SetBoldFont();
            // Each text rectangle is its column width and row height minus the padding on both
            // sides, placed at the padded left and top.
            canvas.DrawText(new RectangleStruct(left, top, widths[0] - 2 * space, height - 2 * space), Texts.RsStartTime);
            left += widths[0];
            canvas.SetRegularFont();
            canvas.DrawText(new RectangleStruct(left, top, widths[1] - 2 * space, height - 2 * space), onlineRecording.MetaData.Common.StartTime.Format());

            left = space;
            top += height;

            canvas.SetBoldFont();
            canvas.DrawText(new RectangleStruct(left, top, widths[0] - 2 * space, height - 2 * space), Texts.RsRecordCountCaption);
            left += widths[0];
            
            int recordCount = onlineRecording.MetaData.Common.RecordCount;
            string recordCountString = string.Format(Texts.RsRecordCount, recordCount);
            // A count of exactly 1 uses its own text instead of the formatted count.
            if(recordCount == 1)
            {
                recordCountString = Texts.RsRecordCount1;
            }

            canvas.SetRegularFont();
            canvas.DrawText(new RectangleStruct(left, top, widths[1] - 2 * space, height - 2 * space), recordCountString);

            left += widths[1];
            // The right-hand columns start again at the top row.
            top = space;
            
            canvas.SetBoldFont();
            canvas.DrawText(new RectangleStruct(left, top, widths[2] - 2 * space, height - 2 * space), Texts.RsDuration);
            left += widths[2];
            canvas.SetRegularFont();
            // The duration is formatted with the time span format and decimals of the currently
            // selected view.
            canvas.DrawText(new RectangleStruct(left, top, widths[3] - 2 * space, height - 2 * space), FormatExtensions.FormatTimeSpan(onlineRecording.Duration, onlineRecording.ViewManager.SelectedView.Time.DefaultTimeSpanFormat, onlineRecording.ViewManager.SelectedView.Time.DefaultTimeSpanDecimals));

            // The left position is rebuilt from the widths of the first two columns, since it was
            // advanced past the duration value.
            left = space + widths[0] + widths[1];
            top += height;

            canvas.SetBoldFont();
            canvas.DrawText(new RectangleStruct(left, top, widths[2] - 2 * space, height - 2 * space), Texts.RsState);
            left += widths[2];
            canvas.SetRegularFont();
            canvas.DrawText(new RectangleStruct(left, top, widths[3] - 2 * space, height - 2 * space), onlineRecording.GetStateText());

            if (triggerStateText != "")
            {
                left = space;
                // The trigger row always sits third, two row heights below the top padding.
                top = space + 2 * height;

                canvas.SetBoldFont();
                canvas.DrawText(new RectangleStruct(left, top, widths[0] - 2 * space, height - 2 * space), Texts.RsTriggerState);
                left += widths[0];
                canvas.SetRegularFont();
                canvas.DrawText(new RectangleStruct(left, top, widths[1] - 2 * space, height - 2 * space), triggerStateText);
            }
        }
    }
}
