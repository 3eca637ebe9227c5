/*
 * Holds a purchase count inside an inclusive minimum-to-maximum range. Long-press controls on the
 * left and right move the count down or up by one and play a sound effect. Init must run first,
 * because it sets the range and starting count and registers both step callbacks. Each change
 * refreshes the shown count and disables whichever arrow sits at a bound.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ItemBuyCountSelector : UIBase
{
    private int m_currentBuyCount = 1;
    private int m_buyCountMin = 1;
    private int m_buyCountMax = 100;

    public int CurrentBuyCount { get { return m_currentBuyCount; } }

    // Use this for initialization
    void Start ()
    {
	}

    public void Init(int defaultBuyCount, int minBuyCount, int maxBuyCount)
    {
        // The default is stored as given even when it lies outside the range; only the shown value
        // is clamped, so CurrentBuyCount can differ from the text until the first step.
        m_currentBuyCount = defaultBuyCount;
        m_buyCountMin = minBuyCount;
        m_buyCountMax = maxBuyCount;

        SetBuyCountText(m_currentBuyCount);

        UILongPress longPressLeft = GetComponentFromName<UILongPress>("@Left");
        if (longPressLeft != null)
        {
            longPressLeft.Init(DecBuyCount);
        }

        UILongPress longPressRight = GetComponentFromName<UILongPress>("@Right");
        if(longPressRight != null)
        {
            longPressRight.Init(IncBuyCount);
        }
    }

    private void DecBuyCount()
    {
        // At a bound the press changes nothing and plays no sound; for example, with min 1 and
        // current 1 a decrement is ignored.
        if (m_currentBuyCount - 1 < m_buyCountMin)
        {
            return;
        }

        m_currentBuyCount--;
        SetBuyCountText(m_currentBuyCount);

        SEManager.Play("se101");
    }

    private void IncBuyCount()
    {
        if(m_currentBuyCount + 1 > m_buyCountMax)
        {
            return;
        }

        m_currentBuyCount++;
        SetBuyCountText(m_currentBuyCount);

        SEManager.Play("se101");
    }


    private void SetBuyCountText(int count)
    {
        if (count <= m_buyCountMin)
        {
            count = m_buyCountMin;
        }
        else if(count >= m_buyCountMax)
        {
            count = m_buyCountMax;
        }

        bool isInteractableLeft = true;
        bool isInteractableRight = true;
        if(count <= m_buyCountMin)
        {
            isInteractableLeft = false;
        }
        if(count >= m_buyCountMax)
        {
            isInteractableRight = false;
        }

        GetComponentFromName<Button>("@Left").interactable = isInteractableLeft;
        GetComponentFromName<Button>("@Right").interactable = isInteractableRight;

        Text countText = GetComponentFromName<Text>("@UseNum");
        if(countText != null)
        {
            countText.text = count.ToString();
        }
    }
}
