/*
 * Shows a modal dialog with one text box and Ok and Cancel buttons and, on Ok, adds the entered
 * text as a new unit to the list given to the constructor. The footer click handler decides the
 * outcome: Ok validates, then either shows the page errors and stays open, or writes the text and
 * closes with Ok; any other button closes with Cancel.
 */
using MelriNo.Forms;

namespace MelriNo.Hmg4k.Device.Configurations.Forms
{
    public class AddUnitDialogClass : ManagedDialogClass
    {
        private PageClass page;
        private UnitListClass unitList;

        public AddUnitDialogClass(string name, UnitListClass unitList) : base(name)
        {
            this.unitList = unitList;

            page = new PageClass("AddUnitPage", Texts.Add, 2);

            page.InsertCaptionLabel("NewUnitCaption", Texts.EnterNewUnit);
            page.InsertTextBox("NewUnitTextBox", "", 25);

            BaseDialog.PageBox.Add(page);

            BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Ok);
            BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Cancel);

            BaseDialog.Footer.ButtonClick += FooterButtonClick;
        }

        private void FooterButtonClick(FooterClass sender, FooterEventArgs e)
        {
            if (e.Button == FooterButtonEnum.Ok)
            {
                ValidateData();
                // With errors present the dialog stays open for correction, and UpdateData runs
                // only on the error-free path, so the list is changed only when the dialog closes
                // with Ok.
                if (BaseDialog.PageBox.HasError())
                {
                    BaseDialog.PageBox.ShowErrorMessages();
                }
                else
                {
                    UpdateData();
                    e.Dialog.CloseModal(MessageResultEnum.Ok);
                }
            }
            else
            {
                e.Dialog.CloseModal(MessageResultEnum.Cancel);
            }
        }

        private void ValidateData()
        {
        }

        private void UpdateData()
        {
            // The text box name must match the one used in the constructor, since it is the key
            // for reading the entry back.
            unitList.AddUnit(page.GetText("NewUnitTextBox"));
        }

        public MessageResultEnum ShowModal()
        {
            return BaseDialog.ShowModal();
        }
    }
}
