using System;
using HERO.Net;
using HERO.Player;
using LitJson;
using UnityEngine.SceneManagement;
using Xunit;

namespace HERO.Tests
{
    public class FriendTests
    {
        static int Status(string userId)
        {
            return NetworkManager.ResponseCache.r_follow_list.GetFollowDataFromUserID(userId).status ?? 0;
        }

        [Fact]
        public void SearchFollowFollowBackAndUnfollowShowInTheFriendList()
        {
            TestHost.BootAndLogin();
            JsonData other = TestHost.CallAsOther("User/login", "{\"login_id\":\"friend-" + Guid.NewGuid().ToString("N") + "\",\"login_passwd\":\"p\"}");
            string otherId = (string)other["d_user"]["user_id"];
            string me = HERONetwork.UserData.UserId;

            // An unknown id answers an entry without login_time, which FriendPopUpManager shows as invalid.
            Assert.True(TestHost.Send(new ReqFollowSearch { user_id = "0" }));
            Assert.Null(NetworkManager.ResponseCache.r_follow_list.FollowListes[0].login_time);
            Assert.True(TestHost.Send(new ReqFollowSearch { user_id = otherId }));
            Assert.NotNull(NetworkManager.ResponseCache.r_follow_list.FollowListes[0].login_time);
            Assert.Equal(0, Status(otherId));

            Assert.True(TestHost.Send(new ReqFollowFollow { user_id = otherId }));
            Assert.Equal(FriendScene.Following, Status(otherId));

            TestHost.CallAsOther("Follow/follow", "{\"session_id\":\"" + (string)other["d_session"]["session_id"] + "\",\"user_id\":\"" + me + "\"}");
            SceneLoader_Friend.Load();
            Assert.True(Host.Run(30f, () => SceneManager.GetSceneByName("Friend").isLoaded));
            Assert.NotNull(FriendScene.sInstance);
            Assert.Equal(FriendScene.Friend, Status(otherId));

            Assert.True(TestHost.Send(new ReqFollowUnFollow { user_id = otherId }));
            Assert.Equal(FriendScene.Follower, Status(otherId));
        }
    }
}
