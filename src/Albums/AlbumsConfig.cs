/*
 * Describes an albums event read from keyed data. It holds collections of stickers with product
 * and goods prizes, sticker actions, a promo block, icon URL templates and end or remaining
 * timestamps. Populate copies a freshly read instance into this one and raises
 * albumsConfigUpdated, so listeners can keep one long-lived object. controlSum folds ids and prize
 * data into one string, and UpdateControlSum stores it in PlayerPrefs before raising
 * controlSumUpdated. The URL helpers fill placeholders in the templates with the current
 * resolution name and ids.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Kiss.Utils;
using System.Runtime.Serialization;
using Resolution = Kiss.Utils.Resolution;

namespace Kiss.Albums {

	[Serializable]
	[DataContract]
	public class AlbumsConfig {

		[DataMember] public List<Collection> collections { get; private set; }

		[DataMember] public List<StickerAction> actions { get; private set; }

		[DataMember(Name = "sticker_template")] public string stickerIconTemplate { get; private set; }
		                          
		[DataMember(Name = "album_template")] public string albumIconTemplate { get; private set; }

		[DataMember] public Promo promo { get; private set; }

		[DataMember(Name = "action_template")] public string actionIconTemplate { get; private set; }

		[DataMember(Name = "name")] public string albumName { get; private set; }

		[DataMember(Name = "help_url")] public string helpUrl { get; private set; }

		[DataMember(Name = "end_date")] public long endTimeStamp { get; private set; }

		[DataMember(Name = "remain_time")] public ulong remainingTimeStamp { get; private set; }

		[DataMember(Name = "timer_enabled")] public bool timerEnabled { get; private set; }

		/// <summary>
		/// Computed on each read from the raw timestamp rather than cached, so it follows any
		/// change made by Populate.
		/// </summary>
		public DateTime endTime => DateUtils.ConvertToDateTime(endTimeStamp);

		public DateTime remainingTime => DateUtils.ConvertToRemaringTime(remainingTimeStamp);

		/// <summary>
		/// Builds a fingerprint by summing collection ids, sticker ids and product id times count,
		/// then appending each good's item id and level as text. Example: collections 1 and 2 give
		/// 3, stickers 10 and 11 give 21, one product whose id casts to 5 with count 2 gives 10,
		/// and one good with item id "a" at level 3 gives "a3", so the result is "32110a3". Null
		/// collections, sticker lists and prize lists are skipped.
		/// </summary>
		public string controlSum {
			get {
				ulong collectionsSum = 0;
				ulong stickersSum = 0;
				ulong productsSum = 0;
				string goodsSum = string.Empty;

				foreach (var collection in collections) {
					if (collection == null) {
						continue;
					}
					// In the default unchecked context these ulong sums wrap around on overflow
					// instead of throwing.
					collectionsSum += (ulong) collection.collectionId;
					if (collection.stickers != null) {
						foreach (var sticker in collection.stickers) {
							stickersSum += (ulong) sticker.id;
						}
					}
					if (collection.prizes != null) {
						if (collection.prizes.products != null) {
							foreach (var product in collection.prizes.products) {
								productsSum += (ulong) product.productId * product.count;
							}
						}
						if (collection.prizes.goods != null) {
							foreach (var good in collection.prizes.goods) {
								// This is string concatenation, so order matters: the same goods
								// in another order give another string.
								goodsSum += good.itemId + good.level;
							}
						}
					}
				}

				return collectionsSum.ToString() + stickersSum.ToString() + productsSum.ToString() + goodsSum;
			}
		}

		/// <summary>
		/// Raised by Populate after all properties have been replaced.
		/// </summary>
		public System.Action albumsConfigUpdated;
		
		public System.Action controlSumUpdated;

		/// <summary>
		/// Writes the current fingerprint to PlayerPrefs before raising the event, so handlers of
		/// controlSumUpdated can read the stored value.
		/// </summary>
		public void UpdateControlSum() {
			PlayerPrefs.SetString(PlayerPrefsKeys.albumsControlSum, controlSum);
			if (controlSumUpdated != null) {
				controlSumUpdated();
			}
		}

		/// <summary>
		/// Copies every serialized property from another instance, assigning its list and promo
		/// references rather than cloning them, then notifies listeners. The control sum is not
		/// stored here; UpdateControlSum is a separate call.
		/// </summary>
		public void Populate(AlbumsConfig albumsConfig) {
			collections = albumsConfig.collections;
			actions = albumsConfig.actions;
			stickerIconTemplate = albumsConfig.stickerIconTemplate;
			albumIconTemplate = albumsConfig.albumIconTemplate;
			promo = albumsConfig.promo;
			actionIconTemplate = albumsConfig.actionIconTemplate;
			albumName = albumsConfig.albumName;
			helpUrl = albumsConfig.helpUrl;
			endTimeStamp = albumsConfig.endTimeStamp;
			remainingTimeStamp = albumsConfig.remainingTimeStamp;
			timerEnabled = albumsConfig.timerEnabled;

			if (albumsConfigUpdated != null) {
				albumsConfigUpdated();
			}
		}

		/// <summary>
		/// Replaces only the collection list and raises no event, so albumsConfigUpdated does not
		/// fire and the stored control sum is left unchanged.
		/// </summary>
		public void UpdateCollections(List<Collection> collections) {
			this.collections = collections;
		}

		/// <summary>
		/// Returns an empty string when no template is set. Otherwise it fills three placeholders:
		/// with template "{size}/{resolution}/{sticker_id}", id 7 and regular set to false, the
		/// result is "big/", then the current resolution name, then "/7".
		/// </summary>
		public string GetStickerIconURL(int id, bool regular = true) {
			if (string.IsNullOrEmpty(stickerIconTemplate)) {
				return string.Empty;
			}
			return stickerIconTemplate.Replace("{size}", regular ? "regular" : "big")
				.Replace("{resolution}", Resolution.currentName)
				.Replace("{sticker_id}", id.ToString());
		}

		/// <summary>
		/// Follows the same empty-template rule as sticker icons, with only {resolution} and {id}
		/// filled.
		/// </summary>
		public string GetActionIconURL(int id) {
			if (string.IsNullOrEmpty(actionIconTemplate)) {
				return string.Empty;
			}
			return actionIconTemplate.Replace("{resolution}", Resolution.currentName)
				.Replace("{id}", id.ToString());
		}

		public string GetAlbumIconURL() {
			if (string.IsNullOrEmpty(albumIconTemplate)) {
				return string.Empty;
			}
			return albumIconTemplate.Replace("{resolution}", Resolution.currentName);
		}

	}

	[Serializable]
	[DataContract]
	public class Collection {

		[DataMember(Name = "collection_id")] public int collectionId { get; private set; }

		[DataMember] public string name { get; private set; }

		[DataMember] public List<Sticker> stickers { get; private set; }

		[DataMember] public Prizes prizes { get; private set; }

	}

	[Serializable]
	[DataContract]
	public class Sticker {

		[DataMember] public int id { get; private set; }

		[DataMember] public string name { get; private set; }
		
	}

	[Serializable]
	[DataContract]
	public class Prizes {

		[DataMember] public List<Products> products { get; private set; }

		[DataMember] public List<Good> goods { get; private set; }

	}

	[Serializable]
	[DataContract]
	public class Products {

		[DataMember] public ulong count { get; private set; }

		[DataMember(Name = "product")] public ProductType productId { get; private set; }

	}

	[Serializable]
	[DataContract]
	public class Good {

		[DataMember] public string type { get; private set; }

		[DataMember(Name = "item_id")] public string itemId { get; private set; }

		[DataMember(Name = "frame_level")] public int level { get; private set; }

		/// <summary>
		/// Maps the good's type text: "frame" gives Frames, "hat" gives Hats, and any other value,
		/// null included, falls back to Icons.
		/// </summary>
		public Kiss.Artifacts.Artifact.Type artifactType => 
			type == "frame" ? Kiss.Artifacts.Artifact.Type.Frames :
				type == "hat" ? Kiss.Artifacts.Artifact.Type.Hats : Kiss.Artifacts.Artifact.Type.Icons;

	}

	[Serializable]
	[DataContract]
	public class Promo
	{
		[DataMember]
		public string title { get; private set; }
		[DataMember(Name = "promo_description")]
		public string promoDescription { get; private set; }
		[DataMember(Name = "promo_image")]
		public string promoImageUrl { get; private set; }
	}
}
