/*
 * Reparents the given objects, in order, into the preassigned horizontal containers, _columnCount
 * per container, keeping their local transform values.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(VerticalLayoutGroup))]
public class VerticalGridLayout : MonoBehaviour {

    [SerializeField]
    private int _columnCount;

    [SerializeField]
    private RectTransform[] _horizontalContainers;

    public void Initialize(GameObject[] childs) {
        int horizonContainerID = 0;
        int i = 0;
        foreach (var item in childs) {
            if(i >= _columnCount) {
                horizonContainerID++;
                i = 0;
            }

            // Objects beyond the last container's capacity stay where they are; with 3 columns and
            // 2 containers, a seventh object is not moved.
            if (horizonContainerID >= _horizontalContainers.Length) {
               return;
            }

            item.transform.SetParent(_horizontalContainers[horizonContainerID],false);

            i++;
        }
    }
}
