// Stand-in for the host's TELTATRO.CoreKit: string lookup with no translations, and a resource URL.

using System;
using System.Collections.Generic;

namespace TELTATRO.CoreKit
{
	/// <summary>
	/// Looks up a kit's strings by owner type and id; with no translation, s is the text.
	/// </summary>
	public abstract class StringManager
	{
		public static string Get(Type owner, int id, string s)
		{
			return s;
		}
		public static string Get(StringList langs, Type owner, int id, string s)
		{
			return s;
		}
		public static string GetSL(Type owner, int id, string s)
		{
			return s;
		}
	}

	/// <summary>
	/// Language names, the preferred first.
	/// </summary>
	public class StringList : List<string>
	{
	}

	/// <summary>
	/// A resource's address; the host's resources are not here.
	/// </summary>
	public class Url
	{
		public Url(string text)
		{
		}
	}
}
