/*
 * Serializable story: id, thumbnail URL and name, the owning student and activity, and lists of
 * phases, characters and objectives.
 */
using System;
using System.Collections.Generic;

namespace PrivaNia.Communication.Model
{
	[Serializable]
	public class Story {

		public int id;
		public string thumbnail_url;
		public string name;
		public Student student;
		public Activity activity;
		public List<Phase> story_phase;
		public List<StoryCharacter> story_characters;
		public List<StoryObjective> story_objectives;
	}
}
