/*
 * Caches room avatar effect prefabs loaded from remote asset bundles, with one entry per id and
 * effect type. GetAnimationPrefab returns a reference to an existing entry, or adds a new entry
 * and starts LoadBundle for it. The reference is a yield instruction that waits on the entry's
 * WaitCallback, which LoadBundle continues when loading ends either way. Failed entries are
 * removed, so a later request loads again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Kiss.Config;
using Kiss.Effects;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI
{
	public class RoomAvatarEffectsCache : SingletonMonoBehaviour<RoomAvatarEffectsCache>
	{
		[Serializable]
		public class AnimationPrefabReference : UnityEngine.CustomYieldInstruction
		{
			private RoomAvatarEffectsCache.AnimationBundle _bundle;

			public GameObject prefab
			{
				get
				{
					return this._bundle.prefab;
				}
			}

			public int id
			{
				get
				{
					return this._bundle.id;
				}
			}

			public EffectType type
			{
				get
				{
					return this._bundle.type;
				}
			}

			public bool isReady
			{
				get
				{
					return this._bundle.bundle.isReady;
				}
			}

			public bool isFailed
			{
				get
				{
					return this._bundle.bundle.isFailed;
				}
			}

			public string error
			{
				get
				{
					return this._bundle.bundle.error;
				}
			}

			public override bool keepWaiting
			{
				get
				{
					return this._bundle.loadingSync.keepWaiting;
				}
			}

			public AnimationPrefabReference(RoomAvatarEffectsCache.AnimationBundle bundle)
			{
				this._bundle = bundle;
			}
		}

		[Serializable]
		public class AnimationBundle
		{
			public int id;

			public EffectType type;

			public RemoteAssetBundle.Reference bundle;

			public GameObject prefab;

			public WaitCallback loadingSync;
		}

		[SerializeField]
		private List<RoomAvatarEffectsCache.AnimationBundle> _bundles = new List<RoomAvatarEffectsCache.AnimationBundle>();

		public RoomAvatarEffectsCache.AnimationPrefabReference GetAnimationPrefab(int id, EffectType type)
		{
			// A request for an entry that is still loading shares that entry and its wait.
			RoomAvatarEffectsCache.AnimationBundle existingBundle = this._bundles.Find((RoomAvatarEffectsCache.AnimationBundle x) => x.id == id && x.type == type);
			if (existingBundle != null)
			{
				return new RoomAvatarEffectsCache.AnimationPrefabReference(existingBundle);
			}
			RoomAvatarEffectsCache.AnimationBundle animationBundle = new RoomAvatarEffectsCache.AnimationBundle
			{
				id = id,
				type = type,
				loadingSync = new WaitCallback()
			};
			this._bundles.Add(animationBundle);
			// StartCoroutine runs LoadBundle up to its first yield at once, so bundle.bundle is
			// already set when the reference is returned.
			base.StartCoroutine(this.LoadBundle(animationBundle));
			return new RoomAvatarEffectsCache.AnimationPrefabReference(animationBundle);
		}

		private IEnumerator LoadBundle(RoomAvatarEffectsCache.AnimationBundle bundle)
		{
			// Fills the configured template: {format} becomes PVRTC on iPhone and ETC2 elsewhere,
			// {type} the enum name, and {id} the decimal id.
			string text = SingletonMonoBehaviour<GameConfig>.instance.roomAvatarEffectTemplate.Replace("{format}", (Application.platform == RuntimePlatform.IPhonePlayer) ? "PVRTC" : "ETC2").Replace("{type}", bundle.type.ToString()).Replace("{id}", bundle.id.ToString());
			bundle.bundle = RemoteAssetBundle.GetAssetBundle(text, null);
			yield return bundle.bundle;
			// On an error, or with no bundle, the entry is dropped before waiters are released.
			// Waiters see the failure through their reference, while new requests start over.
			if (!string.IsNullOrEmpty(bundle.bundle.error) || bundle.bundle.bundle == null)
			{
				UnityEngine.Debug.LogError("Can't load room avatar effect animation: failed to load from:" + text + ", " + bundle.bundle.error);
				this._bundles.Remove(bundle);
				bundle.loadingSync.Continue();
			}
			else
			{
				// The prefab is looked up by the fixed asset name "Frame.prefab"; if that asset is
				// missing or is not a GameObject, prefab stays null.
				AssetBundleRequest asyncOp = bundle.bundle.bundle.LoadAssetAsync("Frame.prefab");
				yield return asyncOp;
				bundle.prefab = (asyncOp.asset as GameObject);
				bundle.loadingSync.Continue();
			}
			yield break;
		}
	}
}
