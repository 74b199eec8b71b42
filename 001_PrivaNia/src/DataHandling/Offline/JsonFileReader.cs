using UnityEngine;
using System.IO;

namespace PrivaNia.DataHandling.Offline
{
	/// <summary>
	/// This class handles the reading from JSON files.
	/// </summary>
	public class JsonFileReader
	{
		/// <summary>
		/// Reads a JSON file asociated to the path and default name given.
		/// </summary>
		/// <param name="savePath">The base save path.</param>
		/// <param name="fileName">The default file name.</param>
		/// <returns>The read string.</returns>
		public string ReadJson(string savePath, string fileName)
		{
			// Returns null when the file is missing, so callers that parse the result receive null
			// input.
			string read = null;

			string path = Path.Combine(savePath, fileName + ".json");

			if (File.Exists(path))
			{
				using (StreamReader streamReader = new StreamReader(path))
				{
					read = streamReader.ReadToEnd();
					// Close is redundant inside using, but closing twice is harmless.
					streamReader.Close();
				}
			}
			else
			{
				Debug.LogError("The JSON file doesn't exist.");
			}

			return read;
		}
	}
}
