/*
 * Describes a POST to api/inventory_effects/activate whose body carries the effect name and id
 * under snake_case keys.
 */
using Kiss;
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
	public class ActivateEffectRequest : ServerRequestBase
	{   
		[JsonProperty("effect_name")]
        public string effectType;

		[JsonProperty("effect_id")]
        public int effectId;

        public override string requestName
        {
            get { return "api/inventory_effects/activate";}
        }

        /// <summary>
        /// JsonIgnore keeps the method out of the serialized body.
        /// </summary>
        [JsonIgnore]
        public override HTTPMethod httpMethod
        {
            get { return HTTPMethod.Post;}
        }
    }
}
