// Stand-in for the host's TELTATRO.GridViewEditorKit: an editor that shows the entries of an XML file
// as grid rows, with its tool strip, info bar, properties dialog, cut, copy, paste and conflict marks.

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;

namespace TELTATRO.GridViewEditorKit
{
	public class GridViewControl : DataGridView
	{
		/// <summary>
		/// While above zero, a cell change is the editor's own: not written to the file, not dirty.
		/// </summary>
		public int DisableOperations;
	}

	public class GridViewPaneView
	{
		private DataGridView mGrid;

		/// <summary>
		/// Columns whose value no two rows may share; the cells of rows that do are marked.
		/// </summary>
		public readonly List<string> UniqueKeyColumns = new List<string>();

		public GridViewPaneView(DataGridView grid)
		{
			mGrid = grid;
		}

		public DataGridViewColumn AddStandardTextColumn(string name, string header, bool visible)
		{
			return AddStandardColumn<DataGridViewTextBoxColumn>(name, header, visible);
		}

		public T AddStandardColumn<T>(string name, string header, bool visible) where T : DataGridViewColumn, new()
		{
			T column = new T();
			column.Name = name;
			column.HeaderText = header;
			column.Visible = visible;
			mGrid.Columns.Add(column);
			return column;
		}
	}

	public static class DataGridViewHelper
	{
		public static DataGridViewCellStyle CreateInfoTextCellStyle()
		{
			DataGridViewCellStyle style = new DataGridViewCellStyle();
			style.BackColor = SystemColors.Info;
			style.ForeColor = SystemColors.InfoText;
			return style;
		}
	}

	public class DataGridViewDisableCheckBoxColumn : DataGridViewCheckBoxColumn
	{
	}

	/// <summary>
	/// Opens an XML file into Document, one grid row per node that IsRow accepts, each cell from
	/// GetDisplayColumn; a user's cell edit goes through SetColumn; Save writes Document back.
	/// </summary>
	public abstract class GridViewEditor : UserControl
	{
		public readonly GridViewControl GridView = new GridViewControl();
		private ToolStrip mToolStrip = new ToolStrip();
		private Label mInfoBar = new Label();
		private bool mShowInfoBar = true;
		private GridViewPaneView mView;
		private string mPath;
		private XmlNode mCopied;

		public RootEditor RootEditor { get; set; }
		public XmlDocument Document { get; private set; }
		public bool Dirty { get; private set; }
		public bool CanUseMenuStrip { get; set; }
		public bool EnableInfoBar { get; set; } = true;
		public bool HideExtension { get; set; }
		public Image SmallTypeImage { get; set; }
		public string HelpSystemCSHID { get; set; }
		public int SevereErrorCount { get; set; }
		public int WarningCount { get; set; }
		public string CurrentWarning { get; set; }
		public string CurrentLongWarning { get; set; }

		public virtual bool CanRunProperties
		{
			get { return false; }
		}
		public abstract string RegistryRoot { get; }
		public abstract string TypeLabel { get; }
		public abstract bool IsRow(XmlNode node);
		protected abstract void LoadColumns(GridViewPaneView view);
		protected abstract void MakeUnique(XmlNode node);
		public abstract Dialog CreatePropertiesDialog();
		public abstract string CreateNewItemSource();
		protected abstract void BuildStandardToolStripItems(ToolStrip strip);
		public virtual void OnAfterNewAdded(CommandContext cc) {}
		public virtual void Init() {}

		protected GridViewEditor()
		{
			GridView.Dock = DockStyle.Fill;
			GridView.AllowUserToAddRows = false;
			GridView.AllowUserToDeleteRows = false;
			GridView.CellValueChanged += GridView_CellValueChanged;
			GridView.CurrentCellChanged += delegate { UpdateCommands(); };
			mInfoBar.Dock = DockStyle.Top;
			Controls.Add(GridView);
			Controls.Add(mInfoBar);
			Controls.Add(mToolStrip);
		}

		public void Open(string path)
		{
			mPath = path;
			Document = new XmlDocument();
			Document.Load(path);
			Init();
			mView = new GridViewPaneView(GridView);
			LoadColumns(mView);
			BuildStandardToolStripItems(mToolStrip);
			foreach (XmlNode node in Document.SelectNodes("//*"))
			{
				if (!IsRow(node)) continue;
				// A row is filled before it joins the grid, so that loading raises no cell change.
				DataGridViewRow row = new DataGridViewRow();
				row.CreateCells(GridView);
				GridView.Rows.Add(LoadRow(row, node));
			}
			OnOpened();
		}

		public void Save()
		{
			GridView.EndEdit();
			Document.Save(mPath);
			Dirty = false;
		}

		public Image LoadSmallImageForExtension(string extension)
		{
			// The host's file type images are not here.
			return new Bitmap(16, 16);
		}

		protected void LoadFillerColumn(GridViewPaneView view)
		{
			DataGridViewColumn filler = view.AddStandardTextColumn("Filler", "", true);
			filler.ReadOnly = true;
			filler.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
		}

		public virtual object GetDisplayColumn(XmlNode node, string attribute)
		{
			return node.Attributes[attribute]?.Value;
		}

		public virtual void SetColumn(XmlNode node, string attribute, string value)
		{
			((XmlElement)node).SetAttribute(attribute, value);
		}

		protected virtual void OnOpened()
		{
			UpdateWarnings();
		}

		/// <summary>
		/// Marks the cells of rows that share a value in a unique key column.
		/// </summary>
		public virtual void ComputeCurrentWarning()
		{
			foreach (string key in mView.UniqueKeyColumns)
			{
				ILookup<object, DataGridViewRow> rows = GridView.Rows.Cast<DataGridViewRow>().ToLookup(r => r.Cells[key].Value);
				foreach (DataGridViewRow row in GridView.Rows)
				{
					row.Cells[key].ErrorText = rows[row.Cells[key].Value].Count() > 1 ? "Another row has this value." : "";
				}
			}
		}

		public virtual bool OnCommand(CommandContext cc)
		{
			Command c = cc.Command;
			XmlNode selected = GridView.CurrentRow?.Tag as XmlNode;
			bool known = true;
			if (c is EditPasteCommand) cc.Enabled = mCopied != null;
			else if (c is EditPropertiesCommand) cc.Enabled = CanRunProperties && selected != null;
			else if (c is EditCutCommand || c is EditCopyCommand || c is EditDeleteCommand) cc.Enabled = selected != null;
			else if (c is MiscCurrentWarningCommand) cc.Enabled = !string.IsNullOrEmpty(CurrentLongWarning);
			else cc.Enabled = known = c is EditNewCommand || c is ViewToggleShowInfoBarCommand;
			if (cc.InUpdate || !cc.Enabled) return known;

			if (c is EditNewCommand)
			{
				XmlDocumentFragment fragment = Document.CreateDocumentFragment();
				fragment.InnerXml = CreateNewItemSource();
				Add(fragment.FirstChild);
				OnAfterNewAdded(cc);
			}
			else if (c is EditPropertiesCommand) OnEditPropertiesCommand(cc);
			else if (c is EditPasteCommand) Add(mCopied.Clone());
			else if (c is MiscCurrentWarningCommand) MessageBox.Show(this, CurrentLongWarning, TypeLabel);
			else if (c is ViewToggleShowInfoBarCommand)
			{
				mShowInfoBar = !mShowInfoBar;
				UpdateWarnings();
			}
			else
			{
				if (!(c is EditDeleteCommand)) mCopied = selected.Clone();
				if (!(c is EditCopyCommand))
				{
					selected.ParentNode.RemoveChild(selected);
					GridView.Rows.Remove(GridView.CurrentRow);
					Changed();
				}
			}
			UpdateCommands();
			return true;
		}

		/// <summary>
		/// Runs the properties dialog on the selected row's node and refreshes the row on OK.
		/// </summary>
		public void OnEditPropertiesCommand(CommandContext cc)
		{
			XmlNode node = GridView.CurrentRow?.Tag as XmlNode;
			if (node == null || !CanRunProperties) return;
			using (Dialog dialog = CreatePropertiesDialog())
			{
				dialog.Node = node;
				if (dialog.Run(this) != DialogResult.OK) return;
			}
			LoadRow(GridView.CurrentRow, node);
			Changed();
		}

		private void Add(XmlNode node)
		{
			Document.DocumentElement.AppendChild(node);
			MakeUnique(node);
			DataGridViewRow row = LoadRow(GridView.Rows[GridView.Rows.Add()], node);
			GridView.CurrentCell = row.Cells[GridView.Columns.Cast<DataGridViewColumn>().First(c => c.Visible).Index];
			Changed();
		}

		private DataGridViewRow LoadRow(DataGridViewRow row, XmlNode node)
		{
			GridView.DisableOperations++;
			row.Tag = node;
			foreach (DataGridViewColumn column in GridView.Columns)
			{
				object value = GetDisplayColumn(node, column.Name);
				if (column is DataGridViewCheckBoxColumn) value = "true".Equals(value as string, StringComparison.OrdinalIgnoreCase);
				row.Cells[column.Index].Value = value;
			}
			GridView.DisableOperations--;
			return row;
		}

		private void GridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (GridView.DisableOperations > 0 || e.RowIndex < 0) return;
			DataGridViewRow row = GridView.Rows[e.RowIndex];
			object value = row.Cells[e.ColumnIndex].Value;
			SetColumn((XmlNode)row.Tag, GridView.Columns[e.ColumnIndex].Name, value is bool ? ((bool)value ? "true" : "false") : value as string);
			Changed();
		}

		private void Changed()
		{
			Dirty = true;
			UpdateWarnings();
		}

		private void UpdateWarnings()
		{
			ComputeCurrentWarning();
			mInfoBar.Text = CurrentWarning;
			mInfoBar.Visible = mShowInfoBar && !string.IsNullOrEmpty(CurrentWarning);
			UpdateCommands();
		}

		/// <summary>
		/// Asks OnCommand, with InUpdate, whether each tool strip command is enabled.
		/// </summary>
		private void UpdateCommands()
		{
			foreach (ToolStripItem item in mToolStrip.Items)
			{
				if (!(item.Tag is Command)) continue;
				CommandContext cc = new CommandContext((Command)item.Tag, true);
				OnCommand(cc);
				item.Enabled = cc.Enabled;
			}
		}
	}
}
