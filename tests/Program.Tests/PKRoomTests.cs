/*
 * Checks the base PK game manager in a two-player Photon room. On start it marks the local player
 * entered, and it starts the game only once every player has entered. It then sets the room
 * status, and it passes later player property changes to the delegate set on it.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using Xunit;

namespace Program.Tests
{
    public class PKRoomTests : Scene
    {
        [Fact]
        public void TheGameStartsWhenEveryoneHasEnteredAndPassesOnPlayerChanges()
        {
            PhotonNetwork.Reset();
            PhotonNetwork.ConnectUsingSettings();
            PhotonNetwork.CreateRoom("room1", new RoomOptions { MaxPlayers = 2 });
            // The remote player joins with status 3, one short of the entered status 4.
            var bob = PhotonNetwork.AddRemotePlayer("Bob", new Hashtable { { Constants.PLAYER_STATUS, 3 } });
            // The game scene starts: this player marks itself entered (4); Bob has not entered yet.
            var manager = Make<PKGameManager_Base>("GameManager");
            string changedBy = null; object changedKey = null, changedValue = null;
            manager.SetDelegate((id, key, value) => { changedBy = id; changedKey = key; changedValue = value; });
            RunFrames(() => false, 0.1f);
            Assert.Equal(4, PhotonNetwork.LocalPlayer.CustomProperties[Constants.PLAYER_STATUS]);
            Assert.False(manager.Start_Game);

            bob.SetCustomProperties(new Hashtable { { Constants.PLAYER_STATUS, 4 } });
            // Once both players report 4 the game starts, and the room status becomes 3, compared
            // as text.
            Assert.True(RunFrames(() => manager.Start_Game, 1));
            Assert.True(RunFrames(() => "3".Equals(PhotonNetwork.CurrentRoom.CustomProperties[PKGameHallCtrl.ROOM_STATUS]?.ToString()), 1));

            bob.SetCustomProperties(new Hashtable { { Constants.PLAYER_SCORE, 10 } });
            // A score change of the remote player reaches the delegate with its user id, the key
            // and the new value 10.
            Assert.True(RunFrames(() => changedBy != null, 1));
            Assert.Equal(bob.UserId, changedBy);
            Assert.Equal(Constants.PLAYER_SCORE, changedKey);
            Assert.Equal(10, changedValue);
        }
    }
}
