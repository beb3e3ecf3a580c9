/*
 * Replaces this object with a new instance of mPrefab under the same parent, copying local scale
 * and position, then destroys itself.
 */
using UnityEngine;

public class KBlackMarketGridSpawner : MonoBehaviour 
{
	public GameObject mPrefab;
	
	public void SetPrefab()
	{
		GameObject go = (GameObject)Instantiate(mPrefab);
		go.transform.parent = this.transform.parent;
		go.transform.transform.localScale = this.gameObject.transform.localScale;
		go.transform.localPosition = this.gameObject.transform.localPosition;
		Destroy(this.gameObject);
	}
	void Awake()
    {
	
	}
}
