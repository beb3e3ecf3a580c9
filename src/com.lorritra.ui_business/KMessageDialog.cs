/*
 * Shows a scaled-in message box with an OK and a close button and sizes its frame from the
 * estimated visible length of the text. Every Show overload ends in the five-argument Show, which
 * opens the dialog, stores the callbacks, picks which buttons appear and lays out the frame. A
 * button click plays the closing tween first and then runs its callback. AnimFinish hides the
 * object only after a closing tween. The ShowLack and ShowGotoShop helpers relabel the OK button
 * and point it at a main-scene sub panel, loading that scene first when elsewhere.
 */
using UnityEngine;

public class KMessageDialog : KDialogBase {

	public UILabel textAreaLabel;
	public UIButton closeButton;
	public UIButton okButton;
	public UISprite textFrame;
	public UISprite mFrameSpriteInner;
	
	private CommCallback closeProc;
	private CommCallback okProc;

	/// <summary>
	/// Height override for the next Show only; -1 means none, and Show sets it back to -1 after
	/// using it.
	/// </summary>
	private float customHeight 	= -1;

	public TweenScale mTweenScale;
	/// <summary>
	/// True while the closing tween plays, so AnimFinish can tell it apart from the opening one.
	/// </summary>
	bool mIsCloseAnim = false;

	/// <summary>
	/// Assigning onClick replaces any handler set earlier on these buttons.
	/// </summary>
	void Start () {
		UIEventListener.Get(okButton.gameObject).onClick 	= ThisOKProc;
		UIEventListener.Get(closeButton.gameObject).onClick = ThisCloseProc;
	}
	
	#region Show method
	public void Show(string text) {
		Show(null, text, (CommCallback)null, (CommCallback)null);
	}
	
	public void Show(string text, CommCallback okProc) {
		Show(null, text, okProc, (CommCallback)null);
	}
	
	public void Show(string text, CommCallback okProc, CommCallback closeProc) {
		Show(null, text, okProc, closeProc);
	}
	
	public void Show(string title, string text) {
		Show(title, text, (CommCallback)null, (CommCallback)null);
	}
	
	public void Show(string title, string text, CommCallback okProc) {
		Show(title, text, okProc, (CommCallback)null);
	}
	
	public void Show(string title, string text, CommCallback okProc, CommCallback closeProc) {
		Show(title, text, okProc, closeProc, -1);
	}
	
	public void Show(string text, CommCallback okProc, UIWidget.Pivot pivot) {
		Show(null, text, okProc, (CommCallback)null, (int)pivot);
	}
	
	public void Show(string text, CommCallback okProc, CommCallback closeProc, UIWidget.Pivot pivot) {
		Show(null, text, okProc, closeProc, (int)pivot);
	}

	/// <summary>
	/// Call before Show; the value replaces the computed frame height once.
	/// </summary>
	public void SetCustomFrameHeight(float height) {
		customHeight = height;
	}
	
	public void Show(string title, string text, CommCallback okProc, CommCallback closeProc, int custom_pivot) {
		OpenDialog();
		
		// 文本
		textAreaLabel.text = text;
		
		// 保存回调
		this.closeProc = closeProc;
		this.okProc = okProc;
		
		// 有回调时
		if(okProc == null) {
			okButton.gameObject.SetActive(false);
			closeButton.gameObject.SetActive(true);
		} else {
			okButton.gameObject.SetActive(true);
			
			if(closeProc == null) {
				closeButton.gameObject.SetActive(false);
			} else {
				closeButton.gameObject.SetActive(true);
			}
		}
		
		int oneRowFontCount = 18; //计算一行可容纳越南文的数量
		int oneColmnFontCount = 5;//计算一列可容纳越南文的数量
		// The font width is read from the label's x scale and truncated, and every size below is a
		// multiple of it.
		int customFontWidth = (int)textAreaLabel.transform.localScale.x;//计算字体(英文字母)的长度
		
		Vector2 dialogSizeMin = new Vector2(432f, 196f);//提示框的最小长度和宽度
		Vector2 dialogSizeMax = new Vector2((float)(customFontWidth*oneRowFontCount), (float)(customFontWidth*oneColmnFontCount));//提示框的最大长度和宽度
		
		int textLength = text.Length;//首先计算文字总数,然后再减去"[ff0000]"这样类似的格式化文本的长度,就是实际显示的文本长度
		// Example: "[ff0000]Hi[-]" is 13 long; the color tag subtracts 8 and "[-]" subtracts 3,
		// leaving 2. A '[' among the last two characters ends the scan.
		for(int k=0;k<text.Length;k++){
			if(text[k].CompareTo('[')==0){
				if(k+1 >= (text.Length-1))
					break;
				char ch = text[k+1];
				if(ch.CompareTo('-')==0){
					textLength = textLength - 3;
					k = k+2;
					continue;
				}
				textLength = textLength - 8;
				k = k+7;
			}
		}
		
		float textLen = textLength*customFontWidth;//ciculate the actual lenth of string
		int textColmn = textLength/oneRowFontCount + 1;//cicualte the actual colmn of string
		float textColmnLen = (float)(textColmn*customFontWidth);
		
		//get the actual width and length of dialog
		if(((float)(textLength*customFontWidth) < dialogSizeMin.x)){
			textLen = dialogSizeMin.x;
		}else if(textLength > oneRowFontCount){
			textLen = dialogSizeMax.x;
		}
		// Rows are length / 18 + 1, so the height stays 196 unless the text has 90 or more
		// characters and needs more than 5 rows.
		textColmnLen = dialogSizeMin.y;
		if(textColmn > oneColmnFontCount){
			textColmnLen	= dialogSizeMax.y;	
		}
		
		textAreaLabel.lineWidth = (int)textLen;
		// The label wraps at the unpadded width while the frame gains 1.2 font widths of padding,
		// e.g. 540 becomes 576 at width 30.
		if(textLen == dialogSizeMax.x){
			textLen +=customFontWidth*1.2f;
		}
		if(customHeight != -1){
			textColmnLen	= customHeight;
			customHeight	= -1;
		}
		
		textFrame.transform.localScale 			= new Vector3 (textLen,textColmnLen);
		// The inner sprite is 44 units shorter than the outer frame. The close button sits at the
		// right edge, 46% of the height up.
		mFrameSpriteInner.transform.localScale 	= new Vector3 (textLen,textColmnLen-44);//FrameEffect
		closeButton.transform.localPosition 	= new Vector3 (textLen*0.5f, textColmnLen*0.46f, 0F);
		
		okButton.transform.localPosition = new Vector3 (0f, 0f, 0F);
		okButton.transform.localPosition = new Vector3 (0, -(textColmnLen*0.46f), 0F);
		// The OK label is reset on every Show; the okText overload overwrites it afterwards.
		okButton.transform.FindChild("TextAreaLabel").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_CONFIRM");
		
		// -1 centers the label at z -10; any other value is cast to a UIWidget.Pivot and the label
		// keeps its position.
		if(custom_pivot == -1){
			if(textColmn > 1){//totalnums > one row
				textAreaLabel.pivot = UIWidget.Pivot.Center;
				textAreaLabel.transform.localPosition = new Vector3(0F, 0F, -10F);
			}else{
				textAreaLabel.pivot = UIWidget.Pivot.Center;
				textAreaLabel.transform.localPosition = new Vector3(0, 0, -10);
			}
		}else{
			textAreaLabel.pivot = (UIWidget.Pivot)custom_pivot;
		}
		
	}
	#endregion
	
	#region Button Handler
	/// <summary>
	/// Closing starts before the callback, so a callback that calls Show again reopens the dialog
	/// through OpenDialog.
	/// </summary>
	void ThisOKProc(GameObject gameObject) {
		CloseDialog();
		
		if(okProc != null) {
			okProc();
		}
	}
	
	void ThisCloseProc(GameObject gameObject) {
		CloseDialog();
		
		if(closeProc != null) {
			closeProc();
		}
	}
	
	#endregion	
	/// <summary>
	/// The object is activated before the tween plays, and clearing mIsCloseAnim stops AnimFinish
	/// from hiding it.
	/// </summary>
	public void OpenDialog()
	{
		gameObject.SetActive(true);
		mIsCloseAnim = false;

		mTweenScale.Play(true);
	}

	public void CloseDialog()
	{
		mIsCloseAnim = true;
		mTweenScale.Play(false);
	}

	/// <summary>
	/// Hides the dialog at once, without the tween or any callback.
	/// </summary>
	public void CloseDialogInst()
	{
		gameObject.SetActive(false);
	}

	void AnimFinish(UITweener go)
	{
		if(mIsCloseAnim)
		{
			gameObject.SetActive(false);
		}
	}

	public void Show(string title, string text, string okText, CommCallback okProc, CommCallback closeProc, int custom_pivot)
	{
		Show(title, text, okProc, closeProc, custom_pivot);
		
		//设置按钮文字
		okButton.transform.FindChild("TextAreaLabel").GetComponent<UILabel>().text = okText;
	}
		
	public void ShowLackGold(string content_str)
	{
		// DoNothing is passed as the close callback so the close button stays visible.
		Show(string.Empty, content_str, KMulLanguage.sGetText("S_CHARGE"), GotoCharge, DoNothing, -1);
	}
	
	/// <summary>
	/// Outside the main scene, this loads it and sets the charge panel as its initial sub panel.
	/// Inside it, all sub panels close and the charge panel opens, or nothing happens when no main
	/// scene manager is set.
	/// </summary>
	void GotoCharge()
	{
		if(KCoreManager.GetInst().mCurScene != XS_Scene.GAME_MAIN)
		{
			KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
			KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.CHARGE);
		}
		else
		{
			if(KCoreManager.GetInst().mMainSceneManager != null)
			{
				KCoreManager.GetInst().mMainSceneManager.CloseAllSubPanel();
				KCoreManager.GetInst().mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.CHARGE);
			}
		}
	}
	
	public void ShowGotoShop(string content_str)
	{
		Show(string.Empty, KMulLanguage.sGetText("S_CONNECT_COMM_HINT_1", new string[] {content_str}), KMulLanguage.sGetText("S_ITEM_STORE_TITLE"), GotoShop, DoNothing, -1);
	}
	
	/// <summary>
	/// Same flow as GotoCharge, with the item store panel.
	/// </summary>
	void GotoShop()
	{	
		if(KCoreManager.GetInst().mCurScene != XS_Scene.GAME_MAIN)
		{
			KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
			KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.ITEM_STORE);
		}
		else
		{
			if(KCoreManager.GetInst().mMainSceneManager != null)
			{
				KCoreManager.GetInst().mMainSceneManager.CloseAllSubPanel();
				KCoreManager.GetInst().mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.ITEM_STORE);
			}
		}
	}
			
	public void ShowLackGoldPlus(string plusStr)
	{
		ShowLackGold(KMulLanguage.sGetText("S_CONNECT_COMM_HINT_2", new string[] {plusStr, KGameDefine.GOLD_NAME}));
	}
	
	public void ShowLackVip(string plusStr)
	{
		ShowLackGold(plusStr); //如果没有添加 CallBack跳转ShowVip Panel则与 ShowLackGold的UI完全一样
	}
		
	public void ShowLackGold()
	{
		ShowLackGold(KMulLanguage.sGetText("S_CONNECT_COMM_HINT_3", new string[] {KGameDefine.GOLD_NAME}));
	}
	
	public void ShowLackMoney(string content_str)
	{
		Show(string.Empty, content_str, KMulLanguage.sGetText("S_K_MONEY_TREE_TITLE_2"), GotoMoneyTree, DoNothing, -1);
	}
	
	void DoNothing()
	{
		
	}
	
	/// <summary>
	/// Same flow as GotoCharge, with the money tree panel.
	/// </summary>
	void GotoMoneyTree()
	{
		if(KCoreManager.GetInst().mCurScene != XS_Scene.GAME_MAIN)
		{
			KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
			KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.MONEY_TREE);
		}
		else
		{
			if(KCoreManager.GetInst().mMainSceneManager != null)
			{
				KCoreManager.GetInst().mMainSceneManager.CloseAllSubPanel();
				KCoreManager.GetInst().mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.MONEY_TREE);
			}
		}
	}
	
	public void ShowLackMoneyPlus(string plusStr)
	{
		ShowLackMoney(KMulLanguage.sGetText("S_CONNECT_COMM_HINT_4", new string[] {plusStr, KGameDefine.MONEY_NAME}));
	}

	public void ShowLackMoney()
	{
		ShowLackMoney(KMulLanguage.sGetText("S_CONNECT_COMM_HINT_5", new string[] {KGameDefine.MONEY_NAME}));
	}
}
