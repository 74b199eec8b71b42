namespace PrivaNia.Communication.Model
{
	/// <summary>
	/// An object known to the database by its id and name.
	/// </summary>
	public interface IDatabaseObject
	{
		int Id { get; }
		string Name { get; }
	}
}
