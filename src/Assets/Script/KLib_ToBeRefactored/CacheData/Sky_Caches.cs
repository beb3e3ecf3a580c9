/// <summary>
/// Holds four shared cache instances as statics. ClearAll replaces each with a fresh instance, and
/// each new one registers itself with KCacheManager through KCacheBase's constructor.
/// </summary>
public class Sky_Caches
{
    public static HeroCache heroCache = new HeroCache();
    public static TreasureCache treasureCache = new TreasureCache();
    public static MatchCache match = new MatchCache();
    public static CountryCache country = new CountryCache();

    public static void ClearAll()
    {
        heroCache = null;
        heroCache = new HeroCache();

        treasureCache = null;
        treasureCache = new TreasureCache();

        match = null;
        match = new MatchCache();

        country = null;
        country = new CountryCache();
    }
}
