/*
 * Holds one equipment stat entry as a pairing of a stat index with its numeric value.
 */
using UnityEngine;
public class EquipWord
{
    public int mWordID;//词条索引
    public int mWordValue;//词条数值
    public EquipWord(int word_id, int word_value)
    {
		mWordID = word_id;
		mWordValue = word_value;
    }
    public EquipWord()
    {
    }
}
