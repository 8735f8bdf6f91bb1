/*
 * Image subclass with no added members, declared in Unity's UI namespace.
 */
namespace UnityEngine.UI
{
	public class ImageEx : Image
	{
	}
}
