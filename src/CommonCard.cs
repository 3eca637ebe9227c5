/*
 * Displays one card tile: its picture, frame, background, rarity stars, special attack badge and,
 * for high rarities, a live effect texture shared through CardEffectManager. Init with energy data
 * drops the previous card's effect reference, loads the textures asynchronously and switches child
 * objects by rarity and skill kind. Each asynchronous load raises a pending counter that its
 * callback lowers, so IsDownloading reports outstanding loads. Pointer down and up drive a timer
 * in Update that raises onLongPress once per hold, and that opens the energy detail popup.
 */
using HERO;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class CommonCard : UIBase, IPointerDownHandler, IPointerUpHandler, IEventSystemHandler
{
	public GameObject m_rarityRoot;

	public UnityEvent onLongPress = new UnityEvent();

	public float longPressIntervalSeconds = 0.5f;

	public bool enabledLongPress = true;

	/// <summary>
	/// Cleared after a long press fires and set again on pointer up, so one hold fires only once.
	/// </summary>
	private bool isEnabledLongPress = true;

	private float pressingSeconds;

	private bool isPressing;

	public object m_data;

	public Action<CommonCard> m_didTapIcon;

	private int m_downloadCount;

	private UnityAction m_longPressAction;

	private bool m_tapListenerAdded;

	public EnergyData EnergyData
	{
		get
		{
			return m_data as EnergyData;
		}
	}

	/// <summary>
	/// A counter rather than a flag: setting true increments and setting false decrements. With two
	/// loads pending it stays true until both callbacks have run.
	/// </summary>
	public bool IsDownloading
	{
		get
		{
			return m_downloadCount > 0;
		}
		set
		{
			if (value)
			{
				m_downloadCount++;
			}
			else
			{
				m_downloadCount--;
			}
		}
	}

	public void Init(int contentType, int itemCN, Action<CommonCard> didTapIcon = null)
	{
		// Content type 50 is shown as an energy card of rarity 1 and level 1.
		if (contentType == 50)
		{
			Init(new EnergyData(itemCN, 1, 1), didTapIcon);
			return;
		}
		Init(didTapIcon);
		LoadTexture($"Card/{itemCN}.png");
	}

	public void Init(EnergyData data, Action<CommonCard> didTapIcon = null)
	{
		// Releases the effect reference the earlier data took through GetTexture, so reused tiles
		// keep the counts balanced.
		if (m_data != null)
		{
			CardEffectManager.DestroyEffect(m_data as EnergyData);
		}
		m_data = data;
		data.IsNew = false;
		Init(didTapIcon);
		LoadTexture(data.CardAssetPath, (int)data.Rarity);
		LoadFrameTexture(data);
		UpdateRarity((int)data.Rarity, (int)data.RarityMax);
		// The long press listener from earlier data is replaced, so one press opens one popup.
		if (m_longPressAction != null)
		{
			onLongPress.RemoveListener(m_longPressAction);
		}
		m_longPressAction = delegate
		{
			DidLongTap(data);
		};
		onLongPress.AddListener(m_longPressAction);
		this.GetComponentFromName<RawImage>("@3DCardBG").gameObject.SetActive(false);
		// Rarities 2 to 4 get an attribute background; for example, attribute 3 loads
		// Card/Card_BG_03.png.
		if ((int)data.Rarity > 1 && (int)data.Rarity < 5)
		{
			LoadBGTexture(string.Format("Card/Card_BG_{0}.png", data.Attr.ToString("d2")));
		}
		this.GetComponentFromName<RawImage>("@CardEffectImage").gameObject.SetActive(false);
		this.GetComponentFromName<Camera>("@CardEffectCamera").gameObject.SetActive(false);
		// Rarity 5 and up take the shared effect texture. The image is only shown once the frame
		// has loaded in LoadFrameTexture.
		if ((int)data.Rarity >= 5)
		{
			this.GetComponentFromName<RawImage>("@CardEffectImage").texture = CardEffectManager.GetTexture(data);
		}
		GameObject gameObject = this.GetComponentFromName<RectTransform>("@SpAttack").gameObject;
		switch (data.SkillData.Kind)
		{
		case 2:
			gameObject.SetActive(true);
			AppUtil.FindObjectFromName<Image>(gameObject, "01").gameObject.SetActive(true);
			AppUtil.FindObjectFromName<Image>(gameObject, "02").gameObject.SetActive(false);
			AppUtil.FindObjectFromName<Image>(gameObject, "03").gameObject.SetActive(false);
			break;
		// Kind 3 shows badge 02 when the skill is ultimate and 03 otherwise. Kind 2 shows 01, and
		// any other kind hides the badge.
		case 3:
			gameObject.SetActive(true);
			AppUtil.FindObjectFromName<Image>(gameObject, "01").gameObject.SetActive(false);
			if (data.SkillData.IsUltimate)
			{
				AppUtil.FindObjectFromName<Image>(gameObject, "02").gameObject.SetActive(true);
				AppUtil.FindObjectFromName<Image>(gameObject, "03").gameObject.SetActive(false);
			}
			else
			{
				AppUtil.FindObjectFromName<Image>(gameObject, "02").gameObject.SetActive(false);
				AppUtil.FindObjectFromName<Image>(gameObject, "03").gameObject.SetActive(true);
			}
			break;
		default:
			gameObject.SetActive(false);
			break;
		}
		this.GetComponentFromName<Animation>("@kira").gameObject.SetActive(false);
		if ((int)data.Rarity == 6)
		{
			this.GetComponentFromName<Animation>("@kira").gameObject.SetActive(true);
		}
	}

	public void Init(Action<CommonCard> didTapIcon)
	{
		// A null callback leaves the earlier callback and the button state as they were.
		if (didTapIcon == null)
		{
			return;
		}
		m_didTapIcon = didTapIcon;
		// The click listener is added once and calls whichever callback is current, so later Init
		// calls only swap m_didTapIcon.
		if (!m_tapListenerAdded)
		{
			m_tapListenerAdded = true;
			this.GetComponentFromName<Button>(base.name).onClick.AddListener(delegate
			{
				UnityEngine.Debug.Log("***CardTap");
				if (m_didTapIcon != null)
				{
					m_didTapIcon(this);
				}
			});
		}
		this.GetComponentFromName<Button>(base.name).interactable = true;
	}

	public void UpdateRarity(int rarity, int rarityMax)
	{
		m_rarityRoot.gameObject.SetActive(true);
		// There are six star slots. Slot i is shown when rarityMax >= i and lit when rarity >= i;
		// for example, rarity 3 of max 5 shows slots 1 to 5 with 1 to 3 lit.
		for (int i = 1; i <= 6; i++)
		{
			this.GetComponentFromName<RectTransform>("@Rarity" + i.ToString("d2")).gameObject.SetActive(rarityMax >= i);
			AppUtil.FindObjectFromName<RectTransform>(this.GetComponentFromName<RectTransform>("@Rarity" + i.ToString("d2")).gameObject, "on").gameObject.SetActive(rarity >= i);
		}
	}

	public void LoadTexture(string path, int rarity = 0)
	{
		IsDownloading = true;
		this.GetComponentFromName<RawImage>("@Texture").gameObject.SetActive(false);
		AssetBundleManager.GetAssetAsync(path, delegate(UnityEngine.Object asset, bool error)
		{
			// The tile may be destroyed before the asset arrives, and then the callback does
			// nothing.
			if (!(this == null))
			{
				IsDownloading = false;
				if (!error)
				{
					this.GetComponentFromName<RawImage>("@Texture").gameObject.SetActive(true);
					this.GetComponentFromName<RawImage>("@Texture").texture = (asset as Texture);
				}
			}
		});
	}

	public void LoadFrameTexture(EnergyData data)
	{
		IsDownloading = true;
		this.GetComponentFromName<RawImage>("@Frame").gameObject.SetActive(false);
		AssetBundleManager.GetAssetAsync(data.FrameAssetPath, delegate(UnityEngine.Object asset, bool error)
		{
			if (!(this == null))
			{
				IsDownloading = false;
				if (!error)
				{
					this.GetComponentFromName<RawImage>("@Frame").gameObject.SetActive(true);
					this.GetComponentFromName<RawImage>("@Frame").texture = (asset as Texture);
					if ((int)data.Rarity >= 5)
					{
						this.GetComponentFromName<RawImage>("@CardEffectImage").gameObject.SetActive(true);
					}
				}
			}
		});
	}

	public void LoadBGTexture(string path)
	{
		IsDownloading = true;
		this.GetComponentFromName<RawImage>("@3DCardBG").gameObject.SetActive(false);
		AssetBundleManager.GetAssetAsync(path, delegate(UnityEngine.Object asset, bool error)
		{
			if (!(this == null))
			{
				IsDownloading = false;
				if (!error)
				{
					this.GetComponentFromName<RawImage>("@3DCardBG").gameObject.SetActive(true);
					this.GetComponentFromName<RawImage>("@3DCardBG").texture = (asset as Texture);
				}
			}
		});
	}

	private void Update()
	{
		if (!enabledLongPress)
		{
			return;
		}
		if (isPressing && isEnabledLongPress)
		{
			pressingSeconds += Time.deltaTime;
			// With the default 0.5 seconds, holding for 0.5 seconds of summed frame time fires
			// onLongPress once.
			if (pressingSeconds >= longPressIntervalSeconds)
			{
				onLongPress.Invoke();
				isEnabledLongPress = false;
			}
		}
	}

	protected override void OnDestroy()
	{
		// Releases this tile's share of the effect texture.
		if (m_data != null)
		{
			CardEffectManager.DestroyEffect(m_data as EnergyData);
		}
	}

	private void DidLongTap(EnergyData data)
	{
		SEManager.Play("se101");
		PopupManager.Create<PopupEnergyDetail>("PopupEnergyDetail").Init(data);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		isPressing = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// Resets the timer and rearms the long press for the next hold.
		pressingSeconds = 0f;
		isEnabledLongPress = true;
		isPressing = false;
	}
}
