/*
 * Builds one character's entry on the result screen: its own icon, then a relation row for each
 * other occupied team slot. Each row's rank icon and gauge animate from the pre-battle relation
 * value to the post-battle one. Init reads both values from the result scene loader and starts one
 * IERelationPlay coroutine per row. The coroutine turns points into a rate whose integer part is
 * the rank and whose fraction is the gauge fill, and calls SetRelationInfo and SetRankUpInfo as
 * the rate rises.
 */
using HERO.Net;
using HERO.Net.Master;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ResultCharacterListItem : UIBase
{
    public void Init(SyncData_Character characterSync)
    {
        SceneLoader loader = SceneLoader.GetLoader<SceneLoader_Result>();
        // Without the result scene loader there are no relation values to read, so nothing is
        // built, not even the character's own icon.
        if (loader == null)
        {
            return;
        }

        // 自分のアイコン
        var iconParent = GetComponentFromName<Transform>("CommonChara_in");
        CommonCharacterIcon iconCommon = InstantiatePrefab(iconParent.gameObject, "CommonChara").GetComponent<CommonCharacterIcon>();
        iconCommon.Init(characterSync);
        iconCommon.Rarity = (int)characterSync.Rarity;
        iconCommon.IsName = true;

        // 連れているキャラクターと経験値表示物の整理をする
        int setIndex = 1;
        // Team positions 1 to 3 are scanned and empty slots and the character itself are skipped,
        // so @Set1 and @Set2 fill in team order with the remaining members.
        for (int i = 1; i <= 3; i++)
        {
            SyncData_Character targetSync = PhotonView_Character.GetCharacterDataFromTeamPosition(i);
            if (targetSync == null)
            {
                continue;
            }
            if (targetSync == characterSync)
            {
                continue;
            }

            // １体目と重複はしていない
            string targetName = string.Format("@Set{0}", setIndex);
            // The index is taken before the row lookup, so a missing @Set object still uses up its
            // number and later members do not shift into it.
            ++setIndex;
            Transform relationRoot = GetComponentFromName<Transform>(targetName);
            if (relationRoot == null)
            {
                continue;
            }

            // 関係性マップの設定前後の値の準備
            int bfRate = loader.GetInt(string.Format("BfRelation_{0}_{1}", characterSync.CharacterCN, targetSync.CharacterCN));
            int afRate = loader.GetInt(string.Format("AfRelation_{0}_{1}", characterSync.CharacterCN, targetSync.CharacterCN));

            StartCoroutine(IERelationPlay(relationRoot.gameObject, targetSync, bfRate, afRate));
        }
    }

    /// <summary>
    /// 関係性のポイントが上がっていくときの処理
    /// </summary>
    /// <param name="root_item">表示物の階層</param>
    /// <param name="characterSync">対象キャラのSyncデータ</param>
    /// <param name="bf_relation_pt">キャラパーティ戦闘前の関係性ポイント</param>
    /// <param name="af_relation_pt">キャラパーティ戦闘後の関係性ポイント</param>
    /// <returns></returns>
    private IEnumerator IERelationPlay(GameObject root_item, SyncData_Character characterSync, int bf_relation_pt, int af_relation_pt)
    {
        root_item.SetActive(true);
        // Points become a rate whose integer part is the rank and whose fraction is the gauge
        // fill, so 2.4 means rank 2 with the gauge 40% full.
        float start_pt = MasterDataManager.Master.m_relation.GetRelationRateFromPT(bf_relation_pt);
        float end_pt = MasterDataManager.Master.m_relation.GetRelationRateFromPT(af_relation_pt);
        float now_pt = start_pt;
        int now_rank = (int)start_pt;

        RawImage iconImage = AppUtil.FindObjectFromName<RawImage>(root_item, "@icon");
        if (null == iconImage)
        {
            yield break;
        }
        iconImage.gameObject.SetActive(false);

        // The partner icon stays hidden until its texture arrives, and the callback does nothing
        // if this component was destroyed in the meantime or the load failed.
        AssetBundleManager.GetAssetAsync(characterSync.IconAssetPath, (obj, error) =>
        {
            if (this == null)
                return;

            if (error)
                return;

            iconImage.gameObject.SetActive(true);
            iconImage.texture = obj as Texture;
        });

        // 関係性ランクの設定
        RawImage relationRankImage = AppUtil.FindObjectFromName<RawImage>(root_item, "@Relation");
        if (null == relationRankImage)
        {
            yield break;
        }
        relationRankImage.texture = GetRelationRankIcon(now_rank);

        // 経験値ゲージの設定
        Image expGauge = AppUtil.FindObjectFromName<Image>(root_item, "@ExpGauge");
        if (null == expGauge)
        {
            yield break;
        }

        Transform expUpSet = AppUtil.FindObjectFromName<Transform>(root_item, "@ExpUp_set");
        if (null == expUpSet)
        {
            yield break;
        }

        // The rate climbs one rank per second of frame time. Going from 2.4 to 3.1 takes 0.7 s,
        // crosses rank 3 at 3.0 and leaves the gauge at 0.1. If the end rate is not above the
        // start, the loop exits at once and neither the gain label nor the gauge is set.
        while (true)
        {
            if (now_pt >= end_pt)
            {
                break;
            }

            // 獲得ポイントの表示
            SetRelationInfo(expUpSet.gameObject, af_relation_pt - bf_relation_pt);

            // Clamping to end_pt keeps the last frame from overshooting the post-battle rate.
            now_pt += Time.deltaTime;
            if (now_pt > end_pt)
            {
                now_pt = end_pt;
            }

            if ((int)now_pt > now_rank)
            {
                now_rank = (int)now_pt;

                // ランクアップ情報表示
                SetRankUpInfo(root_item, relationRankImage, now_rank);
            }

            float rate = now_pt - now_rank;
            if (rate > 1f) rate = 1f;

            expGauge.fillAmount = rate;

            yield return null;
        }
    }

    /// <summary>
    /// 関係性ランクに対応したアイコンを検索して返す
    /// </summary>
    /// <param name="rank"></param>
    /// <returns></returns>
    private Texture GetRelationRankIcon(int rank)
    {
        // d2 pads the rank to two digits, so rank 3 looks up Relation_03.
        string findName = "Relation_" + rank.ToString("d2");
        return IconManager.GetTexture(findName);
    }

    private void SetRelationInfo(GameObject expUpSet, int gotPoint)
    {
        expUpSet.SetActive(true);

        Text expUpNum = AppUtil.FindObjectFromName<Text>(expUpSet, "@ExpUp_Num");
        if (expUpNum)
        {
            expUpNum.text = string.Format("+{0}", gotPoint);
        }
    }

    /// <summary>
    /// ランクアップ表示をする
    /// </summary>
    /// <param name="icon"></param>
    /// <param name="nowRank"></param>
    private void SetRankUpInfo(GameObject root_item, RawImage icon, int nowRank)
    {
        Animation effectAnimation = root_item.GetComponent<Animation>();
        if (effectAnimation != null)
        {
            effectAnimation.Play();
        }
        icon.texture = GetRelationRankIcon(nowRank);
    }
}
