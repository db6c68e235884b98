/*
 * Edits one auto-index entry in a dialog: a phrase box with an Ignore case check box, and an
 * index-term box whose levels are separated by colons. Each box has its own button that opens
 * SelectVariableDialog and splices the chosen variable into that box at the caret. The project for
 * the variable list is read from the editor that opened the dialog, so the dialog relies on being
 * launched by CatapultAutoIndexFileEditor. InitLocalizedStrings replaces the English texts set by
 * the designer with localized ones.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.CatapultProjectUserInterfaceKit;
using TELTATRO.XmlKit;
using System.Xml.XPath;
using TELTATRO.CatapultProjectKit;
using System.Collections.Generic;
using System.Xml.Schema;

// Strings:
// 1: Phrase
// 2: Index Term
// 3: Use colons (:) to separate levels.
// 4: Auto-index
// 17: Select Variable
// 18: Select Variable
// 19: Ignore case
namespace TELTATRO.CatapultAutoIndexFileEditorKit
{
	public class AutoIndexBasicDialogPage : Dialog
	{
		public CatapultProject Project
		{
			// Read from the calling editor on each access rather than kept in a field.
			get { return (FindCallerEditor() as CatapultAutoIndexFileEditor).Project; }
		}
		
		public AutoIndexBasicDialogPage()
		{
			InitializeComponent();
			// Both variable buttons use the same command image list and its first image, and their
			// tooltips come from separate string ids 17 and 18.
			mInsertVariableButton.ImageList = ExternalImageManager.Shared.GetImageList(new Url("resources:Images/Commands/TextInsertVariableCommand.Image.bmp"));
			mInsertVariableButton.ImageIndex = 0;
			SetToolTip(mInsertVariableButton, LocalizedStrings.Get(17, "Select Variable"));

			mInsertIndexTermVariableButton.ImageList = ExternalImageManager.Shared.GetImageList(new Url("resources:Images/Commands/TextInsertVariableCommand.Image.bmp"));
			mInsertIndexTermVariableButton.ImageIndex = 0;
			SetToolTip(mInsertIndexTermVariableButton, LocalizedStrings.Get(18, "Select Variable"));
		}
		
		public override void InitLocalizedStrings ()
		{
			// Runs after the base setup and overwrites the designer's literal texts using the ids
			// listed at the top of the file, while OK and Cancel use shared strings.
			base.InitLocalizedStrings ();
			mIndexTermGroupBox.Text = LocalizedStrings.Get(2, "Index Term");
			label1.Text = LocalizedStrings.Get(3, "Use colons (:) to separate levels.");
			groupBox1.Text = LocalizedStrings.Get(1, "Phrase");
			this.Text = LocalizedStrings.Get(4, "Auto-index");
			sync_attribute_IgnoreCase.Text = LocalizedStrings.Get(19, "Ignore case");
			mCancel.Text = SharedStrings.DialogCancel;
			mOK.Text = SharedStrings.DialogOK;
		}
		
		protected override void OnAcceptInput(EventArgs e)
		{
			// These overrides only pass through to Dialog and add no behaviour of their own.
			base.OnAcceptInput(e);
		}
		protected override bool OnControlClicked(Control c)
		{
			return base.OnControlClicked(c);
		}
		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
		}
		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);

			// Puts the caret in the phrase box once the dialog is shown, so typing starts there.
			sync_attribute_Phrase.Select();
		}
		protected override void OnUpdateUI(Control e)
		{
			base.OnUpdateUI(e);
		}
		protected override void OnValidateInput(CancelEventArgs e)
		{
			base.OnValidateInput(e);
		}

		private void mInsertVariableButton_Click(object sender, EventArgs e)
		{
			InsertVariable(sync_attribute_Phrase);
		}

		private void mInsertIndexTermVariableButton_Click(object sender, EventArgs e)
		{
			InsertVariable(sync_attribute_IndexTerm);
		}
		
		/// <summary>
		/// Shared by both buttons. For example, with text "abcdef", the caret at 2 and 2 characters
		/// selected, "cd" is removed to give "abef", and the formatted variable is then inserted at
		/// index 2, between "ab" and "ef". Nothing changes if the picker is cancelled.
		/// </summary>
		private void InsertVariable(TextBox textbox)
		{
			using(SelectVariableDialog dialog = new SelectVariableDialog())
			{
				dialog.Project = Project;
			
				if (dialog.Run(this) == DialogResult.OK)
				{
					// Captured before Text is reassigned, because replacing Text resets the
					// selection.
					int selectionStart = textbox.SelectionStart;
					string textToInsert = VariableFormatter.FormatTextVariable(dialog.Selected);
					if (textbox.SelectionLength > 0)
					{
						textbox.Text = textbox.Text.Remove(selectionStart, textbox.SelectionLength);
					}
					textbox.Text = textbox.Text.Insert(selectionStart, textToInsert);
					// Records the pick in the recent-variable list and returns focus to the edited
					// box.
					VariableManager.Instance.AddToRecent(dialog.Selected);
					textbox.Focus();
				}
			}
		}
		
		#region non-user code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			groupBox1 = new System.Windows.Forms.GroupBox();
			sync_attribute_IgnoreCase = new System.Windows.Forms.CheckBox();
			sync_attribute_Phrase = new System.Windows.Forms.TextBox();
			mInsertVariableButton = new System.Windows.Forms.Button();
			mIndexTermGroupBox = new System.Windows.Forms.GroupBox();
			mInsertIndexTermVariableButton = new System.Windows.Forms.Button();
			label1 = new System.Windows.Forms.Label();
			sync_attribute_IndexTerm = new System.Windows.Forms.TextBox();
			mOK = new System.Windows.Forms.Button();
			mCancel = new System.Windows.Forms.Button();
			groupBox1.SuspendLayout();
			mIndexTermGroupBox.SuspendLayout();
			SuspendLayout();
			// 
			// groupBox1
			// 
			groupBox1.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			groupBox1.Controls.Add(sync_attribute_IgnoreCase);
			groupBox1.Controls.Add(sync_attribute_Phrase);
			groupBox1.Controls.Add(mInsertVariableButton);
			groupBox1.Location = new System.Drawing.Point(13, 13);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new System.Drawing.Size(460, 177);
			groupBox1.TabIndex = 2;
			groupBox1.TabStop = false;
			groupBox1.Text = "Phrase";
			// 
			// sync_attribute_IgnoreCase
			// 
			sync_attribute_IgnoreCase.AutoSize = true;
			sync_attribute_IgnoreCase.Location = new System.Drawing.Point(18, 145);
			sync_attribute_IgnoreCase.Name = "sync_attribute_IgnoreCase";
			sync_attribute_IgnoreCase.Size = new System.Drawing.Size(82, 17);
			sync_attribute_IgnoreCase.TabIndex = 18;
			sync_attribute_IgnoreCase.Text = "Ignore case";
			sync_attribute_IgnoreCase.UseVisualStyleBackColor = true;
			// 
			// sync_attribute_Phrase
			// 
			sync_attribute_Phrase.Anchor = (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			sync_attribute_Phrase.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			sync_attribute_Phrase.Location = new System.Drawing.Point(18, 29);
			sync_attribute_Phrase.Multiline = true;
			sync_attribute_Phrase.Name = "sync_attribute_Phrase";
			sync_attribute_Phrase.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			sync_attribute_Phrase.Size = new System.Drawing.Size(386, 109);
			sync_attribute_Phrase.TabIndex = 0;
			// 
			// mInsertVariableButton
			// 
			mInsertVariableButton.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			mInsertVariableButton.Location = new System.Drawing.Point(410, 114);
			mInsertVariableButton.Name = "mInsertVariableButton";
			mInsertVariableButton.Size = new System.Drawing.Size(30, 24);
			mInsertVariableButton.TabIndex = 17;
			mInsertVariableButton.Click += new System.EventHandler(mInsertVariableButton_Click);
			// 
			// mIndexTermGroupBox
			// 
			mIndexTermGroupBox.Anchor = (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			mIndexTermGroupBox.Controls.Add(mInsertIndexTermVariableButton);
			mIndexTermGroupBox.Controls.Add(label1);
			mIndexTermGroupBox.Controls.Add(sync_attribute_IndexTerm);
			mIndexTermGroupBox.Location = new System.Drawing.Point(13, 196);
			mIndexTermGroupBox.Name = "mIndexTermGroupBox";
			mIndexTermGroupBox.Size = new System.Drawing.Size(460, 151);
			mIndexTermGroupBox.TabIndex = 3;
			mIndexTermGroupBox.TabStop = false;
			mIndexTermGroupBox.Text = "Index Term";
			// 
			// mInsertIndexTermVariableButton
			// 
			mInsertIndexTermVariableButton.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			mInsertIndexTermVariableButton.Location = new System.Drawing.Point(409, 43);
			mInsertIndexTermVariableButton.Name = "mInsertIndexTermVariableButton";
			mInsertIndexTermVariableButton.Size = new System.Drawing.Size(30, 24);
			mInsertIndexTermVariableButton.TabIndex = 18;
			mInsertIndexTermVariableButton.Click += new System.EventHandler(mInsertIndexTermVariableButton_Click);
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(15, 26);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(161, 13);
			label1.TabIndex = 4;
			label1.Text = "Use colons (:) to separate levels.";
			// 
			// sync_attribute_IndexTerm
			// 
			sync_attribute_IndexTerm.AcceptsReturn = true;
			sync_attribute_IndexTerm.Anchor = (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			sync_attribute_IndexTerm.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			sync_attribute_IndexTerm.Location = new System.Drawing.Point(18, 44);
			sync_attribute_IndexTerm.Name = "sync_attribute_IndexTerm";
			sync_attribute_IndexTerm.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			sync_attribute_IndexTerm.Size = new System.Drawing.Size(386, 22);
			sync_attribute_IndexTerm.TabIndex = 2;
			// 
			// mOK
			// 
			mOK.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			mOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			mOK.Location = new System.Drawing.Point(303, 353);
			mOK.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			mOK.Name = "mOK";
			mOK.Size = new System.Drawing.Size(85, 23);
			mOK.TabIndex = 5;
			mOK.Text = "OK";
			// 
			// mCancel
			// 
			mCancel.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			mCancel.Location = new System.Drawing.Point(394, 353);
			mCancel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			mCancel.Name = "mCancel";
			mCancel.Size = new System.Drawing.Size(79, 23);
			mCancel.TabIndex = 6;
			mCancel.Text = "Cancel";
			// 
			// AutoIndexBasicDialogPage
			// 
			AcceptButton = mOK;
			CancelButton = mCancel;
			ClientSize = new System.Drawing.Size(485, 387);
			Controls.Add(mOK);
			Controls.Add(mIndexTermGroupBox);
			Controls.Add(mCancel);
			Controls.Add(groupBox1);
			MaximizeBox = false;
			MinimizeBox = false;
			MinimumSize = new System.Drawing.Size(492, 426);
			Name = "AutoIndexBasicDialogPage";
			Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
			RunOperationOnAccept = true;
			SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			Text = "Auto-index";
			TopMost = true;
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			mIndexTermGroupBox.ResumeLayout(false);
			mIndexTermGroupBox.PerformLayout();
			ResumeLayout(false);

		}
		#endregion
		#endregion
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox sync_attribute_Phrase;
		private System.Windows.Forms.GroupBox mIndexTermGroupBox;
		private System.Windows.Forms.TextBox sync_attribute_IndexTerm;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button mInsertVariableButton;
		private System.Windows.Forms.Button mInsertIndexTermVariableButton;
		private System.Windows.Forms.CheckBox sync_attribute_IgnoreCase;
		private System.Windows.Forms.Button mOK;
		private System.Windows.Forms.Button mCancel;
	}
}
