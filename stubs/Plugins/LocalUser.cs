// The one local user the sign-in stand-ins log in: id and name from KISS_SOCIAL_ID and KISS_SOCIAL_NAME, a token made from the id, one photo album holding the image files of the folder KISS_PHOTO_ALBUM names (none where unset).
using System;
using System.IO;
using System.Linq;

namespace Plugins
{
	internal static class LocalUser
	{
		public static string id
		{
			get { return Setting("KISS_SOCIAL_ID", "local-user"); }
		}

		public static string firstName
		{
			get { return Setting("KISS_SOCIAL_NAME", "Local User").Split(' ', 2)[0]; }
		}

		public static string lastName
		{
			get
			{
				var words = Setting("KISS_SOCIAL_NAME", "Local User").Split(' ', 2);
				return words.Length > 1 ? words[1] : string.Empty;
			}
		}

		public static string token
		{
			get { return "token-" + id; }
		}

		public const int albumId = 1;

		public static string albumTitle
		{
			get { return Path.GetFileName(Path.TrimEndingDirectorySeparator(Path.GetFullPath(albumFolder))); }
		}

		public static bool hasAlbum
		{
			get { return albumFolder.Length > 0 && Directory.Exists(albumFolder); }
		}

		// The album's photos as file URLs; a photo's id is its place in the list, from 1.
		public static string[] albumPhotos
		{
			get
			{
				if (!hasAlbum)
					return new string[0];
				return Directory.GetFiles(albumFolder).Where(IsImage).OrderBy(f => f, StringComparer.Ordinal).Select(f => new Uri(Path.GetFullPath(f)).AbsoluteUri).ToArray();
			}
		}

		private static string albumFolder
		{
			get { return Setting("KISS_PHOTO_ALBUM", string.Empty); }
		}

		private static bool IsImage(string file)
		{
			string extension = Path.GetExtension(file).ToLowerInvariant();
			return extension == ".png" || extension == ".jpg" || extension == ".jpeg";
		}

		private static string Setting(string name, string defaultValue)
		{
			var value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrWhiteSpace(value) ? defaultValue : value.Trim();
		}
	}
}
