/*
 * Presents an auto-index file as a grid with one row per AutoIndex element, showing Phrase,
 * IndexTerm and IgnoreCase plus two display-only columns, EvaluatedPhrase and EvaluatedIndexTerm,
 * which EvaluateColumn fills from the source columns. OnOpened takes the project from the root
 * editor, wraps the open document in a CatapultAutoIndexFile, evaluates every row and hides the
 * two derived columns, and ShowVariablesCommand later toggles them. Any cell edit re-runs
 * evaluation, and SetColumn drops edits aimed at the derived columns. Properties open
 * AutoIndexBasicDialogPage, which also opens right after a new row is added, and warnings report
 * the duplicate-phrase count that the file object computes.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.AppKit;
using TELTATRO.GridViewEditorKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CatapultProjectUserInterfaceKit;
using System.Xml.XPath;

// Strings:
//	1: Phrase
//	2: Index Term
//	3: Use colons (:) to separate levels.
//	4: Auto-index
//	7: Auto-index Editor
//	8: Duplicate Phrase(s)
//	9: {0} Issue(s)
//	10: Current Issues:
//	11: {0} Duplicate Phrase(s)
//	12: This is the term
//	13: Other Term:Subterm
//	17: Select Variable
//	18: Select Variable
//	19: Ignore case
//	20: Evaluated Phrase
//	21: Evaluated Index Term
//	22: Ignore Case

namespace TELTATRO.CatapultAutoIndexFileEditorKit
{
	// Auto-Index specific stuff
	
	public partial class CatapultAutoIndexFileEditor : GridViewEditor
	{
		/// <summary>
		/// Created in OnOpened over the editor's document, and ComputeCurrentWarning reads from it,
		/// so it is null until the editor has been opened.
		/// </summary>
		private CatapultAutoIndexFile mAutoIndexFile;

		/// <summary>
		/// Set in OnOpened only when the root editor's current project is a CatapultProject;
		/// otherwise it stays null.
		/// </summary>
		private CatapultProject mProject;
		
		public CatapultAutoIndexFile AutoIndexFile
		{
			get { return mAutoIndexFile; }
		}

		public CatapultProject Project
		{
			get
			{
				return mProject; 
			}
		}
		
		public override bool CanRunProperties
		{
			get { return true; }
		}
		
		public override object GetDisplayColumn(XmlNode root, string attribute)
		{
			return base.GetDisplayColumn(root, attribute);
		}
		
		public override string RegistryRoot
		{
			get { return "CatapultAutoIndexFileEditor"; }
		}
		
		public override string TypeLabel
		{
			get { return LocalizedStrings.Get(7, "Auto-index Editor"); }
		}
		
		public override bool IsRow(XmlNode root)
		{
			// Only elements named AutoIndex become grid rows.
			return root.Name == "AutoIndex";
		}

		protected override void LoadColumns(GridViewPaneView view)
		{
			// The two phrase columns get the info text style, while the index-term columns keep
			// the default.
			view.AddStandardTextColumn("Phrase", LocalizedStrings.Get(1, "Phrase"), true).DefaultCellStyle = DataGridViewHelper.CreateInfoTextCellStyle();
			view.AddStandardTextColumn("EvaluatedPhrase", LocalizedStrings.Get(20, "Evaluated Phrase"), true).DefaultCellStyle = DataGridViewHelper.CreateInfoTextCellStyle();
			view.AddStandardTextColumn("IndexTerm", LocalizedStrings.Get(2, "Index Term"), true);
			view.AddStandardTextColumn("EvaluatedIndexTerm", LocalizedStrings.Get(21, "Evaluated Index Term"), true);
			view.AddStandardColumn<DataGridViewDisableCheckBoxColumn>("IgnoreCase", LocalizedStrings.Get(22, "Ignore Case"), true).AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			LoadFillerColumn(view);
			// Phrase is the row key, and MakeUnique below does nothing, so a repeated phrase is
			// kept as entered.
			view.UniqueKeyColumns.Add("Phrase");
		}

		protected override void MakeUnique(XmlNode node) {}

		public override Dialog CreatePropertiesDialog()
		{
			AutoIndexBasicDialogPage dialog = new AutoIndexBasicDialogPage();
			dialog.HelpSystemCSHID = "Properties_Dialog_Auto_Index_Set";
			return dialog;
		}
		
		public override void SetColumn(XmlNode root, string attribute, string value)
		{
			// EvaluatedPhrase and EvaluatedIndexTerm are derived for display only, so an edit to them
			// must never be written back to the node.
			if (attribute == "EvaluatedPhrase" || attribute == "EvaluatedIndexTerm") return; // these attributes are just display
			base.SetColumn(root, attribute, value);
		}

		public override void OnAfterNewAdded(CommandContext cc)
		{
			// Opens the properties dialog straight after a row is added so the new entry can be
			// filled in.
			OnEditPropertiesCommand(cc);
		}
		
		public override bool OnCommand(CommandContext cc)
		{
			// Intercepts only ShowVariablesCommand; every other command goes to the base editor.
			if (cc.Command is ShowVariablesCommand) return OnShowVariablesCommand(cc);

			return base.OnCommand(cc);
		}
		
		/// <summary>
		/// Starts false, matching the two evaluated columns being hidden at the end of OnOpened,
		/// and each toggle flips it together with their visibility.
		/// </summary>
		private bool mShowVariables = false;
		
		public bool OnShowVariablesCommand(CommandContext cc)
		{
			// During the update pass the command is only enabled, using CanRunProperties, which is
			// always true here.
			if (cc.InUpdate)
			{
				cc.Enabled = this.CanRunProperties ;
				return true;
			}	
		
			if (mShowVariables)
			{
				// turn off showing variables next to text strings
				GridView.Columns["EvaluatedPhrase"].Visible = false;
				GridView.Columns["EvaluatedIndexTerm"].Visible = false;
				mShowVariables = false;
			}
			else
			{
				// turn on showing variables next to text strings
				GridView.Columns["EvaluatedPhrase"].Visible = true;
				GridView.Columns["EvaluatedIndexTerm"].Visible = true;
				mShowVariables = true;
			}
			GridView.Refresh();
			return false;
		}

		protected override void BuildStandardToolStripItems(ToolStrip strip)
		{
			// The label and the edit buttons are added only when no menu strip is used, while the
			// info-bar toggle depends only on EnableInfoBar.
			if (!this.CanUseMenuStrip && this.TypeLabel != null) Command.AddLabelTo(strip, this.TypeLabel);

			if (this.EnableInfoBar) new ViewToggleShowInfoBarCommand().AddTo(this, strip);
			if (!this.CanUseMenuStrip)
			{
				if (this.EnableInfoBar) Command.AddSeparatorTo(strip);

				new EditNewCommand().AddTo(this, strip);
				Command.AddSeparatorTo(strip);
				new EditPropertiesCommand().AddTo(this, strip);
				Command.AddSeparatorTo(strip);
				new EditCutCommand().AddTo(this, strip);
				new EditCopyCommand().AddTo(this, strip);
				new EditPasteCommand().AddTo(this, strip);
				new EditDeleteCommand().AddTo(this, strip);

				Command.AddSeparatorTo(strip);
				new MiscCurrentWarningCommand().AddTo(this, strip);
				Command.AddSeparatorTo(strip);
				new ShowVariablesCommand().AddTo(this, strip);
			}
		}

		public CatapultAutoIndexFileEditor()
		{
			this.HideExtension = true;
			this.SmallTypeImage = this.LoadSmallImageForExtension(CatapultAutoIndexFile.Extension);
			this.HelpSystemCSHID = "Auto_Index_Editor";
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);
		}

		override public string CreateNewItemSource()
		{
			string phrase = LocalizedStrings.Get(12, "This is the term");
			string indexTerm = LocalizedStrings.Get(13, "Other Term:Subterm");
			// With the default strings this yields <AutoIndex Phrase="This is the term"
			// IndexTerm="Other Term:Subterm"></AutoIndex>, and no IgnoreCase attribute is written.
			return string.Format(@"<AutoIndex Phrase=""{0}"" IndexTerm=""{1}""></AutoIndex>", phrase, indexTerm);
		}
		
		public override void Init()
		{
			base.Init();
			// Every cell change re-evaluates both derived columns through EvaluateVariables with
			// no specific row.
			GridView.CellValueChanged += new DataGridViewCellEventHandler(GridView_CellValueChanged);
			GridView.RowHeadersVisible = false;
		}
		
		public void GridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			EvaluateVariables(null);
		}
		
		/// <summary>
		/// Evaluates the phrase first and then the index term, each into its display-only companion
		/// column.
		/// </summary>
		private void EvaluateVariables(DataGridViewRow row = null)
		{
			EvaluateColumn(row, "Phrase", "EvaluatedPhrase");
			EvaluateColumn(row, "IndexTerm", "EvaluatedIndexTerm");
		}

		protected override void OnOpened()
		{
			// The project is resolved before the file object is built, since CatapultAutoIndexFile
			// takes it in its constructor.
			if (mProject == null && RootEditor.GetCurrentProject() is CatapultProject) 
			{
				mProject = RootEditor.GetCurrentProject() as CatapultProject;
			}
			mAutoIndexFile = new CatapultAutoIndexFile(this.Project);
			
			mAutoIndexFile.Document = Document;

			base.OnOpened();
			// The increment here and the decrement after the loop must stay paired.
			GridView.DisableOperations++;	// we want no warning dialogs to pop when setting dirty to false below

			// Evaluate phrase at startup
			foreach (DataGridViewRow row in GridView.Rows)
			{
				EvaluateVariables(row);
			}
			
			GridView.DisableOperations--;

			// The derived columns start hidden until ShowVariablesCommand shows them.
			GridView.Columns["EvaluatedPhrase"].Visible = false;
			GridView.Columns["EvaluatedIndexTerm"].Visible = false;
		}

		public override void ComputeCurrentWarning()
		{
			base.ComputeCurrentWarning();

			// Must run before DuplicateTermCount is read so that the count is current.
			mAutoIndexFile.ComputeCurrentWarning();
			int duplicateTermCount = mAutoIndexFile.DuplicateTermCount;
			int severeErrorCount = 0;
			
			// With no duplicates, both counts and both messages are cleared and the method returns
			// early.
			if (duplicateTermCount == 0 && severeErrorCount == 0)
			{
				// no errors.
				this.SevereErrorCount = this.WarningCount = 0;
				this.CurrentWarning = this.CurrentLongWarning = "";
				return;
			}

			// For example, 3 duplicate phrases set WarningCount to 3 and SevereErrorCount to 0,
			// and the short and long warnings are then the same formatted text from string 8.
			this.SevereErrorCount = severeErrorCount;
			this.WarningCount = duplicateTermCount;
			
			if (duplicateTermCount > 0 && severeErrorCount == 0)
			{
				this.CurrentWarning = string.Format(LocalizedStrings.Get(8, "Duplicate Phrase(s)"), duplicateTermCount);
				this.CurrentLongWarning = this.CurrentWarning;
			}
			else
			{
				this.CurrentWarning = string.Format(LocalizedStrings.Get(9,"{0} Issue(s)"), severeErrorCount + duplicateTermCount);
				StringBuilder builder = new StringBuilder();
				builder.AppendLine(LocalizedStrings.Get(10, "Current Issues:"));
				builder.AppendLine(string.Format(LocalizedStrings.Get(11, "{0} Duplicate Phrase(s)"), duplicateTermCount));
				this.CurrentLongWarning = builder.ToString();
			}
		}
	}
}
