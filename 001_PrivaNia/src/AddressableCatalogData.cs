/*
 * Exposes a catalog type as a database object: Id is the enum's integer value and Name is a
 * constant string.
 */
using UnityEngine;
using PrivaNia.Communication.Model;

namespace PrivaNia
{
	public class AddressableCatalogData : IDatabaseObject
	{
		public AddressableCatalogType catalogType;

		public int Id => (int)catalogType;

		public string Name => "catalog";
	}
}
