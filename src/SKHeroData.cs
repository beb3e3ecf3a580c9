/*
 * Builds one hero's combat stats and display text, either from the hero config table with a level
 * and grade (numeric constructors) or from a JSON record whose stats are used as given (JSON
 * constructor). On the numeric path, InitConfigInit loads shared constants, then InitData sets
 * base values. It then adds per-level growth and level_data and grade_data bonuses through
 * InitDataByWord, which also fills the *_pct accumulators. GenBattleData folds str, agi, sta and
 * those percentages into the final stats, and InitHeroName decorates the name last. The remaining
 * methods compute battle points from a cached weight array and format level, grade and equip-word
 * text.
 */
using System;

public class SKHeroData
{
	/// <summary>
	/// Caps hero_grade in both InitData overloads. ShowHeroExpertPlus also reads expert_data at
	/// index HERO_GRADE_MAX-1, so every hero's expert_data needs at least this many entries.
	/// </summary>
	public const int HERO_GRADE_MAX		=5;

	/// <summary>
	/// Constants copied from the static values table by InitConfigInit; they must be loaded before
	/// the numeric InitData and GetGrowData read them.
	/// </summary>
	public int CHAR_HP_INIT;
	public int CHAR_HP_INCRE;
	public int CHAR_MP_INIT;
	public int CHAR_ATT_INIT;
	public int CHAR_SPEED_INIT;
	public int SOUL_COUNT_BASE;
	public int SOUL_COUNT_RATIO;


	public string char_name;	//主角名字

	/// <summary>
	/// -1 until set. The numeric path overwrites it, while the JSON path sets it only from enemy
	/// data or a char_level key.
	/// </summary>
	public int char_level		= -1;	//主角等级
	public int hero_id;			//英雄id
	public int hero_level;		//英雄等级
	public int hero_level_max;	//英雄等级上限
	public int hero_grade;		//英雄星级
	public int weapon_id;		//武器id
	/// <summary>
	/// -1 means the record is not an enemy; the JSON InitData treats a missing key or -1 as one of
	/// the player's heroes.
	/// </summary>
	public int enemy_id			= -1;
	public bool is_lead;		//是否领队
	
	public string anim;			//模型文件名
	public string hero_name_base;//角色名字
	public string hero_name;	//角色名字
	public int weapon_type;		//武器类型
	public int country;			//角色种族	1人族2虫族3机械族4水族5神族
	public int expert_type;		//上阵技类型	1杀戮 2守护 3辅助 4特殊
	public int expert_plus;		//上阵秘技加成
	public int rare;			//稀有度		1普通 2稀有 3传奇
	public int desc;			//属性描述	1强攻 2敏攻 3守护 4辅助
	public int texture_id;		//特写页图片id
	public int grow_str_s;		//成长-强化
	public int grow_agi_s;		//成长-灵巧
	public int grow_sta_s;		//成长-耐久
	public int convert_str;		//能力转换-强化
	public int convert_agi;		//能力转换-灵巧
	public int convert_sta;		//能力转换-耐久
	public int str;				//强化
	public int agi;				//灵巧
	public int sta;				//耐久
	public int hpMax;			//生命
	public int spMax;			//气力
	public int hp;				//生命
	public int sp;				//气力
	public int att_min;			//攻击下限
	public int att_max;
	public int speed;			//速度
	public int pierce;			//穿透
	public int block;			//阻挡
	public int hit;				//命中
	public int evade;			//回避
	public int brk;				//破坏
	public int defence;			//防御
	public int crit;			//必杀
	public int tough;			//tough:坚韧
	public string skill;		//技能[[5,10]]
	public string skill_expert;	//技能[[5,10]]

	public int pet_level;
	/// <summary>
	/// pet_skill and pet_level are read only when the JSON gives a pet_id other than -1.
	/// </summary>
	public int pet_id			= -1;	//宠物id
	public string pet_skill;	//宠物技能[[20002,50]]

	/// <summary>
	/// Percentage bonuses that only InitDataByWord fills; GenBattleData adds each to 10000 as parts
	/// per ten thousand, so 500 means +5%.
	/// </summary>
	public int att_pct;			//攻击
	public int speed_pct;		//速度	
	public int hp_pct;			//生命	
	public int sp_pct;			//能量	

	/// <summary>
	/// Passes char_level 0, level 0 and grade 0 into the full constructor.
	/// </summary>
	public SKHeroData(int hero_id) : this (0, hero_id, 0, 0) {}
	/// <summary>
	/// Chains through the three-argument overload with grade 0, which in turn supplies char_level
	/// 0.
	/// </summary>
	public SKHeroData(int hero_id, int hero_level) : this(hero_id, hero_level, 0) {}
	public SKHeroData(int hero_id, int hero_level, int hero_grade) : this (0, hero_id, hero_level, hero_grade) {}
	
	/// <summary>
	/// The call order matters: the constants feed InitData, GenBattleData needs the summed
	/// str/agi/sta and percentages, and InitHeroName appends markup to the plain name, so it runs
	/// once and last.
	/// </summary>
	public SKHeroData(int char_level, int hero_id, int hero_level, int hero_grade)
	{
		this.InitConfigInit();
		this.InitData(char_level, hero_id, hero_level, hero_grade);
		this.GenBattleData();
		this.InitHeroName();
	}

	/// <summary>
	/// Takes the JSON stats as final, because GenBattleData is not called here.
	/// </summary>
	public SKHeroData(LitJson.JsonData jsonData)
	{
		this.InitConfigInit();
		this.InitData(jsonData);
		if (jsonData.Contains("char_name")) {
			// Uses toString() rather than ToString(), matching the other reads from the JSON
			// record.
			this.char_name = jsonData[ "char_name"].toString();
		} else {
			// Runs before InitHeroName, so char_name receives the undecorated name.
			this.char_name = this.hero_name;
		}
		// A char_level key overrides any value InitData took from the enemy table.
		if (jsonData.Contains("char_level")) {
			this.char_level = jsonData[ "char_level"].toInt();
		}
		this.InitHeroName();
	}
	
	public void InitConfigInit()
	{
		this.CHAR_HP_INIT		= KGameData.sJsObjData_GameStaticValues[ "CHAR_HP_INIT"].toInt();
		this.CHAR_HP_INCRE		= KGameData.sJsObjData_GameStaticValues[ "CHAR_HP_INCRE"].toInt();
		this.CHAR_MP_INIT		= KGameData.sJsObjData_GameStaticValues[ "CHAR_MP_INIT"].toInt();
		this.CHAR_ATT_INIT		= KGameData.sJsObjData_GameStaticValues[ "CHAR_ATT_INIT"].toInt();
		this.CHAR_SPEED_INIT	= KGameData.sJsObjData_GameStaticValues[ "CHAR_SPEED_INIT"].toInt();
		this.SOUL_COUNT_BASE	= KGameData.sJsObjData_GameStaticValues[ "SOUL_COUNT_BASE"].toInt();
		this.SOUL_COUNT_RATIO	= KGameData.sJsObjData_GameStaticValues[ "SOUL_COUNT_RATIO"].toInt();
	}

	/// <summary>
	/// hp and sp are copied into hpMax and spMax, so the record's current values count as full.
	/// hero_level_max and the convert_* fields are not set on this path and stay 0.
	/// </summary>
	public void InitData(LitJson.JsonData jsonData)
	{
		this.hero_id			= jsonData[ "hero_id"].toInt();
		//判断 英雄等级、星级字段是否存在
		if (jsonData.Contains("hero_level")) {
			this.hero_level		= jsonData[ "hero_level"].toInt();	//有英雄等级字段
		} else {
			this.hero_level		= 0;
		}
		if (jsonData.Contains("hero_grade")) {
			// Grades above the cap are clamped; for example 7 becomes 5. There is no lower clamp,
			// but expert_plus is read only for grades above 0.
			this.hero_grade		= Math.Min(jsonData[ "hero_grade"].toInt(), HERO_GRADE_MAX);	//有英雄星级字段
		} else {
			this.hero_grade		= 0;
		}
		
		this.hp					= jsonData[ "hp"].toInt();
		this.hpMax				= this.hp;
		this.sp					= jsonData[ "sp"].toInt();
		this.spMax				= this.sp;
		this.att_min			= jsonData[ "att_min"].toInt();
		this.att_max			= jsonData[ "att_max"].toInt();
		this.speed				= jsonData[ "speed"].toInt();
		this.pierce				= jsonData[ "pierce"].toInt();
		this.block				= jsonData[ "block"].toInt();
		this.hit				= jsonData[ "hit"].toInt();
		this.evade				= jsonData[ "evade"].toInt();
		this.brk				= jsonData[ "brk"].toInt();
		this.defence			= jsonData[ "defence"].toInt();
		this.crit				= jsonData[ "crit"].toInt();
		this.tough				= jsonData[ "tough"].toInt();
		if (jsonData.Contains("skill_expert")) {
			this.skill_expert	= jsonData[ "skill_expert"].toString();
			// An empty string or "-1" is stored as null, which IsSkillAllFull treats as having no
			// skills.
			if (this.skill_expert.Equals( string.Empty) || this.skill_expert.Equals( "-1")) { this.skill_expert = null;}
		}
		if (jsonData.Contains("skill")) {
			this.skill			= jsonData[ "skill"].toString();
			if (this.skill.Equals( string.Empty) || this.skill.Equals( "-1")) { this.skill = null;}
		}
		if (jsonData.Contains("pet_id")) {	//设置宠物id
			this.pet_id			= jsonData[ "pet_id"].toInt();
			if (this.pet_id != -1) {
				// When pet_id is not -1, the pet_skill key has to exist; pet_level stays optional.
				this.pet_skill	= jsonData[ "pet_skill"].toString();
				if (jsonData.Contains("pet_level")) {
					this.pet_level	= jsonData[ "pet_level"].toInt();
				}
			}
		}

		// Enemy branch: the name, level and weapon type come from the enemy table, and the model
		// and rarity come from the hero table. country, texture_id and the growth fields are left
		// unset here.
		if (jsonData.Contains("enemy_id") && jsonData[ "enemy_id"].toInt() != -1) {
			this.enemy_id		= jsonData[ "enemy_id"].toInt();	//有敌人id字段
			LitJson.JsonData jsonEnemyData = KGameData.sJSData_EnemyData[this.enemy_id];
			this.char_level		= jsonEnemyData[ "char_level"].toInt();
			this.hero_name		= KMulLanguage.sGetEnemyName( this.enemy_id);
			this.hero_name_base	= this.hero_name;
			this.weapon_type	= jsonEnemyData[ "weapon_type"].toInt();
			this.weapon_id		= -1;
			LitJson.JsonData jsonHeroData = KGameData.sJSData_HeroData[this.hero_id];
			// An enemy weapon_type of -1 falls back to the hero's own weapon_type.
			if (this.weapon_type == -1) {this.weapon_type = jsonHeroData[ "weapon_type"].toInt();}
			this.anim			= jsonHeroData[ "anim"].toString();
			this.rare			= jsonHeroData[ "rare"].toInt();
			this.expert_type	= jsonHeroData[ "expert_type"].toInt();
			this.desc			= jsonHeroData[ "desc"].toInt();
			this.expert_plus	= 0;
			if (this.hero_grade > 0) {
				// Grade n reads expert_data[n-1]; grade 3 reads index 2.
				this.expert_plus= jsonHeroData[ "expert_data"][this.hero_grade-1].toInt();
			}
		} else {
			// Player-hero branch: weapon_id is required. str, agi and sta are read together only
			// when str is present, so all three must then exist.
			this.weapon_id		= jsonData[ "weapon_id"].toInt();	//敌人id没有，所以是我方英雄
			if (jsonData.Contains( "is_lead")) {
				this.is_lead	= jsonData[ "is_lead"].toBool();
			}
			
			if (jsonData.Contains("str")) { //有属性字段
				this.str		= jsonData[ "str"].toInt();
				this.agi		= jsonData[ "agi"].toInt();
				this.sta		= jsonData[ "sta"].toInt();
			}

			LitJson.JsonData jsonHeroData = KGameData.sJSData_HeroData[this.hero_id];
			this.weapon_type	= jsonHeroData[ "weapon_type"].toInt();
			this.hero_name		= KMulLanguage.sGetHeroName( this.hero_id);
			this.hero_name_base	= this.hero_name;
			
			this.country		= jsonHeroData[ "country"].toInt();
			this.expert_type	= jsonHeroData[ "expert_type"].toInt();
			this.rare			= jsonHeroData[ "rare"].toInt();
			this.desc			= jsonHeroData[ "desc"].toInt();
			this.texture_id		= jsonHeroData[ "texture_id"].toInt();
			this.expert_plus	= 0;
			if (this.hero_grade > 0) {	//根据英雄星级设定上阵秘技加成
				this.expert_plus= jsonHeroData[ "expert_data"][hero_grade-1].toInt();
			}
			
			this.grow_str_s		= jsonHeroData[ "grow_str"].toInt();
			this.grow_agi_s		= jsonHeroData[ "grow_agi"].toInt();
			this.grow_sta_s		= jsonHeroData[ "grow_sta"].toInt();
		}
	}

	/// <summary>
	/// Derives stats from constants and the hero table. For example, with CHAR_HP_INIT 100,
	/// CHAR_HP_INCRE 10 and char_level 5, hp starts at 150 before any bonuses or GenBattleData.
	/// </summary>
	public void InitData(int char_level, int hero_id, int hero_level, int hero_grade)
	{
		this.char_level		= char_level;
		this.hero_id		= hero_id;
		this.hero_level		= hero_level;
		this.hero_grade		= Math.Min(hero_grade, HERO_GRADE_MAX);
		
		this.hp				= this.CHAR_HP_INIT + this.CHAR_HP_INCRE*char_level;
		this.sp				= this.CHAR_MP_INIT;
		this.speed			= this.CHAR_SPEED_INIT;
		// Min and max attack start equal; level or grade entries and the str conversion can later
		// separate them.
		this.att_min		= this.att_max = this.CHAR_ATT_INIT;
		this.weapon_id		= -1;
		LitJson.JsonData jsonHeroData = KGameData.sJSData_HeroData[this.hero_id];
		this.weapon_type	= jsonHeroData[ "weapon_type"].toInt();
		this.hero_name		= KMulLanguage.sGetHeroName( this.hero_id);
		this.country		= jsonHeroData[ "country"].toInt();
		this.expert_type	= jsonHeroData[ "expert_type"].toInt();
		this.rare			= jsonHeroData[ "rare"].toInt();
		// Stored for ShowLevelData, which prints each level bonus at this maximum level.
		this.hero_level_max	= GetHeroMaxLevel(this.rare);
		this.desc			= jsonHeroData[ "desc"].toInt();
		this.texture_id		= jsonHeroData[ "texture_id"].toInt();
		this.expert_plus	= 0;
		if (this.hero_grade > 0) {	//根据英雄星级设定上阵秘技加成
			this.expert_plus= jsonHeroData[ "expert_data"][hero_grade-1].toInt();
		}
		
		this.str			= jsonHeroData[ "base_str"].toInt();
		this.agi			= jsonHeroData[ "base_agi"].toInt();
		this.sta			= jsonHeroData[ "base_sta"].toInt();
		this.grow_str_s		= jsonHeroData[ "grow_str"].toInt();
		this.grow_agi_s		= jsonHeroData[ "grow_agi"].toInt();
		this.grow_sta_s		= jsonHeroData[ "grow_sta"].toInt();
		// These divisors turn str, agi and sta into percentage gains in GenBattleData; a
		// convert_str of 0 or less makes that method skip all conversion.
		this.convert_str	= jsonHeroData[ "convert_str"].toInt();
		this.convert_agi	= jsonHeroData[ "convert_agi"].toInt();
		this.convert_sta	= jsonHeroData[ "convert_sta"].toInt();

		//根据英雄等级计算强化灵巧耐久
		this.str += this.GetGrowData(this.hero_level, this.grow_str_s);
		// Growth is added on top of the base values. The level and grade bonuses that follow can
		// add to str, agi and sta again through InitDataByWord.
		this.agi += this.GetGrowData(this.hero_level, this.grow_agi_s);
		this.sta += this.GetGrowData(this.hero_level, this.grow_sta_s);
		
		//根据英雄等级，加成属性数据
		this.InitLevelData( jsonHeroData[ "level_data"].toString());
		//根据英雄星级，加成属性数据
		this.InitGradeData(	jsonHeroData[ "grade_data"]);
	}

	/// <summary>
	/// Computes (SOUL_COUNT_BASE + SOUL_COUNT_RATIO*hero_level) * grow_s and passes the result to
	/// sRevertNum. With base 10, ratio 2, level 5 and grow_s 150, that is (10+10)*150 = 3000 before
	/// sRevertNum.
	/// </summary>
	public int GetGrowData(int hero_level, int grow_s)
	{
		return SKGameDefine.sRevertNum( (this.SOUL_COUNT_BASE + this.SOUL_COUNT_RATIO*hero_level) * grow_s);
	}

	/// <summary>
	/// data is parsed as semicolon-separated entries of comma-separated ints (type, value). Each
	/// value is multiplied by hero_level, so "1,5" at level 4 applies 20 to type 1, and level 0
	/// adds nothing.
	/// </summary>
	public void InitLevelData(string data)	//根据英雄等级，加成属性数据(例如:攻击力增加)
	{
		int[][] arr = SKUtils.ExplodeEx( ";", ",", data);
		
		for (int i = 0; i < arr.Length; i++)
		{
			this.InitDataByWord( arr[i][0], arr[i][1]*this.hero_level);
		}
	}

	/// <summary>
	/// Grade bonuses are cumulative and unscaled: grade 2 applies entries 0 and 1, and grade 0
	/// applies none. The JSON array must hold at least hero_grade entries.
	/// </summary>
	public void InitGradeData(LitJson.JsonData json)	//根据英雄星级，加成属性数据(例如:攻击力增加)
	{
		for (int i = 0; i < this.hero_grade; i++) {
			string data = json[ i].toString();
			int[][] arr = SKUtils.ExplodeEx( ";", ",", data);
			for (int j = 0; j < arr.Length; j++) {
				this.InitDataByWord( arr[j][0], arr[j][1]);
			}
		}
	}

	/// <summary>
	/// Integer math throughout, with truncation. Example: str 50 with convert_str 10 gives 500, so
	/// att_min 100 with att_pct 0 becomes 100*10500/10000 = 105, and pierce gains 500/100 = 5.
	/// </summary>
	public void GenBattleData()
	{
		if (this.convert_str <= 0) { return; }	//非常非常对不起配置过渡下的默认保护，只是为了稳定
		
		// These locals shadow the fields; the fields keep the raw attribute values.
		int str		= this.str*100/this.convert_str;
		int agi		= this.agi*100/this.convert_agi;
		int sta		= this.sta*100/this.convert_sta;
		
		this.att_min	= this.att_min*(10000+str+this.att_pct)/10000;	//攻击下限增益 以强化(基础速度+加成速度)/100 作为增益/10000 作为比例系数
		this.att_max	= this.att_max*(10000+str+this.att_pct)/10000;	//攻击上限增益 以强化(基础速度+加成速度)/100 作为增益/10000 作为比例系数
		// Keeps att_max from falling below att_min after bonuses and scaling.
		this.att_max	= Math.Max( this.att_min, this.att_max);
		this.pierce		= this.pierce + str/100;						//基础穿透 加成穿透 强化(穿透作为增益)/100
		this.speed		= this.speed*(10000+agi+this.speed_pct)/10000;	//速度增益	以灵巧(基础速度+加成速度)/100 作为增益/10000 作为比例系数
		this.evade		= this.evade + agi/100;							//基础闪避 加成闪避 灵巧(闪避作为增益)/100
		this.hp			= this.hp*(10000+sta+this.hp_pct)/10000;		//生命增益	以耐久(基础速度+加成速度)/100 作为增益/10000 作为比例系数
		this.sp			= this.sp*(10000+sta+this.sp_pct)/10000;		//气力增益	以耐久(基础速度+加成速度)/100 作为增益/10000 作为比例系数
		this.block		= this.block + sta/100;							//基础阻挡 加成阻挡 耐久(阻挡作为增益)/100
	}

	/// <summary>
	/// Growth values are stored in hundredths; 150 returns 1.5.
	/// </summary>
	public float GetGrowStr() { return (float)this.grow_str_s/100; }
	public float GetGrowAgi() { return (float)this.grow_agi_s/100; }
	public float GetGrowSta() { return (float)this.grow_sta_s/100; }

	/// <summary>
	/// Produces colour markup + name + "[-]", then "+level" and "[grade★]" in yellow when those are
	/// above 0, then the desc label in white. A rare outside 1-3 gets no colour prefix. Because it
	/// appends to hero_name, calling it again would repeat the decoration.
	/// </summary>
	public void InitHeroName()
	{
		string rareLabel = string.Empty;
		if (rare == 3) {	//传奇
			rareLabel = KGameDefine.LABEL_COLOR_RARE_ORANGE;
		} else if (rare == 2) {	//稀有
			rareLabel = KGameDefine.LABEL_COLOR_RARE_PURPLE;
		} else if (rare == 1) {	//普通
			rareLabel = KGameDefine.LABEL_COLOR_RARE_BLUE;
		}
		this.hero_name = rareLabel + this.hero_name + "[-]";
		if (this.hero_level > 0) { this.hero_name += KGameDefine.YELLOW_WORD + "+" + this.hero_level + "[-]";	}	//等级
		if (this.hero_grade > 0) { this.hero_name += KGameDefine.YELLOW_WORD + "[" + this.hero_grade + "★][-]";	}	//星级
		this.hero_name += "[ffffff]" + "[" + ( sGetHeroType(this.desc)) + "]";	//属性描述
	}

	public static string sGetHeroType(int desc)
	{
		// desc indexes HeroDescCN directly, so it must lie within that table.
		return KGameDefine.HeroDescCN[ desc];
	}

	public bool CanBeBoss()
	{
		// Decided only by comparing hero_id with a fixed bound; no table is consulted.
		return this.hero_id <= 71;
	}

	/// <summary>
	/// type_id is cast to the enum, and types with no case here, such as the *_PCT types other than
	/// ATT_PCT, SPEED_PCT, HP_PCT and SP_PCT, are ignored. ATT adds to both attack bounds.
	/// </summary>
	public void InitDataByWord(int type_id, int value)
	{
		KGameDefine.EquipWordEN key = (KGameDefine.EquipWordEN)type_id;
		switch (key)
		{
		case KGameDefine.EquipWordEN.STR:
			this.str		+= value;
			break;
		case KGameDefine.EquipWordEN.AGI:
			this.agi		+= value;
			break;
		case KGameDefine.EquipWordEN.STA:
			this.sta		+= value;
			break;
		case KGameDefine.EquipWordEN.ATT_PCT:
			this.att_pct	+= value;
			break;
		case KGameDefine.EquipWordEN.MIN_ATT:
			this.att_min	+= value;
			break;
		case KGameDefine.EquipWordEN.MAX_ATT:
			this.att_max	+= value;
			break;
		case KGameDefine.EquipWordEN.BLOCK:
			this.block		+= value;
			break;
		case KGameDefine.EquipWordEN.SPEED_PCT:
			this.speed_pct	+= value;
			break;
		case KGameDefine.EquipWordEN.EVADE:
			this.evade		+= value;
			break;
		case KGameDefine.EquipWordEN.HP:
			this.hp			+= value;
			break;
		case KGameDefine.EquipWordEN.HP_PCT:
			this.hp_pct		+= value;
			break;
		case KGameDefine.EquipWordEN.SP:
			this.sp			+= value;
			break;
		case KGameDefine.EquipWordEN.SP_PCT:
			this.sp_pct		+= value;
			break;
		case KGameDefine.EquipWordEN.PIERCE:
			this.pierce		+= value;
			break;
		case KGameDefine.EquipWordEN.HIT:
			this.hit		+= value;
			break;
		case KGameDefine.EquipWordEN.BRK:
			this.brk		+= value;
			break;
		case KGameDefine.EquipWordEN.DEFENCE:
			this.defence	+= value;
			break;
		case KGameDefine.EquipWordEN.CRIT:
			this.crit		+= value;
			break;
		case KGameDefine.EquipWordEN.TOUGH:
			this.tough		+= value;
			break;
		case KGameDefine.EquipWordEN.ATT:
			this.att_min	+= value;
			this.att_max	+= value;
			break;
		}
	}

	/// <summary>
	/// Returns false when there is no skill, or when any of the first max_count entries has a
	/// negative id; later entries are not checked. "5,10;-1,0" gives false for max_count 2 and true
	/// for 1. A list shorter than max_count still returns true.
	/// </summary>
	public bool IsSkillAllFull(int max_count)
	{
		if (this.skill == null || this.skill.Equals( string.Empty) || this.skill.Equals( "-1")) {
			return false;
		}
		int[][] arr = SKUtils.ExplodeEx( ";", ",", this.skill);
		for (int i = 0; i < arr.Length; i++) {
			if (arr[i][0] < 0 && i < max_count) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Weighted sum of current stats, with both attack bounds sharing weight 3; the cached array
	/// needs at least 13 weights. It returns 0 while the cache is null.
	/// </summary>
	public int GetBattlePoint()
	{
		if (ValvaVio_Caches.sBattlePointCalcRatio == null) {return 0;}
		int[] battle_points = ValvaVio_Caches.sBattlePointCalcRatio;

		return this.rare	* battle_points[0] +
			this.hp			* battle_points[1] +
			this.sp			* battle_points[2] +
			this.att_min	* battle_points[3] +
			this.att_max	* battle_points[3] +
			this.speed		* battle_points[4] +
			this.pierce		* battle_points[5] +
			this.block		* battle_points[6] +
			this.hit		* battle_points[7] +
			this.evade		* battle_points[8] +
			this.brk		* battle_points[9] +
			this.defence	* battle_points[10] +
			this.crit		* battle_points[11] +
			this.tough		* battle_points[12]
			;
	}

	public static int sGetBattlePoint(int data_ratio, string enemyStr)
	{
		// enemyStr is a comma-separated list of enemy ids whose points are summed.
		int[] enemyArr = SKUtils.Explode( ",", enemyStr);
		int points = 0;
		for (int i = 0; i < enemyArr.Length; i++) {//累加战斗力
			points += sGetBattlePointEnemy(data_ratio, enemyArr[i]);
		}

		return points;
	}

	/// <summary>
	/// Scales the enemy table's stats by data_ratio percent before weighting; hp 1000 at ratio 80
	/// counts as 800. sp and speed use sGetSpecialRatio instead, and rarity comes from the hero
	/// that the enemy's hero_id names.
	/// </summary>
	public static int sGetBattlePointEnemy(int data_ratio, int enemy_id)
	{
		if (ValvaVio_Caches.sBattlePointCalcRatio == null) {return 0;}
		int[] battle_points = ValvaVio_Caches.sBattlePointCalcRatio;

		//计算敌人战斗力
		LitJson.JsonData jsonEnemy = KGameData.sJSData_EnemyData[enemy_id];
		int rank		= KGameData.sJSData_HeroData[jsonEnemy[ "hero_id"].toInt()][ "rare"].toInt();

		int hp			= jsonEnemy[ "hp"].toInt()			* data_ratio / 100;
		int sp			= sGetSpecialRatio(jsonEnemy[ "sp"].toInt(), data_ratio);
		int speed		= sGetSpecialRatio(jsonEnemy[ "speed"].toInt(), data_ratio);
		int att_min		= jsonEnemy[ "att_min"].toInt()		* data_ratio / 100;
		int att_max		= jsonEnemy[ "att_max"].toInt()		* data_ratio / 100;
		int pierce		= jsonEnemy[ "pierce"].toInt()		* data_ratio / 100;
		int block		= jsonEnemy[ "block"].toInt()		* data_ratio / 100;
		int hit			= jsonEnemy[ "hit"].toInt()			* data_ratio / 100;
		int evade		= jsonEnemy[ "evade"].toInt()		* data_ratio / 100;
		int brk			= jsonEnemy[ "brk"].toInt()			* data_ratio / 100;
		int defence		= jsonEnemy[ "defence"].toInt()		* data_ratio / 100;
		int crit		= jsonEnemy[ "crit"].toInt()			* data_ratio / 100;
		int tough		= jsonEnemy[ "tough"].toInt()		* data_ratio / 100;
		
		return rank		* battle_points[0] +
			hp			* battle_points[1] +
			sp			* battle_points[2] +
			att_min		* battle_points[3] +
			att_max		* battle_points[3] +
			speed		* battle_points[4] +
			pierce		* battle_points[5] +
			block		* battle_points[6] +
			hit			* battle_points[7] +
			evade		* battle_points[8] +
			brk			* battle_points[9] +
			defence		* battle_points[10] +
			crit		* battle_points[11] +
			tough		* battle_points[12]
			;
	}

	/// <summary>
	/// Scales only the part above 100, and only when ratio is below 100. data 150 at ratio 50 gives
	/// 100 + 50*50/100 = 125, while data 90 or ratio 120 leaves the value unchanged.
	/// </summary>
	public static int sGetSpecialRatio(int data, int ratio)
	{
		if (ratio < 100 && data > 100) {
			return 100 + (data-100)*ratio / 100;
		}
		return data;
	}

	public LitJson.JsonData GetRecommendSkill()
	{
		int heroDesc = KGameData.sJSData_HeroData[this.hero_id][ "desc"].toInt();
		int skillType = KGameData.sJSData_HeroData[this.hero_id][ "expert_type"].toInt();
		// Reads desc and expert_type from the hero table, not the instance; desc 2 with
		// expert_type 3 gives key 11.
		int keyID = heroDesc*4+skillType;

		LitJson.JsonData jsonCalc = KGameData.sJsData_NPCCalcHero[keyID][ "skill_arr"];
		return jsonCalc;
	}

	public static int sGetHeroRare(int hero_id)
	{
		return KGameData.sJSData_HeroData[hero_id][ "rare"].toInt();
	}

	/// <summary>
	/// rare 3, 2 and 1 select their own limits; any other value, including 0, falls to
	/// HERO_LEVEL_LIMIT_LOW.
	/// </summary>
	public static int GetHeroMaxLevel(int rare)
	{
		if (rare == 3) {
			return KGameData.sJsObjData_GameStaticValues[ "HERO_LEVEL_LIMIT_LEGEND"].toInt();
		} else if (rare == 2) {
			return KGameData.sJsObjData_GameStaticValues[ "HERO_LEVEL_LIMIT_HIGH"].toInt();
		} else if (rare == 1) {
			return KGameData.sJsObjData_GameStaticValues[ "HERO_LEVEL_LIMIT_MID"].toInt();
		} else {
			return KGameData.sJsObjData_GameStaticValues[ "HERO_LEVEL_LIMIT_LOW"].toInt();
		}
	}

	/// <summary>
	/// Each level_data entry prints value*hero_level and, in parentheses, value*hero_level_max; a
	/// value of 2 at level 3 with max 10 prints +6 and +20. hero_level_max is 0 for JSON-built
	/// heroes.
	/// </summary>
	public string ShowLevelData()
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder( string.Empty);
		string levelData = KGameData.sJSData_HeroData[this.hero_id][ "level_data"].toString();
		int[][] arr = SKUtils.ExplodeEx( ";", ",", levelData);
		int APT = 7;
		int LAST = 20;
		for (int i = 0; i < arr.Length; i++)
		{
			int key = arr[i][0];
			int value = arr[i][1];
			// Entries of type APT are labelled with the EquipWordCN entry at LAST and suffixed
			// with %; all others use their own type's label.
			if (key == APT) {
				builder.Append( KGameDefine.LABEL_COLOR_BLUE).
					Append( KGameDefine.EquipWordCN[ LAST] + "+").Append(value * this.hero_level).
					Append( "%(" + KMulLanguage.sGetText( "S_INVEN_DATA_MAX") + "+").Append(value * this.hero_level_max).
					Append( "%)[-]\n");
			} else {
				builder.Append( KGameDefine.LABEL_COLOR_BLUE).
					Append( KGameDefine.EquipWordCN[ key] + "+").Append(value * this.hero_level).
					Append( "(" + KMulLanguage.sGetText( "S_INVEN_DATA_MAX") + "+").Append(value * this.hero_level_max).
					Append( ")[-]\n");
			}

		}
		return builder.ToString();
	}

	public string ShowHeroExpertPlus()
	{
		// The maximum shown is the expert_data entry for the top grade.
		int max_plus = KGameData.sJSData_HeroData[this.hero_id][ "expert_data"][ HERO_GRADE_MAX-1].toInt();
		return "\n" +
			KMulLanguage.sGetText( "S_SKILL_EXPERT") + "\n" +
			KGameDefine.SkillTypeCN[this.expert_type] + KMulLanguage.sGetText( "S_SKILL_NAME") + 
			KMulLanguage.sGetText( "S_SKILL_RATE") + KGameDefine.LABEL_COLOR_YELLOW + "+"+this.expert_plus + "%(" + 
			KMulLanguage.sGetText( "S_INVEN_DATA_MAX") + "+" + max_plus + "%)[-]\n";
	}

	/// <summary>
	/// Unlocked grades are listed in LABEL_COLOR_BLUE. The loop stops after the first locked grade,
	/// adding its unlock note, so grade 2 of 5 prints three lines, while a full grade prints them
	/// all.
	/// </summary>
	public string ShowGradeData()
	{
		string result = "升星: " + KGameDefine.YELLOW_WORD + this.hero_grade + "★/5★[-]\n";
		LitJson.JsonData grade_data = KGameData.sJSData_HeroData[this.hero_id][ "grade_data"];
		for (int i = 0; i < grade_data.Count; i++)
		{
			string str = grade_data[ i].toString();
			int[][] arr = SKUtils.ExplodeEx( ";", ",", str);
			if (i < this.hero_grade) {
				result += KGameDefine.LABEL_COLOR_BLUE;
			} else {
				result += KGameDefine.LABEL_COLOR_BLUE_LOW;
			}
			for (int j = 0; j < arr.Length; j++)
			{
				string name = KGameDefine.EquipWordCN[ arr[j][0]];
				result += name + "+" + arr[j][1];
				if (j < arr.Length-1) {
					result += ",";
				}
			}
			if (i >= this.hero_grade) {
				result += "[-](" + KGameDefine.YELLOW_WORD +  (i+1) + "★解锁[-])\n";
				break;
			}
			result += "[-]\n";
		}
		return result;
	}

	public static string GetEquipWordInfo(string data)
	{
		// null, empty and "-1" all mean no words; otherwise one line is produced per type,value
		// entry, joined by newlines.
		if (data == null || data.Equals( string.Empty) || data.Equals( "-1")) { return string.Empty;}
		int[][] word_arr = SKUtils.ExplodeEx( ";", ",", data);
		string result = string.Empty;
		for (int i = 0; i < word_arr.Length; i++)
		{
			result += GetEquipWordinfo(word_arr[i][0], word_arr[i][1]);
			if (i < word_arr.Length-1) {
				result += "\n";
			}
		}
		return result;
	}

	public static string GetEquipWordinfo(int type_id, int value)
	{
		string result = KGameDefine.EquipWordCN[ type_id] + "+";
		
		KGameDefine.EquipWordEN key = (KGameDefine.EquipWordEN)type_id;
		switch (key)
		{
		case KGameDefine.EquipWordEN.SPEED_PCT:
		case KGameDefine.EquipWordEN.HP_PCT:
		case KGameDefine.EquipWordEN.SP_PCT:
		case KGameDefine.EquipWordEN.BLOCK_PCT:
		case KGameDefine.EquipWordEN.EVADE_PCT:
		case KGameDefine.EquipWordEN.PIERCE_PCT:
		case KGameDefine.EquipWordEN.HIT_PCT:
		case KGameDefine.EquipWordEN.BRK_PCT:
		case KGameDefine.EquipWordEN.DEFENCE_PCT:
		case KGameDefine.EquipWordEN.CRIT_PCT:
		case KGameDefine.EquipWordEN.TOUGH_PCT:
		case KGameDefine.EquipWordEN.ATT_PCT:
			// Percentage values use integer division, so 250 shows as "2%".
			result += ((value/100) + "%");
			break;
		default:
			result += value;
			break;
		}

		return result;
	}
	
}
