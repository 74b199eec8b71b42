/*
 * Pairs a display name with a list of file extensions; params lets callers pass extensions inline.
 */
using System.Security;
using System.Diagnostics.CodeAnalysis;

namespace SFB
{
	public struct ExtensionFilter
	{
		public string Name;
		public string[] Extensions;

		public ExtensionFilter(string filterName, params string[] filterExtensions)
		{
			Name = filterName;
			Extensions = filterExtensions;
		}
	};
}
