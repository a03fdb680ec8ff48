/*
 * Pairs a PathType with a slash path string; both are set in the constructor and stay writable.
 */
namespace VelnoVel.Mobile.WorkManager.Models
{
	public class AssetOrComponentPath
	{
		public AssetOrComponentPath(
			PathType pathType,
			string slashPath)
		{
			PathType = pathType;
			SlashPath = slashPath;
		}

		public PathType PathType { get; set; }

		public string SlashPath { get; set; }
	}
}
