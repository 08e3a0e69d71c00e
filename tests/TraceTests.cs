/*
 * Tests the trace window on the LinkClass fixture. Each test builds a Program on the fixture's
 * port, opens its trace dialog, connects, and reads the dialog's list boxes by control name. One
 * test follows a received frame through its decoded rows, its byte detail and Save. The other
 * checks that the watch buttons stop, resume and clear recording.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using MelriNo.Forms;
using MelriNo.Hmg4k.Connection;
using MelriNo.Hmg4k.Connection.Forms;
using Xunit;

namespace MelriNo.Hmg4k.Tests
{
    public class TraceTests
    {
        private static string[] Rows(Form form, string name)
        {
            return UiClass.Find<ListBox>(form, name).Items.Cast<object>().Select(item => item.ToString()).ToArray();
        }

        /// <summary>The start on the stand-in's link (which the fixture opened and this closes again).</summary>
        private static Program Start(LinkClass link)
        {
            link.Connection.Close();
            return new Program(link.Settings.PortName);
        }

        [Fact]
        public void TraceShowsDecodesAndSavesTheIdentificationFrames()
        {
            string file = Path.Combine(Path.GetTempPath(), "trace-" + Guid.NewGuid().ToString("N") + ".txt");
            using (LinkClass link = new LinkClass())
            {
                Program start = Start(link);
                TraceDialogClass trace = start.ShowTrace();
                Form form = trace.BaseDialog.Form;
                // Answers the save prompt with the temp file and every other prompt with Ok, so
                // Save runs without anyone answering a prompt.
                StandardWindows.AutoAnswer = (kind, text) => kind == "Save" ? file : "Ok";
                try
                {
                    Assert.True(start.Connect());
                    ListBox traceList = UiClass.Find<ListBox>(form, "TraceListBox");
                    UiClass.WaitFor(() => traceList.Items.Count >= 2);
                    TraceItem answer = (TraceItem)traceList.Items[1];
                    Assert.Equal("Rx", answer.Caption);
                    // The CRC row is computed from offset 2 over length + 6 bytes, and the decode
                    // list has 8 rows before one row per content byte, so decode.Length must be 8
                    // + length.
                    int length = answer.Data.Length - 12;

                    traceList.SelectedIndex = 1;
                    string[] decode = Rows(form, "DecodeListBox");
                    Assert.EndsWith("  Rx", decode[0]);
                    Assert.Equal("FT 3 FTSD 0", decode[1]);
                    Assert.Equal("CT 1 CTSI 0", decode[2]);
                    Assert.Equal("CL " + length, decode[3]);
                    Assert.Equal("CRC " + Hsi2FrameClass.ComputeCrc(answer.Data, 2, length + 6), decode[4]);
                    Assert.Equal(8 + length, decode.Length);
                    // The serial number 4000123 = 0x003D097B leads the content, little-endian.
                    Assert.Equal("  0: 7B  {", decode[8]);

                    // Row 8 is content byte 0. Its detail reads 7B 09 3D 00 as u32 4000123, and
                    // with SwappCheckBox checked the bytes are reversed to 0x7B093D00, printed as
                    // 2064203008.
                    UiClass.Find<ListBox>(form, "DecodeListBox").SelectedIndex = 8;
                    Assert.Contains("u32: 4000123", Rows(form, "DetailListBox"));
                    UiClass.Find<CheckBox>(form, "SwappCheckBox").Checked = true;
                    Assert.Contains("u32: " + 0x7B093D00, Rows(form, "DetailListBox"));
                    UiClass.Find<ListBox>(form, "DecodeListBox").SelectedIndex = -1;
                    Assert.Empty(Rows(form, "DetailListBox"));

                    UiClass.Press(form, "Save");
                    string[] lines = File.ReadAllLines(file);
                    Assert.Equal(traceList.Items.Count, lines.Length);
                    Assert.Equal(answer.ToString(), lines[1]);
                }
                finally
                {
                    // Resets the static auto answer so it cannot carry into other tests;
                    // File.Delete does nothing if Save never wrote the file.
                    StandardWindows.AutoAnswer = null;
                    trace.Close();
                    start.BaseDialog.Close();
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void StopStartAndDeleteSwitchAndClearTheTrace()
        {
            using (LinkClass link = new LinkClass())
            {
                Program start = Start(link);
                TraceDialogClass trace = start.ShowTrace();
                Form form = trace.BaseDialog.Form;
                ListBox traceList = UiClass.Find<ListBox>(form, "TraceListBox");
                try
                {
                    // With the watch stopped, the connect traffic is not recorded, and the list is
                    // still empty after Pump(400).
                    UiClass.Press(form, "WatchStop");
                    Assert.True(start.Connect());
                    UiClass.Pump(400);
                    Assert.Empty(traceList.Items);

                    UiClass.Press(form, "WatchStart");
                    Assert.True(start.Connect());
                    UiClass.WaitFor(() => traceList.Items.Count >= 2);

                    // WatchDelete empties both the shown list and the connection's Tracer.
                    UiClass.Press(form, "WatchDelete");
                    Assert.Empty(traceList.Items);
                    Assert.Equal(0, start.Connection.Tracer.Count);
                }
                finally
                {
                    trace.Close();
                    start.BaseDialog.Close();
                }
            }
        }
    }
}
