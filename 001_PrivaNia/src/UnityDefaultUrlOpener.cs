/*
 * Opens a URL through Unity's Application.OpenURL and leaves the handling to the platform.
 */
using UnityEngine;

namespace PrivaNia
{
	public class UnityDefaultUrlOpener : IUrlOpener
	{
		public void OpenUrl(string url)
		{
			Application.OpenURL(url);
		}
	}
}
