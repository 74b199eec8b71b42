/*
 * Name and id pair nested inside a Stage.
 */
using System;

namespace PrivaNia.Communication.Model
{
	[Serializable]
	public class StageType
    {
		public string name;
		public int id;
	}
}
