/*
 * Supplies player and device attributes as plain ints and strings for statistics. Each property
 * reads the current social network, the PlayerStats profile or PlayerPrefs at access time, so a
 * value reflects the moment it is read.
 */
using Mellemex.Socnet;
using UnityEngine;
using System.Collections.Generic;
using Mellemex.Utils;
using Kiss.Stats;
using Kiss.Utils;

namespace Kiss.Statistics {
	public static class ChannelUtils {
		/// <summary>
		/// A social network type missing from this table makes socnetCode log a warning and return
		/// an empty string.
		/// </summary>
		private static Dictionary<SocnetType, string> _socnetCodes = new Dictionary<SocnetType, string>() {
			{SocnetType.VKontakte,		"vk"},
			{SocnetType.Facebook,		"fb"},
			{SocnetType.Odnoklassninki, "ok"},
			{SocnetType.Google,			"gg"},
			{SocnetType.MobileDevice,	"md"}
		};
		/// <summary>
		/// Keys are age thresholds and values are category indices used by ageCategory, with 96 as
		/// the largest key.
		/// </summary>
		private static Dictionary<int, int> _ageCollection = new Dictionary<int, int>() {
			{16, 0},
			{20, 1},
			{24, 2},
			{28, 3},
			{32, 4},
			{36, 5},
			{40, 6},
			{44, 7},
			{48, 8},
			{52, 9},
			{54, 10},
			{56, 11},
			{60, 12},
			{64, 13},
			{68, 14},
			{72, 15},
			{76, 16},
			{80, 17},
			{84, 18},
			{88, 19},
			{92, 20},
			{96, 21}
		};

		public static int devicePlatform {
			// IPhonePlayer maps to Ios, and every other runtime platform reports Android.
			get { return (Application.platform == RuntimePlatform.IPhonePlayer)? (int) DevicePlatform.Ios : (int) DevicePlatform.Android; }
		}
		public static string socnetCode {
			get {
				if (_socnetCodes.ContainsKey(SocialNetwork.instance.currentSocnet)) {
					return _socnetCodes[SocialNetwork.instance.currentSocnet];
				} else {
					Debug.LogWarning("[ChannelUtils] Cant get socnet code for " + SocialNetwork.instance.currentSocnet);
					return string.Empty;
				}
			}
		}
		public static int gender {
			get {
				// Female and Male map to their Genders values, and anything else, including a
				// missing profile, reaches the final return.
				if (PlayerStats.readOnly.profile != null) {
					switch (PlayerStats.readOnly.profile.gender) {
					case Gender.Female:
						return (int) Genders.Female;
					case Gender.Male:
						return (int) Genders.Male;
					}
				}
				return (int) Genders.Female;
			}
		}
		public static string userId {
			get {
				var profile = PlayerStats.readOnly.profile;
				// Falls back from the loaded profile to the id saved in PlayerPrefs, then to "0".
				if (profile != null) {
					return profile.userId.ToString();
				} else if (PlayerPrefs.HasKey(PlayerPrefsKeys.userId)) {
					return PlayerPrefs.GetString(PlayerPrefsKeys.userId);
				} else {
					return "0";
				}
			}
		}
		public static int isDeveloper {
			get {
				var profile = PlayerStats.readOnly.profile;
				return (profile != null && profile.isDeveloper)? 1 : 0;
			}
		}
		public static int registered {
			// The Unix timestamp of registeredTime is cast down to int.
			get { return (int) DateUtils.ConvertToUnixTimestamp(PlayerStats.readOnly.registeredTime); }
		}
		public static int ageCategory {
			get {
				var age = PlayerStats.readOnly.profile != null ? PlayerStats.readOnly.profile.age : 0;
				// Ages of 96 and above all get the top category, 21 + 1 = 22.
				if (age >= 96) {
					return _ageCollection[96] + 1;
				}

				// Without a profile the age is 0. An exact key such as 16 returns its index plus
				// one, giving 1.
				var key = age;
				if (_ageCollection.ContainsKey(key)) {
					return _ageCollection[key] + 1;
				}
				// Below 96 the walk always stops, because some key at or above the age exists (96
				// at the latest).
				for (; !_ageCollection.ContainsKey(key); key++);

				return _ageCollection[key];
			}
		}
	}
}
