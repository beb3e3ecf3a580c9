/*
 * Plain data holder for one friend's uid, hero id, nickname, state and level.
 */
using LitJson;
using static KGameDefine;

public class FriendSimpleInfo
{
    public long mChar_uid;
    public int mHeroID;
    public string mNickName;
    public FriendState mState;
    public int mLevel;

    public FriendSimpleInfo()
    {

    }

}
