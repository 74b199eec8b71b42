/*
 * Id and name pair nested inside an Asset record.
 */
using System;

namespace PrivaNia.Communication.Model
{
	[Serializable]
	public class AssetType {
		public int id;
		public string name;
	}
}
