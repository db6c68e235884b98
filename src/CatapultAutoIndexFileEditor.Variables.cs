using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using TELTATRO.CatapultProjectUserInterfaceKit;

namespace TELTATRO.CatapultAutoIndexFileEditorKit
{
	// The evaluated-variable columns
	
	public partial class CatapultAutoIndexFileEditor
	{
		/// <summary>
		/// Set while the evaluated cells are written, so that the CellValueChanged that each write
		/// raises does not evaluate again.
		/// </summary>
		private bool mEvaluating;

		/// <summary>
		/// Shows the text of attribute, each variable token replaced by that variable's value in
		/// Project, in the evaluatedAttribute cell of row, or of every row when row is null. The
		/// cells are written with operations disabled, so the file never gains the attribute.
		/// </summary>
		private void EvaluateColumn(DataGridViewRow row, string attribute, string evaluatedAttribute)
		{
			if (mEvaluating) return;
			mEvaluating = true;
			GridView.DisableOperations++;
			foreach (DataGridViewRow each in row == null ? GridView.Rows : (IEnumerable)new DataGridViewRow[] { row })
			{
				string text = each.Cells[attribute].Value as string;
				if (text != null && Project != null)
				{
					foreach (KeyValuePair<string, string> variable in Project.Variables)
					{
						text = text.Replace(VariableFormatter.FormatTextVariable(variable.Key), variable.Value);
					}
				}
				each.Cells[evaluatedAttribute].Value = text;
			}
			GridView.DisableOperations--;
			mEvaluating = false;
		}
	}
}
