/*
 * Shows an item badge with its icon and a name×count label, and opens an item detail popup when
 * the badge is tapped or held. The icon loads asynchronously and can report the result through an
 * optional callback. The hold is timed in Update between OnPointerDown and OnPointerUp. Once the
 * hold passes longPressIntervalSeconds, the badge fires its onClick one time, and it can fire
 * again only after OnPointerUp resets the timer.
 */
using UnityEngine;
using HERO;
using UnityEngine.UI;

public class CharaBadge_Gasha : UIBase
{
    [SerializeField]
    public float longPressIntervalSeconds = 0.5f;   //長押しとみなす時間
    private float pressingSeconds = 0.0f;   //受け付け後の経過時間
    private bool isPressing = false;    //選択中かどうか
    private bool isEnabledLongPress = true; //長押し受付可能かどうか

    private ItemData data;

    public void Init(ItemData itemData, int num, System.Action<bool> onFinishLoad_callBack = null)
    {
        UpdateName(itemData.Name, num);
        LoadBadgeIcon(itemData.IconAssetPath, onFinishLoad_callBack);

        // The click handler reads this field when it runs, so calling Init again makes the same
        // listener show the new item.
        data = itemData;
        //UnityEngine.Events.UnityEventに登録されているイベントを解除
        GetComponentFromName<Button>("@BadgeIcon", true).onClick.RemoveAllListeners();
        GetComponentFromName<Button>("@BadgeIcon", true).onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            // The popup receives the icon's current texture, which is null if the icon has not
            // finished loading.
            PopupManager.Create<ItemDetailPopUp>("@ItemDetailPopUp").Init(30, data.ItemCN, (GetComponentFromName<RawImage>("@BadgeIcon", true).texture));
        });
    }

    void Update()
    {
        if (isPressing && isEnabledLongPress)
        {
            pressingSeconds += Time.deltaTime;
            // Time is added only while held and still enabled, so a long hold fires onClick once;
            // isEnabledLongPress stays false until OnPointerUp.
            if (pressingSeconds >= longPressIntervalSeconds)
            {
                GetComponentFromName<Button>("@BadgeIcon", true).onClick.Invoke();
                isEnabledLongPress = false;
            }

        }
    }

    public void OnPointerDown()
    {
        isPressing = true;
    }

    public void OnPointerUp()
    {
        pressingSeconds = 0.0f;
        isEnabledLongPress = true;
        isPressing = false;
    }

    public void UpdateName(string name, int num)
    {
        // For example, a name "Potion" with num 3 shows "Potion×3".
        GetComponentFromName<Text>("@BadgeNumber", true).text = string.Format(name + "×{0}", num);
    }

    private void LoadBadgeIcon(string path, System.Action<bool> onFinishLoad_callBack = null)
    {
        // The icon stays hidden until a load succeeds, so a failed load leaves no icon.
        GetComponentFromName<RawImage>("@BadgeIcon", true).gameObject.SetActive(false);

        AssetBundleManager.GetAssetAsync(path, (asset, error) =>                      //引数でパスを受け取りアセット読み込み
        {
            // Stops if the badge was destroyed before the asset arrived.
            if (this == null)
            {
                return;
            }

            // エラーチェック
            if (error)
            {
                // The callback receives true on failure and false on success, since it is passed
                // the error flag itself.
                if (onFinishLoad_callBack != null)
                {
                    onFinishLoad_callBack(error);
                }
                Debug.LogError("画像読み込み失敗");
                return;
            }

            GetComponentFromName<RawImage>("@BadgeIcon", true).gameObject.SetActive(true);

            GetComponentFromName<RawImage>("@BadgeIcon", true).texture = (asset as Texture);
            if (onFinishLoad_callBack != null)
            {
                onFinishLoad_callBack(error);
            }
        });
    }
}
