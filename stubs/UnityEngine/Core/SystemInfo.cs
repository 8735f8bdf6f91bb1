// Stands in for UnityEngine.SystemInfo: a plain Android device with a stable id.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public class SystemInfo
	{
		static readonly string _id = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();

		public static string deviceUniqueIdentifier
		{
			get { return _id; }
		}

		/// <summary>
		/// Fixed values, not read from the device as Unity does.
		/// </summary>
		public static string deviceModel
		{
			get { return "StandIn Phone"; }
		}

		public static string deviceName
		{
			get { return "StandIn"; }
		}

		public static string operatingSystem
		{
			get { return "Android OS 10 / API-29"; }
		}

		public static string processorType
		{
			get { return "ARM64 FP ASIMD AES"; }
		}

		public static int systemMemorySize
		{
			get { return 4096; }
		}
	}
}
