/*
 * Links an objective to a story by their ids, with a creation time string.
 */
using System;

namespace PrivaNia.Communication.Model
{
	[Serializable]
	public class StoryObjective {

		public int id;
		public int objective_id;
		public int story_id;
		public string created_at;
	}
}
