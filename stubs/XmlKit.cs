// Stand-in for the host's TELTATRO.XmlKit: src/ imports the namespace and uses nothing of it.

namespace TELTATRO.XmlKit
{
	internal static class XmlKit
	{
	}
}
