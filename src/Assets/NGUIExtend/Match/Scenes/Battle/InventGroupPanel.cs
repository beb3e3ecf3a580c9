/*
 * Lays inventory slots out in pages of twelve grids inside a horizontal grid. InitInventoryGridArr
 * creates enough pages for a slot count from a prefab and collects each page's InventoryGrid
 * children; GetInventoryGrid maps a slot id to its page and position; Release destroys the pages
 * and clears both arrays.
 */
using UnityEngine;
using System;

public class InventGroupPanel : MonoBehaviour {

    public const int INVENT_GROUP_NUM = 12;
    public UIDraggablePanel inventPanel;
    public UIGrid uiGrid;

    private GameObject[] _inventGroupArr;
    private InventoryGrid[][] _inventGridArr;

    public InventoryGrid GetInventoryGrid(int slot_id)
    {
        // Slot 25 is page 25 / 12 = 2, position 25 % 12 = 1; needs InitInventoryGridArr first, and
        // each page must hold at least twelve grids.
        return _inventGridArr[slot_id / INVENT_GROUP_NUM][slot_id % INVENT_GROUP_NUM];
    }

    public void InitInventoryGridArr(int num)
    {
        // Pages round up and never drop below one: 25 slots give 2 + 1 = 3 pages, 24 give 2, and 0
        // give 1.
        int size = Math.Max((num / INVENT_GROUP_NUM) + (num % INVENT_GROUP_NUM > 0 ? 1 : 0), 1);
        _inventGridArr = new InventoryGrid[size][];
        _inventGroupArr = new GameObject[size];
        for (int i = 0; i < size; i++)
        {
            GameObject tmpObj = GetInventoryGroup(i);
            // Grids come back in hierarchy order, which sets the slot order within a page.
            _inventGridArr[i] = tmpObj.GetComponentsInChildren<InventoryGrid>();
            _inventGroupArr[i] = tmpObj;
        }
    }

    public GameObject GetInventoryGroup(int id)
    {
        GameObject goInventGroup = Instantiate(Resources.Load("SKY/InventGroup_base")) as GameObject;
        goInventGroup.transform.parent = uiGrid.gameObject.transform;
        goInventGroup.transform.localScale = Vector3.one;
        // Pages sit side by side, page id at x = cellWidth * id.
        goInventGroup.transform.localPosition = new Vector3(uiGrid.cellWidth * id, 0, 0);

        return goInventGroup;
    }

    public void Release()
    {
        if (_inventGroupArr != null && _inventGroupArr.Length > 0)
        {
            for (int i = 0; i < _inventGroupArr.Length; i++)
            {
                Destroy(_inventGroupArr[i]);
            }
            _inventGroupArr = null;
        }
        // Re-running InitInventoryGridArr replaces the arrays but leaves earlier pages in the
        // scene, so Release goes first.
        _inventGridArr = null;
    }
}
