// Stands in for UiParticles: a UI graphic for a particle system, nothing is drawn.
namespace UiParticles
{
	public class UiParticles : UnityEngine.UI.Graphic
	{
	}
}
