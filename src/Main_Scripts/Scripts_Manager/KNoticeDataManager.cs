/*
 * Keeps one shared cache of notices and KZhuangbiMsgContent messages decoded from server JSON,
 * along with their newest timestamps and unread counts. AddNotices appends to both lists, and
 * ReLoadNotices empties only the notice list before calling it. The three getters each build a new
 * filtered and sorted list on every call, so adding or removing entries in a returned list leaves
 * the cache unchanged. Zhuangbi messages and realtime notices count as new against
 * mReadedZhuangbiTS, and detail notices against the previous mNoticeLoadTS.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class KNoticeDataManager
{
	private List<NoticeItem>				mListNoticeItems			= new List<NoticeItem>();			// 存储所有通告
	private List<KZhuangbiMsgContent>		mListZhuangbi				= new List<KZhuangbiMsgContent>();	// 存储玩家背景信息

	public int								mNoticeLoadTS;		// 通告的更新时间戳
	public int								mNewNoticeNum;		// 未读通告数目
	public int								mZhuangbiLoadTS;	// 背景信息的更新时间戳
	public int								mNewZhuangbiNum;	// 未读背景信息数目
	public int 								mReadedZhuangbiTS;  //已读信息更新时间戳

	private static KNoticeDataManager		_inst		= new KNoticeDataManager();
	public static  KNoticeDataManager		inst		{ get { return _inst; } }

	/// <summary>
	/// 加载数据后,强制重置表级的缓存.
	/// </summary>
	/// <param name="jsonData">Json data.</param>
	public void			ReLoadNotices(JsonData jsonData)
	{
		mListNoticeItems.Clear();
		AddNotices(jsonData);
	}

	/// <summary>
	/// 加載數據
	/// </summary>
	public void		AddNotices(JsonData jsonData)
	{
		if(jsonData.Contains("_ntc_num"))
		{
			int num				= jsonData["_ntc_num"].toInt();
			// The earlier newest timestamp is saved before the loop because mNoticeLoadTS is
			// raised inside it, so every item in the batch is judged against the previous load.
			// Example: with a stored 500, detail items dated 450, 600 and 700 add 2 to
			// mNewNoticeNum and leave mNoticeLoadTS at 700.
			int ranking_ts		= mNoticeLoadTS;		// 记录之前缓存的数据

			if(num > 0)
			{
				JsonData noitce	= jsonData["_ntc_data"];
				// Exactly _ntc_num entries are read from _ntc_data, so the count field decides how
				// many are read, not the array length; entries that decode to null are skipped.
				for(int i = 0; i < num; i++)
				{
					JsonData dataNode				= noitce[i];
					NoticeItem noticeItem			= NoticeItem.sDecode(dataNode);
					if(noticeItem != null)
					{
						mListNoticeItems.Add(noticeItem);

						if(noticeItem.mDateTS > ranking_ts && CheckIsDetailNotice(noticeItem))
						{
							// mNewNoticeNum is never reset here, so across calls it keeps adding
							// the visible, unexpired detail notices.
							++mNewNoticeNum;
						}
						if(noticeItem.mDateTS > mNoticeLoadTS)
							mNoticeLoadTS		= noticeItem.mDateTS;			// 记录本次加载的最新记录
					}
				}
			}
		}
		// Unlike the notice counter, this count is reset on every call, even when _zb_data is
		// absent. It is then recounted from this batch only, although mListZhuangbi keeps earlier
		// items.
		mNewZhuangbiNum								= 0;
		string _strCode								= "_zb_data";
		if(jsonData.Contains(_strCode))
		{
			JsonData zhuangbi						= jsonData[_strCode];
			for(int i = 0; i < zhuangbi.Count; i++)
			{
				JsonData dataNode					= zhuangbi[i];
				KZhuangbiMsgContent msgContent		= KZhuangbiMsgContent.sDecode(dataNode);
				if(msgContent != null)
				{
					mListZhuangbi.Add(msgContent);
					if(CheckNewZhuangbiMessage(msgContent))
					{
						++mNewZhuangbiNum;
					}
					if(msgContent.mDateTS > mZhuangbiLoadTS)
					{
						mZhuangbiLoadTS				= msgContent.mDateTS;
					}
				}
			}
		}
	}

	/// <summary>
	/// 獲取背景信息 - 按時間戳順序
	/// </summary>
	public List<KZhuangbiMsgContent> GetZhuangbiMessages()
	{
		List<KZhuangbiMsgContent> result			= new List<KZhuangbiMsgContent>();
		foreach(KZhuangbiMsgContent item in mListZhuangbi)
		{
			if(CheckNewZhuangbiMessage(item))		// 只返回未讀的
			{
				result.Add(item);
			}
		}
		// Oldest first. List.Sort is not stable, so messages with equal timestamps may come back
		// in any order.
		result.Sort((left, right) => 
		            {
			if(left.mDateTS > right.mDateTS)
				return 1;
			else if(left.mDateTS == right.mDateTS)
				return 0;
			else
				return -1;
		}
		);
		return result;
	}

	/// <summary>
	/// 獲取實時消息 - 按時間戳順序
	/// </summary>
	public List<NoticeItem>				GetRealtimeNotice()
	{
		List<NoticeItem> result					= new List<NoticeItem>();
		foreach(NoticeItem item in mListNoticeItems)
		{
			if(CheckIsRealtimeNotice(item))
			{
				result.Add(item);
			}
		}
		result.Sort((left, right) => 
		            {
			if(left.mDateTS > right.mDateTS)
				return 1;
			else if(left.mDateTS == right.mDateTS)
				return 0;
			else
				return -1;
		}
		);

		return result;
	}

	/// <summary>
	/// 獲取詳細通告- 按時間戳倒序
	/// </summary>
	public List<NoticeItem>				GetDetailNoticeItem()
	{
		List<NoticeItem> result					= new List<NoticeItem>();
		foreach(NoticeItem item in mListNoticeItems)
		{
			if(CheckIsDetailNotice(item))
			{
				result.Add(item);
			}
		}
		// The comparison is inverted, so the newest come first: a left item dated 200 against a
		// right dated 100 returns -1 and sorts ahead.
		result.Sort((left, right) =>
		            {
			if(left.mDateTS < right.mDateTS)
				return 1;
			else if(left.mDateTS == right.mDateTS)
				return 0;
			else
				return -1;
		}
		);
		
		return result;
	}

	/// <summary>
	/// 是否为未读背景信息
	/// </summary>
	private bool			CheckNewZhuangbiMessage(KZhuangbiMsgContent item)
	{
		// The test is strictly greater, so a message stamped exactly at mReadedZhuangbiTS counts
		// as read; with a read stamp of 100, a message at 150 is unread.
		if(item.mDateTS > mReadedZhuangbiTS)
			return true;

		return false;
	}

	/// <summary>
	/// 時間戳為單位
	/// </summary>
	/// <returns><c>true</c> if this instance is realtime notice the specified item; otherwise, <c>false</c>.</returns>
	private bool			CheckIsRealtimeNotice(NoticeItem item)
	{
		if(item.mVisible && item.mType == NoticeType.REAL_TIME)
		{
			// An expiry of 0 never expires, a positive expiry must still lie after the current
			// timestamp, and a negative one always fails.
			if(item.mExpiryTS == 0 || 
			   (item.mExpiryTS > 0 && XSGameUtil.sGetNowTimestamp() < item.mExpiryTS))
			{
				// Realtime notices are also filtered by the Zhuangbi read timestamp.
				if(item.mDateTS > mReadedZhuangbiTS)
				{
					return true;
				}
			}
		}
		return false;
	}

	private bool			CheckIsDetailNotice(NoticeItem item)
	{
		if(item.mVisible && item.mType == NoticeType.DETAIL)
		{
			if(item.mExpiryTS == 0 ||
			   (item.mExpiryTS > 0 && XSGameUtil.sGetNowTimestamp() < item.mExpiryTS))
			{
				return true;
			}
		}
		return false;
	}
}
