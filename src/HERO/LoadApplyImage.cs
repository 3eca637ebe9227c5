/*
 * Loads textures asynchronously into RawImage components of this UI object: item icons by item
 * number, model icons through the model master data, and any master content's icon path. Each
 * callback returns early if this object was destroyed while the load was pending, and a failed
 * load assigns no texture.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

namespace HERO
{
public class LoadApplyImage : UIBase
{

    /// <summary>
    /// With an empty target, the RawImage is looked up by this object's own name. The callback gets
    /// the error flag on both failure and success.
    /// </summary>
    public void ItemLoadApply(int item_cn, string target = "", System.Action<bool> onFinishLoad_callBack = null)
    {
        string path = HERO.ItemData.GetIconAssetPath(item_cn);
        AssetBundleManager.GetAssetAsync(path,
            (asset, error) =>
            {
                if (this == null)
                {
                    return;
                }
                // 画像が取得できなかった
                if (error)
                {
                    if (onFinishLoad_callBack != null) { onFinishLoad_callBack(error); }
                    UnityEngine.Debug.LogError("I Can't Load Image : " + path);
                    return;
                }
                if (string.IsNullOrEmpty(target))
                {
                    this.GetComponentFromName<RawImage>(name).texture = asset as Texture;
                }
                else
                {
                    this.GetComponentFromName<RawImage>(target).texture = asset as Texture;
                }
                if (onFinishLoad_callBack != null) { onFinishLoad_callBack(error); }

                return;
            }, true);
    }

    public void ModelIconLoadApply(int model_cn, string target = "")
    {
        // パス生成 
        Net.Master.MstModel.Model model = Net.Master.MasterDataManager.Master.m_model.GetDataFromCN(model_cn);

        // Uses the 256 icon variant: icon_path "abc" gives UI/icon/chara_icon/abc_256.png. This
        // loader reports no completion and passes false as the last argument, where the other
        // loaders pass true.
        string path = string.Format("UI/icon/chara_icon/{0}_256.png", model.icon_path);
        
        AssetBundleManager.GetAssetAsync(path,
            (asset, error) =>
            {
                if (this == null)
                {
                    return;
                }
                // 画像が取得できなかった
                if (error)
                {
                    UnityEngine.Debug.LogError("I Can't Load ModelIcon : " + path);
                    return;
                }
                if (string.IsNullOrEmpty(target))
                {
                    this.GetComponentFromName<RawImage>(name).texture = asset as Texture;
                }
                else
                {
                    this.GetComponentFromName<RawImage>(target).texture = asset as Texture;
                }
                return;
            }, false);
    }

    public void LoadIcon(HERO.Net.Master.MstContentBase mstContent, System.Action<bool> onFinished = null)
    { 
        if(mstContent == null)
        {
            return;
        }

        RawImage image = GetComponent<RawImage>();

        if(image == null)
        {
            return;
        }

        // Uses the RawImage on this object itself and hides it during the load; it is shown again
        // only on success, so a failed load leaves it hidden.
        image.gameObject.SetActive(false);

        AssetBundleManager.GetAssetAsync(mstContent.IconPath,
            (asset, error) =>
            {
                if(this == null)
                {
                    return;
                }

                // 画像が取得できなかった
                if(error)
                {
                    if(onFinished != null) { onFinished(error); }
                    return;
                }

                image.gameObject.SetActive(true);
                image.texture = asset as Texture;

                if(onFinished != null) { onFinished(error); }

                return;
            }, true);

    }
}
}
