// Stand-in for the host's TELTATRO.AppKit: dialogs bound to an XML node, tool strip commands, images,
// shared strings and the root editor, as far as the kit in src/ calls them.

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.GridViewEditorKit;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// A modal dialog. A control named sync_attribute_X shows attribute X of Node and writes it back
	/// on OK (a TextBox its text, a CheckBox "true" or "false"); Cancel writes nothing.
	/// </summary>
	public class Dialog : Form
	{
		private const string SyncPrefix = "sync_attribute_";
		private IWin32Window mOwner;
		private ToolTip mToolTip = new ToolTip();

		/// <summary>
		/// The node whose attributes the sync_attribute_ controls edit; null edits none.
		/// </summary>
		public XmlNode Node { get; set; }
		public string HelpSystemCSHID { get; set; }
		public bool RunOperationOnAccept { get; set; }

		public virtual void InitLocalizedStrings() {}
		protected virtual void OnDialogInit(EventArgs e) {}
		protected virtual void OnDialogVisible(EventArgs e) {}
		protected virtual void OnValidateInput(CancelEventArgs e) {}
		protected virtual void OnAcceptInput(EventArgs e) {}
		protected virtual void OnUpdateUI(Control c) {}
		protected virtual bool OnControlClicked(Control c)
		{
			return false;
		}

		public DialogResult Run(IWin32Window owner)
		{
			mOwner = owner;
			return ShowDialog(owner);
		}

		/// <summary>
		/// The editor that ran this dialog, directly or through the dialogs that ran it.
		/// </summary>
		public GridViewEditor FindCallerEditor()
		{
			Dialog caller = mOwner as Dialog;
			return caller != null ? caller.FindCallerEditor() : mOwner as GridViewEditor;
		}

		public void SetToolTip(Control c, string text)
		{
			mToolTip.SetToolTip(c, text);
		}

		protected override void OnLoad(EventArgs e)
		{
			InitLocalizedStrings();
			OnDialogInit(e);
			foreach (Control c in AllControls(this))
			{
				c.Click += delegate { OnControlClicked(c); OnUpdateUI(c); };
			}
			foreach (Control c in SyncControls())
			{
				string value = ((XmlElement)Node).GetAttribute(c.Name.Substring(SyncPrefix.Length));
				if (c is CheckBox) ((CheckBox)c).Checked = value.Equals("true", StringComparison.OrdinalIgnoreCase);
				else c.Text = value;
			}
			OnUpdateUI(null);
			base.OnLoad(e);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			OnDialogVisible(e);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (e.Cancel || DialogResult != DialogResult.OK) return;
			CancelEventArgs validate = new CancelEventArgs();
			OnValidateInput(validate);
			if (validate.Cancel)
			{
				e.Cancel = true;
				return;
			}
			foreach (Control c in SyncControls())
			{
				string value = c is CheckBox ? (((CheckBox)c).Checked ? "true" : "false") : c.Text;
				((XmlElement)Node).SetAttribute(c.Name.Substring(SyncPrefix.Length), value);
			}
			OnAcceptInput(EventArgs.Empty);
		}

		private List<Control> SyncControls()
		{
			return Node == null ? new List<Control>() : AllControls(this).Where(c => c.Name.StartsWith(SyncPrefix)).ToList();
		}

		private static IEnumerable<Control> AllControls(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				yield return c;
				foreach (Control child in AllControls(c)) yield return child;
			}
		}
	}

	/// <summary>
	/// The host's command images are not here, so each list holds one blank image.
	/// </summary>
	public class ExternalImageManager
	{
		public static readonly ExternalImageManager Shared = new ExternalImageManager();

		public ImageList GetImageList(Url url)
		{
			ImageList list = new ImageList();
			list.Images.Add(new Bitmap(16, 16));
			return list;
		}
	}

	public static class SharedStrings
	{
		public static readonly string DialogOK = "OK";
		public static readonly string DialogCancel = "Cancel";
	}

	/// <summary>
	/// The host's main editor; here it only holds the open project.
	/// </summary>
	public class RootEditor
	{
		private object mProject;

		public RootEditor(object project)
		{
			mProject = project;
		}

		public object GetCurrentProject()
		{
			return mProject;
		}
	}

	/// <summary>
	/// A tool strip button that asks its editor's OnCommand, with InUpdate, whether it is enabled,
	/// and calls OnCommand to run.
	/// </summary>
	public class Command
	{
		public readonly string Text;

		public Command(string text)
		{
			Text = text;
		}

		public void AddTo(GridViewEditor editor, ToolStrip strip)
		{
			ToolStripButton button = new ToolStripButton(Text);
			button.Tag = this;
			button.Click += delegate { editor.OnCommand(new CommandContext(this, false)); };
			strip.Items.Add(button);
		}

		public static void AddLabelTo(ToolStrip strip, string text)
		{
			strip.Items.Add(new ToolStripLabel(text));
		}

		public static void AddSeparatorTo(ToolStrip strip)
		{
			strip.Items.Add(new ToolStripSeparator());
		}
	}

	public class CommandContext
	{
		public readonly Command Command;
		public readonly bool InUpdate;
		public bool Enabled;

		public CommandContext(Command command, bool inUpdate)
		{
			Command = command;
			InUpdate = inUpdate;
		}
	}

	public class EditNewCommand : Command { public EditNewCommand() : base("New") {} }
	public class EditPropertiesCommand : Command { public EditPropertiesCommand() : base("Properties") {} }
	public class EditCutCommand : Command { public EditCutCommand() : base("Cut") {} }
	public class EditCopyCommand : Command { public EditCopyCommand() : base("Copy") {} }
	public class EditPasteCommand : Command { public EditPasteCommand() : base("Paste") {} }
	public class EditDeleteCommand : Command { public EditDeleteCommand() : base("Delete") {} }
	public class ViewToggleShowInfoBarCommand : Command { public ViewToggleShowInfoBarCommand() : base("Info Bar") {} }
	public class MiscCurrentWarningCommand : Command { public MiscCurrentWarningCommand() : base("Current Warning") {} }
}
