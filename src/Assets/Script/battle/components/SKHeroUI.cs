/*
 * Drives one hero's battle status panel: the HP, SP and anger bars, action progress, stat labels,
 * skill and pet skill grids, hero queue icons, skill-name and win-text pop-ups, and the anger
 * button with its tutorial step. The Set methods create the bars lazily, and Update advances them
 * each frame. A click on the anger button is only recorded; the battle code reads and clears it
 * through GetAngerBtnOnClick. InitSkill must run before InitPet, because the pet panel's height
 * depends on the stored skill array.
 */
using UnityEngine;

/// <summary>
/// 显示战斗中的英雄状态条
/// </summary>
public class SKHeroUI : MonoBehaviour {
	public KIconTextureSprite iconHeroHead;	//头像
	public tk2dSprite headQTE;
	public SKBattleUIHeroList hero_list;

	private SKBattleUIHeroList[] heroListArr;

	public UISprite sprite_hp;		//血条
	public UISprite sprite_sp;		//蓝条
	public UISprite sprite_action;
	public UISprite sprite_anger;
	public UISprite sprite_anger_FX;//怒气条特效
	public GameObject angerObj;//怒气条特效
	public SKFilledBar hpBar;
	public SKFilledBar spBar;
	public SKFilledBar angerBar;
	
	public UILabel label_nickName;
	public UILabel label_hpNum;
	public UILabel label_spNum;
	public UILabel label_level;
	public UILabel label_heroInfo;

	// 英雄信息
	public UILabel label_attackData1; // 左：基础伤害、攻速
	public UILabel label_attackData2; // 中：命中、破防、穿透、暴击
	public UILabel label_attackData3; // 右：闪避、防御、格挡、忍耐

	public UILabel label_hero;

	private SKSkill[] _skillArr;
	public SkillGrid[] skillGridArr = new SkillGrid[SKILL_MAX_NUM];
	public SkillInfoScript skillInfo;

	public GameObject petObj;
	public UILabel label_pet_name;
	/// <summary>
	/// Pet panel y positions for no skills, up to four skills, and more than four skills.
	/// </summary>
	private int[] petPosY = new int[]{-70, -148, -215};
	
	public SkillGrid[] petSkillGridArr = new SkillGrid[4];
	private SKSkill[] _petSkillArr;

	public GameObject gobjSkillWord;
	public UILabel labelSkillWord;

	public GameObject gobjWinWord;
	public UILabel labelWinWord;

	public UITweener[] tweenList;
	/// <summary>
	/// Hero queue icons are laid out five per row, 55 units apart, starting at (-90, -35) and going
	/// downward.
	/// </summary>
	public const float LIST_START_X = -90;
	public const float LIST_START_Y = -35;
	public const float LIST_DELTA = 55;
	public const int LIST_LINE_NUM = 5;

	public const float WIN_WORD_TIME = 2.5f;
	public const int SKILL_MAX_NUM = 8;

	public GameObject angerBtn;
	private bool isAngerBtnOnClick;

	private bool isSpeaking = false;
	
	/// <summary>
	/// The bar starts full on first use and then eases to the ratio; for example, 30/120 gives
	/// 0.25.
	/// </summary>
	public void SetHp (int hp, int hpMax) {
		label_hpNum.text = hp + "/" + hpMax;
		if(hpBar == null){
			hpBar = new SKFilledBar(sprite_hp,1f);
		}
		hpBar.SetDestFill((float)hp/hpMax);
	}
	
	public void SetSp (int sp, int spMax) {
		label_spNum.text = sp + "/" + spMax;
		if(spBar == null){
			spBar = new SKFilledBar(sprite_sp,1f);
		}
		spBar.SetDestFill((float)sp/spMax);
	}
	
	public void SetAction (int curTime, int actionTime) {
		// Set directly, with no easing.
		sprite_action.fillAmount = (float)curTime/actionTime;
	}
	
	public void SetAnger (int anger, int angerMax) {
		// At full anger the glow is shown in white and the button is offered, unless a click is
		// already pending. At zero both are cleared. The anger bar starts empty on first use.
		if(anger == angerMax){
			if(!isAngerBtnOnClick){
				sprite_anger_FX.gameObject.SetActive(true);
				sprite_anger_FX.color = new Color(1,1,1);
				ActiveAngerBtn();
			}
		}else if(anger == 0){
			ResetAngerBtn();
			sprite_anger_FX.gameObject.SetActive(false);
		}

		if(angerBar == null){
			angerBar = new SKFilledBar(sprite_anger,0f);
		}
		angerBar.SetDestFill((float)anger/angerMax);
	}
	
	public void InitPlayerInfo (string nickName, int level, int heroId) {
		label_nickName.text = nickName;
		// The label shows the level plus one, so level 0 reads "1".
		label_level.text = ""+(level+1);
		iconHeroHead.Init(KGameDefine.InventoryType.HERO, heroId);
		SetHeadQTE(heroId);

		StopSkillWord();
		StopWinWord();

		// Hooking the button here also clears any click left over from an earlier fight.
		if(angerBtn != null){
			UIEventListener.Get(angerBtn).onClick = BtnEventAnger;
			isAngerBtnOnClick = false;
		}
	}

	public void SetHeadQTE(int heroId){
	}

	public void InitPlayerData (string hero_name, int heroLevel, int att_min, int att_max, int speed, int pierce, int block, int hit, int evade, int brk, int defence, int crit, int tough) {
		label_heroInfo.text = hero_name;
		// Each label is wrapped in a color tag and closed with NGUI's "[-]", with one value per
		// line.
		label_attackData1.text = KGameDefine.YELLOW_WORD + att_min+"-"+att_max + "\n" + speed + "[-]";
		label_attackData2.text = KGameDefine.YELLOW_WORD + hit + "\n" + brk + "\n" + pierce + "\n" + crit + "[-]";
		label_attackData3.text = KGameDefine.YELLOW_WORD + evade + "\n" + defence + "\n" + block + "\n" + tough + "[-]";
	}

	public void InitHeroName(string hero_name_base){
		label_hero.text = hero_name_base;
	}

	public void InitSkill(SKSkill[] skillArr){
		int length = 0;
		if(skillArr != null){
			// At most eight grids are filled, and the remaining grids are hidden.
			length = (skillArr.Length>SKILL_MAX_NUM?SKILL_MAX_NUM:skillArr.Length);
		}
		_skillArr = skillArr;
		int i = 0;
		for(;i<length; i++){
			skillGridArr[i].SetGrid(skillArr[i].id,skillArr[i].level);
			skillGridArr[i].gameObject.SetActive(true);
			// ShowSkillInfo parses the clicked grid's GameObject name as the array index, so the
			// grids must be named "0", "1" and so on.
			UIEventListener.Get(skillGridArr[i].gameObject).onClick = ShowSkillInfo;
		}
		for(;i<skillGridArr.Length;i++){
			skillGridArr[i].gameObject.SetActive(false);
		}
	}

	public void InitPet(SKPet pet){
		if(pet != null){
			petObj.SetActive(true);
			Vector3 vec = petObj.transform.localPosition;
			// The panel's position depends on how many hero skills InitSkill stored.
			if(_skillArr == null){
				vec.y = petPosY[0];
			}else if(_skillArr.Length <= 4){
				vec.y = petPosY[1];
			}else{
				vec.y = petPosY[2];
			}
			petObj.transform.localPosition = vec;

			label_pet_name.text = pet.GetName();
			int length = 0;
			if(pet.skillArr != null){
				length = System.Math.Min(pet.skillArr.Length, petSkillGridArr.Length);
			}
			_petSkillArr = pet.skillArr;

			int i = 0;
			for(;i<length;i++){
				petSkillGridArr[i].SetPetSkill(_petSkillArr[i].id);
				petSkillGridArr[i].gameObject.SetActive(true);
				UIEventListener.Get(petSkillGridArr[i].gameObject).onClick = ShowPetSkillInfo;
			}
			for(;i<petSkillGridArr.Length;i++){
				petSkillGridArr[i].gameObject.SetActive(false);
			}
		}else{
			petObj.SetActive(false);
		}
	}
	
	public void ShowSkillInfo(GameObject obj){
		int skillIndex = int.Parse(obj.name);
		skillInfo.gameObject.SetActive(true);
		skillInfo.SetSkillInfo(_skillArr[skillIndex]);
	}
	
	public void ShowPetSkillInfo(GameObject obj){
		int skillIndex = int.Parse(obj.name);
		skillInfo.gameObject.SetActive(true);
		skillInfo.SetSkillInfo(_petSkillArr[skillIndex]);
	}

	/// <summary>
	/// Ignores rosters of one hero or an out-of-range index. The icon array is built once, from the
	/// first roster seen. The current hero's icon is hidden, later heroes fill the first slots in
	/// order, and earlier heroes follow, marked dead.
	/// </summary>
	public void SetHeroList(int curId, SKHero[] heroList){
		if(heroList.Length <= 1 || curId >= heroList.Length){
			return;
		}
		
		int totalNum = heroList.Length;
		
		if(heroListArr == null){
			heroListArr = new SKBattleUIHeroList[totalNum];
			for(int i=0;i<totalNum;i++){
				heroListArr[i] = hero_list.CreateClone();
				heroListArr[i].InitHeroIcon(heroList[i].hero_id);
			}
			heroListArr[0].InitHeroIcon(heroList[0].hero_id);
		}

		heroListArr[curId].SetActive(false);
		int count = 0;
		for(int i=curId+1; i<totalNum; i++){
			// Slot to position: for example, count 6 gives x = -90 + 55 * 1 = -35 and y = -35 - 55
			// * 1 = -90.
			float _x = LIST_START_X + LIST_DELTA*(count%LIST_LINE_NUM);
			float _y = LIST_START_Y - LIST_DELTA*(count/LIST_LINE_NUM);
			heroListArr[i].SetPos(_x,_y);
			heroListArr[i].SetActive(true);
			count ++;
		}
		
		for(int i=0;i<curId;i++){
			float _x = LIST_START_X + LIST_DELTA*(count%LIST_LINE_NUM);
			float _y = LIST_START_Y - LIST_DELTA*(count/LIST_LINE_NUM);
			heroListArr[i].SetPos(_x,_y);
			heroListArr[i].SetDead();
			heroListArr[i].SetActive(true);
			count ++;
		}
	}

	/// <summary>
	/// Restores the queue as if the first hero were current, with all others alive.
	/// </summary>
	public void Reset(){
		StopSkillWord();
		StopWinWord();
		ResetAngerBtn();

		if(heroListArr != null){
			heroListArr[0].SetActive(false);
			
			int count = 0;
			for(int i=1; i<heroListArr.Length; i++){
				float _x = LIST_START_X + LIST_DELTA*(count%LIST_LINE_NUM);
				float _y = LIST_START_Y - LIST_DELTA*(count/LIST_LINE_NUM);
				heroListArr[i].SetPos(_x,_y);
				heroListArr[i].SetActive(true);
				heroListArr[i].SetAlive();
				count ++;
			}
		}
	}
	
	public void ResetTween(){
		if(tweenList != null){
			for(int i=0;i<tweenList.Length;i++){
				tweenList[i].Reset();
			}
		}
	}
	
	/// <summary>
	/// Clearing the array makes the next SetHeroList build the icons again.
	/// </summary>
	public void Release(){
		ResetTween();
		if(heroListArr != null){
			for(int i=1; i<heroListArr.Length; i++){
				Destroy(heroListArr[i]);
			}
			heroListArr = null;
		}
	}

	/// <summary>
	/// posX places the word horizontally.
	/// </summary>
	public void SetSkillWord(int skillId, float posX){
		gobjSkillWord.SetActive(true);
		iTween.Stop(gobjSkillWord);
		gobjSkillWord.transform.localScale = Vector3.one;
		Vector3 vec = gobjSkillWord.transform.localPosition;
		vec.x = posX;
		gobjSkillWord.transform.localPosition = vec;
		labelSkillWord.text = KMulLanguage.sGetHeroSkillName(skillId);
		// Pops the word in from zero scale over 0.6 s with an elastic ease.
		iTween.ScaleFrom(gobjSkillWord, iTween.Hash("scale", new Vector3(0, 0, 0), "time", .6f,"easetype",iTween.EaseType.easeOutElastic));
		// A 1 s iTween on this object acts as a timer; its oncomplete calls StopSkillWord here.
		iTween.MoveBy(gameObject, iTween.Hash("time", 1f, "oncomplete", "StopSkillWord"));
	}
	
	public void StopSkillWord(){
		iTween.Stop(gobjSkillWord);
		gobjSkillWord.SetActive(false);
	}

	public void SetWinWord(string word){
		if(word == null){return;}
		// isSpeaking stays true until StopWinWord runs, either from the 2.5 s Invoke or from a
		// reset.
		isSpeaking = true;
		gobjWinWord.SetActive(true);
		iTween.Stop(gobjWinWord);
		gobjWinWord.transform.localScale = Vector3.one;
		labelWinWord.text = word;
		iTween.ScaleFrom(gobjWinWord, iTween.Hash("scale", new Vector3(0, 0, 0), "time", .6f,"easetype",iTween.EaseType.easeOutElastic));
		Invoke("StopWinWord",WIN_WORD_TIME);
	}
	
	public void StopWinWord(){
		isSpeaking = false;
		iTween.Stop(gobjWinWord);
		gobjWinWord.SetActive(false);
	}

	public bool IsSpeaking(){
		return isSpeaking;
	}

	/// <summary>
	/// Bars exist only after their first Set call, hence the null checks.
	/// </summary>
	void Update() {
		if(hpBar != null) hpBar.UpdateFrame();
		if(spBar != null) spBar.UpdateFrame();
		if(angerBar != null) angerBar.UpdateFrame();
	}

	public void ResetAngerBtn(){
		if(angerBtn != null){
			angerBtn.SetActive(false);
		}
		isAngerBtnOnClick = false;
	}
	
	public void ActiveAngerBtn(){
		// The button is not offered in replays or in battles without QTE.
		if(SKBattleDataManager.sIsReplay() || !SKBattleDataManager.IsBattleWithQTE()){
			return;
		}
		if(angerBtn != null){
			angerBtn.SetActive(true);
			StartNewGuide(KNewbieTeachManager.KNewbieTeach.New_Battle_AY_Active);
		}
	}

	/// <summary>
	/// Read-and-clear, so each recorded click is reported only once.
	/// </summary>
	public bool GetAngerBtnOnClick(){
		bool result = isAngerBtnOnClick;
		isAngerBtnOnClick = false;
		return result;
	}

	public void BtnEventAnger(GameObject gobj){
		ResetAngerBtn();
		isAngerBtnOnClick = true;
		// The red glow marks a pending click until ResetAngerStateus or a zero anger value clears
		// it.
		sprite_anger_FX.color = new Color(1,0,0);

		// If this click completes the tutorial step, the pause set in StartNewGuide is lifted.
		if(KCoreManager.inst.mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_Battle_AY_Active)){
			SKBattleDataManager.sSetPause(false);
		}
	}
	
	/// <summary>
	/// Clears a pending click, turns the glow back to white and offers the button again.
	/// </summary>
	public void ResetAngerStateus(){
		if(isAngerBtnOnClick){
			isAngerBtnOnClick = false;
			sprite_anger_FX.color = new Color(1,1,1);
			ActiveAngerBtn();
		}
	}
	

	/// <summary>
	/// 设置本场引导
	/// </summary>
	public void StartNewGuide(KNewbieTeachManager.KNewbieTeach step){
		// 如果之前有步骤还没关闭，则现在关闭
		KCoreManager.inst.mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(step-1);
		
		// Only the anger-button step is configured. Any other step is opened with no target, no
		// text and no pause.
		GameObject obj = null;
		string[] arr = null;
		bool isPauseBattle = false;
		switch(step){
		case KNewbieTeachManager.KNewbieTeach.New_Battle_AY_Active:
			// Skips the step when the tutorial check says it should not be shown.
			if(!KNewbieTeachManager.sCheckForTeach(step)){
				return;
			}
			obj = angerBtn;
			isPauseBattle = true;
			arr = new string[]{"点击释放奥义"};
			// 战斗暂停
			SKBattleDataManager.sSetPause(true);
			break;
		}
		
		KCoreManager.inst.mConnectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(step, arr, obj, isPauseBattle);
	}

}
