using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using MelriNo.Forms;
using Xunit;

namespace MelriNo.Hmg4k.Tests
{
    /// <summary>Rules of the Forms library replacement that the dialogs rely on.</summary>
    public class FormsTests
    {
        private static T Find<T>(PageClass page, string name) where T : Control
        {
            DialogClass dialog = new DialogClass();
            dialog.PageBox.Add(page);
            return dialog.Form.Controls.Find(name, true).OfType<T>().First();
        }

        [Fact]
        public void FooterClosesOnlyForClosingButtonsAndReturnsTheirResult()
        {
            DialogClass dialog = new DialogClass();
            dialog.PageBox.Add(new PageClass("P"));
            dialog.Footer.InsertStandardButton(FooterButtonEnum.Transmit);
            dialog.Footer.InsertMessageButtons(MessageButtonsEnum.OkCancel);
            List<FooterButtonEnum> clicks = new List<FooterButtonEnum>();
            bool refuse = true;
            dialog.Footer.ButtonClick += (sender, e) =>
            {
                clicks.Add(e.Button);
                Assert.Same(dialog, e.Dialog);
                if (e.Button == FooterButtonEnum.Ok && refuse)
                {
                    e.CloseDialog = false;
                    refuse = false;
                }
            };
            MessageResultEnum result = UiClass.RunModal(dialog.ShowModal, form =>
            {
                UiClass.Press(form, "Transmit");
                Assert.True(form.Visible);
                UiClass.Press(form, "Ok");
                Assert.True(form.Visible);
                UiClass.Press(form, "Ok");
            });
            Assert.Equal(MessageResultEnum.OK, result);
            Assert.Equal("Transmit Ok Ok", string.Join(" ", clicks));
        }

        [Fact]
        public void CloseModalInAHandlerKeepsItsResult()
        {
            DialogClass dialog = new DialogClass();
            dialog.Footer.InsertStandardButton(FooterButtonEnum.Ok);
            dialog.Footer.InsertStandardButton(FooterButtonEnum.Cancel);
            dialog.Footer.ButtonClick += (sender, e) => e.Dialog.CloseModal(MessageResultEnum.Yes);
            Assert.Equal(MessageResultEnum.Yes, UiClass.RunModal(dialog.ShowModal, form => UiClass.Press(form, "Ok")));
            DialogClass other = new DialogClass();
            other.Footer.InsertStandardButton(FooterButtonEnum.Cancel);
            Assert.Equal(MessageResultEnum.Cancel, UiClass.RunModal(other.ShowModal, form => UiClass.Press(form, "Cancel")));
        }

        [Fact]
        public void ClosingCanRefuseAndUnwantedClosingIsBlocked()
        {
            ManagedDialogClass dialog = new ManagedDialogClass("FormsTests.Refusing");
            bool allow = false;
            int closed = 0;
            dialog.BaseDialog.Closing += (sender, e) => e.Cancel = !allow;
            dialog.BaseDialog.Closed += (sender, e) => closed++;
            dialog.Show();
            UiClass.WaitFor(() => DialogManager.IsOpen("FormsTests.Refusing"));
            dialog.Close();
            Assert.True(dialog.BaseDialog.Form.Visible);
            allow = true;
            dialog.BaseDialog.DisableUnwantedClosing = true;
            dialog.BaseDialog.Form.Close();
            Assert.True(dialog.BaseDialog.Form.Visible);
            dialog.BaseDialog.DisableUnwantedClosing = false;
            dialog.Close();
            dialog.Close();
            UiClass.WaitFor(() => !DialogManager.IsOpen("FormsTests.Refusing"));
            Assert.Equal(1, closed);
        }

        [Fact]
        public void CloseByNamePathClosesTheChildrenAndReportsARefusal()
        {
            ManagedDialogClass parent = new ManagedDialogClass("FormsTests.Parent");
            ManagedDialogClass stubborn = new ManagedDialogClass("FormsTests.Parent.Stubborn");
            ManagedDialogClass willing = new ManagedDialogClass("FormsTests.Parent.Willing");
            stubborn.BaseDialog.Closing += (sender, e) => e.Cancel = true;
            foreach (ManagedDialogClass dialog in new[] { parent, stubborn, willing })
            {
                dialog.Show();
            }
            UiClass.WaitFor(() => DialogManager.IsOpen("FormsTests.Parent.Willing"));
            Assert.False(DialogManager.CloseByNamePath("FormsTests.Parent."));
            UiClass.WaitFor(() => !DialogManager.IsOpen("FormsTests.Parent.Willing"));
            Assert.True(DialogManager.IsOpen("FormsTests.Parent.Stubborn"));
            Assert.True(DialogManager.IsOpen("FormsTests.Parent"));
            Assert.True(DialogManager.Show("FormsTests.Parent.Stubborn"));
            Assert.False(DialogManager.Show("FormsTests.Parent.Willing"));
            stubborn.BaseDialog.Closing += (sender, e) => e.Cancel = false;
            Assert.True(DialogManager.CloseByNamePath("FormsTests.Parent"));
            UiClass.WaitFor(() => !DialogManager.IsOpen("FormsTests.Parent"));
        }

        [Fact]
        public void CheckBoxClickIsUserOnlyAndCheckedChangedFollowsTheValue()
        {
            PageClass page = new PageClass("P", "", 2);
            List<string> events = new List<string>();
            page.InsertCheckBox("Box", "Box", false);
            page.AddClickEvent((sender, e) => events.Add("click " + e.Name));
            page.AddCheckedChangedEvent((sender, e) => events.Add("changed " + sender.GetChecked(e.Name)));
            page.BeginSubpanel("Radios", 1, 1);
            page.InsertRadioButton("A", "A", true);
            page.AddCheckedChangedEvent((sender, e) => events.Add("radio " + e.Name));
            page.InsertRadioButton("B", "B", false);
            page.AddCheckedChangedEvent((sender, e) => events.Add("radio " + e.Name));
            page.EndSubPanel();
            page.SetChecked("Box", true);
            page.SetChecked("Box", true);
            UiClass.Click(Find<CheckBox>(page, "Box"));
            Find<RadioButton>(page, "B").Checked = true;
            Assert.Equal(new[] { "changed True", "changed False", "click Box", "radio B" }, events);
            Assert.False(page.GetChecked("A"));
        }

        [Fact]
        public void IndexChangedFollowsRealChangesAndRefillsStaySilent()
        {
            PageClass page = new PageClass("P", "", 2);
            List<string> events = new List<string>();
            page.InsertComboListBox("List", 0, 20, new[] { "a", "b", "c" });
            page.AddIndexChangedEvent((sender, e) => events.Add("index " + sender.GetSelectedIndex(e.Name)));
            page.AddSelectionChangedEvent((sender, e) => events.Add("selection " + sender.GetText(e.Name)));
            page.SetSelectedIndex("List", 0);
            page.SetSelectedIndex("List", 2);
            page.SetSelectedIndex("List", 7);
            page.SetSelectedItem("List", "b");
            page.SetListItems("List", new[] { "x", "y" });
            Assert.Equal(-1, page.GetSelectedIndex("List"));
            Assert.Null(page.GetSelectedItem<string>("List"));
            Find<ComboBox>(page, "List").SelectedIndex = 1;
            Assert.Equal(new[] { "index 2", "index -1", "index 1", "index 1", "selection y" }, events);
            Assert.Equal("y", page.GetSelectedItem<string>("List"));
        }

        [Fact]
        public void EditableComboBoxGivesTypedTextAndMatchingIndex()
        {
            PageClass page = new PageClass("P", "", 2);
            page.InsertComboBox("Rate", "9600", 12, new[] { "1200", "9600" });
            Assert.Equal("9600", page.GetText("Rate"));
            Assert.Equal(1, page.GetSelectedIndex("Rate"));
            page.SetText("Rate", "4711");
            Assert.Equal("4711", page.GetText("Rate"));
            Assert.Equal(-1, page.GetSelectedIndex("Rate"));
        }

        [Fact]
        public void GridWrapsRowsAndModifiersApplyToTheLastControl()
        {
            PageClass page = new PageClass("P", "", 4);
            page.InsertHeadLabel("Head", "Head");
            page.Stretch();
            page.InsertCaptionLabel("C1", "One");
            TextBox one = page.InsertTextBox("T1", "", 10);
            page.InsertCaptionLabel("C2", "Two");
            page.InsertTextBox("T2", "", 10);
            page.Span(1);
            page.NextRow();
            page.InsertLabel("Third", "3");
            page.Span(4);
            page.NextRow();
            page.InsertLabel("Fourth", "4");
            page.EndSubPanel();
            page.InsertLabel("Fifth", "5");
            TableLayoutPanel table = (TableLayoutPanel)one.Parent;
            Func<string, TableLayoutPanelCellPosition> cell = name => table.GetCellPosition(Find<Control>(page, name));
            Assert.Equal(4, table.GetColumnSpan(Find<Control>(page, "Head")));
            Assert.Equal(new TableLayoutPanelCellPosition(1, 1), cell("T1"));
            Assert.Equal(new TableLayoutPanelCellPosition(3, 1), cell("T2"));
            Assert.Equal(new TableLayoutPanelCellPosition(0, 2), cell("Third"));
            Assert.Equal(new TableLayoutPanelCellPosition(0, 3), cell("Fourth"));
            Assert.Equal(new TableLayoutPanelCellPosition(1, 3), cell("Fifth"));
            page.Anchor();
            Assert.Equal(AnchorStyles.Left | AnchorStyles.Right, Find<Control>(page, "Fifth").Anchor & (AnchorStyles.Left | AnchorStyles.Right));
        }

        [Fact]
        public void CoveredSubpanelsShareOneCellAndNamesReachIntoThem()
        {
            PageClass page = new PageClass("P", "", 2);
            page.BeginCoveredSubpanel("First", 2, 2);
            page.InsertLabel("InFirst", "1");
            page.EndSubPanel();
            page.BeginSubpanel("Second", 2, 2);
            page.InsertLabel("InSecond", "2");
            page.EndSubPanel();
            page.InsertLabel("After", "3");
            Control first = Find<Control>(page, "First");
            Control second = Find<Control>(page, "Second");
            Assert.Same(first.Parent, second.Parent);
            TableLayoutPanel root = (TableLayoutPanel)first.Parent.Parent;
            Assert.Equal(new TableLayoutPanelCellPosition(0, 1), root.GetCellPosition(Find<Control>(page, "After")));
            page.SetVisibility("First", false);
            page.SetText("InSecond", "changed");
            Assert.False(first.Visible);
            Assert.Equal("changed", page.GetText("InSecond"));
        }

        [Fact]
        public void ErrorMarkersCanBeClearedAndAreShownWithTheirCaption()
        {
            List<string> shown = new List<string>();
            StandardWindows.AutoAnswer = (kind, text) =>
            {
                shown.Add(text);
                return "Ok";
            };
            try
            {
                PageClass page = new PageClass("P", "", 2);
                page.InsertCaptionLabel("", "Port:");
                page.InsertTextBox("Port", "", 10);
                page.InsertCaptionLabel("", "Rate");
                page.InsertTextBox("Rate", "", 10);
                DialogClass dialog = new DialogClass();
                dialog.PageBox.Add(page);
                page.SetError("Missing", "", "ignored");
                page.SetText("Missing", "ignored");
                Assert.False(dialog.PageBox.HasError());
                page.SetError("Port", "", "empty");
                page.SetError("Rate", "", "too low");
                page.SetError("Rate", "", "");
                Assert.True(dialog.PageBox.HasError());
                page.Box.ShowErrorMessages();
                Assert.Equal(new[] { "\nPort: empty" }, shown);
                page.ClearAllErrors();
                Assert.False(page.HasError());
                Assert.Throws<KeyNotFoundException>(() => page.GetText("Missing"));
            }
            finally
            {
                StandardWindows.AutoAnswer = null;
            }
        }

        [Fact]
        public void PageBoxSelectsTheFirstPageAndKeepsOrderOnReplace()
        {
            PageBoxClass box = new DialogClass().PageBox;
            List<string> selected = new List<string>();
            box.PageSelected += (sender, e) => selected.Add(e.Page.Name);
            PageClass first = new PageClass("First");
            box.Add(first);
            box.Add(new PageClass("Second"));
            Assert.Same(first, box.CurrentPage);
            PageClass replacement = new PageClass("First", "new");
            box.Replace(replacement);
            Assert.Same(replacement, box[0]);
            Assert.Same(replacement, box.CurrentPage);
            Assert.Null(first.Box);
            box.Select("Second");
            box.Remove("Second");
            Assert.False(box.Exists("Second"));
            Assert.Same(replacement, box.CurrentPage);
            Assert.Equal(new[] { "First", "First", "Second", "First" }, selected);
        }
    }
}
