// Stands in for SuperBlur's camera blur: a component that only keeps whether it is enabled.
using UnityEngine;

namespace SuperBlur
{
	public class SuperBlurFast : MonoBehaviour
	{
	}
}
