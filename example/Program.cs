// The example host: does the host program's part for the Auto-index Editor kit. It opens the project
// and the auto-index file named on its command line, shows the editor in a window, and saves.

using System;
using System.IO;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CatapultAutoIndexFileEditorKit;
using TELTATRO.CatapultProjectKit;

namespace Example
{
	public class HostWindow : Form
	{
		public readonly CatapultAutoIndexFileEditor Editor = new CatapultAutoIndexFileEditor();

		public HostWindow(string projectFile, string autoIndexFile)
		{
			Editor.RootEditor = new RootEditor(new CatapultProject(projectFile));
			Editor.Dock = DockStyle.Fill;
			Editor.Open(autoIndexFile);
			MenuStrip menu = new MenuStrip();
			ToolStripMenuItem file = new ToolStripMenuItem("File");
			file.DropDownItems.Add(new ToolStripMenuItem("Save", null, delegate { Editor.Save(); }, Keys.Control | Keys.S));
			menu.Items.Add(file);
			Controls.Add(Editor);
			Controls.Add(menu);
			Text = Editor.TypeLabel + " - " + (Editor.HideExtension ? Path.GetFileNameWithoutExtension(autoIndexFile) : Path.GetFileName(autoIndexFile));
			Width = 1000;
		}

		[STAThread]
		public static void Main(string[] args)
		{
			Application.Run(new HostWindow(args[0], args[1]));
		}
	}
}
