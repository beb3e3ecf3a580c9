/*
 * Lets the player spread expedition attribute points across twelve attribute rows. Each grid row
 * is named by its attribute id. The saved allocation is the string expeditionMain.attrData in the
 * form "id,point#id,point". UpdateAttrSetData parses it into attrSetDataList, which the up and
 * down buttons edit as a working copy while the labels and point bars redraw. On close, ForceQuit
 * compares the copy with the saved string and, if anything differs, sends the whole allocation to
 * the server. The response reloads the main expedition data and hides the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using LitJson;
using SimpleJSON;
public class KExpeditionAttrPanel : MonoBehaviour {

	public KExpeditionPanel expeditionMain;

	private bool initedBaseComps = false;
	
	private UILabel remainPoint;
	private UIButton closeButton;
	
	
	/// <summary>
	/// Attribute ids shown by the panel, which are also the names of the grid children.
	/// </summary>
	private int[] map_indexs = new int[]{ 3, 6, 7, 8, 10, 12, 13, 14, 15, 16, 17, 18 };
	
	private List<GameObject> attrSetGridList = new List<GameObject>();
	
	/// <summary>
	/// One parsed "id,point" pair.
	/// </summary>
	private class AttrSetData {
		public int wordID;
		public int point;
	}
	
	List<AttrSetData> attrSetDataList = new List<AttrSetData> ();

	public void OpenPanel(){
		this.gameObject.SetActive( true );
		this.Init ();
	}
	
	private void ForceQuit(){
		//判断数据是否发生变化
		bool forceQuit = false;
		// Entries are compared by position, which works because attrSetDataList was built from
		// this same string in the same order.
		string[] splitWorSetList = expeditionMain.attrData.Split ('#');
		for( int i=0; i<splitWorSetList.Length; i++ ){
			string[] tmpList = splitWorSetList[i].Split( ',' );
			int  wordID = int.Parse( tmpList[0] );
			int point = int.Parse( tmpList[1] );
			if( attrSetDataList[i].wordID != wordID || attrSetDataList[i].point != point ){
				//发送到服务器
				JSONClass jsData = new JSONClass();
				StringBuilder strBudiler= new StringBuilder();
				for( int j=0; j<this.attrSetDataList.Count; j++ ){
					if( j > 0){
						strBudiler.Append("#");
					}
					// Serializes the full list back in the same format. For example, ids 3 and 6
					// with 2 and 0 points give "3,2#6,0".
					strBudiler.Append( attrSetDataList[j].wordID ).Append(",").Append( attrSetDataList[j].point );
				}
				jsData[ "update_attr_data" ] = strBudiler.ToString();
				
				KCoreManager.sGetConnectPanel().ConnectWithStr( NetAction.EXPEDITION_UPDATE_ATTR_DATA, jsData.ToJsonString(), this.NCDCallback_UpdateAttrData );
				
				// After a send the panel stays open until NCDCallback_UpdateAttrData hides it.
				forceQuit = true;
				break;
			}
		}
		
		if( !forceQuit ){
			gameObject.SetActive(false);
		}
	}
	
	private void NONE(){}
	
	private void BtnCallback_Close( GameObject go ){
		// Leftover points trigger a confirmation; NONE is the cancel action.
		if(  this.GetRemainPoint() > 0 ){
			 KCoreManager.sGetConnectPanel().messageDialog.Show( "属性点未使用完、确定离开吗?",this.ForceQuit,this.NONE );
		}else{
			this.ForceQuit();
		}
	}
	
	public void Init(){
		// The data must be parsed before the rows are drawn, since UpdateAttrSetComp reads
		// attrSetDataList.
		this.UpdateAttrSetData();
		
		this.InitBaseComps();
		
		for( int i=0; i<attrSetGridList.Count; i++ ){
			this.UpdateAttrSetComp( attrSetGridList[i] );
		}
		
		this.UpdateRemainPoint();
		
		gameObject.GetComponent<UIPanel>().Refresh();
	}
	
	private void UpdateRemainPoint(){
		remainPoint.text = "" + this.GetRemainPoint(); 
	}
	
	public int GetRemainPoint(){
		int usedPoint = 0;
		for( int i=0; i<attrSetDataList.Count; i++ ){
			usedPoint += attrSetDataList[i].point;
		}
		
		// Total minus allocated points, clamped at zero. For example, a total of 8 with 6 used
		// leaves 2.
		int retPoint = this.getTotalPoint () - usedPoint;
		
		if( retPoint < 0 ){
			retPoint = 0;
		}
		
		return retPoint;
	}
	
	
	private void NCDCallback_UpdateAttrData( JsonData data ){
		expeditionMain.InitByJson( data );
		// Re-parses from the freshly loaded attrData so that the next comparison in ForceQuit
		// starts clean.
		this.UpdateAttrSetData ();
		this.gameObject.SetActive( false );
		expeditionMain.levelPanel.UpdateSetAttrHint ();
	}
	
	public void UpdateAttrSetData(){
		attrSetDataList.Clear ();
		
		string[] splitWorSetList = expeditionMain.attrData.Split ('#');
		for( int i=0; i<splitWorSetList.Length; i++ ){
			string[] tmpList = splitWorSetList[i].Split( ',' );
			int  wordID = int.Parse( tmpList[0] );
			int point = int.Parse( tmpList[1] );
			AttrSetData attrData = new AttrSetData();
			attrData.wordID = wordID;
			attrData.point = point;
			attrSetDataList.Add( attrData );
		}
	}

	private void InitBaseComps() {
		// Runs once; later Init calls only refresh the data and the labels.
		if (!this.initedBaseComps) {

			Transform mTransform = transform;
			
			this.closeButton  =  mTransform.FindChild("Button_Close").GetComponent<UIButton>() ;
			UIEventListener.Get ( this.closeButton.gameObject ).onClick = this.BtnCallback_Close;
			
			Transform mGrid = mTransform.FindChild("AttrSetGrid");
			
			
			for (int i=0; i<map_indexs.Length; i++) {
				//加载 属性内容
				string gridItemIndex = "" + map_indexs[i];
				GameObject  mItemObj = mGrid.FindChild(gridItemIndex).gameObject;

				attrSetGridList.Add( mItemObj );

				Transform attrSetObject = mItemObj.transform;
				
				UILabel mAttrNameLabel = attrSetObject.FindChild("NameComps").FindChild("AttrName").GetComponent<UILabel>();
				int wordIndex = map_indexs[i];
				mAttrNameLabel.text = KGameDefine.EquipWordCN[ wordIndex ];
				
				// These four attributes show only the first two characters of their name.
				if( wordIndex == 3 || wordIndex == 10 ||
					wordIndex == 7 || wordIndex == 12 ){
					mAttrNameLabel.text = KGameDefine.EquipWordCN[ wordIndex ].Substring( 0,2 );
				}
					
				GameObject mUpButton   = attrSetObject.FindChild("Buttons").FindChild("UpButton").gameObject;
				GameObject mDownButton = attrSetObject.FindChild("Buttons").FindChild("DownButton").gameObject;
				UIEventListener.Get(mUpButton).onClick = BtnCallback_Up;
				UIEventListener.Get(mDownButton).onClick = BtnCallback_Down;
			}
			
			remainPoint = mTransform.FindChild("HintArea").FindChild("remain_Num").GetComponent<UILabel>();
			
			closeButton  =  mTransform.FindChild("Button_Close").GetComponent<UIButton>() ;
			
			
			
			this.initedBaseComps = true;
		}
	}
	
	private void UpdateAttrSetComp( GameObject go ){
		Transform selfTransform = go.transform;
		//根据 属性 去 扫描数据
		int wordSetID = int.Parse (go.name);
		int currPoint = 0;
		
		for( int i=0; i<this.attrSetDataList.Count; i++ ){
			if( wordSetID == this.attrSetDataList[i].wordID ){
				currPoint = attrSetDataList[i].point;
				break;
			}
		}
		
		UILabel attrValueLabel      = selfTransform.FindChild("AttrNumber").FindChild("AttrName").GetComponent<UILabel>();
		
		string[] pointArr = new string[]{"3","2","1","0"};
		
		Transform mPointBar = selfTransform.FindChild("PointBar");
		// Bar child "3" lights at 1 or more points, "2" at 2 or more, and so on, with "0" lit only
		// at 4. For example, 2 points light "3" and "2".
		for( int i=0; i<pointArr.Length; i++ ){
			UISprite mSprite = mPointBar.FindChild( pointArr[i] ).GetComponent<UISprite>();
			
			if( currPoint >= i+1){
				mSprite.spriteName = "16";
			}else {
				mSprite.spriteName = "22";
			}
		}


		// The value is base × points × (level + 1). For example, a base of 5 with 2 points at
		// level 9 gives 100.
		int attrValue = this.expeditionMain.attr_exchange_base_data[ wordSetID ].toInt() * currPoint * (ValvaVio_Caches.sCharData.mLevel + 1 );
		
		string showAttrValue = "" + attrValue;
		
		KGameDefine.EquipWordEN curSetWordCN = (KGameDefine.EquipWordEN)wordSetID;
		
		if( curSetWordCN == KGameDefine.EquipWordEN.ATT_PCT || curSetWordCN == KGameDefine.EquipWordEN.SPEED_PCT || 
		   curSetWordCN == KGameDefine.EquipWordEN.HP_PCT ||  curSetWordCN == KGameDefine.EquipWordEN.SP_PCT ){
			if( attrValue == 0 ){
				showAttrValue = "0%";
			}else {
				string attrStr = "" + attrValue;
				
				StringBuilder tmpCalc = new StringBuilder();
				
				// Percent values are stored as integers with one decimal implied after the first
				// digit, or after the second from 1000 up. A trailing '0' is dropped. For example,
				// 100 becomes "1.0%", 25 becomes "2.5%", and 1250 becomes "12.5%".
				int dotIndex = 1;
				if( attrValue >= 1000 )
					dotIndex = 2;
				
				for( int xxx=0; xxx<attrStr.Length; xxx++ ){
					if( xxx == dotIndex ){
						tmpCalc.Append(".");
					}
					
					if( xxx == attrStr.Length - 1 && attrStr[xxx] == '0'  ){
						continue;
					}
					
					tmpCalc.Append(attrStr[xxx]);
				}
				
				tmpCalc.Append("%");
				
				showAttrValue = tmpCalc.ToString();
			}
		}
		
		attrValueLabel.text = showAttrValue;
		
	}
	
	private void BtnCallback_Down( GameObject go ){
		
		//操作点 按钮
		Transform transform = go.transform.parent.parent;
		int wordSetID = int.Parse (transform.name);
		int indexInData = -1;
		for( int i=0; i<this.attrSetDataList.Count; i++ ){
			if( wordSetID == this.attrSetDataList[i].wordID ){
				indexInData = i;
				break;
			}
		}
		
		// Points never go below zero.
		if( this.attrSetDataList[ indexInData ].point > 0 ){
			this.attrSetDataList[ indexInData ].point --;
			this.UpdateRemainPoint();
			this.UpdateAttrSetComp( transform.gameObject );
		}
		
	}
	
	private void BtnCallback_Up( GameObject go ){
		
		// Adding is refused once no points remain.
		if( this.GetRemainPoint () <= 0 ){
			KCoreManager.sGetConnectPanel().mSimpleMessageDialog.SimpleShow(  "属性点已用完!" );
			return ;
		}
		
		Transform transform = go.transform.parent.parent;
		int wordSetID = int.Parse( transform.name );
		int indexInData = -1;
		for( int i=0; i<this.attrSetDataList.Count; i++ ){
			if( wordSetID == this.attrSetDataList[i].wordID ){
				indexInData = i;
				break;
			}
		}
		
		int currPoint = this.attrSetDataList[ indexInData ].point ;

		
		// Each attribute is capped at 4 points, matching the four bar segments.
		if( currPoint != 4 ){
			this.attrSetDataList[ indexInData ].point ++;
			this.UpdateRemainPoint();
			this.UpdateAttrSetComp( transform.gameObject );
		}else {
			KCoreManager.sGetConnectPanel().mSimpleMessageDialog.SimpleShow(  "已达到最大值!" );
		}
	}

	private int getTotalPoint(){
		int min = KGameData.sJsObjData_GameStaticValues ["QIANLI_ATT"].toInt ();
		int now = min + expeditionMain.nowLevel;
		// The total is the static "QIANLI_ATT" plus the expedition level, capped at 12. For
		// example, 3 + 5 gives 8, while 3 + 11 is capped to 12.
		if( now > 12 ) now = 12;
		return now;
	}
}
