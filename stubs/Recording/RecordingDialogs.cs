// Replacement for the maker's library MelriNo.Recording.Forms: the settings dialogs of recording views.
using System;
using System.Collections.Generic;
using System.Drawing;

using MelriNo.Forms;
using MelriNo.Recording.Channels;
using MelriNo.Recording.Presentation;

namespace MelriNo.Recording.Forms
{
    /// <summary>
    /// Settings of a recording view: page 0 general data, 1 time, 2 remarks, then one page per channel
    /// (visibility, scales and scale range).
    /// </summary>
    public class RecordingViewDialog
    {
        private const int FirstChannelPage = 3;

        private readonly DialogClass dialog = new DialogClass();
        private readonly RecordingViewClass view;
        private readonly List<PageClass> channelPages = new List<PageClass>();
        private readonly PageClass timePage;

        /// <param name="viewIndex">Index of the view among the recording's views; this library keeps one.</param>
        /// <param name="pageIndex">The page shown first.</param>
        /// <param name="readOnly">True shows the settings without taking changes.</param>
        public RecordingViewDialog(RecordingViewClass view, int viewIndex, int pageIndex, string caption, bool readOnly)
        {
            this.view = view;
            this.dialog.Header.Caption = caption;
            this.dialog.Form.Text = caption;
            CommonMetaDataClass common = view.Common.MetaData;

            PageClass general = new PageClass("GeneralPage", "General", 2);
            general.InsertCaptionLabel("", "Start");
            general.InsertReadOnlyTextBox("", common.StartTime.Format(), 25);
            general.InsertCaptionLabel("", "Records");
            general.InsertReadOnlyTextBox("", common.RecordCount.Format(), 25);
            general.InsertCaptionLabel("", "Channels");
            general.InsertReadOnlyTextBox("", common.ChannelCount.Format(), 25);
            this.dialog.PageBox.Add(general);

            this.timePage = new PageClass("TimePage", "Time", 2);
            this.timePage.InsertCaptionLabel("", "Decimals of the seconds");
            this.timePage.InsertTextBox("DecimalsTextBox", view.Time.DefaultTimeSpanDecimals.Format(), 10);
            this.dialog.PageBox.Add(this.timePage);

            PageClass remarks = new PageClass("RemarksPage", "Remarks", 1);
            List<string> remarkTexts = new List<string>();
            foreach (RemarkClass remark in view.Recording.Remarks)
            {
                remarkTexts.Add("Record " + remark.RecordNumber.Format() + " (" + (remark.RecordIndex + 1).Format() + ")");
            }
            remarks.InsertListBox<string>("RemarksListBox", 40, 10, remarkTexts, false);
            this.dialog.PageBox.Add(remarks);

            for (int i = 0; i < common.ChannelCount; i++)
            {
                ViewChannelClass channel = view.GetChannel(i);
                PageClass page = new PageClass("Channel" + i.Format() + "Page", channel.MetaData.Caption, 2);
                page.InsertCheckBox("VisibleCheckBox", "Visible", channel.IsVisible);
                page.InsertCheckBox("LeftScaleCheckBox", "Left scale", channel.ShowLeftScale);
                page.InsertCheckBox("RightScaleCheckBox", "Right scale", channel.ShowRightScale);
                page.InsertCaptionLabel("", "");
                page.InsertCaptionLabel("", "Scale from (" + channel.MetaData.Unit + ")");
                page.InsertTextBox("LowerTextBox", channel.ScaleLower.Format(), 15);
                page.InsertCaptionLabel("", "Scale to (" + channel.MetaData.Unit + ")");
                page.InsertTextBox("UpperTextBox", channel.ScaleUpper.Format(), 15);
                this.channelPages.Add(page);
                this.dialog.PageBox.Add(page);
            }
            int shown = Math.Max(0, Math.Min(pageIndex, common.ChannelCount + FirstChannelPage - 1));
            this.dialog.PageBox.Select(this.dialog.PageBox[shown].Name);
            this.dialog.Footer.InsertMessageButtons(readOnly ? MessageButtonsEnum.Ok : MessageButtonsEnum.OkCancel);
            if (!readOnly)
            {
                this.dialog.Footer.ButtonClick += this.FooterButtonClick;
            }
        }

        public MessageResultEnum ShowModal()
        {
            return this.dialog.ShowModal();
        }

        /// <summary>Ok takes valid input into the view; invalid input keeps the dialog open with its marks.</summary>
        private void FooterButtonClick(FooterClass sender, FooterEventArgs e)
        {
            if (e.Button != FooterButtonEnum.Ok)
            {
                return;
            }
            bool valid = this.Check(this.timePage, "DecimalsTextBox", Validator.ValidateIntegerInput(this.timePage.GetText("DecimalsTextBox"), 0, 7));
            foreach (PageClass page in this.channelPages)
            {
                valid &= this.Check(page, "LowerTextBox", Validator.ValidateFloatInput(page.GetText("LowerTextBox"), -1e12, 1e12));
                valid &= this.Check(page, "UpperTextBox", Validator.ValidateFloatInput(page.GetText("UpperTextBox"), -1e12, 1e12));
            }
            if (!valid)
            {
                this.dialog.PageBox.ShowErrorMessages();
                e.CloseDialog = false;
                return;
            }
            this.view.Time.DefaultTimeSpanDecimals = this.timePage.GetText("DecimalsTextBox").ParseInt32();
            for (int i = 0; i < this.channelPages.Count; i++)
            {
                PageClass page = this.channelPages[i];
                ViewChannelClass channel = this.view.GetChannel(i);
                channel.IsVisible = page.GetChecked("VisibleCheckBox");
                channel.ShowLeftScale = page.GetChecked("LeftScaleCheckBox");
                channel.ShowRightScale = page.GetChecked("RightScaleCheckBox");
                channel.ScaleLower = page.GetText("LowerTextBox").ParseDouble();
                channel.ScaleUpper = page.GetText("UpperTextBox").ParseDouble();
            }
        }

        private bool Check(PageClass page, string name, ResultClass result)
        {
            page.SetError(name, "", result.ErrorMessage);
            return result;
        }
    }

    /// <summary>Which columns a table view shows; Yes when the settings were taken.</summary>
    public class TableViewSettingsDialog
    {
        private readonly DialogClass dialog = new DialogClass();
        private readonly FormsTableViewClass tableView;
        private readonly PageClass page = new PageClass("TableViewSettingsPage", "Table", 1);

        public TableViewSettingsDialog(FormsTableViewClass tableView)
        {
            this.tableView = tableView;
            this.dialog.Header.Caption = "Table";
            this.page.InsertCheckBox("RecordNumberCheckBox", "Show record number", tableView.ShowRecordNumber);
            this.page.InsertCheckBox("TimeCheckBox", "Show time", tableView.ShowTime);
            this.dialog.PageBox.Add(this.page);
            this.dialog.Footer.InsertMessageButtons(MessageButtonsEnum.OkCancel);
        }

        public MessageResultEnum ShowModal()
        {
            if (this.dialog.ShowModal() != MessageResultEnum.Ok)
            {
                return MessageResultEnum.No;
            }
            this.tableView.ShowRecordNumber = this.page.GetChecked("RecordNumberCheckBox");
            this.tableView.ShowTime = this.page.GetChecked("TimeCheckBox");
            return MessageResultEnum.Yes;
        }
    }
}
