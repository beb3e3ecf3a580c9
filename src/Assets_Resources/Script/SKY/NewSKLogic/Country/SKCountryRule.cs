/*
 * Displays the rule text cached in Sky_Caches.country, reloading it each time the panel opens
 * without a server request.
 */
using UnityEngine;

public class SKCountryRule : MonoBehaviour ,KSubPanelBase
{
	public UIButton btnClose;
	public UILabel labelRule;
	
	void Awake()
	{
		UIEventListener.Get(btnClose.gameObject).onClick = OnClickEventClose;
	}

	public void Init()
	{
        labelRule.text = Sky_Caches.country.countryRule;
	}
//=============
	public void OpenPanel(CommCallback closeCallback)
	{
		Init();
		gameObject.SetActive(true);
	}
	public void ClosePanel()
	{
		gameObject.SetActive(false);
	}
	public void OnClickEventClose(GameObject gObj)
	{
		ClosePanel();
	}
}
