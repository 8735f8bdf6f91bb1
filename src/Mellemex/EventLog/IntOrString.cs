/*
 * Takes an int or a string by implicit conversion and holds it boxed as object, for the event
 * logger's keys and data.
 */
namespace Mellemex.EventLog.Utils
{
	public struct IntOrString
	{
		public object Value { get; private set; }

		public static implicit operator IntOrString(int value)
		{
			return new IntOrString { Value = value };
		}

		public static implicit operator IntOrString(string value)
		{
			return new IntOrString { Value = value };
		}
	}
}
