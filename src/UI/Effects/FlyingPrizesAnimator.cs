/*
 * Queues reward flights and plays them on Flush. Each queued amount is split into chunks, and one
 * pooled image per chunk flies from a source RectTransform to a FlyingItemsTarget looked up by
 * name. Animate only records a request and calls WillAnimate on the target; nothing moves until
 * Flush hands the buffer to ProcessSequences, which plays the requests in order. Product requests
 * take their sprite and chunk sizes from a ProductCfg and add each chunk to the target on arrival.
 * Common requests show an image from a URL, use _commonPrizeConfig and add 0.
 * FlyingItemsAnimator.instance performs the motion.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using Mellemex.Utils;

using Kiss.Utils;

namespace Kiss.UI.Effects
{
    public class FlyingPrizesAnimator : SingletonMonoBehaviour<FlyingPrizesAnimator>
    {
        /// <summary>
        /// Chunking and timing: values above largePartSize fly in large chunks, values above
        /// middlePartSize in middle ones, and the rest in small ones. delay is the number of
        /// seconds between spawns, and disappearCoef is the move progress after which an item
        /// fades.
        /// </summary>
        [Serializable]
        public class PrizeCfg
        {
            public long smallPartSize = 10;
            public long middlePartSize = 100;
            public long largePartSize = 300;

            public float delay = 0.1f;

            public float disappearCoef = 0.9f;
        }

        /// <summary>
        /// productType selects this config in Animate; type is both the target name and the value
        /// compared with the target's itemsType on arrival.
        /// </summary>
        [Serializable]
        public class ProductCfg : PrizeCfg
        { 
            public string type;
            public Sprite sprite;

            public ProductType productType;
        }
        
        [SerializeField]
        private ImageFlyingItem _imageItemPrefab;
        [SerializeField]
        private RemoteImageFlyingItem _remoteImageItemPrefab;

        [SerializeField]
        private List<ProductCfg> _productsConfigs;
        [SerializeField]
        private PrizeCfg _commonPrizeConfig;

        /// <summary>
        /// Pooled items stay children of this transform, since freeing only deactivates them.
        /// </summary>
        private List<ImageFlyingItem> _imageItemsPool = new List<ImageFlyingItem>();
        private List<RemoteImageFlyingItem> _remoteImageItemsPool = new List<RemoteImageFlyingItem>();

        /// <summary>
        /// Plain base class for a queued request; an empty curveType falls back to animationType
        /// when the request plays.
        /// </summary>
        private class ISequence
        {
            public RectTransform begin;
            public FlyingItemsTarget target;
            public string curveType;
            public long value;
            public Action onCompleted;
        }

        private class ProductsSequence : ISequence
        {
            public ProductCfg config;
        }

        private class CommonSequence : ISequence
        {
            public string imageUrl;
            /// <summary>
            /// Any negative value, including the default -1, means _commonPrizeConfig.delay is
            /// used.
            /// </summary>
            public float sequenceDelay;
        }

        [SerializeField]
        string animationType;

        private List<ISequence> _currentSequencesBuffer = new List<ISequence>();
        
        /// <summary>
        /// Drops both pools and any unplayed requests, then clears the shared FlyingItemsAnimator
        /// and this transform.
        /// </summary>
        public void Clear()
        {
            _imageItemsPool.Clear();
            _remoteImageItemsPool.Clear();

            _currentSequencesBuffer.Clear();

            FlyingItemsAnimator.instance.Clear();
            transform.Clear();
        }

        public void Animate(ProductType type, RectTransform begin, long value, Action onSequenceCompleted = null, string curveType = null)
        {
            // The first config with this ProductType is used. If none matches, or no target is
            // found under cfg.type, the request is ignored and onSequenceCompleted never runs.
            var cfg = _productsConfigs.Find(x => x.productType == type);
            if(cfg == null)
            {
                return;
            }

            var target = FlyingItemsTarget.Find(cfg.type);

            if(target == null)
            {
                return;
            }

            target.WillAnimate();

            _currentSequencesBuffer.Add(new ProductsSequence()
            {
                begin = begin,
                config = cfg,
                target = target,
                value = value,
                curveType = curveType,
                onCompleted = onSequenceCompleted
            });
        }

        public void Animate(string imageUrl, string targetName, RectTransform begin, long value, Action onSequenceCompleted = null, string curveType = null, float sequenceDelay = -1)
        {
            var target = FlyingItemsTarget.Find(targetName);
            if(target == null)
            {
                return;
            }
            target.WillAnimate();

            _currentSequencesBuffer.Add(new CommonSequence()
            {
                begin = begin,
                imageUrl = imageUrl,
                target = target,
                value = value,
                curveType = curveType,
                sequenceDelay = sequenceDelay,
                onCompleted = onSequenceCompleted
            });
        }

        /// <summary>
        /// Plays the current batch as a coroutine. onSequenceCompleted runs once every sequence has
        /// spawned its items; onFlyFinished is tied to the landing of the final item.
        /// </summary>
        public Coroutine Flush(Action onSequenceCompleted = null, Action onFlyFinished = null)
        {
            // With nothing queued, no item will ever land, so onFlyFinished is invoked here
            // directly.
            if (_currentSequencesBuffer.Count == 0 && onFlyFinished != null)
            {
                onFlyFinished();
            }

            var coroutine = CoroutinesHost.StartCoroutine(ProcessSequences(_currentSequencesBuffer, onSequenceCompleted, onFlyFinished));

            // The coroutine keeps the old list, so Animate calls made while it plays go into the
            // next batch instead.
            _currentSequencesBuffer = new List<ISequence>();

            return coroutine;
        }

        /// <summary>
        /// Reuses the first pooled item, reactivating it with the new sprite; otherwise it
        /// instantiates the prefab under this transform. In both cases the item starts at alpha 0
        /// and becomes visible through the alpha callback.
        /// </summary>
        private ImageFlyingItem CreateProductItem(ProductCfg cfg)
        {
            ImageFlyingItem item = null;

            if (_imageItemsPool.Count > 0)
            {
                item = _imageItemsPool[0];
                _imageItemsPool.RemoveAt(0);

                item.gameObject.SetActive(true);

                item.alpha = 0;
                item.sprite = cfg.sprite;

                return item;
            }

            item = Instantiate(_imageItemPrefab.gameObject).GetComponent<ImageFlyingItem>();
            item.sprite = cfg.sprite;
            item.alpha = 0;
            item.transform.SetParent(transform, false);

            return item;
        }

        /// <summary>
        /// Passed to FlyingItemsAnimator as the release callback; it pools the item's
        /// ImageFlyingItem and hides it.
        /// </summary>
        private void FreeProductItem(Graphic item)
        {
            _imageItemsPool.Add(item.GetComponent<ImageFlyingItem>());

            item.gameObject.SetActive(false);
        }

        private RemoteImageFlyingItem CreateCommonItem(string url)
        {
            RemoteImageFlyingItem item = null;

            if (_remoteImageItemsPool.Count > 0)
            {
                item = _remoteImageItemsPool[0];
                _remoteImageItemsPool.RemoveAt(0);

                item.gameObject.SetActive(true);

                item.alpha = 0;
                item.url = url;

                return item;
            }

            item = Instantiate(_remoteImageItemPrefab.gameObject).GetComponent<RemoteImageFlyingItem>();
            item.url = url;
            item.alpha = 0;
            item.transform.SetParent(transform, false);
            
            return item;
        }

        private void FreeCommonItem(Graphic item)
        {
            _remoteImageItemsPool.Add(item.GetComponent<RemoteImageFlyingItem>());
            
            item.gameObject.SetActive(false);
        }

        /// <summary>
        /// Yielding each nested enumerator makes Unity wait until one sequence has spawned all its
        /// items before starting the next.
        /// </summary>
        private IEnumerator ProcessSequences(List<ISequence> sequences, Action onSequenceCompleted, Action onFlyFinished)
        {
            for (int i = 0; i < sequences.Count; ++i)
            {
                var seq = sequences[i];

                // Matching is by exact type, so only these two classes are played.
                if (seq.GetType() == typeof(ProductsSequence))
                {
                    var productSequence = seq as ProductsSequence;
                    // Only the last sequence receives onFlyFinished; the others get null.
                    yield return AnimateProductSequence(productSequence.config, productSequence.target, 
                        productSequence.begin, productSequence.value, productSequence.onCompleted,
                        i == sequences.Count - 1 ? onFlyFinished : null,
                        string.IsNullOrEmpty(seq.curveType) ? animationType : seq.curveType);
                }
                else if (seq.GetType() == typeof(CommonSequence))
                {
                    var commonSequence = seq as CommonSequence;
                    yield return AnimateCommonSequence(commonSequence.imageUrl, commonSequence.target,
                        commonSequence.begin, commonSequence.value, commonSequence.onCompleted,
                        i == sequences.Count - 1 ? onFlyFinished : null,
                        string.IsNullOrEmpty(seq.curveType) ? animationType : seq.curveType,
                        commonSequence.sequenceDelay < 0 ? _commonPrizeConfig.delay : commonSequence.sequenceDelay);
                }
            }

            // This can run before the last items land.
            if (onSequenceCompleted != null)
            {
                onSequenceCompleted();
            }
        }

        /// <summary>
        /// Spawns one item per chunk, cfg.delay seconds apart. With sizes 10/100/300 and value 750:
        /// 300 leaves 450, 300 leaves 150, 100 leaves 50, then five chunks of 10, giving eight
        /// items. A value of 0 or less spawns nothing and completes at once.
        /// </summary>
        private IEnumerator AnimateProductSequence(ProductCfg cfg, FlyingItemsTarget target, RectTransform begin, long value, Action onSequenceCompleted, Action onFlyFinished, string curveType)
        {
            while (value > 0)
            {
                long part = 0;
                if (value > cfg.largePartSize)
                {
                    part = Math.Min(value, cfg.largePartSize);
                }
                else if (value > cfg.middlePartSize)
                {
                    part = Math.Min(value, cfg.middlePartSize);
                }
                else
                {
                    part = Math.Min(value, cfg.smallPartSize);
                }

                value -= part;

                var item = CreateProductItem(cfg);

                // Fades out past disappearCoef. With 0.9, a progress of 0.95 gives 1 - 0.05 / 0.1
                // = 0.5, reaching 0 at progress 1.
                Action<float> onMoved = (moveCoef) =>
                {
                    if (moveCoef > cfg.disappearCoef)
                    {
                        item.alpha = 1 - (moveCoef - cfg.disappearCoef) / (1 - cfg.disappearCoef);
                    }
                };

                Action addValue = null;
                // Only the item that brings value to zero also calls onFlyFinished. Each item adds
                // its own part, or 0 if the target's itemsType differs from cfg.type.
                if(value <= 0 && onFlyFinished != null)
                {
                    addValue = () =>
                    {
                        target.AddValue(target.itemsType == cfg.type ? part : 0);                       
                        onFlyFinished();
                    };
                }
                else
                {
                    addValue = () =>
                    {
                        target.AddValue(target.itemsType == cfg.type ? part : 0);
                    };
                }

                FlyingItemsAnimator.instance.Animate(curveType, item.GetComponent<Graphic>(), begin, target.rectTransform,
                    (alpha) =>
                    {
                        item.alpha = alpha;
                    },
                    FreeProductItem, onMoved,
                    addValue
                );

                // onSequenceCompleted follows the last spawn delay, not the arrivals.
                yield return new WaitForSeconds(cfg.delay);
            }            

            if (onSequenceCompleted != null)
            {
                onSequenceCompleted();
            }
        }

        /// <summary>
        /// Same chunking as the product version, but it uses _commonPrizeConfig and the delay that
        /// is passed in.
        /// </summary>
        private IEnumerator AnimateCommonSequence(string imageUrl, FlyingItemsTarget target, RectTransform begin, long value, Action onSequenceCompleted, Action onFlyFinished, string curveType, float delay)
        {            
            while (value > 0)
            {
                long part = 0;
                if (value > _commonPrizeConfig.largePartSize)
                {
                    part = Math.Min(value, _commonPrizeConfig.largePartSize);
                }
                else if (value > _commonPrizeConfig.middlePartSize)
                {
                    part = Math.Min(value, _commonPrizeConfig.middlePartSize);
                }
                else
                {
                    part = Math.Min(value, _commonPrizeConfig.smallPartSize);
                }

                value -= part;

                var item = CreateCommonItem(imageUrl);

                 Action<float> onMoved = (moveCoef) =>
                {
                    if (moveCoef > _commonPrizeConfig.disappearCoef)
                    {
                        item.alpha = 1 - (moveCoef - _commonPrizeConfig.disappearCoef) / (1 - _commonPrizeConfig.disappearCoef);
                    }
                };

                // Captured per iteration, so only the final item reports onFlyFinished.
                var isLast = value <= 0;

                Action addValue = () =>
                {
                    // Common prizes never add an amount to the target.
                    target.AddValue(0);

                    if(isLast && onFlyFinished != null)
                    {
                        onFlyFinished();
                    }
                };

                FlyingItemsAnimator.instance.Animate(curveType, item.GetComponent<Graphic>(), begin, target.rectTransform,
                    (alpha) =>
                    {
                        item.alpha = alpha;
                    },
                    FreeCommonItem, onMoved,
                    addValue
                );

                yield return new WaitForSeconds(delay);
            }            

            if (onSequenceCompleted != null)
            {
                onSequenceCompleted();
            }
        }
    }
}
