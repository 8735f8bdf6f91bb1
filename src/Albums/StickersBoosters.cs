/*
 * Booster offer holding sticker groups by rarity, a coin amount and a raw timeout number read from
 * the timeout JSON key.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using Kiss.Utils;

namespace Kiss.Albums
{
    [DataContract]
    public class StickersBoosters : ReadOnlyProvider<StickersBoostersReadOnly>
    {
        /// <summary>
        /// Not serialized; DateUtils converts _timeout on every read, so nothing is cached.
        /// </summary>
        [IgnoreDataMember]
        public DateTime timeout
        {
            get
            {
                return DateUtils.ConvertToDateTime(_timeout);
            }
        }

        [DataMember(Name = "stickers_ranges")]
        public List<UnknownStrickers> stickers;

        [DataMember]
        public int coins;

        [DataMember(Name = "timeout")]
        public long _timeout;
    }
}
