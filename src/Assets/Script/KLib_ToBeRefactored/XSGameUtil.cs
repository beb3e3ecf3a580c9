/*
 * General game helpers built on server time, NGUI widgets and tagged label text. The day helpers
 * count whole 86400-second blocks of the server timestamp. The sprite builders create a container
 * object under a parent and lay out sprites inside it. The label functions treat "[-]" as a
 * 3-character tag and any other '[' as the start of an 8-character "[rrggbb]" tag.
 */
using System;
using System.Text;
using LitJson;


using System.Security.Cryptography;
using UnityEngine;
using static KGameDefine;

public class XSGameUtil
{
    public static int ONE_DAY = 3600 * 24;

    /// <summary>
    /// The two maps are inverse permutations of 0 to 9: DECODE_MAP[ENCODING_MAP[d]] equals d for
    /// every digit d.
    /// </summary>
    public static int[] CHAR_UID_ENCODING_MAP = new int[]
    {
      4,5,3,8,0,1,9,2,6,7
    };

    public static int[] CHAR_UID_DECODE_MAP = new int[]
    {
      4,5,7,2,0,1,8,9,3,6
    };

    /// <summary>
    /// 获取当前服务器的时间戳。
    /// </summary>
    public static int sGetNowTimestamp()
    {
        return ValvaVio_Caches.sGetServerTS();
    }

    /// <summary>
    /// 获取和现在相差的天数
    /// </summary>
    public static int sGetIntervalDay( int timeStamp )
    {
        // Example: now 172800 (day 2) and timeStamp 86399 (day 0) give 2. A future timestamp gives
        // a negative value.
        int nowDay = sGetNowTimestamp() / ONE_DAY;
        int day = timeStamp / ONE_DAY;
        return nowDay - day;
    }

    /// <summary>
    /// 比较时间是不是在今天之前。
    /// </summary>
    public static bool sIsAnotherDay( int timeStamp )
    {
        // True only when the timestamp falls in an earlier day block. The same day and later days
        // return false.
        if (sGetIntervalDay(timeStamp) > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 播放装配的Tween
    /// </summary>
    public static void sPlayAllTween( GameObject go, bool forward, bool reset )
    {
        // Unity includes the object itself and its active children. The result is an empty array
        // rather than null when there are none.
        UITweener[] tweeners = go.GetComponentsInChildren<UITweener>();
        if (tweeners != null)
        {
            foreach (UITweener tweener in tweeners)
            {
                if (reset)
                {
                    tweener.Reset();
                }

                tweener.Play(forward);
            }
        }
    }

    /// <summary>
    /// 生成多个星星图片
    /// </summary>
    public static GameObject sAddHeroStar(Transform parent, Vector3 off, int starNum, int defaultDepth)
    {
        // A star count of zero or less creates nothing and returns null.
        if (starNum <= 0)
        {
            Debug.LogError("illegal star num!");
            return null;
        }

        GameObject star_grid = new GameObject();
        star_grid.name = "star_gird";
        Transform star_grid_tran = star_grid.transform;

        star_grid_tran.parent = parent;
        star_grid_tran.localPosition = off;
        star_grid_tran.localScale = Vector3.one;

        int pos_y = 0;
        // Stars stack upward 16 units apart from y 0. Each gets a depth bonus of starNum - i; for
        // example, with 3 stars the bonuses are +3, +2 and +1, so lower stars draw above higher
        // ones.
        int space_y = 16;
        for (int i = 0; i < starNum; ++i)
        {
            UIAtlas atlas = KCoreManager.sGetAtlas(KCoreManager.NGUIAtlas.UI_Non_Battle_Comm_High);
            string sprite_name = "hero_star";

            UISprite star = KUtil.sCreateUISprite(star_grid_tran, atlas, sprite_name, defaultDepth);
            star.transform.localScale = star.transform.localScale * 0.8f;
            Transform star_tran = star.transform;
            Vector3 pos = star_tran.localPosition;
            pos.y = pos_y;

            star.depth = (starNum - i) + star.depth;
            star_tran.localPosition = pos;

            pos_y += space_y;
        }

        return star_grid;
    }

    /// <summary>
    /// 生成精英副本武器币或是武器图片
    /// </summary>
    public static GameObject sAddFragmentIcon(Transform parent, Vector3 off, string spirte_name, int defaultDepth)
    {
        GameObject frag_grid = new GameObject();
        frag_grid.name = "frag_gird";
        Transform frag_grid_tran = frag_grid.transform;

        frag_grid_tran.parent = parent;
        frag_grid_tran.localPosition = off;
        frag_grid_tran.localScale = Vector3.one;

        int pos_y = 0;

        UIAtlas atlas = KCoreManager.sGetAtlas(KCoreManager.NGUIAtlas.UI_Non_Battle_Comm_High);
        string sprite_name = spirte_name;

        // A single sprite is placed at y 0 inside the container, which sits at off under parent.
        UISprite frag = KUtil.sCreateUISprite(frag_grid_tran, atlas, sprite_name, defaultDepth);
        frag.transform.localScale = frag.transform.localScale;
        Transform frag_tran = frag.transform;
        Vector3 pos = frag_tran.localPosition;
        pos.y = pos_y;
        frag_tran.localPosition = pos;

        return frag_grid;
    }

    /// <summary>
    /// 生成任务星星图片
    /// </summary>
    public static GameObject sAddMissionStar(Transform parent, Vector3 off, int star_num, int defaultDepth)
    {
        GameObject star_grid = new GameObject();
        star_grid.name = "Stars";

        Transform star_grid_tran = star_grid.transform;

        star_grid_tran.parent = parent;
        star_grid_tran.localPosition = off;
        star_grid_tran.localScale = Vector3.one;

        int pos_x = 0;
        int inc_y = 50;
        int dir = -5;
        // Three stars are always created at x 0, 50 and 100. Each is shifted on y by -5, +5 and -5
        // from its created position. Stars beyond star_num use the gray sprite.
        for (int i = 0; i < 3; ++i)
        {
            UIAtlas atlas = KCoreManager.sGetAtlas(KCoreManager.NGUIAtlas.UI_Non_Battle_Comm_High);
            string sprite_name = "star";
            if (i >= star_num)
            {
                sprite_name = "star_gray";
            }

            UISprite star = KUtil.sCreateUISprite(star_grid_tran, atlas, sprite_name, defaultDepth);
            star.name = "hero_star" + i;
            star.transform.localScale = new Vector3(65, 65, 1);
            Transform star_tran = star.transform;
            Vector3 pos = star_tran.localPosition;
            pos.x = pos_x;
            pos.y += dir;

            // Example: with star_num 1 the bonuses are +1, 0 and -1, so gray stars can drop below
            // defaultDepth.
            star.depth = (star_num - i) + star.depth;

            star_tran.localPosition = pos;

            pos_x += inc_y;

            dir *= -1;
        }
        return star_grid;
    }

    /// <summary>
    /// 通过文本内包含的颜色字符串来计算
    /// </summary>
    public static int[] sGetEncodedLabelTextLength( string text )
    {
        // Returns {visible length, tag length}. Example: "[ff0000]Hi[-]" (13 chars) gives {2, 11}.
        // No closing ']' is checked, so any '[' is assumed to start a tag.
        int show_text_len = text.Length;
        int encoded_char_len = 0;

        for( int i = 0; i < text.Length; ++i )
        {
            if( text[i].CompareTo('[') == 0 )
            {
                // A '[' in the last two positions ends the scan, and it still counts as visible.
                if( i + 1 >= text.Length - 1 )
                {
                    break;
                }
                char next_c = text[i + 1];

                if( next_c.CompareTo('-') == 0 )
                {
                    show_text_len -= 3;
                    encoded_char_len += 3;
                    i += 2;
                }
                else
                {
                    show_text_len -= 8;
                    encoded_char_len += 8;
                    i += 7;
                }
            }
        }

        return new int[] { show_text_len, encoded_char_len };
    }

    /// <summary>
    /// 获取到限制长度的字符串
    /// </summary>
    public static string sGetLimitedLabelText( string text, int limitedNormalTextNum, string extraStr )
    {
        // Tags are copied whole without counting, and only normal characters count toward the
        // limit. Closing tags that come after the cut are not copied.
        int show_text_len = 0;
        StringBuilder sb = new StringBuilder();

        for( int i = 0; i< text.Length; ++i )
        {
            if( text[i].CompareTo( '[' ) == 0 )
            {
                if (i + 1 >=  text.Length - 1)
                {
                    break;
                }
                
                char next_c = text[i + 1];

                if( next_c.CompareTo( '-' ) == 0 )
                {
	                int count = 0;
	                sb.Append(text[i + count++]);
	                sb.Append(text[i + count++]);
	                sb.Append(text[i + count++]);
	                i += 2;
                }
                else
                {
	                // An eight-character tag that would run past the end stops the copy.
	                if (i + 7 >= text.Length)
	                {
		                break;
	                }
	                int count = 0;
	                sb.Append(text[i + count++]);
	                sb.Append(text[i + count++]);
	                sb.Append(text[i + count++]);
	                sb.Append(text[i + count++]);
	                sb.Append(text[i + count++]);
	                sb.Append(text[i + count++]);
	                sb.Append(text[i + count++]);
	                sb.Append(text[i + count++]);
	                i += 7;
                }
            }
            else
            {
                show_text_len += 1;
                sb.Append(text[i]);
                
                // Example: "[ff0000]Hello[-]" with limit 3 and extraStr "..." gives
                // "[ff0000]Hel...". The suffix is also added when the limit is reached on the last
                // character: "abc" with limit 3 gives "abc...".
                if( show_text_len >= limitedNormalTextNum )
                {
                    if (!string.IsNullOrEmpty(extraStr))
                    {
                        sb.Append(extraStr);
                    }
                    break;
                }
            }
        }

        return sb.ToString();
    }

}
