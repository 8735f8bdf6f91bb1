/*
 * Exposes a ShortProfile through getters only, and the wrapped object stays hidden behind them.
 * Every property and method reads from or calls the wrapped object at the moment it is used, so
 * the view always shows current state. The active goods and effects lists are rebuilt on every
 * read as read-only collections of their items' read-only views. The four change callbacks are the
 * only settable members: assigning one writes it onto the wrapped object, so subscribers can
 * attach through this view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Kiss.ActionItems;
using Kiss.Artifacts;
using Kiss.Basic;
using Kiss.Effects;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using Object = System.Object;

namespace Kiss.Player
{
    public class ShortProfileReadOnly : ReadOnlyBase<ShortProfile>
    {
        public ulong userId { get { return _object.userId; } }


        public string firstName { get { return _object.firstName; } }

        public UserPhoto photo { get { return _object.photo; } }

        public int age { get { return _object.age; } }

        public Gender gender { get { return _object.gender; } }

        public bool isOnline { get { return _object.isOnline; } }

        public bool isAnimatedActiveHat { get { return _object.isAnimatedActiveHat; } }

        public ReadOnlyCollection<ExpiredGoodReadOnly> activeGoods {
            // Each read builds a new list, so a collection taken earlier does not reflect later
            // changes. It returns null when the source list is null.
            get { return _object.activeGoods == null ? null : _object.activeGoods.Select(x => x.readOnly).ToList().AsReadOnly(); }
        }

        public ReadOnlyCollection<ActiveEffectReadOnly> activeEffects {
            get { return _object.activeEffects == null ? null : _object.activeEffects.Select(x => x.readOnly).ToList().AsReadOnly(); }
        }

        /// <summary>
        /// The setter assigns the wrapped object's delegate, so assigning here replaces any handler
        /// already on it rather than adding to it.
        /// </summary>
        public Action onActiveFrameChanged {
            get { return _object.onActiveFrameChanged; }
            set { _object.onActiveFrameChanged = value; }
        }

        public Action onActiveHatChanged {
            get { return _object.onActiveHatChanged; }
            set { _object.onActiveHatChanged = value; }
        }

        public Action onActiveIconChanged {
            get { return _object.onActiveIconChanged; }
            set { _object.onActiveIconChanged = value; }
        }

        public Action onActiveEffectChanged {
            get { return _object.onActiveEffectChanged; }
            set { _object.onActiveEffectChanged = value; }
        }

        public string GetNameWithIcons(IconSize size = IconSize.Small)
        {
            // The wrapped method takes a second argument, and this overload always passes 0 for
            // it.
            return _object.GetNameWithIcons(size, 0);
        }

        public string GetNameWithIconsAndClanEmblem(IconSize size = IconSize.Small, int maxCharInName = 0)
        {
            return _object.GetNameWithIconsAndClanEmblem(size, maxCharInName);
        }

        /// <summary>
        /// These Get methods return whatever the wrapped object's methods return, not read-only
        /// views.
        /// </summary>
        public ExpiredGood GetActiveFrame()
        {
            return _object.GetActiveFrame();
        }

        public ExpiredGood GetActiveHat()
        {
            return _object.GetActiveHat();
        }

        public ExpiredGood GetActiveIcon()
        {
            return _object.GetActiveIcon();
        }

        public ActiveEffect GetActiveEffect(EffectType type)
        {
            return _object.GetActiveEffect(type);
        }

        public List<ActiveEffect> GetActiveEffects()
        {
            return _object.GetActiveEffects();
        }

        public ActionInventoryItem GetActiveActionFrame()
        {
            return _object.GetActiveActionFrame();
        }
    }
}
