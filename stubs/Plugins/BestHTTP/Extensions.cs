// Stands in for BestHTTP's string extensions.
using System.Text;

namespace BestHTTP.Extensions
{
	public static class Extensions
	{
		public static byte[] GetASCIIBytes(this string str)
		{
			return Encoding.ASCII.GetBytes(str);
		}
	}
}
