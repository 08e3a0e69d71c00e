/*
 * Shows the configuration file comment either for saving the complete configuration to a file or
 * for transmitting it to the device, chosen by the save flag. In save mode the comment is editable
 * and the Save button validates it, stores it on the device, asks for a file name and writes the
 * file. In transmit mode the stored comment is shown read-only, and the Transmit button schedules
 * a transmission job. The dialog closes with Ok after that job reports success.
 */
using System;
using MelriNo.Forms;
using MelriNo.Hmg4k.Device.Forms;
using MelriNo.Hmg4k.Jobs;
using MelriNo.Io;

namespace MelriNo.Hmg4k.Device.Configurations.Forms
{
    public class FileCommentDialogClass : DeviceDialogClass
    {
        public FileCommentDialogClass(string name, Hmg4kDeviceClass device, bool save) : base(name, device, false)
        {
            if (save)
            {
                BaseDialog.Header.Icon = Hmg4k.Icons.ReceiveConfiguration3_32;
                BaseDialog.Header.Caption = Texts.FcdCaption0;
            }
            else
            {
                BaseDialog.Header.Icon = Hmg4k.Icons.TransmitConfiguration3_32;
                BaseDialog.Header.Caption = Texts.FcdCaption1;
            }

            // A comment is entered only when saving; when transmitting, the page shows the stored
            // comment read-only.
            BaseDialog.PageBox.Add(CreatePage(!save));

            BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Cancel);

            if (save)
            {
                BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Save);
            }
            else
            {
                BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Transmit);
            }

            BaseDialog.Footer.ButtonClick += FooterButtonClick;
        }

        private void FooterButtonClick(FooterClass sender, FooterEventArgs e)
        {
            if (e.Button == FooterButtonEnum.Save)
            {
                ValidateData();

                if (!BaseDialog.PageBox.HasError())
                {
                    UpdateData();

                    // The proposed file name joins the configuration text and the current date,
                    // with dots turned into underscores so the date adds no extra dot to the file
                    // name.
                    PathClass initialFileName = (PathClass) (Texts.Configuration + "_" + FormatExtensions.FormatDate(DateTime.Now).Replace('.', '_'));
                    PathClass saveFileName = StandardWindows.PromptForSave(initialFileName, "hesf4", Texts.FcdFileFilter);

                    // An empty path means the save prompt was cancelled, so nothing is written.
                    if (!PathClass.IsNullOrEmpty(saveFileName))
                    {
                        ResultClass result = device.SaveCompleteConfiguration(saveFileName);

                        // Only a failed result is shown; success gives no message.
                        if (!result)
                        {
                            StandardWindows.ShowResultMessage(result);
                        }
                    }

                    // The dialog closes after a valid comment even when the prompt was cancelled
                    // or the save failed; the comment has already been stored on the device.
                    e.CloseDialog = true;
                }
                else
                {
                    BaseDialog.PageBox.ShowErrorMessages();
                }
            }
            else if (e.Button == FooterButtonEnum.Transmit)
            {
                // The dialog stays open here; OnTransmissionSuccess closes it.
                Schedule(new TransmitCompleteConfigurationJobClass(device));
            }
        }

        private void ValidateData()
        {
            string comment = BaseDialog.PageBox.CurrentPage.GetText("CommentTextBox");
            // Comments of 0 to 256 characters are accepted, so an empty comment passes.
            ResultClass result = Validator.ValidateInputLength(comment, 0, 256);
            BaseDialog.PageBox.CurrentPage.SetError("CommentTextBox", "", result.ErrorMessage);
        }

        private void UpdateData()
        {
            string comment = BaseDialog.PageBox.CurrentPage.GetText("CommentTextBox");
            // The comment is stored on the device before the file is written, so the saved file
            // carries the new comment.
            device.ConfigurationFileComment = comment;
        }

        private PageClass CreatePage(bool readOnly)
        {
            // **********************************************************************************
            // * Fill data page
            // **********************************************************************************

            PageClass page = new PageClass("CommentPage", "", 1);

            page.InsertCaptionLabel("CommentCaption", Texts.FcdComment);
            if (readOnly)
            {
                page.InsertReadOnlyMultilineTextBox("CommentTextBox", device.ConfigurationFileComment, 25, 12);
            }
            else
            {
                page.InsertMultilineTextBox("CommentTextBox", "", 25, 12);
            }

            // Anchoring in both directions lets the multiline box grow with the dialog.
            page.Anchor();
            page.AnchorVertical();

            return page;
        }

        protected override void OnTransmissionSuccess()
        {
            StandardWindows.ShowMessage(Texts.FcdTransmissionSuccessful);
            BaseDialog.CloseModal(MessageResultEnum.Ok);
        }

        public MessageResultEnum ShowModal()
        {
            return BaseDialog.ShowModal();
        }
    }
}
