/*
 * Record of an id, name, thumbnail URL and file URL that implements no interface.
 */
using System;

namespace PrivaNia.Communication.Model
{
	[Serializable]
	public class CharacterContexture {
		public int id;
		public string name;
		public string thumb_url;
		public string file_url;
	}
}
