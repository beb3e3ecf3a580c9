/*
 * Holds an equipment set's ID and six word slots; for a piece count of 2 to 7 it returns the first
 * count-minus-one slots in order, with null where an ID is -1, and an empty list for any other
 * count.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipSet {

    public  int mSetID;

	public int[]		equip_id_array;
	private const int	MAX_NUM	=	7;
    public int[]		mWordID = new int[6];
    public int[]		mWordValue = new int[6];

    public List<EquipWord> getEquipSetWords(int equip_set_num)
    {
		if(equip_set_num < 2 || equip_set_num>MAX_NUM){
			return new List<EquipWord>();
		}
		
        List<EquipWord> ret_list = new List<EquipWord>();
		// A count of 3 yields slots 0 and 1; the top count of 7 yields six, the full length of
		// both arrays.
		equip_set_num--;
		for(int i=0;i<equip_set_num;i++){
			EquipWord temp_equip = new EquipWord();
			if(mWordID[i]!=-1){
				temp_equip.mWordID	=	mWordID[i];
				temp_equip.mWordValue=	mWordValue[i];
				ret_list.Add(temp_equip);
			}else{
				ret_list.Add(null);
			}
		}
		
        return ret_list;
    }
}
