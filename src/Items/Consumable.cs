namespace Kiss.Items
{
	public class Consumable
	{
	}
}
