/// <summary>
/// Reads a JSON script array forward. id points at the next entry and max is the array length.
/// GetData returns the current entry and advances, and Next stores the current entry as lastData
/// before advancing. The peek methods return false or -1 once IsMax is reached. Side 0 means self.
/// A speak entry has data2 set to 0 for a start and 1 for an end. data1 of -1 always matches;
/// otherwise the side's id must reach data1, so side 0 with data1 5 matches selfId 5 or more. An
/// end entry with a nonzero data3 is skipped when its win flag (1 means self wins) differs from the
/// outcome. Reset rewinds id but keeps lastData.
/// </summary>
public class SKBattleScript
{
	private	int				id;
	private	int				max;
	private	LitJson.JsonData	script;
	private	LitJson.JsonData	lastData;

	public SKBattleScript(LitJson.JsonData script)
	{
		this.id = 0;
		this.max = script.Count;
		this.script = script;
	}

	public bool IsMax()
	{
		return id >= max;
	}

	public LitJson.JsonData GetLastData()
	{
		return lastData;
	}

	public LitJson.JsonData GetData()
	{
		LitJson.JsonData data = script[id];
		Next();
		return data;
	}

	public bool IsActionSide(bool isSelf)
	{
		if(IsMax())
		{
			return false;
		}

		return ((script[id]["side"].toInt()==0) == isSelf);
	}
	
	public bool IsActionStartSpeak(int selfId, int opId)
	{
		if(IsMax())
		{
			return false;
		}
		
		LitJson.JsonData jSon = script[id];
		if(jSon["action"].toInt() == (int)SKBattleAction.ACTION.SPEAK)
		{
			if(jSon["data2"].toInt() == 0)
			{
				int side = jSon["side"].toInt();
				int data = jSon["data1"].toInt();

				if(data == -1)
				{
					return true;
				}
				else if(side == 0 && selfId >= data)
				{
					return true;
				}
				else if(side == 1 && opId >= data)
				{
					return true;
				}
			}
		}

		return false;
	}

	public bool IsActionEndSpeak(int selfId, int opId, bool isSelfWin)
	{
		if(IsMax())
		{
			return false;
		}
		
		LitJson.JsonData jSon = script[id];
		if(jSon["action"].toInt() == (int)SKBattleAction.ACTION.SPEAK)
		{	
			if(jSon["data2"].toInt() == 1)
			{
				// 승/패 체크
				int data3 = jSon["data3"].toInt();
				if(data3 != 0)
				{
					if(isSelfWin != (data3 == 1))
					{
						// 맞는 승/패가 아니면 다음 실행
						Next();
						return IsActionEndSpeak(selfId, opId, isSelfWin);
					}
				}

				// data1 fram이 됐을 때 종료
				int side = jSon["side"].toInt();
				int data = jSon["data1"].toInt();
			
				if(data == -1)
				{
					return true;
				}
				else if(side == 0 && selfId >= data)
				{
					return true;
				}
				else if(side == 1 && opId >= data)
				{
					return true;
				}
			}
		}
		
		return false;
	}
	public int GetActionID()
	{
		if(IsMax())
		{
			return -1;
		}

		return 	script[id]["action"].toInt();
	}

	public int GetActionAYID()
	{
		if(IsMax())
		{
			return -1;
		}

		return 	script[id]["data2"].toInt();
	}

	public bool Next()
	{
		lastData = script[id];
		id++;
		return true;
	}

	public void Reset()
	{
		id = 0;
	}
}
