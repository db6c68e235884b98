// Stand-in for the host's TELTATRO.CatapultProjectKit: a project with its variables, and the model of
// an auto-index file that counts its duplicate phrases.

using System.Collections.Generic;
using System.Xml;

namespace TELTATRO.CatapultProjectKit
{
	/// <summary>
	/// A project read from a file of this form: &lt;Project&gt;&lt;Variable Name="N" Value="V" /&gt;&lt;/Project&gt;.
	/// </summary>
	public class CatapultProject
	{
		public readonly Dictionary<string, string> Variables = new Dictionary<string, string>();

		public CatapultProject(string path)
		{
			XmlDocument document = new XmlDocument();
			document.Load(path);
			foreach (XmlElement variable in document.SelectNodes("/Project/Variable"))
			{
				Variables[variable.GetAttribute("Name")] = variable.GetAttribute("Value");
			}
		}
	}

	public class CatapultAutoIndexFile
	{
		public const string Extension = ".aix";

		public XmlDocument Document;

		/// <summary>
		/// How many entries repeat the phrase of an earlier entry.
		/// </summary>
		public int DuplicateTermCount;

		public CatapultAutoIndexFile(CatapultProject project)
		{
		}

		public void ComputeCurrentWarning()
		{
			HashSet<string> phrases = new HashSet<string>();
			DuplicateTermCount = 0;
			foreach (XmlElement entry in Document.SelectNodes("//AutoIndex"))
			{
				if (!phrases.Add(entry.GetAttribute("Phrase"))) DuplicateTermCount++;
			}
		}
	}
}
