/*
 * Standalone scene that renders a card for each energy master entry matching the checked toggles
 * and saves each one as a PNG. Done builds the list with GetTargetList, prepares a fresh output
 * folder and starts IEPlaySaveImage. For every entry, that coroutine creates the card under
 * CommonCardIn and points the capture camera at a new render texture. IESavePicture then reads the
 * texture back to a file, and the card is destroyed. The steps share m_card, card_name, m_texture
 * and dir_path as fields, so card_name must be set before the texture is made and the file is
 * named.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HERO;
using HERO.Net.Master;

/// <summary>
/// 戦力アップのアイテムデータの一括取得、保存用スタンドアロンシーン
/// </summary>
public class CardImageSave : UIBase
{
    public GameObject commonCard_H;

    public GameObject commonCard_V;

    public Camera renderTextureCamera;

    /// <summary>
    /// Card for the entry being captured; it is destroyed after its PNG is written so the next card
    /// is alone under CommonCardIn.
    /// </summary>
    private GameObject m_card;

    private string card_name;

    private RenderTexture m_texture;

    private string dir_path;

    private List<MstEnergy.Energy> mstEnergies;

    void Start()
    {
        // Without the energy master there is nothing to list; the popup's callback reloads through
        // SceneLoader_Reboot.
        if (MasterDataManager.Master.m_energy == null)
        {
            PopupManager.Create<PopupOK>("PopupOK").Init("マスタデータが存在しません。\nホーム画面に遷移後に使用してください。", delegate {
                SceneLoader_Reboot.Load();
            });
        }

        this.GetComponentFromName<Button>("@Done").onClick.AddListener(() =>
        {
            mstEnergies = GetTargetList();
            if (mstEnergies.Count > 0)
            {
                // Folder beside the data folder, named by the current time to the second (14
                // digits) followed by ScreenShots/.
                dir_path = Application.dataPath + "/../" + DateTime.Now.ToString("yyyyMMddHHmmss") + "ScreenShots/";

                // 保存先ディレクトリが無ければ作成する
                if (!System.IO.Directory.Exists(dir_path))
                {
                    System.IO.Directory.CreateDirectory(dir_path);
                }
                // あれば一度全消し
                else
                {
                    // Because the name carries the time to the second, the folder exists only if
                    // Done ran again within that second; it is then deleted recursively and
                    // recreated empty.
                    System.IO.Directory.Delete(dir_path, true);
                    System.IO.Directory.CreateDirectory(dir_path);
                }

                GetComponentFromName<RectTransform>("anim").gameObject.SetActive(false);
                GetComponentFromName<Text>("Progress").gameObject.SetActive(true);
                StartCoroutine(IEPlaySaveImage());
            }
            else
            {
                PopupManager.Create<PopupOK>("PopupOK").Init("出力対象がありません。\n出力項目を確認してください。");
            }
        });

        this.GetComponentFromName<Button>("@Cancel").onClick.AddListener(() =>
        {
            SceneLoader_Home.Load();
        });
    }

    /// <summary>
    /// チェック状態の出力対象を取得
    /// </summary>
    private List<MstEnergy.Energy> GetTargetList()
    {
        // 0 means no orientation is checked, 1 horizontal, 2 vertical; because of the else-if,
        // Horizontal wins when both are on.
        int orientation = 0;
        if (this.GetComponentFromName<Toggle>("@Horizontal").isOn)
        {
            orientation += 1;
        }
        else if(this.GetComponentFromName<Toggle>("@Vertical").isOn)
        {
            orientation += 2;
        }

        // Each checked toggle adds its number; an entry must match a value in every group, so an
        // empty group filters out everything.
        List<int> rarity = new List<int>();
        if (this.GetComponentFromName<Toggle>("@Rarity2").isOn)
        {
            rarity.Add(2);
        }
        if (this.GetComponentFromName<Toggle>("@Rarity3").isOn)
        {
            rarity.Add(3);
        }
        if (this.GetComponentFromName<Toggle>("@Rarity4").isOn)
        {
            rarity.Add(4);
        }
        if (this.GetComponentFromName<Toggle>("@Rarity5").isOn)
        {
            rarity.Add(5);
        }
        if (this.GetComponentFromName<Toggle>("@Rarity6").isOn)
        {
            rarity.Add(6);
        }

        List<int> attr = new List<int>();
        if (this.GetComponentFromName<Toggle>("@Attr1").isOn)
        {
            attr.Add(1);
        }
        if (this.GetComponentFromName<Toggle>("@Attr2").isOn)
        {
            attr.Add(2);
        }
        if (this.GetComponentFromName<Toggle>("@Attr3").isOn)
        {
            attr.Add(3);
        }
        if (this.GetComponentFromName<Toggle>("@Attr4").isOn)
        {
            attr.Add(4);
        }
        if (this.GetComponentFromName<Toggle>("@Attr5").isOn)
        {
            attr.Add(5);
        }

        List<int> kind = new List<int>();
        if (this.GetComponentFromName<Toggle>("@Skill1").isOn)
        {
            kind.Add(1);
        }
        if (this.GetComponentFromName<Toggle>("@Skill2").isOn)
        {
            kind.Add(2);
        }
        if (this.GetComponentFromName<Toggle>("@Skill3").isOn)
        {
            kind.Add(3);
        }
        if (this.GetComponentFromName<Toggle>("@Skill4").isOn)
        {
            kind.Add(4);
        }

        List<MstEnergy.Energy> mstEnergyList = new List<MstEnergy.Energy>();
        foreach(MstEnergy.Energy mstEnergy in MasterDataManager.Master.m_energy.data.energy)
        {
            EnergyData energy = new EnergyData(mstEnergy.energy_cn, 1, 1);
            // With no orientation checked, the loop stops at the first entry and the list stays
            // empty, so Done shows the nothing-to-export popup.
            if(orientation == 0)
            {
                break;
            }
            else if (orientation == 1 && !energy.IsHorizontal)
            {
                continue;
            }
            else if (orientation == 2 && energy.IsHorizontal)
            {
                continue;
            }
            if (!rarity.Contains((int)energy.Rarity))
            {
                continue;
            }
            if (!attr.Contains((int)energy.Attr))
            {
                continue;
            }
            // Skill1 picks Kind 2, Skill2 Kind 3 ultimates, Skill3 Kind 3 non-ultimates, and
            // Skill4 any other Kind; the tests exclude each other, so each entry is added at most
            // once. E.g. rarity 4, attribute 2, Kind 3 with IsUltimate passes when Rarity4, Attr2
            // and Skill2 are checked.
            if (kind.Contains(1) && energy.SkillData.Kind == 2)
            {
                mstEnergyList.Add(mstEnergy);
            }
            if (kind.Contains(2) && energy.SkillData.Kind == 3 && energy.SkillData.IsUltimate)
            {
                mstEnergyList.Add(mstEnergy);
            }
            if (kind.Contains(3) && energy.SkillData.Kind == 3 && !energy.SkillData.IsUltimate)
            {
                mstEnergyList.Add(mstEnergy);
            }
            if (kind.Contains(4) && energy.SkillData.Kind != 2 && energy.SkillData.Kind != 3)
            {
                mstEnergyList.Add(mstEnergy);
            }
        }

        return mstEnergyList;
    }

    private IEnumerator IEPlaySaveImage()
    {
        foreach (MstEnergy.Energy mstEnergy in mstEnergies)
        {
            EnergyData energyData = new EnergyData(mstEnergy.energy_cn, 1, 1);
            // Rarity and attribute are zero-padded to two digits, e.g. rarity 3 and attribute 1
            // give the suffix _03_01.
            card_name = energyData.EnergyCN + "_" + energyData.Rarity.ToString("d2") + "_" + energyData.Attr.ToString("d2");
            // 1. 汎用カードの生成
            GenerateCommonCard(energyData);

            // カードの整列が終わるまで待つ
            yield return new WaitForEndOfFrame();

            // A new texture is made after the card is laid out; the half-second wait that follows
            // lets the camera draw into it before it is read.
            yield return StartCoroutine(IESetRenderTexture());

            yield return new WaitForSeconds(0.5f);

            // 画像書き出し
            yield return StartCoroutine(IESavePicture());

            if (m_card != null)
                Destroy(m_card);

            // バグ回避のためのスリープ
            yield return new WaitForSeconds(0.5f);
        }

        Debug.Log("ファイル出力先：" + dir_path);
        GetComponentFromName<Text>("Progress").text = "終了しました。\nコンソールの\nファイル出力先パスを\n確認してください。";
    }

    /// <summary>
    /// カードの生成
    /// </summary>
    /// <param name="energy">エナジーのデータ</param>
    private void GenerateCommonCard(EnergyData energy)
    {
        // Horizontal cards use their own prefab turned a quarter-turn clockwise; both kinds are
        // scaled by 1.1 and have @kira switched off before capture.
        if (energy.IsHorizontal)
        {
            m_card = Instantiate(commonCard_H, GetComponentFromName<RectTransform>("CommonCardIn"));
            m_card.GetComponent<RectTransform>().rotation = Quaternion.Euler(0f, 0f, -90f);
            m_card.GetComponent<RectTransform>().localScale = new Vector3(1.1f, 1.1f);
            m_card.GetComponent<CommonCard>().Init(energy, null);
            m_card.transform.Find("@kira").gameObject.SetActive(false);
        }
        else
        {
            m_card = Instantiate(commonCard_V, GetComponentFromName<RectTransform>("CommonCardIn"));
            m_card.GetComponent<RectTransform>().localScale = new Vector3(1.1f, 1.1f);
            m_card.GetComponent<CommonCard>().Init(energy, null);
            m_card.transform.Find("@kira").gameObject.SetActive(false);
        }
    }

    private IEnumerator IESetRenderTexture()
    {
        // 1. レンダリングターゲットとして使用するテクスチャの初期化
        // 幅、高さ、定義するバッファのビット数(精度)、フォーマットを指定
        // ビット数が大きいほど高精度なスケールになり深度値も深くなるが、種類が少ないので、
        // 多くの場合24を指定すればよいらしい、フォーマットはRenderTextureFormat.ARGB32にしてる。
        yield return new WaitForEndOfFrame();

        // 2. レンダリングターゲットにカメラが撮した映像を映し出す。
        if (m_texture != null)
        {
            // Detaching the camera and the active target first leaves neither pointing at the
            // texture being released and destroyed.
            renderTextureCamera.targetTexture = null;
            RenderTexture.active = null;
            m_texture.Release();
            Destroy(m_texture);
        }
        // 640 by 1136 with a 24-bit depth buffer; it takes the current card's name.
        m_texture = new RenderTexture(640, 1136, 24, RenderTextureFormat.ARGB32);
        m_texture.name = card_name;
        // 3. 撮影設定していたカメラが映した映像を指定したレンダリングターゲットに出力するよう指定する。
        renderTextureCamera.targetTexture = m_texture;
    }

    private IEnumerator IESavePicture()
    {
        // カメラの描画を待つ
        yield return new WaitForEndOfFrame();

        // RenderTextureの情報を2DTextureに丸写しする
        var tex = new Texture2D(m_texture.width, m_texture.height, TextureFormat.RGB24, false);

        // 2. キャストしてテクスチャの中身を読めるようにする
        RenderTexture.active = m_texture;

        // Texture2D型で作られたインスタンスに書き込みを行う。
        tex.ReadPixels(new Rect(0, 0, m_texture.width, m_texture.height), 0, 0);

        // 変更反映
        tex.Apply();

        // 3. 配列にしてファイル書き出しを行う
        byte[] bytes = tex.EncodeToPNG();
        // ReadPixels copied from RenderTexture.active, set to m_texture, into an RGB24 texture, so
        // alpha is dropped; the temporary texture is freed once encoded.
        Destroy(tex);

        var path = dir_path + card_name + ".png";
        System.IO.File.WriteAllBytes(path, bytes);
        // WriteAllBytes returns after writing, so this normally ends at once; otherwise it waits a
        // frame at a time.
        while (!System.IO.File.Exists(path))
        {
            yield return null;
        }
    }
}
