// Replacement for the maker's library MelriNo.Document: the open documents of the workspace.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using MelriNo.Recording;
using MelriNo.Recording.Forms;

namespace MelriNo.Document
{
    /// <summary>Opens recordings as documents, each in a window drawn by the graphic view.</summary>
    public class DocumentManagerClass
    {
        public List<RecordingClass> Documents { get; } = new List<RecordingClass>();

        public void AddDocument(RecordingClass recording)
        {
            this.Documents.Add(recording);
            Form window = new Form { Text = (recording.FilePath != null ? recording.FilePath.FileName : "") + (recording.MetaData.Common.Aborted ? " (aborted)" : ""), Size = new Size(800, 500) };
            Panel legendPanel = new Panel { Dock = DockStyle.Right, Width = 170, AutoScroll = true, BackColor = Color.White };
            PictureBox legend = new PictureBox { Width = 150 };
            legendPanel.Controls.Add(legend);
            PictureBox graph = new PictureBox { Dock = DockStyle.Fill };
            window.Controls.Add(graph);
            window.Controls.Add(legendPanel);
            FormsGraphicViewClass view = new FormsGraphicViewClass(graph, legend, recording.ViewManager.SelectedView);
            graph.Resize += (sender, e) => view.Refresh();
            window.FormClosed += (sender, e) => this.Documents.Remove(recording);
            window.Show();
            view.Refresh();
        }
    }
}
