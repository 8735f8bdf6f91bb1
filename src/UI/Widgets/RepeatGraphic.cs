/*
 * MonoBehaviour with no members of its own.
 */
using UnityEngine;

namespace Kiss.UI
{
	public class RepeatGraphic : MonoBehaviour
	{
	}
}
