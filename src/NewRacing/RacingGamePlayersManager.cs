using Photon.Pun;

namespace NewRacing
{
    /// <summary>
    /// The players of the racing game; a changed property is read from the player it belongs to.
    /// </summary>
    public class RacingGamePlayersManager : PKGamePlayersManager
    {
        /// <summary>
        /// Passes on the current value of a player's property, or does nothing for a player no
        /// longer in the room.
        /// </summary>
        public void UpdateProperties(string userId, string key)
        {
            foreach (var player in PhotonNetwork.PlayerList)
            {
                if (player.UserId == userId)
                {
                    PlayerPropretiesUpdate(userId, key, player.CustomProperties[key]?.ToString());
                    return;
                }
            }
        }
    }
}
