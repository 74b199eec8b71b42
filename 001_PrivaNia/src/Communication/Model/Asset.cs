/*
 * Asset record with a name, file URL and nested type; Id and Name expose id and name read-only for
 * IDatabaseObject.
 */
using System;

namespace PrivaNia.Communication.Model
{
	[Serializable]
	public class Asset : IDatabaseObject
    {
		public int id;
		public string name;
		public string file_url;
		public AssetType asset_type;

		public int Id => id;
        public string Name => name;
    }
}
