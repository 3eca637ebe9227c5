/*
 * Keeps a RectTransform in one of two layouts, portrait or landscape, chosen each frame from the
 * screen's width and height. It also runs in the editor for preview. Each LayoutData holds edge
 * insets, anchors and a pivot, and writes them straight into the RectTransform. The Inspector's
 * own fields for that RectTransform are locked.
 */
using UnityEngine;

/// <summary>
/// 縦持ち横持ちに対応
/// Editor上でもプレビューできる
/// </summary>
[ExecuteInEditMode]
public class LayoutOrientation : MonoBehaviour
{
    [Header("縦持ち")]
    public LayoutData portraitLayoutData;

    [Header("横持ち")]
    public LayoutData landscapeLayoutData;

    /// <summary>
    /// 縦持かどうか
    /// </summary>
    /// <returns></returns>
    bool IsPortrait
    {
        // A square screen, where width equals height, counts as landscape.
        get { if( Screen.width < Screen.height ) { return true; } return false; }
    }

    /// RectTransform
    private RectTransform m_transform;

    /// <summary>
    /// レイアウトデータ
    /// </summary>
    [System.Serializable]
    public class LayoutData
    {
        /// <summary>
        /// These are insets from the anchor rectangle's edges. For example, Left=10, Right=30 and
        /// pivot.x=0.5 give sizeDelta.x=-40 and anchoredPosition.x=10-40*0.5=-10, which leaves
        /// exactly 10 units on the left and 30 on the right of the anchored area.
        /// </summary>
        public float Left   = 0f;
        public float Right  = 0f;
        public float Top    = 0f;
        public float Bottom = 0f;

        /// <summary>
        /// The default anchors 0 to 1 on both axes stretch the rect over its whole parent.
        /// </summary>
        public AnchorData anchorMin = new AnchorData(0f, 0f);
        public AnchorData anchorMax = new AnchorData(1f, 1f);

        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private LayoutData() { }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="rect"></param>
        public void Update( RectTransform rect )
        {
            //Inspector上で編集できないようにする
            rect.hideFlags = HideFlags.NotEditable;

            // サイズ
            rect.sizeDelta = new Vector2( -Left - Right, -Bottom - Top );

            // ポジション
            rect.anchoredPosition = new Vector2( Left - ( Left + Right ) * pivot.x,
                                                 Bottom - ( Bottom + Top ) * pivot.y );
            rect.pivot = pivot;

            // 基準
            rect.anchorMin = anchorMin.Vector2;
            rect.anchorMax = anchorMax.Vector2;
        }
    }

    /// <summary>
    /// アンカーデータ
    /// </summary>
    [System.Serializable]
    public class AnchorData
    {
        /// X
        [Range( 0f, 1f )] public float anchorX;
        /// Y
        [Range( 0f, 1f )] public float anchorY;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public AnchorData( float x, float y ) { anchorX = x; anchorY = y; }

        /// <summary>
        /// Vector2形式で取得
        /// </summary>
        public Vector2 Vector2
        {
            get { return new Vector2( anchorX, anchorY ); }
        }
    }

    /// <summary>
    /// 生成時、参照を取得
    /// </summary>
    void Awake()
    {
        // Without a RectTransform, m_transform is null and Update does nothing.
        m_transform = GetComponent<RectTransform>();
    }

    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {
        if( m_transform == null ) { return; }

        // Either layout missing stops all updates, even when only the other layout would be
        // needed.
        if( portraitLayoutData  == null ) { return; }
        if( landscapeLayoutData == null ) { return; }

        //縦持かどうか
        if( IsPortrait == true )
        {   // 縦持ち
            // This is written every frame, so any change made elsewhere to this RectTransform's
            // size, position, anchors or pivot is overwritten on the next Update.
            portraitLayoutData.Update( m_transform );
        }
        else
        {   // 横持ち
            landscapeLayoutData.Update( m_transform );
        }
    }
}
