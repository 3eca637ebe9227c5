/*
 * Shows one loading overlay while any caller holds it open, using counts on one static instance.
 * IsEnabled counts open requests. IsContecting and IsProgress keep their own counts and also step
 * IsEnabled, so each true needs a later false. The first open registers the Loading tag with
 * NeverSleepManager and the last close removes it. Each LateUpdate, UpdateDisp creates the
 * NowLoading prefab when needed, toggles the progress bar, and switches between the normal and
 * connecting animations after a short hold.
 */
using UnityEngine;
using UnityEngine.UI;

public class NowLoadingManager : UIBase
{
    public static NowLoadingManager m_instance;

    /// <summary>
    /// Parent for the NowLoading prefab; it is public so it can be set on the component.
    /// </summary>
    public GameObject m_canvasRoot;
    /// <summary>
    /// Number of open loading requests; the overlay shows while this is above zero.
    /// </summary>
    private int m_enabledCount;
    private int m_conectingCount;
    private UIBase m_loadingObject;
    /// <summary>
    /// Seconds the connecting animation stays up after a connection ends.
    /// </summary>
    private const float CORRECTION_TIME = 0.2f;
    private float m_correction_loading = 0.0f;
    private float m_correction_connect = 0.0f;

    private float m_progress = 0;
    private int m_progressCount = 0;

    public static bool IsEnabled
    {
        get
        {
            // Without an instance, reads return false and writes are ignored.
            if(m_instance == null)
            {
                return false;
            }
            return (m_instance.m_enabledCount > 0);
        }
        set
        {
            if (m_instance == null)
            {
                return;
            }

            if (value)
            {
                // Example: two callers set true, giving count 2. One sets false, giving 1, and the
                // overlay stays. The second false reaches 0 and releases the sleep tag.
                if (m_instance.m_enabledCount == 0)
                {
					NeverSleepManager.SharedInstance.SetNeverSleep(NeverSleepManager.Tag.Loading, true);
                }
                m_instance.m_enabledCount++;
            }
            else
            {
                m_instance.m_enabledCount--;
                if (m_instance.m_enabledCount == 0)
                {
					NeverSleepManager.SharedInstance.SetNeverSleep(NeverSleepManager.Tag.Loading, false);
                }
            }
            Debug.Log(string.Format("NowLoadingManager.IsEnabled[{0}], count[{1}]", value, m_instance.m_enabledCount));
        }
    }

    public static bool IsContecting
    {
        get
        {
            return (m_instance.m_conectingCount > 0);
        }
        set
        {
            if (value)
            {
                m_instance.m_conectingCount++;
            }
            else
            {
                m_instance.m_conectingCount--;
            }
            // Every connecting step moves IsEnabled in the same direction, so the overlay is shown
            // while connecting.
            IsEnabled = value;
        }
    }

    public static bool IsProgress
    {
        get
        {
            return (m_instance.m_progressCount > 0);
        }
        set
        {
            if (value)
            {
                m_instance.m_progressCount++;
                IsEnabled = true;  
            }
            else {
                m_instance.m_progressCount--;
                IsEnabled = false;
            }
        }
    }

    public static void SetProgress(float progress)
    {
        if(m_instance == null)
        {
            return;
        }

        // Only stored here; UpdateDisp puts it on the bar and shows it as a whole percentage, so
        // 0.456 displays as 46 percent.
        m_instance.m_progress = progress;
    }

    void LateUpdate()
    {
        this.UpdateDisp();
    }

    void UpdateDisp()
    {
        if (!IsEnabled)
        {
            // ローディング表示が無効であれば
            if (m_loadingObject != null)
            {
                // ローディングが有効になっていれば表示を削除
                GameObject.Destroy(m_loadingObject.gameObject);
            }
            return;
        }
        if (m_loadingObject == null)
        {
            // ローディングが表示されていなければ生成
            GameObject l_object = this.InstantiatePrefab(m_canvasRoot, "NowLoading");
            // A plain UIBase is added so the prefab's children can be looked up by name.
            m_loadingObject = l_object.AddComponent<UIBase>();
        }

        if (m_loadingObject == null)
        {
            return;
        }

        if(IsProgress)
        {
            m_loadingObject.GetComponentFromName<Slider>("@Progress Bar").gameObject.SetActive(true);
            m_loadingObject.GetComponentFromName<Slider>("@Progress Bar").value = m_progress;
            m_loadingObject.GetComponentFromName<Text>("@ProgressRate").text = m_progress.ToString("P0");
        }
        else {
            m_loadingObject.GetComponentFromName<Slider>("@Progress Bar").gameObject.SetActive(false);
        }

        if (IsContecting)
        {
            // 通信中は
            m_correction_connect = CORRECTION_TIME;
            m_correction_connect = CORRECTION_TIME;
            m_loadingObject.GetComponentFromName<RectTransform>("anim").gameObject.SetActive(false);
            m_loadingObject.GetComponentFromName<RectTransform>("anim_Connecting").gameObject.SetActive(true);
            return;
        }
        if (m_correction_connect < 0)
        {
            m_loadingObject.GetComponentFromName<RectTransform>("anim").gameObject.SetActive(true);
            m_loadingObject.GetComponentFromName<RectTransform>("anim_Connecting").gameObject.SetActive(false);
        }
        else
        {
            // Counts down in frame time; at 60 frames per second, 0.2 seconds is about 12 frames
            // before the normal animation returns.
            m_correction_connect -= Time.deltaTime;
        }

        if (m_correction_connect >= 0 )
        {
            // 表示待機中は、ロード中アニメが継続している
            return;
        }

        if (IsEnabled)
        {
            // 非同期ロード中
            // 接続中用フリックモーションが確実に１周するために待機
            m_correction_loading = CORRECTION_TIME;
            m_loadingObject.GetComponentFromName<RectTransform>("anim").gameObject.SetActive(true);
            m_loadingObject.GetComponentFromName<RectTransform>("anim_Connecting").gameObject.SetActive(false);
        }
        else if (m_correction_loading < 0)
        {
            m_loadingObject.GetComponentFromName<RectTransform>("anim").gameObject.SetActive(false);
            m_loadingObject.GetComponentFromName<RectTransform>("anim_Connecting").gameObject.SetActive(true);
        }
        else
        {
            m_correction_loading -= Time.deltaTime;
        }
    }

    void Awake()
    {
        // The first instance stays the static target; a later one is not registered and is not
        // destroyed.
        if (m_instance != null)
        {
            return;
        }
        m_instance = this;
    }
}
