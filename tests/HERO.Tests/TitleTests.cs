using HERO.Net;
using HERO.Net.Master;
using HERO.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace HERO.Tests
{
    public class TitleTests
    {
        static bool AtTitle()
        {
            return SceneManager.GetActiveScene().name == "Title";
        }

        [Fact]
        public void NewAccountIsNamedKeptAndLogsInAgainAfterARestart()
        {
            TestHost.BootAndLogin();
            // Both values are kept to compare after the restart.
            string guid = HERONetwork.UserAccount.GUID, userId = HERONetwork.UserData.UserId;
            Assert.True(HERONetwork.UserAccount.Exists);
            Assert.NotNull(MasterDataManager.Master.m_item);
            Assert.True(TestHost.Send(new ReqUserName { name = "Hero" }));
            Assert.Equal("Hero", NetworkManager.ResponseCache.d_user.name);

            // The same device starts again: the saved account logs in as the title does.
            string dir = Application.persistentDataPath;
            EngineLoop.Reset();
            Host.Start(TestHost.Server.BaseUrl, dir);
            Assert.True(Host.Run(60f, AtTitle));
            Assert.Equal(guid, HERONetwork.UserAccount.GUID);
            // The login request is built from the saved account, not from a new one.
            Assert.True(TestHost.Send(NetworkUtil.CreateLoginRequestAPI()));

            Assert.Equal(userId, HERONetwork.UserData.UserId);
            Assert.Equal("Hero", HERONetwork.UserData.Name);
        }

        [Fact]
        public void RequestWithoutSessionLogsInFirstWithTheSavedAccount()
        {
            // Only pre-create and create follow, with no login, so no session exists yet.
            Host.Start(TestHost.Server.BaseUrl, TestHost.ResetEngine());
            Assert.True(Host.Run(60f, AtTitle));
            UserAccountData account = HERONetwork.UserAccount;
            Assert.True(TestHost.Send(new ReqUserPreCreate { endemic_code = account.EndemicCode }));
            Assert.True(TestHost.Send(new ReqUserCreate
            {
                create_code = NetworkManager.ResponseCache.r_pre_create.create_code, endemic_code = account.EndemicCode,
                platform = NetworkDefine.PlatformID, platform_user_id = account.EndemicCode, ad_id = account.AdId,
            }));
            Assert.Equal(string.Empty, NetworkManager.SharedInstance.GetSessionID());

            // This succeeds only if the client logs in with the saved account before sending.
            Assert.True(TestHost.Send(new ReqHomeInfo()));

            Assert.NotEqual(string.Empty, NetworkManager.SharedInstance.GetSessionID());
            Assert.NotNull(NetworkManager.ResponseCache.r_home);
        }

        [Fact]
        public void TransferCodeMovesTheAccountToAnotherDeviceOnlyWithTheRightCode()
        {
            TestHost.BootAndLogin();
            string guid = HERONetwork.UserAccount.GUID, userId = HERONetwork.UserData.UserId;
            // The client sends the code encrypted both times; the server only compares them.
            Assert.True(TestHost.Send(new ReqUserPasswd { user_passwd = "enc-abc123" }));

            Host.Start(TestHost.Server.BaseUrl, TestHost.ResetEngine());
            Assert.True(Host.Run(60f, AtTitle));
            UserAccountData account = HERONetwork.UserAccount;
            // A fresh folder stands for a new device with no account yet.
            Assert.False(account.Exists);

            var wrong = new ReqUserTransfer { user_id = userId, user_passwd = "enc-abc124", endemic_code = account.EndemicCode };
            // The code differs by one character; the server refuses with wrn_usr_002 and no
            // account is written.
            Assert.False(TestHost.Send(wrong));
            Assert.Equal("wrn_usr_002", wrong.GetResultData().ErrorCode);
            Assert.False(account.Exists);
            Assert.True(TestHost.Send(new ReqUserTransfer { user_id = userId, user_passwd = "enc-abc123", endemic_code = account.EndemicCode }));
            // The right code puts the old GUID on this device.
            Assert.Equal(guid, account.GUID);
            Assert.True(TestHost.Send(NetworkUtil.CreateLoginRequestAPI()));
            Assert.Equal(userId, HERONetwork.UserData.UserId);

            // Takeover requests go to the takeover URL that Server/info gave. The lookup hands the code back as sent, for the title to decrypt.
            Assert.True(TestHost.Send(new ReqUserPasswd { user_passwd = "enc-def456" }));
            Assert.True(TestHost.Send(new ReqGetTakeoverTargetID { take_over_code = userId, take_over_password = "enc-def456" }));
            Assert.Equal(userId, NetworkManager.RecentResponseCache.r_takeover_target.user_id_old);
            Assert.Equal("enc-def456", NetworkManager.RecentResponseCache.r_takeover_target.login_password_old);

            // IEStartTakeover on a new device's account moves the old account onto it, once: code_reset drops the code.
            TestHost.BootAndLogin();
            account = HERONetwork.UserAccount;
            var takeover = new ReqStartTakeover { user_id_old = userId, login_password_old = "enc-def456", user_id_new = account.GUID, login_password_new = account.PassWord, code_reset = 1 };
            // Both sends succeed as requests; the outcome is in result, 1 the first time and -1
            // once code_reset has dropped the code.
            Assert.True(TestHost.Send(takeover));
            Assert.Equal(1, NetworkManager.RecentResponseCache.r_takeover.result);
            Assert.True(TestHost.Send(takeover));
            Assert.Equal(-1, NetworkManager.RecentResponseCache.r_takeover.result);
            // A fresh login now yields the old user id.
            Assert.True(TestHost.Send(NetworkUtil.CreateLoginRequestAPI()));
            Assert.Equal(userId, HERONetwork.UserData.UserId);
        }
    }
}
