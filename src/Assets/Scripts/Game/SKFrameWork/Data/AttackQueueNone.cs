// Attack combo of a hero without weapon: fewer clips, single hits.
public class AttackQueueNone : AttackQueue
{
	public const int NONE_ANIM_COUNT = 2;

	public AttackQueueNone(int weapon_type, int rare) : base(weapon_type, rare)
	{
	}

	public override int Count()
	{
		return NONE_ANIM_COUNT;
	}

	public override int GetHitCount(Type type)
	{
		// A QTE plays each of the 2 clips once, whatever the rarity; every other type is a single
		// hit.
		return type == Type.QTE ? Count() : 1;
	}
}
