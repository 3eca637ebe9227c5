/*
 * Item result icon that opens the item detail popup on tap and also fires the same tap action once
 * when it is held down.
 */
using UnityEngine;
using UnityEngine.UI;
using HERO;

public class Gasha_SingleItem : UIBase
{
    float pressingSeconds;
    /// <summary>
    /// pressingSeconds accumulates while the icon is held; isEnabledLongPress blocks repeat firing
    /// until release.
    /// </summary>
    bool isPressing, isEnabledLongPress = true;
    public float longPressIntervalSeconds = 0.5f;

    public void Init(HERO.ItemData itemData)
    {
        GetComponent<Button>().onClick.RemoveAllListeners();
        GetComponent<Button>().onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            // Passes the texture currently shown in @ImageIcon to the popup along with the item's
            // CN.
            PopupManager.Create<ItemDetailPopUp>("@ItemDetailPopUp").Init((int)HERO.Net.Defines.GashaContentType.Item, itemData.ItemCN,GetComponentFromName<RawImage>("@ImageIcon", true).texture);
        });
    }

    void Update()
    {
        // 長押し時に間隔を空けて発動
        if (isPressing && isEnabledLongPress)
        {
            pressingSeconds += Time.deltaTime;

            // Example: with the default 0.5 seconds at 60 frames per second, the action fires on
            // about the 30th held frame and not again until OnPointerUp resets the state.
            if (pressingSeconds >= longPressIntervalSeconds)
            {
                GetComponent<Button>().onClick.Invoke();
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
        // Resetting all three fields lets the next press start a fresh long-press count.
        pressingSeconds = 0;
        isEnabledLongPress = true;
        isPressing = false;
    }
}
