/*
 * Backs the friend search popup: the search button sends a follow-search request for the typed
 * user ID and, on a valid result, creates the follow choice view for it; the close button destroys
 * the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendPopUpManager : UIBase
{
    public static FriendPopUpManager sInstance = new FriendPopUpManager();

    // Use this for initialization
    void Start()
    {
        // Other scripts reach the open popup through sInstance, for example to destroy it once a
        // follow completes.
        sInstance = this;

        ButtonEx serchButton = GetComponentFromName<ButtonEx>("@SearchStartButton");

        // The search button is optional; without it, no search handler is wired.
        if (serchButton != null)
        {
            serchButton.AddOnClickAction(SearchStartButton_OnClick);
        }
    }
    private void SearchStartButton_OnClick()
    {
        SEManager.Play("se101");

        if(string.IsNullOrEmpty(GetComponentFromName<Text>("@InputText").text))
        {
            //未入力のとき
            PopupManager.Create<PopupOK>("PopupOK").Init("ユーザーIDを入力してください。");
            return;
        }
        // Hidden during the request and shown again on an error or an invalid user.
        GetComponentFromName<RectTransform>("anim").gameObject.SetActive(false);
        //ユーザー情報取得処理、成功したら選択画面を生成&表示
        HERO.Net.ReqFollowSearch api = new HERO.Net.ReqFollowSearch();
        api.user_id = GetComponentFromName<Text>("@InputText").text;
        api.OnFinishEvent += (bError) => {
            if (!bError)
            {
                // Only the first entry of the cached response is used; a null login_time there
                // counts as an invalid user.
                if (HERO.Net.NetworkManager.ResponseCache.r_follow_list.FollowListes[0].login_time == null)
                {
                    PopupManager.Create<PopupOK>("PopupOK").Init("無効なユーザーです。");
                    GetComponentFromName<RectTransform>("anim").gameObject.SetActive(true);
                    return;
                }
                var ChooseFollowInstance = InstantiatePrefab(GetComponentFromName<Transform>("@ChooseFollowPos").gameObject, "@ChooseFollow");
                ChooseFollowManager ChooseFollow = ChooseFollowInstance.GetComponent<ChooseFollowManager>();
                FriendItem Data = new FriendItem();
                Data.follow_data = HERO.Net.NetworkManager.ResponseCache.r_follow_list.FollowListes[0];
                ChooseFollow.Init(Data);
            }
            else
            {
                GetComponentFromName<RectTransform>("anim").gameObject.SetActive(true);
            }
        };
        HERO.Net.NetworkManager.ConnectBy(api);
    }

    public void CloseButton_OnClck()
    {
        SEManager.Play("se102");
        Destroy(gameObject);
    }
}
