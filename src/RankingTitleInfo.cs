/*
 * Controls a ranking title banner. It loads a .png texture into this object's RawImage
 * asynchronously, keeping the image hidden until the load succeeds, and toggles the children named
 * @Aggregate and @End.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using HERO.Net;
using HERO;

public class RankingTitleInfo:UIBase {

    public RankingTitleInfo() {

    }

    public void SetRankingTitleInfo(string imagePath){
        RawImage image = base.gameObject.GetComponent<RawImage>();
        if(image!=null){
            // The .png extension is appended here, so callers pass the path without it.
            var iconName = string.Format("{0}.png", imagePath);

            image.gameObject.SetActive(false);
            AssetBundleManager.GetAssetAsync(iconName, (asset, error) =>
            {
                // The callback can arrive after this component is destroyed; the check then skips
                // the image, and an error leaves it hidden.
                if (this == null)
                    return;
                if (error)
                    return;
                image.gameObject.SetActive(true);
                image.texture = asset as Texture;
            }, true);
        }
    }

    public void SetActiveAggregate(bool active)
    {
        Transform aggregateTextObj = this.GetComponentFromName<Transform>("@Aggregate");
        aggregateTextObj.gameObject.SetActive(active);
    }

    public void SetActiveEnd(bool active)
    {
        Transform endTextObj = this.GetComponentFromName<Transform>("@End");
        endTextObj.gameObject.SetActive(active);
    }
}
