/*
 * An extension that reads an instance field of a MonoBehaviour by name through reflection, and
 * logs a warning pinned to its GameObject when the field is absent or its value is null.
 */
using System.Reflection;
using UnityEngine;

namespace Kiss.Utils
{
	public static class ParametersValidateUtils
	{
		public static void ValidateObjectParameter(this MonoBehaviour beh, string name)
		{
			var type = beh.GetType();
			var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (field == null)
			{
				Debug.LogWarning("Can't check link parameter \"" + name + "\": " + type.Name + " doesn't contains this field!", beh.gameObject);
				return;
			}
			var value = field.GetValue(beh);
			// The value is typed object, so this is a reference comparison, not Unity's overloaded
			// ==.
			if (value == null)
				Debug.LogWarning("Parameter \"" + name + "\" is null in " + type.Name + " on object " + beh.gameObject.name + "!", beh.gameObject);
		}
	}
}
