/*
 * Sums of an arithmetic series: term i is baseValue + i*increaseValue, summed for i from 0 to
 * count-1. The delta method subtracts two such sums.
 */
using UnityEngine;


public class KGameUtil
{
    /// <summary>
    /// 这是一个类似求等差数列Sn的方法，
    /// 假设baseValue是A1,increaseValue是an的参数值，count是项数。
    /// 求出：从第0项一直到第count-1项的和
    /// </summary>
    /// <param name="baseValue"></param>
    /// <param name="increaseValue"></param>
    /// <param name="count"></param>
    /// <returns></returns>
    public static int sGetIncreaseValueByCount(int baseValue, int increaseValue, int count)
    {
        int tmp = 0;
        for (int i = 0; i < (count); i++)
        {
            tmp += (i * increaseValue + baseValue);
        }
        return tmp;
    }
    public static int sGetIncreaseValueByCountDelta(int baseValue, int increaseValue,int curCount,int plusCount)
    {
        int begin=curCount;
        int end = begin + plusCount;
        int value_begin = sGetIncreaseValueByCount(baseValue,increaseValue,begin);
        // This yields the terms curCount to curCount+plusCount-1; e.g. base 10, step 5, curCount
        // 1, plusCount 2 gives 45 - 10 = 35 = 15 + 20.
        int value_plus = sGetIncreaseValueByCount(baseValue, increaseValue, end)- value_begin;
        return value_plus;
    }

}
