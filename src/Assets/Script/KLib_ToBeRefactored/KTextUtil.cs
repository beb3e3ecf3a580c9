/*
 * Fills numbered placeholders in a text: var_sign followed by a digit d is replaced with vars[d -
 * 1]. Example: "Get #1 of #2" with vars {5, "gold"} and sign '#' gives "Get 5 of gold". A sign not
 * followed by a digit, or at the end of the text, is kept as is.
 */
using System.Collections.Generic;

using UnityEngine;

public class KTextUtil
{
    public KTextUtil()
    {
    }

    public static string sGetTextWithVar( string text, object[] vars, char var_sign)
    {
        char[] chars_arr = text.ToCharArray();
        int len = chars_arr.Length;

        List<int> l_var_num = new List<int>();
        List<int> l_var_idx = new List<int>();
        
        List<object> l_strs = new List<object>();
        int valid_idx = 0;
        for (int i = 0; i < len; ++i)
        {
            if (i < len - 1 && chars_arr[i]== var_sign)
            {
                if (chars_arr[i + 1] >= '0' && chars_arr[i + 1] <= '9')
                {
                    // Only one digit is read, so placeholders run 1 to 9. Digit 0 maps to index
                    // -1, and each referenced vars element must exist and be non-null for ToString
                    // below.
                    int idx = int.Parse("" + chars_arr[i + 1]) - 1;
                    l_strs.Add(null);
                    l_var_num.Add(idx);
                    l_var_idx.Add(valid_idx);
                    i++;
                }
                else
                {
                    l_strs.Add(chars_arr[i]);
                }
            }
            else
            {
                l_strs.Add(chars_arr[i]);
            }
            // valid_idx counts slots in l_strs rather than characters, because a two-character
            // placeholder occupies one slot that the next loop fills.
            valid_idx++;
        }

        len = l_var_num.Count;
        for (int i = 0 ; i < len; ++i)
        {
            int idx = l_var_idx[i];
            l_strs[idx] = vars[l_var_num[i]];
        }


        len = l_strs.Count;
        
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < len; ++i)
        {
            sb.Append( l_strs[i].ToString() );
        }
        
        return sb.ToString();
    }
}
