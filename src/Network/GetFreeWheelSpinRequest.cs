using Newtonsoft.Json;

/*
	Generated with linq2json.
	WARNING: all changes in this file will be lost!
*/
namespace Kiss.Network
{
	/// <summary>
	/// Has no fields and no httpMethod override, so the base class method applies.
	/// </summary>
	public class GetFreeWheelSpinRequest : ServerRequestBase
	{
		public override string requestName { get { return "api/wheel/getFreeWheelSpin"; } }
	}
}
