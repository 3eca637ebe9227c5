/*
 * Coroutines for views that show event bonus icons. Each first instantiates one hidden icon per
 * requested bonus type under a parent transform, waiting frame by frame until its asset is
 * available, then cycles through the created icons in enum order, showing one at a time and
 * yielding until its animation ends. The full version clears the parent's old children first and
 * initialises each icon with its rate; the mini version does neither. Both loops keep cycling
 * while the coroutine runs and stop only when no icon was created or a stored icon has been
 * destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace HERO
{
	/// <summary>
	/// イベントの特攻アイコンを表示する、など最近多くなった機能のUI基底クラス
	/// 帰省テンプレが作れてなかったので仕方ない
	/// </summary>
	public class EventBonusViewBase : UIBase
	{
	  public EventBonusViewBase()
	  {
	  }

	  /// <summary>
	  /// イベントの特攻数値が複数ある場合に、表示種別が循環する演出を行う
	  /// </summary>
	  protected IEnumerator UpdateEventBonus_IE(Dictionary<EventBonusType, int> bonusRateDic, Transform parentTransform)
	  {
	    // 一度子を全て削除しておく
	    foreach (Transform child in parentTransform)
	    {
	      // 指定されているTransform以下のGameObjectを全て削除
	      Destroy(child.gameObject);
	    }

	    // 先に全てのパーツを生成し、表示不可状態にしておく
	    Dictionary<EventBonusType, GameObject> bonusAnimeDic = new Dictionary<EventBonusType, GameObject>();
	    // Walks every enum value below Max in order, so creation order matches the later display
	    // order.
	    for (int i = 0; i < (int)EventBonusType.Max; i++)
	    {
	      GameObject assetObj = null;
	      EventBonusType bonusType = (EventBonusType)i;

	      if(bonusRateDic.ContainsKey(bonusType))
	      {
	        // 指定のPB・HBを取得
	        while(true)
	        {
	          // Polls once per frame until the getter returns an asset, so the coroutine stays
	          // here for as long as the asset is unavailable.
	          assetObj = EventBonusGetter.GetEventBonusAsset(bonusType);
	          if(assetObj != null)
	          {
	            break;
	          }
	          yield return null;
	        }

	        if(assetObj != null)
	        {
	          // 生成する
	          GameObject createdObj = Instantiate(assetObj, parentTransform);
	          createdObj.SetActive(false);

	          // 生成したものがPBかどうかしたいだけなら、これでテキストに値が入って終わり
	          EventSpecialIcon script = createdObj.GetComponent<EventSpecialIcon>();
	          // Passes the rate stored for this type to the icon so its text shows that value.
	          script.Init((EventBonusType)i, bonusRateDic[bonusType]);

	          // 配列に登録する
	          bonusAnimeDic.Add(bonusType, createdObj);
	        }
	      }
	    }

	    // 通常から1個ずつ、特攻種別を切り替えて再生していく
	    int currentBonusType = 0;
	    // Example with types 1 and 3 present and Max 4: indexes 0 and 2 are skipped without
	    // yielding, 1 and 3 play in turn, and after 3 the index wraps to 0, so the icons alternate
	    // 1, 3, 1, 3.
	    while(true)
	    {
	      // そもそもパーツが生成できていないならば、処理せず終了
	      if(bonusAnimeDic.Count <= 0)
	      {
	        break;
	      }

	      // 切り替え対象があるならば
	      if(bonusAnimeDic.ContainsKey((EventBonusType)currentBonusType))
	      {
	        // 全て「動かくない」状態にする
	        foreach(var bonusPair in bonusAnimeDic)
	        {
	          GameObject bonusObj = bonusPair.Value;

	          if(bonusObj == null)
	          {
	            continue; // いないものは無視するだけ
	          }

	          bonusObj.SetActive(false);
	        }

	        GameObject targetObj = bonusAnimeDic[(EventBonusType)currentBonusType];

	        if(targetObj == null)
	        {
	          break;
	        }

	        // 現在の特攻に設定されているものを「動かく」状態にする
	        targetObj.SetActive(true);

	        // 然る後にアニメを特攻専用に書き換え
	        var anim = bonusAnimeDic[(EventBonusType)currentBonusType].GetComponent<Animation>();
	        anim.Play("Common_EventSpecial");

	        // アニメが終わるまで、次の処理は待ちに入る
	        while(anim != null && anim.IsPlaying("Common_EventSpecial"))
	        {
	          yield return null;
	        }
	      }

	      // 次に処理する特攻アイテムを1つ先に進める
	      currentBonusType++;

	      // 現在地が最後を指しているならば、最初に戻る
	      if (currentBonusType >= (int)EventBonusType.Max)
	      {
	        currentBonusType = 0;
	      }
	    }

	    yield break;
	  }

    /// <summary>
    /// イベントの特攻数値が複数ある場合に、表示種別が循環する演出を行う
    /// </summary>
    protected IEnumerator UpdateEventBonusMini_IE(HashSet<EventBonusType> bonusFlag, Transform parentTransform)
    {
      // 先に全てのパーツを生成し、表示不可状態にしておく
      Dictionary<EventBonusType, GameObject> bonusAnimeDic = new Dictionary<EventBonusType, GameObject>();
      // Same build phase as UpdateEventBonus_IE, but the parent's existing children are kept and
      // icons are not initialised with a rate.
      for (int i = 0; i < (int)EventBonusType.Max; i++)
      {
        GameObject assetObj = null;
        EventBonusType bonusType = (EventBonusType)i;

        if(bonusFlag.Contains(bonusType))
        {
          // 指定のPB・HBを取得
          while(true)
          {
            // Uses the mini asset getter and, like the full version, retries every frame until an
            // asset arrives.
            assetObj = EventBonusGetter.GetEventBonusMiniAsset(bonusType);
            if(assetObj != null)
            {
              break;
            }
            yield return null;
          }

          if(assetObj != null)
          {
            // 生成する
            GameObject createdObj = Instantiate(assetObj, parentTransform);
            createdObj.SetActive(false);

            // 配列に登録する
            bonusAnimeDic.Add(bonusType, createdObj);
          }
        }
      }

      // 通常から1個ずつ、特攻種別を切り替えて再生していく
      int currentBonusType = 0;
      // Same endless rotation in enum order as the full version, wrapping back to 0 at Max.
      while(true)
      {
        // そもそもパーツが生成できていないならば、処理せず終了
        if(bonusAnimeDic.Count <= 0)
        {
          break;
        }

        // 切り替え対象があるならば
        if(bonusAnimeDic.ContainsKey((EventBonusType)currentBonusType))
        {
          // 全て「動かくない」状態にする
          foreach(var bonusPair in bonusAnimeDic)
          {
            GameObject bonusObj = bonusPair.Value;

            if(bonusObj == null)
            {
              continue; // いないものは無視するだけ
            }

            bonusObj.SetActive(false);
          }

          GameObject targetObj = bonusAnimeDic[(EventBonusType)currentBonusType];

          if(targetObj == null)
          {
            break;
          }

          // 現在の特攻に設定されているものを「動かく」状態にする
          targetObj.SetActive(true);

          // 然る後にアニメを特攻専用に書き換え
          var anim = bonusAnimeDic[(EventBonusType)currentBonusType].GetComponent<Animation>();
          anim.Play("Common_EventSpecial");

          // アニメが終わるまで、次の処理は待ちに入る
          while(anim != null && anim.IsPlaying("Common_EventSpecial"))
          {
            yield return null;
          }
        }

        // 次に処理する特攻アイテムを1つ先に進める
        currentBonusType++;

        // 現在地が最後を指しているならば、最初に戻る
        if (currentBonusType >= (int)EventBonusType.Max)
        {
          currentBonusType = 0;
        }
      }

      yield break;
    }
	}

} // end namespace
