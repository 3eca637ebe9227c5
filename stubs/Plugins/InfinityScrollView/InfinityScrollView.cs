// Stand-in for the OneP InfinityScrollView plug-in: a list that reuses a few item objects for many rows.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace OneP.InfinityScrollView
{
    public class InfinityBaseItem : MonoBehaviour
    {
        public virtual void Reload(InfinityScrollView _infinity, int _index)
        {
        }
    }

    public class InfinityScrollView : MonoBehaviour
    {
        // Item template, copied under the scroll content (or under this object without a ScrollRect).
        public GameObject itemPrefab;
        public int itemGenerate = 10;
        public float itemSize = 100f;

        private readonly List<InfinityBaseItem> m_items = new List<InfinityBaseItem>();
        private int m_dataCount;
        private int m_visibleCount;
        private int m_firstIndex;
        private bool m_listening;

        public void Setup(int count)
        {
            m_dataCount = Mathf.Max(0, count);
            m_visibleCount = Mathf.Min(itemGenerate > 0 ? itemGenerate : m_dataCount, m_dataCount);

            ScrollRect scroll = GetComponent<ScrollRect>();
            Transform content = scroll != null && scroll.content != null ? scroll.content : transform;
            if (scroll != null && !m_listening)
            {
                scroll.onValueChanged.AddListener(OnScroll);
                m_listening = true;
            }
            while (m_items.Count < m_visibleCount && itemPrefab != null)
            {
                GameObject go = Instantiate(itemPrefab, content, false);
                go.name = itemPrefab.name;
                InfinityBaseItem item = go.GetComponent<InfinityBaseItem>();
                if (item == null)
                {
                    Destroy(go);
                    break;
                }
                m_items.Add(item);
            }
            for (int i = 0; i < m_items.Count; i++)
            {
                m_items[i].gameObject.SetActive(i < m_visibleCount);
            }
            m_firstIndex = Mathf.Clamp(m_firstIndex, 0, m_dataCount - m_visibleCount);
            InternalReload();
        }

        // Calls each shown item's Reload with the data row it shows.
        public void InternalReload()
        {
            for (int i = 0; i < m_items.Count && i < m_visibleCount; i++)
            {
                int index = m_firstIndex + i;
                var rt = m_items[i].transform as RectTransform;
                if (rt != null)
                {
                    rt.anchoredPosition = new Vector2(0f, -index * itemSize);
                }
                m_items[i].Reload(this, index);
            }
        }

        // Scrolling moves the window of rows that the items show: top is row 0.
        private void OnScroll(Vector2 position)
        {
            int first = Mathf.RoundToInt((1f - Mathf.Clamp01(position.y)) * (m_dataCount - m_visibleCount));
            if (first != m_firstIndex)
            {
                m_firstIndex = first;
                InternalReload();
            }
        }
    }
}
