/*
 * Shows one banner for a group of gasha entries that share a gasha_cn, and opens that gasha's page
 * when the banner is tapped. Init stores the group and picks which entry to display: the first
 * entry for normal gasha, or a step chosen from the player's step record in GashaStepInfo for
 * step-up gasha. It then loads that entry's banner image asynchronously and sets the period label.
 * A tap runs CreateGashaPage, which fades out and builds a page that receives the whole group.
 * RefreshUI redraws the banner and period for another entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using GashaStepData = HERO.GashaStepData;
using HERO.Net;
using static HERO.Net.HERONetwork;
using HERO.Net.Master;
using System;

/// <summary>
/// ガシャのバナーを管理するクラス
/// </summary>
public class BannerImageManager : UIBase
{
    /// <summary>
    /// Starts empty rather than null, so GashaCN returns 0 until Init is given a non-empty list.
    /// </summary>
    private List<MstGasha.Gasha> m_mstGashaList = new List<MstGasha.Gasha>();     //表示するガシャを格納するリスト

    /// <summary>
    /// ガシャの管理番号のゲッター
    /// </summary>
    public int GashaCN
    {
        // Reads the number from the first entry only; the groups built by CreateBannerImage share
        // one gasha_cn, so any entry would give the same value.
        get { return m_mstGashaList == null || m_mstGashaList.Count <= 0 ? 0 : m_mstGashaList[0].gasha_cn; }
    }

    /// <summary>
    /// バナーを初期化
    /// </summary>
    /// <param name="gashaList">表示するガシャのリスト</param>
    public void Init(List<MstGasha.Gasha> gashaList)
    {
        // A null or empty list returns before anything is stored, so the previous list stays and
        // no click action is added.
        if (gashaList == null || gashaList.Count <= 0)
            return;

        MstGasha.Gasha selectGasha = null;

        // The caller's list is stored by reference, and CreateGashaPage later hands this same list
        // to the page managers.
        m_mstGashaList = gashaList;

        //ステップアップガシャではない
        if (m_mstGashaList[0].category == 0)
            selectGasha = m_mstGashaList[0];
        else
        {
            //ガシャのデータを取得
            GashaStepData gashaStepData = GashaStepInfo.GetDataFromCN(m_mstGashaList[0].gasha_cn);

            //ガシャのデータが存在しない
            if (gashaStepData == null)
                return;

            //前回のステップの次のガシャを取得
            selectGasha = GetGashaDataFromStepNO(gashaStepData.StepNO + 1);

            //次のガシャがなかった場合（次のガシャが存在しない）
            if (selectGasha == null)
            {
                // Reached when the player's next step has no entry. For example, with StepNO 3 and
                // no step 4, AlwaysLastStep shows step 3 again and Loop goes back to step 1. Any
                // other step_type leaves selectGasha null, so no banner is loaded.
                switch (m_mstGashaList[0].step_type)
                {
                    //「常に最後のステップ」（１週目対策）
                    case (int)GashaStep.AlwaysLastStep:
                        selectGasha = GetGashaDataFromStepNO(gashaStepData.StepNO);
                        break;

                    case (int)GashaStep.Loop:
                        selectGasha = GetGashaDataFromStepNO(1);
                        break;
                }
            }

            //リセット時刻が有効かつ現在の時刻がリセット時刻を超えているかどうか（ループタイプガシャのみできる簡易リセット）
            if (GashaStepInfo.CheckResetTime(gashaStepData))
                selectGasha = GetGashaDataFromStepNO(1);
        }

        // selectGasha is null here if no matching step exists; like a missing step record, the
        // banner is then left unset with no click action.
        if (selectGasha == null)
            return;

        LoadGashaBanner(selectGasha.banner);
        SetLimitTime(selectGasha);

        // The coroutine is started by its string name, so renaming CreateGashaPage without
        // updating this string stops the tap from doing anything.
        GetComponent<ButtonEx>().AddOnClickAction(() =>
        {
            SEManager.Play("se101");
            StartCoroutine("CreateGashaPage");
        });
    }

    /// <summary>
    /// ガシャのデータを元にUIを更新
    /// </summary>
    /// <param name="gashaData">ガシャのデータ</param>
    public void RefreshUI(MstGasha.Gasha gashaData)
    {
        LoadGashaBanner(gashaData.banner);
        SetLimitTime(gashaData);
    }

    /// <summary>
    /// ガシャの開催期間をセットする
    /// </summary>
    /// <param name="gashaData">ガシャデータ</param>
    private void SetLimitTime(MstGasha.Gasha gashaData)
    {
        //通常ガシャ
        if (gashaData.tab == 0)
        {
            // The period image is shown only when both times are present. If end_time fails to
            // parse, the image still turns on, but the text keeps its earlier content.
            if (!string.IsNullOrEmpty(gashaData.start_time) && !string.IsNullOrEmpty(gashaData.end_time))
            {
                DateTime endTime;
                if (DateTime.TryParse(gashaData.end_time, out endTime))
                {
                    //指定時間の1秒前を表示
                    endTime = endTime.Subtract(new TimeSpan(0, 0, 1));
                    this.GetComponentFromName<Text>("@PeriodText", true).text = string.Format("開催期間 : {0:D4}/{1:D2}/{2:D2} {3:D2}:{4:D2} まで",
                            endTime.Year, endTime.Month, endTime.Day, endTime.Hour, endTime.Minute);
                }

                this.GetComponentFromName<RectTransform>("@GashaPeriodImage", true).gameObject.SetActive(true);
            }
        }
        else//特殊ガシャ
        {
            // Any tab other than 0 hides the period image, even when start and end times exist.
            this.GetComponentFromName<RectTransform>("@GashaPeriodImage", true).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 潜り込んでいる特殊ガシャCallingScene対策
    /// </summary>
    public void SpecialCall()
    {
        StartCoroutine("CreateGashaPage");
    }

    private IEnumerator CreateGashaPage()
    {
        // The screen fades out before the page is built; loading is switched on here and is not
        // switched off in this class.
        yield return FadeManager.FadeOut();
        NowLoadingManager.IsEnabled = true;

        //ガシャのページを作成
        var item = InstantiatePrefab(GashaScene.sInstance.GetComponentFromName<RectTransform>("@GashaPageHierarchy", true).gameObject, "@GashaPage");
        item.name = "@GashaPage";

        //ステップアップガシャではない
        if (m_mstGashaList[0].category == 0)
            item.GetComponent<GashaPageManager>().Init(m_mstGashaList);
        else
            item.GetComponent<StepUpGashaManager>().Init(m_mstGashaList, this);
    }

    /// <summary>
    /// ステップナンバーからガシャのデータを取得
    /// </summary>
    /// <param name="stepNo">ステップナンバー</param>
    /// <returns>ガシャデータ</returns>
    private MstGasha.Gasha GetGashaDataFromStepNO(int stepNo)
    {
        //ステップごとにガシャをしているので、現在ガシャされているステップまで取得できるガシャのデータは取得できない場合がある
        return m_mstGashaList.Find(i => i.step_no == stepNo && i.step_no != null);
    }

    private void LoadGashaBanner(string path)
    {
        // The RawImage is looked up by this GameObject's own name and stays hidden until a load
        // succeeds, so a failed load leaves the banner blank.
        GetComponentFromName<RawImage>(name, true).enabled = false;

        AssetBundleManager.GetAssetAsync(path + ".png", (asset, error) =>
        {
			// The load may finish after this banner has been destroyed; Unity's overloaded null
			// comparison detects that, and the callback then stops.
			if (this == null)
			{
				return;
			}

            if (error)
            {
                Debug.LogError(path);
                return;
            }

            Debug.Log(path);

            GetComponentFromName<RawImage>(name, true).enabled = true;
            // The "as" cast gives a null texture if the asset is not a Texture.
            GetComponentFromName<RawImage>(name, true).texture = asset as Texture;
        });
    }
}
