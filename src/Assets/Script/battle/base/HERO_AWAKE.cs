// Awakening grade of a hero or pet (compared with its rare value).
public enum HERO_AWAKE
{
	/// <summary>
	/// GetName compares a pet's rare value with this grade to pick the blue name colour.
	/// </summary>
	AWAKE1 = 1,
}
