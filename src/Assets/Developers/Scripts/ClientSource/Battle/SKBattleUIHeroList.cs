/*
 * Shows one hero's head icon in the battle list: grey when dead, white when alive. It also places
 * the icon while keeping its z and clones itself under the same parent with the same local
 * position and scale, so the list can be built from one template.
 */
using UnityEngine;

public class SKBattleUIHeroList : MonoBehaviour
{
	public	KIconTextureSprite	iconHead;
	private	Color	deadColor = new Color(0.5f, 0.5f, 0.5f);
	private	Color	aliveColor = new Color(1f, 1f, 1f);

	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}

	public void SetPos(float x, float y)
	{
		float z = transform.localPosition.z;
		transform.localPosition = new Vector3(x, y, z);
	}

	public void SetDead()
	{
		iconHead.mSprite.color = deadColor;
	}

	public void SetAlive()
	{
		iconHead.mSprite.color = aliveColor;
	}

	public void InitHeroIcon(int heroId)
	{
		iconHead.Init(KGameDefine.InventoryType.HERO, heroId);
	}
	
	public SKBattleUIHeroList CreateClone()
	{
		GameObject o = (GameObject)Instantiate(gameObject);
		// The clone keeps the template's parent, position and scale; callers reposition it with
		// SetPos.
		o.transform.parent = transform.parent;
		o.transform.localPosition = transform.localPosition;
		o.transform.localScale = transform.localScale;

		return o.GetComponent<SKBattleUIHeroList>();
	}
}
