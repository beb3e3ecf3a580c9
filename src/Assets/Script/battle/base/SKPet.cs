/*
 * Builds a pet's skill list from a comma-separated id string and sorts it into active and passive
 * arrays. The base constructor calls the virtual InitSkill, so SKPet's override runs during base
 * construction and the arrays are filled before SKPet's own constructor body. SKPetData also
 * formats the pet's display name with a rarity color and level.
 */
using UnityEngine;
using System.Collections.Generic;

public class SKPet : SKPetData {
	public SKSkillPet[] skillActive;
	public SKSkillPet[] skillPassive;
	
	public SKPet(int id, int pet_level, string pet_skill) : base(id, pet_level, pet_skill){
	}
	
	/// <summary>
	/// Skills whose type is neither active nor passive go into neither array. An empty category
	/// leaves its array null.
	/// </summary>
	public override void InitSkill(string pet_skill) {
		base.InitSkill(pet_skill);
		
		if(skillArr == null || skillArr.Length <= 0){
			// 没有宠物技能
			return;
		}
		
		List<SKSkillPet> activeList = new List<SKSkillPet>();
		List<SKSkillPet> passiveList = new List<SKSkillPet>();
		for(int i=0;i<skillArr.Length;i++){
			SKSkillPet skill = skillArr[i];
			if(skill.type == SKDefSkillPet.TYPE_ACTIVE){
				activeList.Add(skill);
			}else if(skill.type == SKDefSkillPet.TYPE_PASSIVE){
				passiveList.Add(skill);
			}
		}
		if(activeList.Count > 0) skillActive = activeList.ToArray();
		if(passiveList.Count > 0) skillPassive = passiveList.ToArray();
	}

	/// <summary>
	/// Returns null rather than an empty array when there are no active skills.
	/// </summary>
	public SKSkillPet[] GetActiveSkill(){
		if(skillActive == null || skillActive.Length == 0){
			return null;
		}
		return skillActive;
	}

	/// <summary>
	/// Returns the first passive skill, in the pet's own order, whose id appears anywhere in the
	/// given id array, or null if none match.
	/// </summary>
	public SKSkillPet GetPassiveSkill(int[] skillArr){
		if(skillPassive == null || skillPassive.Length == 0){
			return null;
		}
		for(int i=0;i<skillPassive.Length;i++){
			for(int j=0;j<skillArr.Length;j++){
				if(skillPassive[i].id == skillArr[j]){
					return skillPassive[i];
				}
			}
		}
		return null;
	}
}

public class SKPetData {
	public int id;
	public int level;
	public int[] skillData;
	public SKSkillPet[] skillArr;

	public SKPetData(int id, int level, string pet_skill){
		this.id = id;
		this.level = level;
		InitSkill(pet_skill);
	}
	
	public virtual void InitSkill(string pet_skill) {
		// A null, empty or "-1" string leaves skillData and skillArr null.
		if(pet_skill == null || pet_skill.Equals(string.Empty) || pet_skill.Equals("-1")){
			// 没有宠物
			return;
		}
		skillData = SKUtils.Explode(",", pet_skill);
		if(skillData.Length == 0){
			// 没有宠物技能
			return;
		}
		
		skillArr = new SKSkillPet[skillData.Length];
		for(int i=0;i<skillData.Length;i++){
			skillArr[i] = SKSkillPet.CreateSkill( skillData[i] );
		}
	}

	public string GetName(){
		string str = KMulLanguage.sGetPetName(id);
		int rare = KGameData.sJSData_PetData[id]["rare"].toInt();
		string colour = string.Empty;
		if(rare == 2){
			colour = KGameDefine.LABEL_COLOR_RARE_ORANGE;
		}else if(rare == (int)HERO_AWAKE.AWAKE1){
			colour = KGameDefine.LABEL_COLOR_RARE_BLUE;
		}
		str = colour + str;
		// A level above zero is appended as a plus suffix, so level 3 gives "+3".
		if(level > 0){
			str += KGameDefine.LABEL_COLOR_LEVEL +"+"+level;
		}
		return str;
	}

}
