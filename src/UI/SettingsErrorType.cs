/*
 * Settings error codes from none (0) through photoSuccess (9) in declared order.
 */
namespace Kiss.UI
{
	public enum SettingsErrorType
	{
		none,
		other,
		nameLength,
		nameOther,
		cantBaby,
		cantOlder,
		cantYounger,
		photoLimit,
		photoReject,
		photoSuccess
	}
}
