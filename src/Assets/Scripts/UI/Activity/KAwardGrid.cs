/*
 * Rebuilds award icons under this object from award text. Old icons are destroyed,
 * ChestContainScript creates new ones from the template, and the UIGrid lays them out.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 奖励展示格：按奖励文字（如 "#ss,1;it,13,89"）生成奖励图标，排列在本节点的 UIGrid 上。
/// </summary>
[RequireComponent(typeof(UIGrid))]
public class KAwardGrid : MonoBehaviour
{
	private List<GameObject> mAwardObjs = new List<GameObject>();

	/// <summary>
	/// awardBase：复制用的奖励图标模板（含 Word、WordInner、KIconTextureSprite、Img）；
	/// showDesc：true 显示描述文字（名称×数量），false 显示名称和数量，并可点击查看详情。
	/// </summary>
	public void SetData(GameObject awardBase, bool showDesc, string awardData)
	{
		this.Clear();

		// showDesc true maps to word type 0, false to 1.
		int showWordType = showDesc ? 0 : 1;
		this.mAwardObjs = ChestContainScript.sKCreateChestAwardObjs(awardData, awardBase, this.gameObject, showWordType);

		this.GetComponent<UIGrid>().Reposition();
	}

	private void Clear()
	{
		for(int i = 0; i < this.mAwardObjs.Count; i ++)
		{
			if(this.mAwardObjs[i] != null)
			{
				// Destroy takes effect only at the end of the frame, so detaching first keeps the
				// dying icon out of this frame's Reposition.
				this.mAwardObjs[i].transform.parent = null;
				Destroy(this.mAwardObjs[i]);
			}
		}
		this.mAwardObjs.Clear();
	}
}
