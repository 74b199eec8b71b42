/*
 * Carries a single story name string as a plain data holder.
 */
using UnityEngine;

namespace PrivaNia.Presentation
{
	public class StoryNameEdition
	{
		public string storyName;
	}
}
