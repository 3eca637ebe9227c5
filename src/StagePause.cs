/*
 * Controls the pause button: a click, or the application going into the background, opens
 * StageConfigScreen, which is what pauses the stage. CanPause combines a settable flag with the
 * button's state, the UI and tap-block managers and whether a config screen is already open. Only
 * the first instance registers as the static singleton.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ポーズ画面のコントローラ.
/// </summary>
public class StagePause : UIBase
{
	private static StagePause m_instance;

	/// <summary>
	/// ポーズ出来るかどうか.
	/// </summary>
	private bool m_canPause;

    private void Awake()
    {
        if (m_instance != null)
        {
            // A duplicate removes only its own component, leaving the first instance in charge.
            Destroy(this);
            return;
        }
        m_instance = this;
        m_canPause = true;
    }

    // Use this for initialization
    private void Start()
	{
		// The button is found by this GameObject's own name.
		GetComponentFromName<Button>(name).onClick.AddListener(Pause);
	}
		
	/// <summary>
	/// ポーズ開始.
	/// </summary>
	private void Pause()
	{
		//	ポーズ出来ない状態だったらスキップ.
		if(CanPause == false)
		{
			return;
		}

		SEManager.Play("se101");
		// The screen is parented under StageUIManager.RootNode, and Init must follow for its
		// controls to work.
		StageConfigScreen config = InstantiatePrefab(StageUIManager.RootNode, "StageConfigScreen").GetComponent<StageConfigScreen>();
        config.Init();
	}

	/// <summary>
	/// ポーズできるかどうか.
	/// </summary>
	public static bool CanPause
	{
		get
		{
			if(m_instance != null)
			{
				Button buttion = m_instance.GetComponent<Button>();
				// All conditions must hold; the IsPaused check keeps a second config screen from
				// opening while one exists.
				if( m_instance.m_canPause == true &&
					StageUIManager.IsEnabled == true &&
					buttion != null &&
					buttion.gameObject.GetActive() == true &&
					buttion.interactable == true &&
					TapBlockManager.IsEnabled == false &&
					StageConfigScreen.IsPaused == false)
				{
					return true;
				}
			}
			return false;
		}
		// The setter changes only the flag, so setting true does not guarantee the getter returns
		// true.
		set
		{
			if (m_instance != null)
			{
				m_instance.m_canPause = value;
			}
		}
	}

    private void OnApplicationPause(bool pause)
    {
        if (pause == true)
        {
			// Backgrounding the app opens the config screen under the same CanPause rules as a
			// click.
			Pause();
		}
    }
}
