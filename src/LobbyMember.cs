/*
 * Holds one lobby member's Steam id, player id, chosen character (-1 until set), profile stats and
 * ready flag. The copy constructor copies every field except ready, so a copy starts not ready.
 */
using UnityEngine;
using Steamworks;
public class LobbyMember
{
    public CSteamID steamID;
    public int playerId;
    public int charId = -1;
    public int level = 1;
    public string name = "unknown";
    public int skill;
    public int rank;
    public int wins;
    public int best;
    public bool ready;
    public bool isValid = true;

    public LobbyMember ()
    {
        isValid = true;
    }

    public LobbyMember (LobbyMember source)
    {
        playerId = source.playerId;
        steamID = source.steamID;
        charId = source.charId;
        name = source.name;
        skill = source.skill;
        rank = source.rank;
        level = source.level;
        wins = source.wins;
        best = source.best;
        isValid = source.isValid;
    }
}
