/*
 * Shows one character's marker in the mine area and lets the player open that character's detail.
 * Init chooses a sprite frame and a fixed scale from the mine level, shows or hides the marker
 * from the exploit end timestamp, and hooks a click handler. A click sends
 * GET_MINE_AREA_CHAR_DETAIL through the area panel's connect panel, with a body built from
 * mMineCharData. The reply writes target_robbed_time back into mMineCharData and passes this
 * marker to the panel's rob sub-panel.
 */
using UnityEngine;

public class KMineAreaCharData : MonoBehaviour
{

	[HideInInspector]
	public KMineAreaPanel.KMineCharData mMineCharData;
	KMineAreaPanel mAreaPanel;
	public UISprite mSprite;


	public void Init ( KMineAreaPanel.KMineCharData mineAreaCharData , KMineAreaPanel mineAreaPanel )
	{
		mMineCharData = mineAreaCharData;
		mAreaPanel = mineAreaPanel;

		// mMineLevel indexes this array directly, so only levels 0 to 4 work; level 2 gives sprite
		// name "5", and any other level throws before the scale switch runs.
		int[] mineFrames = { 3 , 4 , 5 , 6 , 7 };

		mSprite.spriteName = "" + mineFrames[mMineCharData.mMineLevel];
		mSprite.MakePixelPerfect ();

		// MakePixelPerfect sets the size first, then this switch overrides the scale with a fixed
		// size for each of the five valid levels.
		switch ( mineAreaCharData.mMineLevel )
		{
			case 0:
				mSprite.transform.localScale = new Vector3 ( 134 , 73 , 0 );
				break;
			
			case 1:
				mSprite.transform.localScale = new Vector3 ( 140 , 76 , 0 );
				break;

			case 2:
				mSprite.transform.localScale = new Vector3 ( 147 , 80 , 0 );
				break;

			case 3:
				mSprite.transform.localScale = new Vector3 ( 153 , 91 , 0 );
				break;

			case 4:
				mSprite.transform.localScale = new Vector3 ( 162 , 105 , 0 );
				break;
		}

		ReInitByMineCharData ();

		UIEventListener.Get ( gameObject ).onClick = ClickProc;
	}

	void ClickProc ( GameObject obj )
	{
		mAreaPanel.mConnectPanel.Connect ( NetAction.GET_MINE_AREA_CHAR_DETAIL , GNID_GetCharDetail , NCDCallback_GetCharDetail );
		Debug.Log ( "Click Proc?" );

	}

	string GNID_GetCharDetail ()
	{
		SimpleJSON.JSONClass respObject = new SimpleJSON.JSONClass ();

		// The body carries only the uid of the character this marker shows.
		respObject["target_char_uid"].AsLong = mMineCharData.mChar_uid;
		return respObject.ToJsonString ();
	}

	void NCDCallback_GetCharDetail ( LitJson.JsonData jsonData )
	{
		string nickName = jsonData["nick_name"].toString ();
		int heroID = jsonData["hero_id"].toInt ();
		int targetTRobbedTime = jsonData["target_robbed_time"].toInt ();
		// The value is stored before the sub-panel opens, so the sub-panel can read it from this
		// marker's data.
		mMineCharData.mRobbedTime = targetTRobbedTime;
	
		mAreaPanel.OpenRobSubPanel ( this, nickName , heroID );
	}

	public void ReInitByMineCharData ()
	{
		// A zero end timestamp hides the marker. Other code can call this again after it changes
		// mMineCharData.
		if ( mMineCharData.mExploitEndTS == 0 )
		{
			gameObject.SetActive ( false );
		}
		else
		{
			gameObject.SetActive ( true );
		}
	}

	public void Close ()
	{
		gameObject.SetActive ( false );
	}
}
