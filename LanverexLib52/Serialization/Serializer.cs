using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace ElveRo.PG5.Serialization
{
	/// <summary>
	/// Keeps [Serializable] settings objects of the user in files of the user's local application
	/// data folder (ElveRo/PG5); a rooted file name is taken as it is.
	/// </summary>
	public static class Serializer
	{
		private static string GetPath(string sFile)
		{
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ElveRo", "PG5", sFile);
		}

		public static void Serialize(string sFile, object obj)
		{
			string path = GetPath(sFile);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (FileStream stream = File.Create(path))
			{
				new BinaryFormatter().Serialize(stream, obj);
			}
		}

		/// <returns>the object kept in the file, null when there is no such file</returns>
		public static object Deserialize(string sFile)
		{
			string path = GetPath(sFile);
			if (!File.Exists(path))
			{
				return null;
			}
			using (FileStream stream = File.OpenRead(path))
			{
				return new BinaryFormatter().Deserialize(stream);
			}
		}
	}
}
