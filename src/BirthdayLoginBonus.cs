/*
 * Shows the birthday login bonus screen. After the shared setup in LoginBonusBase.DrawIcon, it
 * only loads a title banner chosen by the login bonus code, with no reward icons and no stamp
 * sequence.
 */
using UnityEngine;
using UnityEngine.UI;
using HERO.Net.Master;

/// <summary>
/// 誕生日ログインボーナス用クラス.
/// </summary>
public class BirthdayLoginBonus : LoginBonusBase
{
	public override void DrawIcon(LoginBonusManager loginBonusManager)
	{
        // 親クラス処理.
        base.DrawIcon(loginBonusManager);

        // The path follows the login code, e.g. loginCN 12 gives "UI/Login/12.png".
        string path = string.Format("UI/Login/{0}.png", loginCN);
        LoadLoginImage(path);
	}

    /// <summary>
    /// イベントタイトル画像の描画.
    /// </summary>
    private void LoadLoginImage(string path)
    {
        RawImage banner = GetComponentFromName<RawImage>("@Banner");
        if (banner != null)
        {
            // The banner stays hidden until the texture arrives, and it remains hidden if loading
            // fails.
            banner.gameObject.SetActive(false);
            AssetBundleManager.GetAssetAsync(path, (Object asset, bool error) =>
            {
                // Unity's overloaded equality makes this true once the component is destroyed, so
                // a late callback does nothing.
                if (this == null)
                {
                    return;
                }
                if (error)
                {
                    Debug.LogError(path);
                    return;
                }

                banner.texture = asset as Texture;
                banner.gameObject.SetActive(true);
            });
        }
    }
}
