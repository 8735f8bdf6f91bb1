/*
 * Holds the sticker-album calls: fetch the album config, buy a sticker booster, exchange a
 * collection, and fetch the current sticker state. The two fetches keep the base HTTP method,
 * while the booster purchase and exchange post and keep requestName and httpMethod out of the JSON
 * body. Responses are DataContract classes, so under Newtonsoft's rules only DataMember properties
 * are bound, under the given Name where one is set, and their private setters can still be filled.
 */
using System.Collections.Generic;
using Kiss.Utils;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using Kiss.Albums;

namespace Kiss.Network
{
    public class AlbumsGetConfigRequest : ServerRequestBase
    {
        public override string requestName
        {
            get
            {
                return "api/sticker/config";
            }
        }
    }
    [DataContract]
    public class AlbumsGetConfigResponse
    {
        /// <summary>
        /// Read from the "albums" key. The private setter leaves deserialization as the only way to
        /// fill it.
        /// </summary>
        [DataMember(Name = "albums")]
        public AlbumsConfig albumsConfig { get; private set; }
    }

    public class BuyStickersBoosterRequest : ServerRequestBase
    {
        [JsonIgnore]
        public override string requestName
        {
            get
            {
                return "api/sticker/buy_booster";
            }
        }
        [JsonIgnore]
        public override HTTPMethod httpMethod
        {
            get
            {
                return HTTPMethod.Post;
            }
        }
    }
    [DataContract]
    public class BuyStickersBoosterResponse
    {

        /// <summary>
        /// The wire key "stickerBooster" is singular while the property name is plural, so renaming
        /// the property leaves the JSON key unchanged.
        /// </summary>
        [DataMember(Name = "stickerBooster")]
        public StickersBoosters stickersBoosters { get; private set; }

        /// <summary>
        /// Despite the property name, each entry is a StickerWithRarity object read from
        /// "received", not a bare id.
        /// </summary>
        [DataMember(Name = "received")]
        public List<StickerWithRarity> receivedStickersIds { get; private set; }
    }

    public class ExchangeAlbumStickersRequest : ServerRequestBase
    {
        [JsonProperty("collection_id")]
        public int collectionId;

        [JsonIgnore]
        public override string requestName
        {
            get
            {
                return "api/sticker/exchange";
            }
        }
        [JsonIgnore]
        public override HTTPMethod httpMethod
        {
            get
            {
                return HTTPMethod.Post;
            }
        }
    }
    [DataContract]
    public class ExchangeAlbumStickersResponse
    {
        /// <summary>
        /// Success and error are separate booleans bound from "success" and "error", so a reply can
        /// set either one, both or neither.
        /// </summary>
        [DataMember]
        public bool success { get; private set; }
        [DataMember]
        public bool error { get; private set; }

        [DataMember]
        public List<CollectionStickerCollected> collections { get; private set; }

        /// <summary>
        /// Read from "new_config" as Collection objects, a different type from the
        /// CollectionStickerCollected entries in collections.
        /// </summary>
        [DataMember(Name = "new_config")]
        public List<Collection> newCollections { get; private set; }

        [DataMember(Name = "offer_pack")]
        public string offerPackSku { get; private set; }
    }

    public class GetAlbumStickersRequest : ServerRequestBase
    {

        public override string requestName
        {
            get
            {
                return "api/sticker/get";
            }
        }
    }
    [DataContract]
    public class GetAlbumStikersResponse
    {
        [DataMember]
        public List<StickerAction> actions { get; private set; }

        [DataMember]
        public List<CollectionStickerCollected> collections { get; private set; }

        [DataMember(Name = "offer_pack")]
        public string offerPackSku { get; private set; }
    }
}
