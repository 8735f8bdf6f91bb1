/*
 * Declares an empty MonoBehaviour base and a marker attribute that may only be applied to fields.
 */
using System;
using UnityEngine;

namespace Kiss.Utils
{
	public class ValidateMonoBehaviour : MonoBehaviour
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class DontValidateAttribute : Attribute
	{
	}
}
