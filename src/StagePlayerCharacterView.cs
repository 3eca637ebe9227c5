/*
 * Shows one party slot's portrait. Init loads the character icon asynchronously and marks whether
 * this is the controlled character. Update toggles the death and rising overlays from the synced
 * data and applies a short shake. Awake records the resting local position that the shake offsets
 * from and returns to.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class StagePlayerCharacterView : UIBase
{
	/// <summary>
	/// Seconds of shake left, counted in unscaled time; Shake sets it to 1.
	/// </summary>
	private float m_shakeTime;
	private Vector3 m_basePosition;
	
	private SyncData_Character m_characterSync;
	
	private Dictionary<string, GameObject> m_passiveIconCache;
	
	private int m_passiveIconPageNow;
	
	private int m_passiveIconPageMax;
	
	private float m_passiveIconPageTime;
	
	
	public void Shake()
	{
		m_shakeTime = 1f;
	}
	
	public SyncData_Character CharacterSync{
		get {
			return m_characterSync;
		}
	}
	
	public void Init(SyncData_Character syncCharacter, bool isPlayerCharacter)
	{
		m_characterSync = syncCharacter;
		
		// An empty slot hides the portrait mask and rising effect and keeps a null character, so
		// Update does nothing.
		if(m_characterSync == null)
		{
			GetComponentFromName<RectTransform>("CharaIcon_Mask", true).gameObject.SetActive(false);
			GetComponentFromName<RectTransform>("@RisingEffect", true).gameObject.SetActive(false);

			return;
		}
		
		// The icon stays hidden until the asset arrives.
		GetComponentFromName<RawImage>("@CharaIcon", true).gameObject.SetActive(false);
		
		AssetBundleManager.GetAssetAsync(m_characterSync.IconAssetPath, (asset, error) => {
			// Unity null check: the view may have been destroyed before the load completes.
			if(this == null)
				return;
			
			if(error)
				return;
			
			GetComponentFromName<RawImage>("@CharaIcon", true).gameObject.SetActive(true);
			GetComponentFromName<RawImage>("@CharaIcon", true).texture = asset as Texture;
		}, true);

		// Only hides the death marker here; Update sets it every frame afterwards.
		if(m_characterSync.IsEnabled == true){
			GetComponentFromName<RectTransform>("@Death", true).gameObject.SetActive(false);
		}
		GetComponentFromName<Transform>("on", true).gameObject.SetActive(isPlayerCharacter);
	}
	
	private void InitAttributeIcon(GameObject iconRoot, int attr)
	{
		if(iconRoot == null)
			return;
		
		StagePlayerAttributeIcon stagePlayerAttributeIcon = iconRoot.AddComponent<StagePlayerAttributeIcon>();
		stagePlayerAttributeIcon.Init(m_characterSync, attr);
	}
	
	void Update()
	{
		if(m_characterSync == null)
			return;
	
		// A disabled character shows the death marker; an enabled one shows the rising effect only
		// during plus ultra.
		if(m_characterSync.IsEnabled == false){
			GetComponentFromName<RectTransform>("@Death", true).gameObject.SetActive(true);
			GetComponentFromName<RectTransform>("@RisingEffect", true).gameObject.SetActive(false);
		} else {
			GetComponentFromName<RectTransform>("@Death", true).gameObject.SetActive(false);
			GetComponentFromName<RectTransform>("@RisingEffect", true).gameObject.SetActive(m_characterSync.IsDuringPlusUltra);
		}
		
		bool isShake = false;
		if(m_shakeTime > 0f)
		{
			// Uses unscaled time, so the shake lasts one real second whatever the time scale.
			m_shakeTime -= Time.unscaledDeltaTime;
			isShake = true;
		}
		
		if(isShake){
			// Offsets each axis by a random whole number from -4 to 3 each frame. When the time
			// runs out, the position snaps back to the base.
			transform.localPosition = m_basePosition + new Vector3((float)UnityEngine.Random.Range(-4,4), (float)UnityEngine.Random.Range(-4,4), 0f);
		} else {
			transform.localPosition = m_basePosition;
		}
	}
	
	void Awake()
	{
		m_basePosition = transform.localPosition + Vector3.zero;
	}
}
