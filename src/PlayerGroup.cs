/// <summary>
/// The team of a PK player, kept in the player's PLAYER_GROUP property: teams count from 0; a player
/// who is in no team yet is a spectator.
/// </summary>
public enum PlayerGroup
{
    Spectator = -1
}
