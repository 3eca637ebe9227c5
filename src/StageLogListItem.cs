/*
 * A timed log entry showing who used which active skill. Init fills in the skill name, the side
 * line, the name, level and icon, and for ally counter skills a card illustration that fades out
 * after FadeOutTimeDelay. Update counts the given lifetime down and then destroys the object and
 * invokes the optional callback. The icon and card texture load asynchronously through
 * AssetBundleManager. If the item was destroyed first, the callbacks return early; on a load error
 * the element simply stays hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StageLogListItem : UIBase
{

	[SerializeField]
	private float FadeOutTimeDelay;

	/// <summary>
	/// Indexed directly by skillSync.Attr, so the array order must match the attribute values; the
	/// attr field inside each entry is not read.
	/// </summary>
	[SerializeField]
	private AttrColor[] attr_color;

	[SerializeField]
	private sideColor side_Color;

	[System.Serializable]
	private class sideColor
	{
		public Color Ally;
		public Color Enemy;
	}

	[System.Serializable]
	private class AttrColor
	{
		[SerializeField]
		private HERO.EnergyAttr attr;
		public Color color;
	}

    private float m_lifeTime;
    private System.Action m_onDestroyAction;

    private void Start()
    {

    }

    private void Update()
    {
        // m_lifeTime is set by Init; without it, it starts at 0 and the item is destroyed on its
        // first Update.
        m_lifeTime -= Time.deltaTime;
        if (m_lifeTime < 0)
        {
            // Destroy takes effect after this frame, so the callback below still runs in the same
            // Update.
            Destroy(gameObject);
            if (null != m_onDestroyAction)
            {
                m_onDestroyAction();
            }
        }
    }

    public void Init(GameObject parent, HERO.StageLogType type, SyncData_Character characterSync, SyncData_ActiveSkill skillSync, float lifeTime, System.Action onDestroyAction = null, string voice = null)
    {
        // Returning here leaves m_lifeTime and the callback unset.
        if (null == skillSync)
        {
            return;
        }

        //テキスト
        GetComponentFromName<Text>("@Talktext").text = skillSync.SkillData.Name;

        // The illustration starts hidden and is only shown once a counter-skill card texture
        // finishes loading.
        ActiveIllust(false);
        //ライン
        GetComponentFromName<Image>("line_Ally").gameObject.SetActive(!characterSync.IsEnemy);
        GetComponentFromName<Image>("line_enemy").gameObject.SetActive(characterSync.IsEnemy);

        //名前、レベル
        string name = string.Empty;
        Color nameColor;
        string level = string.Empty;
        if (!characterSync.IsEnemy)
        {
            name = characterSync.PlayerName;
            nameColor = side_Color.Ally;

            // Only allies get a level; enemies keep the empty string, so the level text is
            // cleared.
            level = "Lv." + skillSync.LV;

            //イラスト背景色
            if (0 <= skillSync.Attr && skillSync.Attr < attr_color.Length)
            {
                GetComponentFromName<RawImage>("RawImage_3DillustBG").color = attr_color[skillSync.Attr].color;
            }

            //イラスト
            if (skillSync.SkillData.Kind == (int)HERO.SkillKind.KIND_COUNTER_SKILL && skillSync.EnergyData != null && !string.IsNullOrEmpty(skillSync.EnergyData.CardAssetPath))
            {
                var path = skillSync.EnergyData.CardAssetPath;
                LoadCardTexture(path);

								// 画面に残る時間を調整する
								FadeOutIllust(FadeOutTimeDelay);
            }
        }
        else
        {
            name = characterSync.Name;
            nameColor = side_Color.Enemy;
        }

        GetComponentFromName<Text>("@Nametext").text = name;
        GetComponentFromName<Text>("@Nametext").color = nameColor;
        GetComponentFromName<Text>("@Leveltext").text = level;
        //アイコン
        LoadIcon(characterSync.IconAssetPath);

        m_lifeTime = lifeTime;
        m_onDestroyAction = onDestroyAction;
    }

    public void ActiveIllust(bool setActive)
    {
        GetComponentFromName<CanvasGroup>("Illust").gameObject.SetActive(setActive);
        GetComponentFromName<Image>("shadow").gameObject.SetActive(setActive);
        GetComponentFromName<RawImage>("RawImage").gameObject.SetActive(setActive);
        GetComponentFromName<RawImage>("RawImage_3DillustBG").gameObject.SetActive(setActive);
    }
    
    public void FadeOutIllust(float delay)
    {
        var anim = GetComponent<Animation>();
        // The delay runs on a DOTween timer, not on this item's Update countdown.
        DOVirtual.DelayedCall(delay, () => anim.Play("StageLog_L_Illust_out"));     
    }

    public void LoadIcon(string path)
    {
        // The icon is hidden until loading succeeds, so a failed load leaves no stale texture
        // visible.
        GetComponentFromName<RawImage>("@icon").gameObject.SetActive(false);
        AssetBundleManager.GetAssetAsync(path, (asset, error) =>
        {
            // Unity's overloaded equality makes this true once the object is destroyed, so a late
            // callback does not touch destroyed UI.
            if (null == this)
            {
                return;
            }
            if (error)
            {
                //読み込みエラー
                return;
            }
            GetComponentFromName<RawImage>("@icon").texture = asset as Texture;
            GetComponentFromName<RawImage>("@icon").gameObject.SetActive(true);
        });
    }

    public void LoadCardTexture(string path)
    {
        // All illustration parts are hidden while loading and shown together when the texture
        // arrives.
        ActiveIllust(false);
        AssetBundleManager.GetAssetAsync(path, (asset, error) =>
        {
            if (null == this)
            {
                return;
            }
            if (error)
            {
                //読み込みエラー
                return;
            }
            GetComponentFromName<RawImage>("RawImage").texture = asset as Texture;
            ActiveIllust(true);
        });
    }
}
