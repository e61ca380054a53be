using Photon.Pun;

namespace NewRacing
{
    /// <summary>
    /// The players of the racing game; a changed property is read from the player it belongs to.
    /// </summary>
    public class RacingGamePlayersManager : PKGamePlayersManager
    {
        /// <summary>
        /// Passes a player's changed property on to that player's bar (its score, word and answer), or
        /// does nothing for a player no longer in the room.
        /// </summary>
        public void UpdateProperties(string userId, string key)
        {
            foreach (var player in PhotonNetwork.PlayerList)
            {
                if (player.UserId == userId)
                {
                    PlayerPropretiesUpdate(userId, key, player.CustomProperties[key]?.ToString());
                    GetPlayerInfo<PlayerInfo>(userId)?.UpdateProperties(player, key);
                    return;
                }
            }
        }
    }
}
