using System;
using HERO.Net;
using HERO.Player;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace HERO.Tests
{
    public class FriendTests
    {
        static int Status(string userId)
        {
            // A follow entry with no status counts as 0, meaning no relation.
            return NetworkManager.ResponseCache.r_follow_list.GetFollowDataFromUserID(userId).status ?? 0;
        }

        [Fact]
        public void SearchFollowFollowBackAndUnfollowShowInTheFriendList()
        {
            TestHost.BootAndLogin();
            // A new login id on every run makes a fresh user, so no follow between the two exists
            // beforehand.
            JsonData other = TestHost.CallAsOther("User/login", "{\"login_id\":\"friend-" + Guid.NewGuid().ToString("N") + "\",\"login_passwd\":\"p\"}");
            string otherId = (string)other["d_user"]["user_id"];
            string me = HERONetwork.UserData.UserId;

            // An unknown id answers an entry without login_time, which FriendPopUpManager shows as invalid.
            Assert.True(TestHost.Send(new ReqFollowSearch { user_id = "0" }));
            // The search answer is the first entry of r_follow_list.
            Assert.Null(NetworkManager.ResponseCache.r_follow_list.FollowListes[0].login_time);
            Assert.True(TestHost.Send(new ReqFollowSearch { user_id = otherId }));
            Assert.NotNull(NetworkManager.ResponseCache.r_follow_list.FollowListes[0].login_time);
            Assert.Equal(0, Status(otherId));

            Assert.True(TestHost.Send(new ReqFollowFollow { user_id = otherId }));
            Assert.Equal(FriendScene.Following, Status(otherId));

            // The other user follows back through its own session, so this client sees the change
            // only in the list the Friend loader fetches.
            TestHost.CallAsOther("Follow/follow", "{\"session_id\":\"" + (string)other["d_session"]["session_id"] + "\",\"user_id\":\"" + me + "\"}");
            SceneLoader_Friend.Load();
            Assert.True(Host.Run(30f, () => SceneManager.GetSceneByName("Friend").isLoaded));
            Assert.NotNull(FriendScene.sInstance);
            Assert.Equal(FriendScene.Friend, Status(otherId));

            Assert.True(TestHost.Send(new ReqFollowUnFollow { user_id = otherId }));
            // Unfollowing leaves the other user's follow in place, so the relation drops to
            // Follower, not to 0.
            Assert.Equal(FriendScene.Follower, Status(otherId));
        }

        [Fact]
        public void SearchForAnUnknownIdSaysItIsInvalidAndShowsTheSearchFormAgain()
        {
            TestHost.BootAndLogin();
            // The search popup's layout: the form ("anim") with the typed id and the search button.
            var popup = new GameObject("FriendPopUp", typeof(RectTransform));
            var form = new GameObject("anim", typeof(RectTransform));
            form.transform.SetParent(popup.transform);
            var input = new GameObject("@InputText", typeof(RectTransform), typeof(Text));
            input.transform.SetParent(form.transform);
            input.GetComponent<Text>().text = "0";
            var search = new GameObject("@SearchStartButton", typeof(RectTransform), typeof(Button), typeof(ButtonEx));
            search.transform.SetParent(form.transform);
            // The manager is added after the children it looks up by name are already in place.
            popup.AddComponent<FriendPopUpManager>();
            // The OK popup's layout: its text and OK button.
            var ok = (GameObject)Resources.Load("Popup/PopupOK");
            // The children go onto the loaded PopupOK prefab, so every PopupOK made from it later
            // has its text and button.
            new GameObject("@Text", typeof(RectTransform), typeof(Text)).transform.SetParent(ok.transform, false);
            new GameObject("@OkButton", typeof(RectTransform), typeof(Button)).transform.SetParent(ok.transform, false);
            Host.Run(0.1f);

            search.GetComponent<Button>().onClick.Invoke();

            Assert.True(Host.Run(30f, () => UnityEngine.Object.FindObjectOfType<PopupOK>() != null && !NetworkManager.IsExec));
            // The form is shown again after the invalid-id popup.
            Assert.True(form.activeSelf);
        }
    }
}
