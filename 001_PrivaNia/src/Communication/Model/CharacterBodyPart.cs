/*
 * Body part record with thumbnail and file URLs; Id and Name give IDatabaseObject read-only
 * access.
 */
using System;

namespace PrivaNia.Communication.Model
{
	[Serializable]
	public class CharacterBodyPart : IDatabaseObject
    {
		public int id;
		public string name;
		public string thumb_url;
		public string file_url;

        public int Id => id;
        public string Name => name;
    }
}
