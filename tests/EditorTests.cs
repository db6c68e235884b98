/*
 * Runs the example HostWindow under xUnit. Each test copies Sample.aix, or writes its own entries,
 * to a temporary file. It opens that file with Sample.xml as the project and works the editor
 * through its tool strip buttons, typed grid cells and modal dialogs. It then checks the grid, the
 * saved file and the warnings. A modal dialog blocks the click that opens it, so a test arms
 * OnNextDialog before clicking. Errors inside the dialog are kept in mDialogError and rethrown by
 * Dispose. Tests run one at a time because OnNextDialog searches the process-wide
 * Application.OpenForms.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Example;
using TELTATRO.AppKit;
using TELTATRO.CatapultAutoIndexFileEditorKit;
using TELTATRO.CatapultProjectUserInterfaceKit;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Each test runs the example host on the sample project and an auto-index file, and works it as a
	/// user does: tool strip buttons, typed cells and the dialogs that they open.
	/// </summary>
	public class EditorTests : IDisposable
	{
		/// <summary>
		/// The folder of the test assembly; Sample.aix and Sample.xml are read from it.
		/// </summary>
		private static readonly string Here = Path.GetDirectoryName(typeof(EditorTests).Assembly.Location);
		/// <summary>
		/// GetTempFileName creates an empty file with a unique name. Open overwrites it in every
		/// test, and Dispose deletes it.
		/// </summary>
		private readonly string mFile = Path.GetTempFileName();
		private HostWindow mHost;
		/// <summary>
		/// The first exception thrown by an OnNextDialog action; later ones are dropped.
		/// </summary>
		private Exception mDialogError;

		private CatapultAutoIndexFileEditor Open(string entries = null)
		{
			// Entries are wrapped in an AutoIndexSet root, so Open(Entry("a") + Entry("b")) gives
			// two AutoIndex elements. With no entries, Sample.aix is copied over mFile, and the
			// true argument allows the overwrite.
			if (entries != null) File.WriteAllText(mFile, "<AutoIndexSet>" + entries + "</AutoIndexSet>");
			else File.Copy(Path.Combine(Here, "Sample.aix"), mFile, true);
			return Reopen();
		}

		private CatapultAutoIndexFileEditor Reopen()
		{
			// The previous window is disposed first, so Row, Button and Click only ever see the
			// new editor. The file is read as it now stands, so after Save this shows what was
			// written.
			mHost?.Dispose();
			mHost = new HostWindow(Path.Combine(Here, "Sample.xml"), mFile);
			mHost.Show();
			return mHost.Editor;
		}

		private static string Entry(string phrase)
		{
			// The phrase goes into a single-quoted attribute as is, so it must hold no quote, < or
			// &. IndexTerm is always t, so entries differ only by phrase.
			return "<AutoIndex Phrase='" + phrase + "' IndexTerm='t' />";
		}

		private DataGridViewRow Row(int index)
		{
			return mHost.Editor.GridView.Rows[index];
		}

		private ToolStripItem Button<T>()
		{
			// Single fails the test if the editor has no tool strip or more than one, or if no
			// item or more than one is tagged with a T. Command.AddTo sets that tag.
			return mHost.Editor.Controls.OfType<ToolStrip>().Single().Items.Cast<ToolStripItem>().Single(i => i.Tag is T);
		}

		private void Click<T>()
		{
			Button<T>().PerformClick();
		}

		private static void Type(DataGridViewCell cell, string text)
		{
			// Makes the cell current, opens its editing control, replaces the text and commits it.
			// The value therefore arrives through CellValueChanged, as a user's typing does.
			DataGridView grid = cell.DataGridView;
			grid.CurrentCell = cell;
			grid.BeginEdit(true);
			grid.EditingControl.Text = text;
			grid.EndEdit();
		}

		private static Control Find(Form form, string name)
		{
			// Searches nested controls too; fails if the dialog has no control of that name or has
			// two.
			return form.Controls.Find(name, true).Single();
		}

		/// <summary>
		/// Runs act on the next modal window, while the call that opened it waits; what act throws
		/// closes that window and fails the test.
		/// </summary>
		private void OnNextDialog(Action<Form> act)
		{
			// The timer is started before the click that opens the dialog. It ticks on the UI
			// thread while the dialog's modal loop pumps messages. LastOrDefault takes the most
			// recently opened modal form, so a dialog opened from a dialog is found over its
			// parent.
			Timer timer = new Timer { Interval = 50 };
			timer.Tick += delegate
			{
				Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
				if (form == null) return;
				// Disposed on the first find, so the action runs once only.
				timer.Dispose();
				try
				{
					act(form);
				}
				catch (Exception e)
				{
					mDialogError = mDialogError ?? e;
					// Closing the form lets the blocked click return, so the test goes on and
					// fails in Dispose.
					form.Close();
				}
			};
			timer.Start();
		}

		public void Dispose()
		{
			mHost?.Dispose();
			File.Delete(mFile);
			// Rethrowing here fails the test even when its own asserts passed.
			if (mDialogError != null) throw mDialogError;
		}

		[Fact]
		public void OpenShowsEntriesColumnsAndCommands()
		{
			CatapultAutoIndexFileEditor editor = Open();
			// Separators are skipped; labels and buttons are compared by text, in tool strip
			// order.
			string[] items = mHost.Editor.Controls.OfType<ToolStrip>().Single().Items.Cast<ToolStripItem>().Where(i => !(i is ToolStripSeparator)).Select(i => i.Text).ToArray();
			Assert.Equal(new[] { "Auto-index Editor", "Info Bar", "New", "Properties", "Cut", "Copy", "Paste", "Delete", "Current Warning", "Show Variables" }, items);
			// The evaluated columns stay hidden until Show Variables is clicked.
			Assert.Equal(new[] { "Phrase", "IndexTerm", "IgnoreCase", "Filler" }, editor.GridView.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.Name));
			// IgnoreCase holds a bool, because LoadRow turns the attribute text "true" into true
			// for a check box column.
			Assert.Equal(new object[] { "installing $(ProductName)", "$(ProductName):installing", true }, new[] { Row(0).Cells["Phrase"].Value, Row(0).Cells["IndexTerm"].Value, Row(0).Cells["IgnoreCase"].Value });
			Assert.Equal(3, editor.GridView.Rows.Count);
			Assert.False(editor.GridView.RowHeadersVisible);
			Assert.Equal("Widget", editor.Project.Variables["ProductName"]);
			Assert.True(string.IsNullOrEmpty(editor.CurrentWarning));
		}

		[Fact]
		public void TypedCellsAreSavedButEvaluatedOnesAreNot()
		{
			CatapultAutoIndexFileEditor editor = Open();
			Type(Row(2).Cells["Phrase"], "licensing");
			Type(Row(2).Cells["IndexTerm"], "Licence:terms");
			// Setting the value directly also raises CellValueChanged. The bool reaches SetColumn
			// as the text "true".
			Row(2).Cells["IgnoreCase"].Value = true;
			Click<ShowVariablesCommand>();
			Type(Row(2).Cells["EvaluatedPhrase"], "typed");
			Type(Row(2).Cells["EvaluatedIndexTerm"], "typed");
			Assert.True(editor.Dirty);
			editor.Save();
			// The test expects text typed into the evaluated cells never to reach the file.
			Assert.DoesNotContain("Evaluated", File.ReadAllText(mFile));
			Reopen();
			Assert.Equal(new object[] { "licensing", "Licence:terms", true }, new[] { Row(2).Cells["Phrase"].Value, Row(2).Cells["IndexTerm"].Value, Row(2).Cells["IgnoreCase"].Value });
		}

		[Fact]
		public void PropertiesEditsTheSelectedEntry()
		{
			CatapultAutoIndexFileEditor editor = Open();
			// Without this, the current row after opening is row 0, which the Cancel test relies
			// on.
			editor.GridView.CurrentCell = Row(1).Cells["Phrase"];
			OnNextDialog(d =>
			{
				Assert.Equal(new[] { "Auto-index", "release notes", "Release notes:version $(Version)", "Ignore case" }, new[] { d.Text, Find(d, "sync_attribute_Phrase").Text, Find(d, "sync_attribute_IndexTerm").Text, Find(d, "sync_attribute_IgnoreCase").Text });
				Assert.False(((CheckBox)Find(d, "sync_attribute_IgnoreCase")).Checked);
				Assert.True(Find(d, "sync_attribute_Phrase").Focused);
				Find(d, "sync_attribute_Phrase").Text = "notes";
				((CheckBox)Find(d, "sync_attribute_IgnoreCase")).Checked = true;
				// The OK click sets DialogResult to OK. Dialog.OnFormClosing then writes each
				// sync_attribute_ control into the node, and OnEditPropertiesCommand reloads the
				// row.
				d.AcceptButton.PerformClick();
			});
			Click<EditPropertiesCommand>();
			Assert.Equal(new object[] { "notes", true }, new[] { Row(1).Cells["Phrase"].Value, Row(1).Cells["IgnoreCase"].Value });
			editor.Save();
			// XmlDocument.Save writes attributes with double quotes, whatever quotes the input
			// used.
			Assert.Contains("Phrase=\"notes\" IndexTerm=\"Release notes:version $(Version)\" IgnoreCase=\"true\"", File.ReadAllText(mFile));
		}

		[Fact]
		public void CancelInPropertiesChangesNothing()
		{
			CatapultAutoIndexFileEditor editor = Open();
			OnNextDialog(d =>
			{
				Find(d, "sync_attribute_Phrase").Text = "changed";
				// Dialog.OnFormClosing writes nothing when DialogResult is not OK.
				// OnEditPropertiesCommand then returns before calling Changed, so Dirty stays
				// false.
				d.CancelButton.PerformClick();
			});
			Click<EditPropertiesCommand>();
			Assert.Equal("installing $(ProductName)", Row(0).Cells["Phrase"].Value);
			Assert.False(editor.Dirty);
		}

		[Fact]
		public void NewAppendsPlaceholderAndOpensProperties()
		{
			CatapultAutoIndexFileEditor editor = Open();
			string shown = null;
			OnNextDialog(d =>
			{
				shown = Find(d, "sync_attribute_Phrase").Text + "|" + Find(d, "sync_attribute_IndexTerm").Text;
				d.AcceptButton.PerformClick();
			});
			Click<EditNewCommand>();
			OnNextDialog(d => d.AcceptButton.PerformClick());
			Click<EditNewCommand>();
			// Both New clicks are expected to add the same placeholder entry and open its
			// properties. Accepting unchanged leaves rows 3 and 4 with one phrase, hence one
			// warning.
			Assert.Equal("This is the term|Other Term:Subterm", shown);
			Assert.Equal(5, editor.GridView.Rows.Count);
			// Add makes the newest row current: 3 sample rows + 2 added gives index 4.
			Assert.Equal(4, editor.GridView.CurrentRow.Index);
			Assert.Equal(new object[] { "This is the term", "This is the term" }, new[] { Row(3).Cells["Phrase"].Value, Row(4).Cells["Phrase"].Value });
			Assert.Equal(1, editor.WarningCount);
		}

		[Fact]
		public void InsertVariableAtCaretOrInPlaceOfSelection()
		{
			CatapultAutoIndexFileEditor editor = Open();
			editor.GridView.CurrentCell = Row(2).Cells["Phrase"];
			object[] listed = null;
			object selectedAtOpen = null;
			OnNextDialog(d =>
			{
				TextBox phrase = (TextBox)Find(d, "sync_attribute_Phrase");
				TextBox term = (TextBox)Find(d, "sync_attribute_IndexTerm");
				// The caret sits after "lic" with nothing selected, so the token is inserted and
				// "licence" becomes "lic$(Version)ence".
				phrase.Select(3, 0);
				OnNextDialog(v =>
				{
					ListBox list = v.Controls.OfType<ListBox>().Single();
					listed = list.Items.Cast<object>().ToArray();
					list.SelectedItem = "Version";
					v.AcceptButton.PerformClick();
				});
				((Button)Find(d, "mInsertVariableButton")).PerformClick();
				Assert.Equal("lic$(Version)ence", phrase.Text);
				Assert.True(phrase.Focused);
				// Selects the first seven characters of the term; the test expects the inserted
				// token to replace them all.
				term.Select(0, 7);
				OnNextDialog(v =>
				{
					// SelectVariableDialog preselects the first name in
					// VariableManager.Instance.Recent. That list is static and shared by all
					// tests, so "Version" comes from the pick just made.
					selectedAtOpen = v.Controls.OfType<ListBox>().Single().SelectedItem;
					v.AcceptButton.PerformClick();
				});
				((Button)Find(d, "mInsertIndexTermVariableButton")).PerformClick();
				Assert.Equal("$(Version)", term.Text);
				Assert.True(term.Focused);
				d.AcceptButton.PerformClick();
			});
			Click<EditPropertiesCommand>();
			// Listed in the order of the Dictionary filled from Sample.xml.
			Assert.Equal(new object[] { "ProductName", "Version", "Company" }, listed);
			Assert.Equal("Version", selectedAtOpen);
			Assert.Equal("lic$(Version)ence", Row(2).Cells["Phrase"].Value);
		}

		[Fact]
		public void CancelInVariableSelectionLeavesText()
		{
			Open();
			string text = null;
			OnNextDialog(d =>
			{
				OnNextDialog(v => v.CancelButton.PerformClick());
				((Button)Find(d, "mInsertVariableButton")).PerformClick();
				text = Find(d, "sync_attribute_Phrase").Text;
				d.CancelButton.PerformClick();
			});
			Click<EditPropertiesCommand>();
			Assert.Equal("installing $(ProductName)", text);
		}

		[Fact]
		public void ShowVariablesShowsEvaluatedColumns()
		{
			CatapultAutoIndexFileEditor editor = Open();
			Click<ShowVariablesCommand>();
			Assert.True(editor.GridView.Columns["EvaluatedPhrase"].Visible && editor.GridView.Columns["EvaluatedIndexTerm"].Visible);
			// EvaluateColumn replaces each $(Name) token with the project value, so $(ProductName)
			// becomes Widget.
			Assert.Equal(new object[] { "installing Widget", "Widget:installing" }, new[] { Row(0).Cells["EvaluatedPhrase"].Value, Row(0).Cells["EvaluatedIndexTerm"].Value });
			Type(Row(1).Cells["IndexTerm"], "$(Company) notes");
			// The test expects an edit of IndexTerm to refresh that row's evaluated cell at once.
			Assert.Equal("Example Ltd notes", Row(1).Cells["EvaluatedIndexTerm"].Value);
			Click<ShowVariablesCommand>();
			Assert.False(editor.GridView.Columns["EvaluatedPhrase"].Visible || editor.GridView.Columns["EvaluatedIndexTerm"].Visible);
			editor.Save();
			Assert.DoesNotContain("Evaluated", File.ReadAllText(mFile));
		}

		[Fact]
		public void DuplicatePhrasesAreReportedAndMarked()
		{
			// CatapultAutoIndexFile.ComputeCurrentWarning counts an entry whose phrase HashSet.Add
			// rejects: a, a, b gives 1.
			CatapultAutoIndexFileEditor editor = Open(Entry("a") + Entry("a") + Entry("b"));
			Label infoBar = editor.Controls.OfType<Label>().Single();
			Assert.Equal(1, editor.WarningCount);
			Assert.Equal(new[] { "Duplicate Phrase(s)", "Duplicate Phrase(s)" }, new[] { editor.CurrentWarning, infoBar.Text });
			Assert.True(infoBar.Visible);
			// Each click flips mShowInfoBar, and UpdateWarnings sets Visible from it.
			Click<ViewToggleShowInfoBarCommand>();
			Assert.False(infoBar.Visible);
			Click<ViewToggleShowInfoBarCommand>();
			Assert.True(infoBar.Visible);
			// Every row whose Phrase value occurs in more than one row is marked: both a rows are,
			// and b is not.
			Assert.Equal(new[] { true, true, false }, editor.GridView.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Phrase"].ErrorText != ""));
			string shown = null;
			OnNextDialog(d =>
			{
				shown = d.Text;
				d.Close();
			});
			Click<MiscCurrentWarningCommand>();
			// The warning box is expected to carry the editor's type label as its caption.
			Assert.Equal("Auto-index Editor", shown);
		}

		[Fact]
		public void WarningGoesWhenTheDuplicateIsChangedOrDeleted()
		{
			CatapultAutoIndexFileEditor editor = Open(Entry("a") + Entry("a") + Entry("b"));
			// Phrases become a, c, b: no duplicate.
			Type(Row(1).Cells["Phrase"], "c");
			AssertNoWarning(editor);
			Type(Row(1).Cells["Phrase"], "a");
			Assert.Equal(1, editor.WarningCount);
			// Type left row 1 current, so Delete removes that second a, leaving a, b.
			Click<EditDeleteCommand>();
			AssertNoWarning(editor);
		}

		private static void AssertNoWarning(CatapultAutoIndexFileEditor editor)
		{
			// All five values are compared in one assert; the warning texts must be empty strings,
			// not null.
			Assert.Equal(new object[] { 0, 0, "", "", false }, new object[] { editor.WarningCount, editor.SevereErrorCount, editor.CurrentWarning, editor.CurrentLongWarning, editor.Controls.OfType<Label>().Single().Visible });
			Assert.All(editor.GridView.Rows.Cast<DataGridViewRow>(), r => Assert.Equal("", r.Cells["Phrase"].ErrorText));
		}

		[Fact]
		public void DeleteRemovesTheSelectedEntry()
		{
			CatapultAutoIndexFileEditor editor = Open();
			editor.GridView.CurrentCell = Row(2).Cells["Phrase"];
			Click<EditDeleteCommand>();
			Assert.Equal(2, editor.GridView.Rows.Count);
			editor.Save();
			// Delete removes the node from Document as well as the row, so the saved file loses
			// it.
			Assert.DoesNotContain("licence", File.ReadAllText(mFile));
		}

		[Fact]
		public void CopyThenPasteAddsADuplicate()
		{
			CatapultAutoIndexFileEditor editor = Open();
			editor.GridView.CurrentCell = Row(2).Cells["Phrase"];
			Click<EditCopyCommand>();
			Click<EditPasteCommand>();
			// Paste appends a clone at the end as row 3, and Copy leaves row 2 in place.
			Assert.Equal(new object[] { "licence", "licence" }, new[] { Row(2).Cells["Phrase"].Value, Row(3).Cells["Phrase"].Value });
			Assert.Equal("Duplicate Phrase(s)", editor.CurrentWarning);
		}

		[Fact]
		public void CutThenPasteMovesTheEntryToTheEnd()
		{
			CatapultAutoIndexFileEditor editor = Open();
			// The current row is row 0 after opening, so Cut removes the first entry. Paste then
			// appends it after the other two.
			Click<EditCutCommand>();
			Assert.Equal(2, editor.GridView.Rows.Count);
			Click<EditPasteCommand>();
			Assert.Equal(new object[] { "release notes", "licence", "installing $(ProductName)" }, editor.GridView.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Phrase"].Value));
		}

		[Fact]
		public void EditCommandsWithNoSelectionDoNothing()
		{
			CatapultAutoIndexFileEditor editor = Open();
			// Clearing the current cell raises CurrentCellChanged, which reruns UpdateCommands.
			// With no CurrentRow, nothing is selected. Paste is off too, because this editor has
			// copied nothing yet.
			editor.GridView.CurrentCell = null;
			Assert.Equal(new[] { false, false, false, false, false }, new[] { Button<EditPropertiesCommand>().Enabled, Button<EditCutCommand>().Enabled, Button<EditCopyCommand>().Enabled, Button<EditDeleteCommand>().Enabled, Button<EditPasteCommand>().Enabled });
			Click<EditDeleteCommand>();
			Click<EditPasteCommand>();
			Assert.Equal(3, editor.GridView.Rows.Count);
			Assert.False(editor.Dirty);
		}
	}
}
