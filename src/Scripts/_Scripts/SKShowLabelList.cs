/*
 * Spawns floating text labels from the "ActionLabel/ActionLabel" resource and starts each one
 * moving under a given parent. List overloads stagger the labels by delay times their index. The
 * sShowInCommScene overloads use the connect panel's temp node as the parent and do nothing when
 * no connect panel exists.
 */
using System.Collections.Generic;
using UnityEngine;


public class SKShowLabelList
{


	public  static SKActionLabelMove CreateLabel()
	{
		GameObject labelClone = (GameObject)GameObject.Instantiate(Resources.Load("ActionLabel/ActionLabel"));
		return labelClone.GetComponent<SKActionLabelMove>();

	}

	public static void StartShow(List<string> list , Transform parent, Vector3 startPos)
	{
		// Defaults are a 0.2 s stagger, speed 150 and a zero scale, which leaves the prefab's own
		// scale.
		StartShow(list,parent,startPos,0.2f , 150 , Vector3.zero);
	}

	public static void StartShowCombo(List<string> list , Transform parent, Vector3 startPos)
	{
		// Combo text uses a slower 0.3 s stagger and a 28x28 scale.
		StartShow(list,parent,startPos,0.3f , 150 ,new Vector3(28 , 28,1)); ;
	}



	public static void StartShow(string  str , Transform parent, Vector3 startPos, float delay ,float speed , Vector3 scale)
	{
		List<string> list = new List<string>();
		list.Add(str); 
		// With one item, i is 0, so delay*i is 0 and this label starts at once.
		for (int i = 0; i < list.Count;i ++)
		{
			SKActionLabelMove labelMove = CreateLabel();
			if (scale != Vector3.zero)
			{
				labelMove.gameObject.transform.localScale = scale;
			}
			
			labelMove.StartAction(list[i] , parent , startPos , delay*i , speed, new Vector3(0 ,300,0));
		}
	}

	public static void StartShow(List<string> list , Transform parent, Vector3 startPos, float delay ,float speed , Vector3 scale)
	{

		for (int i = 0; i < list.Count;i ++)
		{
			SKActionLabelMove labelMove = CreateLabel();
			if (scale != Vector3.zero)
			{
				labelMove.gameObject.transform.localScale = scale;
			}
			
			// The i-th label waits delay*i, so with delay 0.3 and three items they start at 0, 0.3
			// and 0.6 s. Each is passed (0,300,0) as its last argument.
			labelMove.StartAction(list[i] , parent , startPos , delay*i , speed, new Vector3(0 ,300,0));
		}
	}

	public static void sShowInCommScene(List<string> list , Vector3 startPos)
	{
		Transform parentTemp = sGetCommSceneTempTransform();

		if (parentTemp != null)
		{
			StartShow(list , parentTemp, startPos,0.3f , 150 , new Vector3(28 , 28,1));
		}
	}

	public static void sShowInCommScene(string str , Vector3 startPos)
	{
		Transform parentTemp = sGetCommSceneTempTransform();

		if (parentTemp != null)
		{
			StartShow(str , parentTemp, startPos,0.3f , 150 , new Vector3(28 , 28,1));
		}
	}

	public static void sShowInCommScene(string str , Vector3 startPos , float delay ,float speed , Vector3 scale)
	{
		Transform parentTemp = sGetCommSceneTempTransform();
		
		if (parentTemp != null)
		{
			StartShow(str , parentTemp,startPos,delay , speed , scale);
		}
	}


	public static void sShowInCommScene(List<string> list , Vector3 startPos , float delay ,float speed , Vector3 scale)
	{
		Transform parentTemp = sGetCommSceneTempTransform();

		if (parentTemp != null)
		{
			StartShow(list , parentTemp, startPos,delay , speed , scale);
		}
	}


	private static Transform sGetCommSceneTempTransform()
	{
		// Stays null when the core manager has no connect panel, and callers then show nothing.
		Transform parentTemp = null;
		if (KCoreManager.inst.mConnectPanel != null)
		{
			parentTemp = KCoreManager.inst.mConnectPanel.mTempPanelNode.transform;
		}
		return parentTemp;
	}
}
