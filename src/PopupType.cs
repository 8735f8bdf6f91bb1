/// <summary>
/// Holds the string keys that identify popup kinds, such as league, VIP, super-VIP trial, kisses,
/// rate-us and promotions. The fields are static but can be reassigned.
/// </summary>
public static class PopupType {
    public static string league = "league";
    public static string clanLeague = "clan_league";
    public static string vip = "vip";
    public static string superVip = "super_vip";
    public static string superVipTrial = "supervip_trial";
    public static string kisses = "kisses";
    public static string rateUs = "rate_us";
    public static string albumsPromo = "album_may2";
    public static string leagueStarsPromo = "league_stars";
}
