using System.Collections.Generic;
using HERO.Net;
using UnityEngine;
using Xunit;

namespace HERO.Tests
{
    public class MultiplayerTests
    {
        [Fact]
        public void MatchingCreatesARoomSeatsThePlayerAndStartsTheRaidOnline()
        {
            TestHost.BootAndLogin();
            // A connection left over from an earlier test is dropped, so matching starts from no
            // connection.
            if (PhotonNetwork.connected)
            {
                PhotonNetwork.Disconnect();
            }
            // Served is shared with the test server and guarded by its lock; clearing it here
            // means the start request found later came from this matching.
            lock (TestHost.Served) { TestHost.Served.Clear(); }

            SceneLoader_Matching.Load(100, 10010001, 1, true);

            // The quest cn passed to the loader is the one the room must carry under QC.
            Assert.True(HERO.Player.Host.Run(30f, () => PhotonNetwork.inRoom));
            var room = PhotonNetwork.room;
            Assert.False(PhotonNetwork.offlineMode);
            Assert.Equal(HERONetwork.UserData.UserId, room.CustomProperties["P1"]);
            Assert.Equal(10010001, room.CustomProperties["QC"]);
            // Closed to others until the stage opens it.
            Assert.False(room.IsOpen);

            // Seated in P1, the scene starts the raid: the start request, then the stage in the same online room.
            Assert.True(HERO.Player.Host.Run(30f, () => UnityEngine.SceneManagement.SceneManager.GetSceneByName("Stage").isLoaded));
            lock (TestHost.Served) { Assert.Contains("/FRaid/start", TestHost.Served); }
            Assert.True(SceneLoader.GetLoader<SceneLoader_Stage>().GetBool("IsOnlineMode"));
            Assert.False(PhotonNetwork.offlineMode);
            // Same room object: the stage went on in the matching room and did not join another.
            Assert.Same(room, PhotonNetwork.room);
        }

        [Fact]
        public void MatchingAfterASoloStageLeavesItsOfflineRoomAndGoesOnline()
        {
            // A solo stage leaves Photon in its offline room, which counts as connected.
            TestHost.BootIntoOfflineRoom();

            SceneLoader_Matching.Load(100, 10010001, 1, true);

            // inRoom alone is already true in the offline room, so offlineMode must also turn
            // false.
            Assert.True(HERO.Player.Host.Run(30f, () => PhotonNetwork.inRoom && !PhotonNetwork.offlineMode));
        }

        [Fact]
        public void CharacterSyncSendsOnlyChangedKeysAndTheCopyFollows()
        {
            TestHost.BootAndLogin();
            var owner = new SyncData_Character(7, new CharacterData(2, 10));
            owner.SetComboSkillData(1, new SkillData(101, 1));
            owner.SetPassiveSkillData(new SkillData(201, 1));
            // A second passive skill with the same cn is added as its own entry, keyed "01" next
            // to "00".
            owner.SetPassiveSkillData(new SkillData(201, 2));

            // A full snapshot builds the remote copy, skills included.
            var copy = new SyncData_Character(owner.ToDictionary());
            Assert.Equal((int)owner.HP, (int)copy.HP);
            Assert.Equal((int)owner.Atk, (int)copy.Atk);
            Assert.Equal(101, copy.GetComboSkillData(1).CN);
            Assert.Equal(2, copy.PassiveSkillList.Count);
            // A copy built from a full snapshot starts with no changes pending.
            Assert.False(copy.IsUpdateSyncData());

            // Taking the snapshot with true marks everything as sent, so the next one holds only
            // later changes.
            owner.ToDictionary(true);
            Assert.False(owner.IsUpdateSyncData());

            owner.HP -= 25;
            // Assigning HP its own value again still leaves a single b3 key in the update.
            owner.HP = owner.HP;
            owner.PassiveSkillList["01"].CountTime = 1.5f;
            var update = owner.ToDictionary(true);

            // Only the changed HP and the passive skill group are sent, and within the group only
            // the changed entry.
            Assert.Equal(new[] { "b3", "PS" }, update.Keys);
            Assert.Equal(new[] { "01" }, ((Dictionary<string, string>)update["PS"]).Keys);
            Assert.False(owner.IsUpdateSyncData());
            copy.UpdateFromDictionary(update);
            Assert.Equal((int)owner.HP, (int)copy.HP);
            Assert.Equal(1.5f, copy.PassiveSkillList["01"].CountTime);
            // The passive entry that was not touched keeps its own count time in the copy.
            Assert.Equal(0f, copy.PassiveSkillList["00"].CountTime);
        }

        [Fact]
        public void JoinHandshakeSeatsTheLocalPlayerAsEntered()
        {
            TestHost.BootIntoOfflineRoom();
            // The nickname matches the UserID in the join data below, so the join is taken as the
            // local player's.
            PhotonNetwork.player.NickName = "user-1";
            var views = new GameObject("PhotonViews");
            views.AddComponent<PhotonView>();
            views.AddComponent<PhotonView_Player>();
            views.AddComponent<PhotonView_Character>();
            views.AddComponent<PhotonView_Stage>();
            PhotonView_Player.PlayerID = 1;
            Assert.False(PhotonView_Player.IsSyncEnteringRoom());

            var data = new SyncData_Player(1);
            data.UserID = "user-1";
            data.RoomIndex = 1;
            PhotonView_Player.Send_JoinPlayer(data.SyncID, data.ToDictionary(false));

            Assert.True(PhotonView_Player.IsSyncEnteringRoom());
            Assert.Same(PhotonView_Player.OwnerPlayerData, PhotonView_Player.GetPlayerDataFromUserID("user-1"));
            Assert.True(PhotonView_Player.IsSyncComandLine(0));
            Assert.False(PhotonView_Player.IsSyncComandLine(1));
        }
    }
}
