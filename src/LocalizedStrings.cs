// This file is CS so that it can be shared.

using TELTATRO.CoreKit;

namespace TELTATRO.CatapultAutoIndexFileEditorKit
{
	internal abstract class LocalizedStrings : StringManager
	{
		/// <summary>
		/// Each overload forwards to StringManager with typeof(LocalizedStrings) as the lookup
		/// type, plus the numeric id and the fallback text written at the call site.
		/// </summary>
		public static string Get(int id, string s)
		{
			return StringManager.Get(typeof(LocalizedStrings), id, s);
		}
		public static string Get(StringList langs, int id, string s)
		{
			return StringManager.Get(langs, typeof(LocalizedStrings), id, s);
		}
		public static string GetSL(int id, string s)
		{
			return StringManager.GetSL(typeof(LocalizedStrings), id, s);
		}
	}
}
