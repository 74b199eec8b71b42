using System.IO;

namespace PrivaNia.DataHandling.Offline
{
	/// <summary>
	/// This class handles the writting of JSON files.
	/// </summary>
	public class JsonFileWriter
	{
		/// <summary>
		/// Writes a JSON file in the path and name provided.
		/// </summary>
		/// <param name="json">The JSON to write.</param>
		/// <param name="savePath">The base save path.</param>
		/// <param name="fileName">The file name.</param>
		public void WriteJson(string json, string savePath, string fileName)
		{
			// Creates the folder on demand, so writing into a new story or phase folder needs no
			// setup step first.
			if (!Directory.Exists(savePath))
			{
				Directory.CreateDirectory(savePath);
			}

			string path = Path.Combine(savePath, fileName + ".json");

			// StreamWriter overwrites an existing file of the same name rather than appending to
			// it.
			using (StreamWriter writer = new StreamWriter(path))
			{
				writer.Write(json);
				writer.Close();
			}
		}
	}
}
