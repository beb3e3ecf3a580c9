/*
 * Scrolls one line of notice text from right to left as a marquee. OpenPanel hides the panel for
 * empty text and ignores calls during the loading, login and opening scenes. Update moves the
 * label 2 units left each frame. Once the label passes -borderValue, it restarts from +borderValue
 * with the latest content.
 */
using UnityEngine;

public class KTempNoticePanel : MonoBehaviour {
	private string			content							= string.Empty;

	private bool			inited							= false;
	private UILabel			label;
	private int				borderValue;
	private float 			clipRangeX;
	private Transform 		labelTrans;

	private bool 			inRolling						= false;
	private void			Init(string content)
	{
		if(!inited)
		{
			label				= GetComponentInChildren<UILabel>();
			UIPanel panel		= GetComponentInChildren<UIPanel>();
			clipRangeX			= panel.clipRange.z;
			inited				= true;
		}

		this.content			= content;
		labelTrans				= label.transform;
		float width				= label.transform.localScale.x;

		// The border is half the clip width plus half the estimated text width, so the text starts
		// just outside the right edge. Example: a clip width of 400, 10 characters and a label
		// scale x of 20 give 200 + 100 = 300.
		borderValue				= (int)(clipRangeX / 2 + content.Length * width / 2);

		// While a scroll runs, new content waits until the current text leaves the left edge.
		// inRolling turns false there and stays false until the next OpenPanel.
		if(!inRolling)
		{
			InitText();
		}

	}

	private void				InitText()
	{
		labelTrans.localPosition		= KUtil.sResetVectorX(labelTrans.localPosition, borderValue);
		label.text						= content;
	}

	public void				OpenPanel(string content)
	{
		if(string.IsNullOrEmpty(content))
		{
			gameObject.SetActive(false);
			return;
		}
		//当前场景如果是加载场景 或者登录场景 或者打开场景 不需要处理走马灯，等到下一次滚动开启
		if(KCoreManager.sCheckInLoadingScene() 
		   || KCoreManager.GetInst().mCurScene == XS_Scene.LOGIN 
		   || KCoreManager.GetInst().mCurScene == XS_Scene.OPENNING)
		{
			return;
		}

		gameObject.SetActive(true);
 		Init(content);
		inRolling						= true;
	}

	void Update()
	{
		if(labelTrans.localPosition.x <= -borderValue)
		{
			inRolling					= false;
			InitText();
		}
		// The step is per frame, not per second, so the scroll speed follows the frame rate.
		labelTrans.localPosition		= KUtil.sPlusVector(labelTrans.localPosition, -2f, 0, 0);
	}
}
