/*
 * Implements one allied status item in the multiplayer HUD. It can be set up with character data
 * at once, or with player data whose character is resolved later. Update finds the character
 * through the player's SyncID when needed and then calls Init with it. After that, each frame it
 * refreshes the death mark, rising effect, HP and SMASH gauges and the tactics display from the
 * shared SyncData_Character. The icon texture loads asynchronously and shows only on a successful
 * load.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using HERO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ボスやロビー戦などで、味方ステータスを表示する.
/// </summary>
public class StageMultiPlayerStatus : UIBase
{
    /// <summary>
    /// プレイヤー情報.
    /// </summary>
    private SyncData_Player m_playerData;

    /// <summary>
    /// キャラクター情報.
    /// </summary>
    private SyncData_Character m_characterData;

    /// <summary>
    /// プレイヤー情報を登録する.
    /// </summary>
    /// <param name="playerData"></param>
    public void Init(SyncData_Player playerData)
    {
        // Only the player data is stored; character lookup is deferred to Update because the
        // character may not be synced yet.
        m_playerData = playerData;
    }

    /// <summary>
    /// キャラクター情報を登録する.
    /// </summary>
    /// <param name="characterData"></param>
    public void Init(SyncData_Character characterData)
    {
        // Once set, this field causes Update to stop looking for the character.
        m_characterData = characterData;
        //	アイコンの設定.
        this.LoadTextureAsset(GetComponentFromName<RawImage>("@CharaIcon"), characterData.IconAssetPath);

        //	アイコンをセットする.
        GetComponentFromName<RawImage>("@IconGenus").texture = AttributeManager.GetTexture((int)characterData.Attr);

        //	ユーザー名を表示させる.
        GetComponentFromName<Text>("@UserName").text = this.m_characterData.PlayerName;

        // Tactics is converted through int to reach the StageCharacter.Tactics enum.
        this.SetTactics((StageCharacter.Tactics)(int)characterData.Tactics);
    }

    private void Update()
    {
        //	情報がなかったらキャラクター情報を取得する.
        if (m_characterData == null)
        {
            //	プレイヤー情報まだ取得できていなかったら、更新待たないといけないので return する
            if (m_playerData == null)
            {
                // The log line is written on every frame spent waiting.
                Debug.Log("StageMultiPlayerStatus.Update -> return (m_characterData == null && m_playerData == null)");
                return;
            }

            SyncData_Character cd = PhotonView_Character.GetCharacterDataFromSyncID(m_playerData.SyncID);
            if (cd == null)
            {
                Debug.Log("StageMultiPlayerStatus.Update -> return (m_characterData == null && characterData == null)");
                return;
            }
            // Init runs only once through this path, because m_characterData is then non-null.
            this.Init(cd);
        }

        //	HPがなくなったら味方ステータスは消す.
        if (m_characterData.IsEnabled == false)
        {
            // A disabled character shows the death mark and never the rising effect.
            GetComponentFromName<Transform>("@Death").gameObject.SetActive(true);
            GetComponentFromName<Transform>("@RisingEffect").gameObject.SetActive(false);
        }
        else
        {
            GetComponentFromName<Transform>("@Death").gameObject.SetActive(false);
            GetComponentFromName<Transform>("@RisingEffect").gameObject.SetActive(m_characterData.IsDuringPlusUltra);
        }

        //	HPの値やゲージ等の値を更新する.
        ObscuredInt hp = m_characterData.HP;
        ObscuredInt hp_fill = m_characterData.HPMax;
        // Both values are converted to int and then float so the division is fractional; for
        // example, 350 / 500 gives 0.7, where integer division would give 0.
        float now = (int)hp / (float)(int)hp_fill;
        GetComponentFromName<Image>("@HpGauge").fillAmount = now;
        // PlusUltra is used directly as the gauge's fill fraction.
        GetComponentFromName<Image>("@SMASHGauge").fillAmount = (float)m_characterData.PlusUltra;
        GetComponentFromName<Image>("@SMASHGauge_Max").gameObject.SetActive(m_characterData.IsPlusUltraMax);
        // This is set every frame, but StageMultiPlayerStrategy only reacts when the value
        // changes.
        this.SetTactics((StageCharacter.Tactics)(int)m_characterData.Tactics);
    }

    /// <summary>
    /// リソースを読み込む.
    /// </summary>
    /// <param name="targetObj"></param>
    /// <param name="path"></param>
    public void LoadTextureAsset(RawImage targetObj, string path)
    {
        //	画像が設定されていなかったら何もしない
        if (targetObj == null)
        {
            return;
        }

        //	リソースを読み込む
        Debug.Log(string.Format("CommonCharacterIcon.LoadCharacterIcon : start load assetBundle. [{0}]", path));
        // The image stays hidden until a successful load, and stays hidden on failure.
        targetObj.gameObject.SetActive(false);
        AssetBundleManager.GetAssetAsync(path, (UnityEngine.Object asset, bool error) =>
        {
            // When the load fails, asset may be null, so it is logged as "null" in that case.
            Debug.Log(string.Format("CommonCharacterIcon.LoadCharacterIcon : {0} load assetBundle. [{1}][{2}], [{3}]", (!error ? "Success" : "Failed"), path, (asset != null ? asset.ToString() : "null"), this.ToString()));

            //	表示されず帰ってきた時のケア.
            if (this == null)
            {
                // Unity's overloaded null check catches an item that was destroyed while the asset
                // loaded.
                return;
            }

            //	リソースの読み込みに失敗
            if (error == true)
            {
                return;
            }

            //	表示
            targetObj.gameObject.SetActive(true);
            targetObj.texture = asset as Texture;
        }, false);
    }

    /// <summary>
    /// 戦術を設定する.
    /// </summary>
    /// <param name="tactics"></param>
    public void SetTactics(StageCharacter.Tactics tactics)
    {
        // Without a "@Strategy" child, tactics are not shown, and this returns without error.
        StageMultiPlayerStrategy strategy = this.GetComponentFromName<StageMultiPlayerStrategy>("@Strategy");
        if (strategy == null)
        {
            return;
        }
        strategy.Strategy = tactics;
    }
}
