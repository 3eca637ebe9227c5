/*
 * Drives a full-screen overlay image named "@Fade" and an animated image fade, both as coroutines
 * on one shared instance. Alpha fades move the overlay's alpha toward 0 or 1 in unscaled time.
 * Image fades instantiate an animation prefab and play it forward or backward. The m_bFade flag
 * puts them in sequence: each coroutine waits until it is clear, sets it, and clears it last.
 * Fading in hides tips, and fading out can show them again when it ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FadeManager : UIBase
{
	private const string ImageFadeName = "Common_BattleIn";

	public static FadeManager SharedInstance;

	public GameObject m_canvasRoot;
	private bool m_bFade = false;
	/// <summary>
	/// Tint used by alpha fades; it is reset to black after a fade to 0.
	/// </summary>
	private Color m_color = Color.black;

	[SerializeField]
	private TipsManager m_tipsManager;

	public static bool IsFade
	{
		get 
		{
			if(SharedInstance == null)
			{
				return false;
			}
			return SharedInstance.m_bFade;
		}
		// The setter only shows or hides the overlay object; it does not change m_bFade, which the
		// getter reports.
		set 
		{
			if(SharedInstance == null)
			{
				return;
			}
			SharedInstance.GetComponentFromName<Image>("@Fade").gameObject.SetActive(value);
		}
	}

	public static bool IsFadeOut
	{
		get
		{
			if(SharedInstance == null)
			{
				return false;
			}
			// Any nonzero alpha counts, including a fade that is only partly done.
			return SharedInstance.GetComponentFromName<Image>("@Fade").color.a != 0.0f;
		}
	}

	public static Color Color
	{
		set 
		{
			if(SharedInstance == null)
			{
				return;
			}
			SharedInstance.m_color = value;
		}
	}

	public static void UpdateColor(Color color)
	{
		if(SharedInstance == null)
		{
			return;
		}
		SharedInstance.GetComponentFromName<Image>("@Fade").color = color;
		// After the new color is applied, the overlay stays active only if its alpha is nonzero.
		SharedInstance.GetComponentFromName<Image>("@Fade").gameObject.SetActive(IsFadeOut);
	}

	public static Coroutine FadeIn(float time = 0.3f, System.Action didEnd = null)
	{
		if(SharedInstance == null)
		{
			return null;
		}
		SharedInstance.m_tipsManager.SetActive(false);
		return SharedInstance.StartCoroutine(SharedInstance.Fade(0.0f, time, didEnd));
	}

	public static Coroutine FadeOut(float time = 0.3f, System.Action didEnd = null, bool tips = true)
	{
		if(SharedInstance == null)
		{
			return null;
		}
		// This wrapper runs inside Fade before m_bFade is cleared, and shows tips before calling
		// the caller's didEnd.
		return SharedInstance.StartCoroutine(SharedInstance.Fade(1.0f, time, delegate ()
		{
			if (tips)
			{
				SharedInstance.m_tipsManager.SetActive(true);
			}
			
			if (didEnd != null)
			{
				didEnd();
			}
		}));
	}

	public static Coroutine ImageFadeIn(System.Action didEnd = null)
	{
		if(SharedInstance == null)
		{
			return null;
		}

		SharedInstance.m_tipsManager.SetActive(false);
		return SharedInstance.StartCoroutine(SharedInstance.IEImageFadeIn(didEnd));
	}

	public static Coroutine ImageFadeOut(System.Action didEnd = null, bool tips = true)
	{
		if(SharedInstance == null)
		{
			return null;
		}

		return SharedInstance.StartCoroutine(SharedInstance.IEImageFadeOut(delegate ()
		{
			if (tips)
			{
				SharedInstance.m_tipsManager.SetActive(true);
			}

			if (didEnd != null)
			{
				didEnd();
			}
		}));
	}

	private IEnumerator IEImageFadeIn(System.Action didEnd)
	{
		while (m_bFade)
		{
			yield return null;
		}

		m_bFade = true;

		Animation fadeAnime = InstantiatePrefab(m_canvasRoot, ImageFadeName).GetComponent<Animation>();

		GetComponentFromName<Image>("@Fade").gameObject.SetActive(false);
		GetComponentFromName<Image>("@Fade").color = new Color(0f, 0f, 0f, 0f);

		fadeAnime.Play(ImageFadeName);
		// Negative speed from the clip's end plays the animation backward; the overlay is cleared
		// first so it does not cover the result.
		fadeAnime[ImageFadeName].speed = -1;
		fadeAnime[ImageFadeName].time = fadeAnime[ImageFadeName].length;

		while (fadeAnime.isPlaying)
		{
			yield return null;
		}

		GameObject.Destroy(fadeAnime.gameObject);

		if (didEnd != null)
		{
			didEnd();
		}

		m_bFade = false;
	}

	private IEnumerator IEImageFadeOut(System.Action didEnd)
	{
		while (m_bFade)
		{
			yield return null;
		}

		m_bFade = true;

		Animation fadeAnime = InstantiatePrefab(m_canvasRoot, ImageFadeName).GetComponent<Animation>();

		fadeAnime.Play(ImageFadeName);
		fadeAnime[ImageFadeName].speed = 1;
		fadeAnime[ImageFadeName].time = 0;

		while (fadeAnime.isPlaying)
		{
			yield return null;
		}

		// After the forward animation, an opaque black overlay keeps the screen covered once the
		// animation object is destroyed.
		GetComponentFromName<Image>("@Fade").gameObject.SetActive(true);
		GetComponentFromName<Image>("@Fade").color = new Color(0f, 0f, 0f, 1f);

		GameObject.Destroy(fadeAnime.gameObject);

		if (didEnd != null)
		{
			didEnd();
		}

		m_bFade = false;
	}

	private void Awake()
	{
		// The first instance is kept; later ones leave SharedInstance as it is.
		if(SharedInstance != null)
		{
			return;
		}

		SharedInstance = this;
	}

	private IEnumerator Fade(float fade, float time, System.Action didEnd)
	{
		Debug.Log(string.Format("FadeManager : Start fade. fade:{0}, time{1}", fade, time));
		while (m_bFade)
		{
			yield return null;
		}

		m_bFade = true;

		GetComponentFromName<Image>("@Fade").gameObject.SetActive(true);

		// Elapsed time starts at one frame's delta, so the first frame already shows progress.
		float deltaTime = Time.unscaledDeltaTime;
		// Starting from the current alpha lets a fade continue from a partial state: from 0.5 to 1
		// over 0.3 s, at 0.15 s alpha is (1-0.5)*0.15/0.3+0.5 = 0.75.
		float from = GetComponentFromName<Image>("@Fade").color.a;
		float to = fade;

		while (deltaTime < time)
		{
			if (from == to)
			{
				break;
			}

			float alpha = (to - from) * deltaTime / time + from;

			GetComponentFromName<Image>("@Fade").color = new Color(m_color.r, m_color.g, m_color.b, alpha);

			yield return null;
			deltaTime += Time.unscaledDeltaTime;
		}

		// The exact target is set here because the loop stops before elapsed reaches time, or
		// skips entirely when time is at most one frame.
		GetComponentFromName<Image>("@Fade").color = new Color(m_color.r, m_color.g, m_color.b, fade);

		if (fade == 0)
		{
			GetComponentFromName<Image>("@Fade").gameObject.SetActive(false);
			m_color = Color.black;
		}

		if (didEnd != null)
		{
			didEnd();
		}

		Debug.Log("FadeManager : Finished fade.");

		m_bFade = false;
	}
}
