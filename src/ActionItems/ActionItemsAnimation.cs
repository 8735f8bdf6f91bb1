/*
 * Holds an animation's numeric id, its remote asset bundle reference, the loaded prefab and a wait
 * callback that is created with the object.
 */
using UnityEngine;
using Mellemex.Utils;
using Kiss.Utils;

namespace Kiss.ActionItems {
    public class ActionItemsAnimation {
        public int id;
        public RemoteAssetBundle.Reference bundle;
        public GameObject prefab;
        public WaitCallback callback = new WaitCallback();
    }
}
