/*
 * Drives the auto-mode button by reading and writing the AutoMode value in
 * LocalSaveDataManager.ConfigData. Each click toggles between AUTO and FULLAUTO, and any other
 * stored value becomes AUTO. After each change the "AUTO" and "FULLAUTO" mark images are
 * refreshed. The static properties let other code query the current mode, and they return false
 * while ConfigData is null.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Auto切り替えボタンコントローラ.
/// </summary>
public class StageAuto : UIBase
{
    /// <summary>
    /// Manualかどうか.
    /// </summary>
    public static bool IsManual
    {
        get
        {
            // IsManual returns false whether or not config data is loaded.
            if (LocalSaveDataManager.ConfigData == null)
            {
                return false;
            }
            return false;
        }
    }

    /// <summary>
    /// Autoかどうか.
    /// </summary>
    public static bool IsAuto
    {
        get
        {
            if (LocalSaveDataManager.ConfigData == null)
            {
                return false;
            }
            // This is true only for exactly AUTO; FULLAUTO does not count as auto here.
            return (LocalSaveDataManager.ConfigData.AutoMode == (int)HERO.CONFIG.AUTOMODE.AUTO);
        }
    }

    /// <summary>
    /// 全自動化中かどうか.
    /// </summary>
    public static bool IsFullAuto
    {
        get
        {
            if (LocalSaveDataManager.ConfigData == null)
            {
                return false;
            }
            return (LocalSaveDataManager.ConfigData.AutoMode == (int)HERO.CONFIG.AUTOMODE.FULLAUTO);
        }
    }

    private void Start()
    {
        // Runs once before the listener is attached so the marks match the saved mode as soon as
        // the stage starts.
        ChangeAutoMode();
        // The button is looked up by this GameObject's own name.
        GetComponentFromName<Button>(name).onClick.AddListener(
            () =>
            {
                //	現在はトグル
                if (LocalSaveDataManager.ConfigData.AutoMode == (int)HERO.CONFIG.AUTOMODE.AUTO)
                {
                    LocalSaveDataManager.ConfigData.AutoMode = (int)HERO.CONFIG.AUTOMODE.FULLAUTO;
                }
                else if (LocalSaveDataManager.ConfigData.AutoMode == (int)HERO.CONFIG.AUTOMODE.FULLAUTO)
                {
                    LocalSaveDataManager.ConfigData.AutoMode = (int)HERO.CONFIG.AUTOMODE.AUTO;
                }
                else
                {
                    // Any value other than AUTO or FULLAUTO is normalised to AUTO on the first
                    // click.
                    LocalSaveDataManager.ConfigData.AutoMode = (int)HERO.CONFIG.AUTOMODE.AUTO;
                }

                // The marks are refreshed after the write so they show the new mode.
                ChangeAutoMode();
                SEManager.Play("se101");
            }
        );
    }

    private void ChangeAutoMode()
    {
        //	各マークの表示を変更
        GetComponentFromName<Image>("MANUAL").gameObject.SetActive(false);
        // At most one of the two marks is visible, since AutoMode cannot equal both values.
        GetComponentFromName<Image>("AUTO").gameObject.SetActive(LocalSaveDataManager.ConfigData.AutoMode == (int)HERO.CONFIG.AUTOMODE.AUTO);
        GetComponentFromName<Image>("FULLAUTO").gameObject.SetActive(LocalSaveDataManager.ConfigData.AutoMode == (int)HERO.CONFIG.AUTOMODE.FULLAUTO);
    }
}
