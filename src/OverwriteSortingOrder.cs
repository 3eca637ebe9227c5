/*
 * In LateUpdate, writes m_sortingOrder to the Renderer on this object. When isChild is set, it
 * does the same for every descendant, recursing depth-first.
 */
using UnityEngine;

/// <summary>
/// レンダリング優先順位をエディタから直接編集可能にするスクリプト
/// </summary>
[AddComponentMenu("UI/CS/OverwriteSortingOrder")]
public class OverwriteSortingOrder : MonoBehaviour
{
    /// ソートオーダー
    [SerializeField]
    public int m_sortingOrder;
    /// 子供に反映するかどうか
    [SerializeField]
    public bool isChild;

    // Update is called once per frame
    void LateUpdate()
    {
        UpdateRenderQueue( transform );
    }

    /// <summary>
    /// レンダーキュー更新
    /// </summary>
    /// <param name="_transform"></param>
    private void UpdateRenderQueue( Transform _transform )
    {
        // Objects without a Renderer are skipped, but their children are still visited.
        if( _transform.gameObject.GetComponent<Renderer>() != null )
        {
            _transform.gameObject.GetComponent<Renderer>().sortingOrder = m_sortingOrder;
        }

        //子供に反映しない場合break
        if(isChild == false) { return; }

        //再起呼び出し用
        for( int i = 0; i < _transform.childCount; ++i )
        {
            // Each child passes through the same isChild check, so the whole subtree is covered.
            UpdateRenderQueue( _transform.GetChild( i ) );
        }
    }
}
