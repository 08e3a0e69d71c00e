using System.Drawing;

using MelriNo.Forms;
using MelriNo.Hmg4k.Device;
using MelriNo.Hmg4k.Device.Forms;

namespace MelriNo.Hmg4k
{
    /// <summary>
    /// The firmware download wizard: a dialog hosting DeviceUpdatePageClass, with Back and Forward footer buttons.
    /// </summary>
    public class DeviceUpdateDialogClass
    {
        /// <summary>
        /// Creates the wizard for the connected device, or for no device (then all firmware files are offered).
        /// </summary>
        public DeviceUpdateDialogClass(Hmg4kDeviceClass device)
        {
            this.BaseDialog = new DialogClass();
            this.BaseDialog.Header.Caption = Texts.DuCaption;
            this.BaseDialog.Form.Text = Texts.DuCaption;
            this.BaseDialog.StartSize = new Size(700, 340);
            this.BaseDialog.Footer.InsertApplicationSpecificButton(Texts.MvBack, FooterButtonEnum.Back);
            this.BaseDialog.Footer.InsertApplicationSpecificButton(Texts.MvForward, FooterButtonEnum.ApplicationSpecific);
            this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Close);
            this.BaseDialog.Footer.ButtonClick += this.FooterButtonClick;

            this.UpdatePage = new DeviceUpdatePageClass(device);
            this.UpdatePage.PageRefreshed += (sender, e) => this.RefreshFooter();
            this.BaseDialog.PageBox.Add(this.UpdatePage.Page);
            this.RefreshFooter();
        }

        /// <summary>The dialog window.</summary>
        public DialogClass BaseDialog { get; }

        /// <summary>The wizard page.</summary>
        public DeviceUpdatePageClass UpdatePage { get; }

        private void RefreshFooter()
        {
            this.BaseDialog.Footer.SetEnabled(FooterButtonEnum.Back, this.UpdatePage.BackEnabled);
            this.BaseDialog.Footer.SetEnabled(FooterButtonEnum.ApplicationSpecific, this.UpdatePage.NextEnabled);
            // Only a running download disables both: the wizard stays open until it ends or is cancelled.
            bool downloading = !this.UpdatePage.BackEnabled && !this.UpdatePage.NextEnabled;
            this.BaseDialog.Footer.SetEnabled(FooterButtonEnum.Close, !downloading);
            this.BaseDialog.DisableUnwantedClosing = downloading;
        }

        private void FooterButtonClick(FooterClass sender, FooterEventArgs e)
        {
            if (e.Button == FooterButtonEnum.Back)
            {
                this.UpdatePage.LastStep(this.UpdatePage.Page);
            }
            else if (e.Button == FooterButtonEnum.ApplicationSpecific)
            {
                this.UpdatePage.NextStep(this.UpdatePage.Page);
            }
        }
    }
}
