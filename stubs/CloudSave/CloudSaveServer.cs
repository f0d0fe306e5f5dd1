// Stand-in for the game's cloud-save server: keeps each user's cloud copy as a JSON file on this machine.
using System.IO;
using UnityEngine;

namespace CloudSaveStandIn
{
	public static class CloudSaveServer
	{
		public static string Folder
		{
			get { return Path.Combine(Application.persistentDataPath, "cloud"); }
		}

		static string FileFor(string userId)
		{
			foreach (char c in Path.GetInvalidFileNameChars())
			{
				userId = userId.Replace(c, '_');
			}
			return Path.Combine(Folder, userId + ".json");
		}

		public static string Download(string userId)
		{
			string file = FileFor(userId);
			return File.Exists(file) ? File.ReadAllText(file) : null;
		}

		public static void Upload(string userId, string json)
		{
			Directory.CreateDirectory(Folder);
			File.WriteAllText(FileFor(userId), json);
		}
	}
}
