/*
 * Builds the options screen in Start: three sliders for BGM, SE and voice volume, a three-way
 * screen-level choice, four on/off push-notice pairs, the close button and the assemble options
 * popup. Each control takes its starting state from LocalSaveDataManager.ConfigData, and its
 * listener writes back to the same field, so the config changes as soon as a control moves. Each
 * section adds a UIBase to its group object, so repeated child names such as Slider, OnButton and
 * OffButton are looked up through that group's own UIBase.
 */
using DG.Tweening;
using HERO.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OptionScene : UIBase
{
    /// <summary>
    /// The values stored in ScreenLevel for the Low, Normal and High buttons.
    /// </summary>
    const int Low = 1;
    const int Middle = 2;
    const int High = 3;

    /// <summary>開始処理</summary>
    IEnumerator Start()
    {
        // bgm
        UIBase slider = GetComponentFromName<ToggleGroup>("@BGM").gameObject.AddComponent<UIBase>();
        // The saved value is applied before the listener is added, so restoring it does not
        // trigger the write-back.
        slider.GetComponentFromName<Slider>("Slider").value = LocalSaveDataManager.ConfigData.Bgm;
        slider.GetComponentFromName<Slider>("Slider").onValueChanged.AddListener((float value) =>
        {
            LocalSaveDataManager.ConfigData.Bgm = value;
        });

        // A PointerDown entry plays se101 when the slider is pressed, because the value listener
        // makes no sound. It requires an EventTrigger on the Slider object.
        EventTrigger.Entry EntryB = new EventTrigger.Entry();
        EntryB.eventID = EventTriggerType.PointerDown;
        EntryB.callback.AddListener((data) => { SEManager.Play("se101"); });
        slider.GetComponentFromName<EventTrigger>("Slider").triggers.Add(EntryB);

        // se1
        slider = GetComponentFromName<ToggleGroup>("@SE").gameObject.AddComponent<UIBase>();
        slider.GetComponentFromName<Slider>("Slider").value = LocalSaveDataManager.ConfigData.Se;
        slider.GetComponentFromName<Slider>("Slider").onValueChanged.AddListener((float value) =>
        {
            LocalSaveDataManager.ConfigData.Se = value;
        });
        EventTrigger.Entry EntryS = new EventTrigger.Entry();
        EntryS.eventID = EventTriggerType.PointerDown;
        EntryS.callback.AddListener((data) => { SEManager.Play("se101"); });
        slider.GetComponentFromName<EventTrigger>("Slider").triggers.Add(EntryS);

        // voice1
        slider = GetComponentFromName<ToggleGroup>("@Voice").gameObject.AddComponent<UIBase>();
        slider.GetComponentFromName<Slider>("Slider").value = LocalSaveDataManager.ConfigData.Voice;
        slider.GetComponentFromName<Slider>("Slider").onValueChanged.AddListener((float value) =>
        {
            LocalSaveDataManager.ConfigData.Voice = value;
        });

        EventTrigger.Entry EntryV = new EventTrigger.Entry();
        EntryV.eventID = EventTriggerType.PointerDown;
        EntryV.callback.AddListener((data) => { SEManager.Play("se101"); });
        slider.GetComponentFromName<EventTrigger>("Slider").triggers.Add(EntryV);

        // screen
        UIBase toggle = GetComponentFromName<ToggleGroup>("@ScreenSetting").gameObject.AddComponent<UIBase>();
        // Each button is on only when ScreenLevel matches its constant; a stored value outside 1
        // to 3 leaves all three off.
        bool IsOn = false;
        if (LocalSaveDataManager.ConfigData.ScreenLevel == Low)
        {
            IsOn = true;
        }
        toggle.GetComponentFromName<Toggle>("LowButton").isOn = IsOn;
        toggle.GetComponentFromName<Toggle>("LowButton").onValueChanged.AddListener((bool value) =>
        {
            // Only the toggle being switched on writes the config and plays the sound; the false
            // event from the toggle turning off is ignored.
            if (value)
            {
                SEManager.Play("se101");
                LocalSaveDataManager.ConfigData.ScreenLevel = Low;
            }
        });
        // IsOn is recomputed for each button, so the Low result does not carry over.
        if (LocalSaveDataManager.ConfigData.ScreenLevel == Middle)
        {
            IsOn = true;
        }
        else { IsOn = false; }
        toggle.GetComponentFromName<Toggle>("NormalButton").isOn = IsOn;
        toggle.GetComponentFromName<Toggle>("NormalButton").onValueChanged.AddListener((bool value) =>
        {
            if (value)
            {
                SEManager.Play("se101");
                LocalSaveDataManager.ConfigData.ScreenLevel = Middle;
            }
        });

        if (LocalSaveDataManager.ConfigData.ScreenLevel == High)
        {
            IsOn = true;
        }
        else { IsOn = false; }
        toggle.GetComponentFromName<Toggle>("HighButton").isOn = IsOn;
        toggle.GetComponentFromName<Toggle>("HighButton").onValueChanged.AddListener((bool value) =>
        {
            if (value)
            {
                SEManager.Play("se101");
                LocalSaveDataManager.ConfigData.ScreenLevel = High;
            }
        });

        // プッシュ通知_スタミナ
        toggle = GetComponentFromName<ToggleGroup>("@PushNotice_stamina").gameObject.AddComponent<UIBase>();
        // As with the sliders, isOn is set before the listener is added, so loading the saved
        // state makes no sound and writes nothing.
        toggle.GetComponentFromName<Toggle>("OnButton").isOn = LocalSaveDataManager.ConfigData.IsPushStamina;
        toggle.GetComponentFromName<Toggle>("OnButton").onValueChanged.AddListener((bool value) =>
        {
            if (value)
            {
                SEManager.Play("se101");
                LocalSaveDataManager.ConfigData.IsPushStamina = true;
            }
        });
        // The Off button starts in the opposite state to the On button, so exactly one of the pair
        // starts on.
        toggle.GetComponentFromName<Toggle>("OffButton").isOn = !LocalSaveDataManager.ConfigData.IsPushStamina;
        toggle.GetComponentFromName<Toggle>("OffButton").onValueChanged.AddListener((bool value) =>
        {
            if (value)
            {
                SEManager.Play("se101");
                LocalSaveDataManager.ConfigData.IsPushStamina = false;
            }
        });
        // プッシュ通知_アラストール建造報告
        toggle = GetComponentFromName<ToggleGroup>("@PushNotice_Assemble").gameObject.AddComponent<UIBase>();
        // Same on/off pattern as the stamina pair, bound to IsPushAssemble.
        toggle.GetComponentFromName<Toggle>("OnButton").isOn = LocalSaveDataManager.ConfigData.IsPushAssemble;
        toggle.GetComponentFromName<Toggle>("OnButton").onValueChanged.AddListener((bool value) =>
        {
            if (value)
            {
                SEManager.Play("se101");
                LocalSaveDataManager.ConfigData.IsPushAssemble = true;
            }
        });
        toggle.GetComponentFromName<Toggle>("OffButton").isOn = !LocalSaveDataManager.ConfigData.IsPushAssemble;
        toggle.GetComponentFromName<Toggle>("OffButton").onValueChanged.AddListener((bool value) =>
        {
            if (value)
            {
                SEManager.Play("se101");
                LocalSaveDataManager.ConfigData.IsPushAssemble = false;
            }
        });
        // プッシュ通知_特殊作戦戦調査報告
        toggle = GetComponentFromName<ToggleGroup>("@PushNotice_XCrisis").gameObject.AddComponent<UIBase>();
        // Same on/off pattern, bound to IsPushXCrisis.
        toggle.GetComponentFromName<Toggle>("OnButton").isOn = LocalSaveDataManager.ConfigData.IsPushXCrisis;
        toggle.GetComponentFromName<Toggle>("OnButton").onValueChanged.AddListener((bool value) =>
        {
            if (value)
            {
                SEManager.Play("se101");
                LocalSaveDataManager.ConfigData.IsPushXCrisis = true;
            }
        });
        toggle.GetComponentFromName<Toggle>("OffButton").isOn = !LocalSaveDataManager.ConfigData.IsPushXCrisis;
        toggle.GetComponentFromName<Toggle>("OffButton").onValueChanged.AddListener((bool value) =>
        {
            if (value)
            {
                SEManager.Play("se101");
                LocalSaveDataManager.ConfigData.IsPushXCrisis = false;
            }
        });
        // プッシュ通知_エージェント任務報告
        toggle = GetComponentFromName<ToggleGroup>("@PushNotice_Agent").gameObject.AddComponent<UIBase>();
        // Same on/off pattern, bound to IsPushAgent.
        toggle.GetComponentFromName<Toggle>("OnButton").isOn = LocalSaveDataManager.ConfigData.IsPushAgent;
        toggle.GetComponentFromName<Toggle>("OnButton").onValueChanged.AddListener((bool value) =>
        {
            if (value)
            {
                SEManager.Play("se101");
                LocalSaveDataManager.ConfigData.IsPushAgent = true;
            }
        });
        toggle.GetComponentFromName<Toggle>("OffButton").isOn = !LocalSaveDataManager.ConfigData.IsPushAgent;
        toggle.GetComponentFromName<Toggle>("OffButton").onValueChanged.AddListener((bool value) =>
        {
            if (value)
            {
                SEManager.Play("se101");
                LocalSaveDataManager.ConfigData.IsPushAgent = false;
            }
        });

        // オプションシーンを閉じる
        GetComponentFromName<Button>("@CloseSceneButton").onClick.AddListener(() =>
        {
            // Closing calls FieldManager.Init, plays the cancel sound and unloads the option
            // scene.
            FieldManager.Init();
            SEManager.Play("se102");
            SceneLoader.Unload<SceneLoader_Option>();
        });

        // Turning the screen object off and on makes Unity call OnDisable and then OnEnable on it
        // and its active children after all the controls are set.
        GetComponentFromName<RectTransform>("@OptionScreen").gameObject.SetActive(false);
        GetComponentFromName<RectTransform>("@OptionScreen").gameObject.SetActive(true);

        // 再配置ポップアップ代入
        var assembleOption = GetComponentFromName<AssembleOptionPopup>("AssembleOptionPopup");
        // The popup is initialized once with false; the button below only activates its object.
        assembleOption.Init(false);
        GetComponentFromName<Button>("@AssembleButton").onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            GetComponentFromName<RectTransform>("AssembleOptionPopup").gameObject.SetActive(true);
        });
        // All setup runs synchronously in the first frame; the coroutine then finishes on the next
        // frame.
        yield return null;
    }
}
