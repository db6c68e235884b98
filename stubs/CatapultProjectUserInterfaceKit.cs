// Stand-in for the host's TELTATRO.CatapultProjectUserInterfaceKit: the variable selection dialog, the
// token that stands for a variable in text, the recent variables and the Show Variables command.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CatapultProjectKit;

namespace TELTATRO.CatapultProjectUserInterfaceKit
{
	/// <summary>
	/// Lists the project's variables, the one used last selected.
	/// </summary>
	public class SelectVariableDialog : Dialog
	{
		private ListBox mList = new ListBox();

		public CatapultProject Project { get; set; }

		public string Selected
		{
			get { return mList.SelectedItem as string; }
		}

		public SelectVariableDialog()
		{
			Button ok = new Button { Text = SharedStrings.DialogOK, DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
			Button cancel = new Button { Text = SharedStrings.DialogCancel, DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
			mList.Dock = DockStyle.Fill;
			Controls.Add(mList);
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;
			Text = "Select Variable";
		}

		protected override void OnDialogInit(EventArgs e)
		{
			List<string> names = Project.Variables.Keys.ToList();
			mList.Items.AddRange(names.ToArray());
			if (names.Count > 0) mList.SelectedIndex = Math.Max(0, names.IndexOf(VariableManager.Instance.Recent.FirstOrDefault()));
		}
	}

	public static class VariableFormatter
	{
		public static string FormatTextVariable(string name)
		{
			return "$(" + name + ")";
		}
	}

	public class VariableManager
	{
		public static readonly VariableManager Instance = new VariableManager();

		/// <summary>
		/// The variables used, the latest first.
		/// </summary>
		public readonly List<string> Recent = new List<string>();

		public void AddToRecent(string name)
		{
			Recent.Remove(name);
			Recent.Insert(0, name);
		}
	}

	public class ShowVariablesCommand : Command { public ShowVariablesCommand() : base("Show Variables") {} }
}
