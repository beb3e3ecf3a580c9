/// <summary>
/// Plain data holder for star and elite-challenge counts with flag arrays, which start null.
/// </summary>
public class StarRewardData
{
    public int star_num;
    public bool[] reward_got_arr;

    public int elite_challenge_num;
    public bool[] hard_mark_arr;

    // Initialize StarRewardData object
    public StarRewardData()
    {
    }
}
