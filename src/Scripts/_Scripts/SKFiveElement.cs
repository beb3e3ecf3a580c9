/*
 * Marks which of five stone slots hold a treasure, and turns button clicks into integers parsed
 * from each button's GameObject name. InitElement maps treasure ids to slots through
 * sGetEquipArrId.
 */
using UnityEngine;

public class SKFiveElement : MonoBehaviour {

	public const int STONE_NUM 	= 5;
	public UIButton[] btnArr;
	public UISprite[] spriteStoneArr;
	private FiveElementOnClickCallBack _callBack;

	//初始化，必须在startElement之前
	public void InitCallBack(FiveElementOnClickCallBack callBack)
	{
		_callBack = callBack;
		for (int i = 0; i < btnArr.Length; ++i)
		{
			UIEventListener.Get(btnArr[i].gameObject).onClick =  BtnOnClikEvent;
		}
	}

	public void InitElement(Treasure[] tArr)
	{
		// One flag per slot; ids the mapping rejects (-1) are skipped, and duplicates set the same
		// flag again.
		int[] aoYiIdArr = new int[STONE_NUM];
		for (int i = 0; i < tArr.Length; ++i)
		{
			if (tArr[i] != null)
			{
				int aoYiId = sGetEquipArrId(tArr[i].id);
				if (aoYiId >= 0)
				{
					aoYiIdArr[aoYiId] = 1;
				}
			}
		}
		for (int i = 0; i < aoYiIdArr.Length; ++i)
		{
			if (aoYiIdArr[i] == 1)
			{
				spriteStoneArr[i].gameObject.SetActive(true);
			}else{
				spriteStoneArr[i].gameObject.SetActive(false);
			}
		}
	}

	public void BtnOnClikEvent(GameObject gObj)
	{	
		if (_callBack != null)
		{
			// The button's name must be integer text, or int.Parse throws.
			_callBack(int.Parse(gObj.name));
		}
	}

	public static int sGetEquipArrId(int t_id)
	{
		if (t_id == 6)
		{
			return 0;
		}else if (t_id == 7)
		{
			return 1;
		}else if (t_id == 3)
		{
			return 2;
		}else if (t_id == 5)
		{	
			return 3;
		}else if (t_id == 4)
		{
			return 4;
		}
		return -1;
	}

	public static int sConvetToEquipId(int list_id)
	{
		return -1*list_id - 1;
	}
}
