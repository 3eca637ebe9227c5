/*
 * Shows mission and present counts as badges on the home screen, using the cached home response,
 * and wires up the info, present and mission buttons. Awake stores the instance so the static
 * UpdateBadge can reach it; with no instance set, that call does nothing. ReReqHomeInfo sends a
 * fresh home request. On success it refreshes the badges and unloads the Mission or Present scene
 * it was given.
 */
using UnityEngine;
using UnityEngine.UI;
using HERO;

public class HomeIconManager : UIBase
{
    public static HomeIconManager sInstance = null;

	private void Awake()
	{
		sInstance = this;
	}

    public static void UpdateBadge(string scene = "")
    {
        if( sInstance != null ){
            sInstance.UpdateBudgeNum(scene);
        }
    }
    private void UpdateBudgeNum(string scene = "")
    {
        // A count of zero hides the badge. A positive count shows it with the number as text, so 3
        // shows "3".
        if (0 < HERO.Net.NetworkManager.ResponseCache.r_home.mission_clear_num)
        {
            GetComponentFromName<RectTransform>("@MissionBadge", true).gameObject.SetActive(true);
            GetComponentFromName<Text>("@MissionBadgeNum", true).text = HERO.Net.NetworkManager.ResponseCache.r_home.mission_clear_num.ToString();
        }
        else
        {
            GetComponentFromName<RectTransform>("@MissionBadge", true).gameObject.SetActive(false);
        }

        if (0 < HERO.Net.NetworkManager.ResponseCache.r_home.present_num)
        {
            GetComponentFromName<RectTransform>("@PresentBadge", true).gameObject.SetActive(true);
            GetComponentFromName<Text>("@PresentBadgeNum", true).text = HERO.Net.NetworkManager.ResponseCache.r_home.present_num.ToString();
        }
        else
        {
            GetComponentFromName<RectTransform>("@PresentBadge", true).gameObject.SetActive(false);
        }

        // Only "Mission" or "Present" unload a scene, and only after the badges are refreshed. The
        // default empty string or any other value leaves scenes loaded.
        if (scene == "Mission") {
            SceneLoader.Unload<SceneLoader_Mission>();
        } else if (scene == "Present") {
            SceneLoader.Unload<SceneLoader_Present>();
        }
    }

    void Start()
	{
		GetComponentFromName<ButtonEx>("@InfoBtn", true).AddOnClickAction(() => {
			SEManager.Play("se101");
			WebViewManager.Open(WebViewURLType.Infomation, null);
		}, 0);
		GetComponentFromName<Button>("@PresentBtn", true).onClick.AddListener(() =>
		{
			// The present voice plays only while presents are waiting. It stops other voices first
			// and uses the character at position 1 of GetDataFromMain(1).
			if (0 < HERO.Net.NetworkManager.ResponseCache.r_home.present_num)
			{
				TeamData data = HERO.Net.HERONetwork.TeamInfo.GetDataFromMain(1);
				VOManager.StopAll();
				CharacterVoice.Play(CharacterVoice.Voice.present, (int)data.GetCharacterDataFromPosition(1).CharacterCN);
			}
			SEManager.Play("se101");
			SceneLoader_Present.Load();
		});

		GetComponentFromName<Button>("@MissionBtn", true).onClick.AddListener(() =>
		{
			SEManager.Play("se101");
			SceneLoader_Mission.Load();
		});


		// Fills the badges from the response already cached, without sending a request.
		UpdateBadge();
    }

    /// <summary> ホーム情報を再リクエストしバッヂを表示する </summary>
    public static void ReReqHomeInfo( string scene = "" )
    {
        HERO.Net.ReqHomeInfo reqHomeInfo = new HERO.Net.ReqHomeInfo();
        reqHomeInfo.OnFinishEvent += (bool bError) =>
        {
            // On a failed request the badges stay unchanged and no scene is unloaded.
            if (false == bError)
            {
                UpdateBadge( scene );
            }
        };
        HERO.Net.NetworkManager.ConnectBy(reqHomeInfo);
    }
}
