/*
 * Sets each listed object's x so the objects are evenly spaced and centred on 0, at the given y,
 * keeping z.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 简单的排列工具：把一组物体排成一行，并以父节点的原点为中心。
/// </summary>
public class SummerGrid
{
	public static void PlaceRowOnCenter(List<GameObject> objList, float y, float cellWidth)
	{
		if(objList == null)
		{
			return;
		}

		int count = objList.Count;
		// For example, 3 items of width 100 give startX -100, so x is -100, 0 and 100; a null item
		// keeps its empty slot.
		float startX = -(count - 1) * cellWidth * 0.5f;
		for(int i = 0; i < count; i ++)
		{
			if(objList[i] == null)
			{
				continue;
			}
			Transform t = objList[i].transform;
			t.localPosition = new Vector3(startX + i * cellWidth, y, t.localPosition.z);
		}
	}
}
