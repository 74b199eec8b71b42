/*
 * Stage record with file and thumbnail URLs and a nested StageType; Id and Name serve
 * IDatabaseObject.
 */
using System;

namespace PrivaNia.Communication.Model
{
	[Serializable]
	public class Stage : IDatabaseObject
    {
		public int id;
		public string name;
		public string file_url;
		public string thumb_url;
        public StageType stage_type;

        public int Id => id;
        public string Name => name;
    }
}
