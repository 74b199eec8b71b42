/*
 * Holds one text per story stage, sized to StoryData.StagesCount.
 */
using UnityEngine;

namespace PrivaNia.Presentation
{
	public class StoryText
	{
		public string[] textsPerStage = new string[StoryData.StagesCount];
	}
}
