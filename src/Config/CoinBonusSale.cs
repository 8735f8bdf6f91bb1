/*
 * Describes a coin bonus sale as it arrives in serialized config data. The top level holds the
 * price, the old price, the discount and the coin amount. A nested Promo holds display colours, a
 * background string with its offset, and the bonus items. Every property here has a private
 * setter, and nothing in these classes assigns them, so their values come only from
 * deserialization. JSON keys come from the DataMember Name arguments or, where none is given, from
 * the property name itself.
 */
using System.Collections.Generic;
using Mellemex.Utils;
using System.Runtime.Serialization;

namespace Kiss.Config
{
    [DataContract]
    [System.Serializable]
    public class CoinBonusSale
    {
        /// <summary>
        /// The key is "promo", the property name, because DataMember gives no Name.
        /// </summary>
        [DataMember]
        public Promo promo { get; private set; }
        [DataMember(Name = "coins_panel_sticker_color")]
        public string coinsPanelStickerColor { get; private set; }
        [DataMember(Name = "bank_bonuses_icons")]
        public string bankBonusesIconsUrlTemplate { get; private set; }
        [DataMember]
        public int discount { get; private set; }
        [DataMember(Name = "coins_amount")]
        public int coinsAmount { get; private set; }
        /// <summary>
        /// price and oldPrice are read as floats, while discount and coinsAmount are whole numbers.
        /// </summary>
        [DataMember]
        public float price { get; private set; }
        [DataMember(Name = "old_price")]
        public float oldPrice { get; private set; }

        [DataContract]
        [System.Serializable]
        public class Promo
        {
            /// <summary>
            /// Stored under the key "products", and Bonuses has its own "products" dictionary, so
            /// the item counts sit at promo.products.products in the data.
            /// </summary>
            [DataMember(Name = "products")]
            public Bonuses bonuses { get; private set; }
            [DataMember(Name = "close_color")]
            public string closeColor { get; private set; }
            [DataMember(Name = "text_color")]
            public string textColor { get; private set; }
            [DataMember(Name = "background")]
            public string backgroundUrlTemplate { get; private set; }
            /// <summary>
            /// Read from "background_offset" as an x/y pair of floats, kept apart from the
            /// background string itself.
            /// </summary>
            [DataMember(Name = "background_offset")]
            public Offset backgroundOffset { get; private set; }

            [DataContract]
            [System.Serializable]
            public class Bonuses
            {
                /// <summary>
                /// Keys are free-form strings from the data, each mapped to an integer.
                /// </summary>
                [DataMember]
                public Dictionary<string, int> products { get; private set; }
                [DataMember]
                public List<Frame> frames { get; private set; }
                [DataMember]
                public List<Hat> hats { get; private set; }
                [DataMember]
                public List<Icon> icons { get; private set; }
                [DataMember(Name = "new_gifts")]
                public List<int> newGifts { get; private set; }

                /// <summary>
                /// Frame, Hat and Icon each name a bonus item by an integer id read from the key
                /// "id".
                /// </summary>
                [DataContract]
                [System.Serializable]
                public class Frame
                {
                    [DataMember]
                    public int id { get; private set; }
                }

                [DataContract]
                [System.Serializable]
                public class Hat
                {
                    [DataMember]
                    public int id { get; private set; }
                    public int category { get; private set; }
                }

                [DataContract]
                [System.Serializable]
                public class Icon
                {
                    [DataMember]
                    public int id { get; private set; }
                    public string sex { get; private set; }
                }
            }

            /// <summary>
            /// Offset holds plain x and y floats with no unit or origin fixed by this code.
            /// </summary>
            [DataContract]
            [System.Serializable]
            public class Offset
            {
                [DataMember]
                public float x { get; private set; }
                [DataMember]
                public float y { get; private set; }
            }
        }
    }
}
