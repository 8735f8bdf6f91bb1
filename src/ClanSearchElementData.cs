/*
 * Wraps one clan's short data as a scroll element whose type key is the constant string below.
 */
using Kiss.Clans;
using Kiss.UI;
using Kiss.UI.Clans;
using Kiss.Utils;
using UnityEngine;

public class ClanSearchElementData : IScrollElementData
{
    public ShortClanData clanInfo;

    public override string type
    {
        get
		{
			return "ClanSearchElement";
        }
    }
}
