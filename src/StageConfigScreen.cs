/*
 * Implements the in-battle config screen, whose existence is what counts as paused. Awake records
 * the single instance and sets StageTimeScaleManager.SystemTimeScale to 0, and OnDestroy sets it
 * back to 1. Init must be called after instantiation to wire up the controls. These are the BGM,
 * SE and voice sliders, which write straight into LocalSaveDataManager.ConfigData, along with the
 * retire and close buttons. Destroying the screen by any route, including the static Close and
 * disabling the object, ends the pause.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// バトル内のコンフィグ画面
/// </summary>
public class StageConfigScreen : UIBase
{
    /// <summary>
    /// Unity's overloaded null check makes a destroyed screen compare equal to null, so IsPaused
    /// turns false once the screen is gone.
    /// </summary>
    private static StageConfigScreen m_instance;

    //	初期化
    public void Init()
    {
        // A UIBase is added to each group object so the child named "Slider" is looked up under
        // that group rather than under the whole screen.
        var bgm_item = GetComponentFromName<ToggleGroup>("@Bgm").gameObject.AddComponent<UIBase>();
        // The value is set before the listener is attached, so this initial assignment does not
        // write back into the config.
        bgm_item.GetComponentFromName<Slider>("Slider").value = LocalSaveDataManager.ConfigData.Bgm;
        bgm_item.GetComponentFromName<Slider>("Slider").onValueChanged.AddListener((value) =>
        {
            LocalSaveDataManager.ConfigData.Bgm = value;
        });
        // The click sound comes from a PointerClick EventTrigger entry added to the slider's
        // EventTrigger, not from the value change, so dragging does not play it on every step.
        EventTrigger.Entry entry_Bgm = new EventTrigger.Entry();
        entry_Bgm.eventID = EventTriggerType.PointerClick;
        entry_Bgm.callback.AddListener((data) =>
        {
            SEManager.Play("se101");
        });
        bgm_item.GetComponentFromName<EventTrigger>("Slider").triggers.Add(entry_Bgm);

        var se_item = GetComponentFromName<ToggleGroup>("@Se").gameObject.AddComponent<UIBase>();
        se_item.GetComponentFromName<Slider>("Slider").value = LocalSaveDataManager.ConfigData.Se;
        se_item.GetComponentFromName<Slider>("Slider").onValueChanged.AddListener((value) =>
        {
            LocalSaveDataManager.ConfigData.Se = value;
        });
        EventTrigger.Entry entry_Se = new EventTrigger.Entry();
        entry_Se.eventID = EventTriggerType.PointerClick;
        entry_Se.callback.AddListener((data) =>
        {
            SEManager.Play("se101");
        });
        se_item.GetComponentFromName<EventTrigger>("Slider").triggers.Add(entry_Se);

        var vo_item = GetComponentFromName<ToggleGroup>("@Vo").gameObject.AddComponent<UIBase>();
        vo_item.GetComponentFromName<Slider>("Slider").value = LocalSaveDataManager.ConfigData.Voice;
        vo_item.GetComponentFromName<Slider>("Slider").onValueChanged.AddListener((value) =>
        {
            LocalSaveDataManager.ConfigData.Voice = value;
        });
        EventTrigger.Entry entry_Voice = new EventTrigger.Entry();
        entry_Voice.eventID = EventTriggerType.PointerClick;
        entry_Voice.callback.AddListener((data) =>
        {
            SEManager.Play("se101");
        });
        vo_item.GetComponentFromName<EventTrigger>("Slider").triggers.Add(entry_Voice);

        GetComponentFromName<Button>("@EscapeButton").onClick.AddListener(() =>
        {
            SceneLoader loader = SceneLoader.GetLoader<SceneLoader_Stage>();
            // In a tutorial, retiring is refused with an OK popup, and the screen stays open.
            if (loader != null && loader.GetBool("IsTutorial") == true)
            {
                SEManager.Play("se102");
                PopupManager.Create<PopupOK>("PopupOK", this.gameObject).Init("このバトルはリタイア\nすることは出来ません。", () =>
                {
                });
                return;
            }
            SEManager.Play("se101");
            PopupManager.Create<PopupYN>("PopupYN", this.gameObject).Init(Localization.Get("Stage_Retire_Confirmation"), () =>
            {
                //	リタイア処理.
                StageManager.IsFinish = true;
                Destroy(this.gameObject);
            },
            null);
        }
        );

        GetComponentFromName<Button>("@CloseButton").onClick.AddListener(() =>
        {
            SEManager.Play("se102");
            Destroy(this.gameObject);
        }
        );

    }

    /// <summary>
    /// 外部から閉じさせるように.
    /// </summary>
    public static void Close()
    {
        if (m_instance == null)
        {
            return;
        }

        // Destroy takes effect at the end of the frame, after which OnDestroy sets the scale back
        // to 1, so this 0 holds only until then.
        StageTimeScaleManager.SystemTimeScale = 0f;
        Destroy(m_instance.gameObject);
    }

    /// <summary>
    /// ポーズ状態かどうか.
    /// </summary>
    public static bool IsPaused
    {
        get
        {
            return (m_instance != null);
        }
    }

    private void Awake()
    {
        m_instance = this;
        // Pausing begins as soon as the screen object wakes, before Init is called.
        StageTimeScaleManager.SystemTimeScale = 0f;
    }

    private void OnDestroy()
    {
        // This restores normal time however the screen is destroyed: close button, retire, Close
        // or disable.
        StageTimeScaleManager.SystemTimeScale = 1f;
    }

    private void OnDisable()
    {
        // Disabling the screen destroys it rather than hiding it, so it can't stay inactive while
        // still counting as paused.
        Close();
    }
}
