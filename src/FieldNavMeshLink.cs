/*
 * Caches the world-space start and end of the NavMeshLink on the same object at Awake, then tests
 * whether a movement's midpoint lies inside the link's corridor. FieldManager and FieldWave return
 * the first link that passes this test.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Playables;

public class FieldNavMeshLink : MonoBehaviour
{
    public string PassingPlayableName = "0002";

    // 対象のNavMeshLinkコンポーネント
    private NavMeshLink m_navMeshLink;
    private Vector3 m_startPoint;
    private Vector3 m_endPoint;

    /// <summary>
    /// The midpoint is projected onto the link; dot is its parameter along the link and must lie
    /// strictly between 0 and 1. The midpoint must also be within half the width plus 0.1 of the
    /// link. For example, with a link from (0,0,0) to (0,0,4) of width 2 and a move from (0.5,0,1)
    /// to (0.5,0,3), the midpoint (0.5,0,2) gives t 0.5 and a distance of 0.5, within 1.1, so the
    /// result is true.
    /// </summary>
    public bool IsDuringPassing(Vector3 startPoint, Vector3 endPoint)
    {
        if (m_navMeshLink == null) { return false; }

        Vector3 point = Vector3.Lerp(startPoint, endPoint, 0.5f);
        Vector3 lineValue = m_endPoint - m_startPoint;
        Vector3 pointValue = point - m_startPoint;
        float dot = (lineValue.x * pointValue.x + lineValue.y * pointValue.y + lineValue.z * pointValue.z) /
                (lineValue.x * lineValue.x + lineValue.y * lineValue.y + lineValue.z * lineValue.z);

        if (dot <= 0) { return false; }
        if (dot >= 1) { return false; }

        Vector3 insertPoint = m_startPoint + dot * lineValue;
        // A link width of zero uses a fixed 0.05 instead of half the width.
        float width = (m_navMeshLink.width == 0.0f) ? 0.05f : m_navMeshLink.width * 0.5f;
        if (Vector3.Distance(insertPoint, point) > width + 0.1f) { return false; }

        return true;
    }

    /// <summary>
    /// Endpoints are fixed here, so moving the object later does not update them.
    /// </summary>
    private void Awake()
    {
        m_navMeshLink = gameObject.GetComponent<NavMeshLink>();
        m_startPoint = transform.TransformPoint(m_navMeshLink.startPoint);
        m_endPoint = transform.TransformPoint(m_navMeshLink.endPoint);
    }

    private void OnDrawGizmos()
    {
        Vector3 position = transform.position;
        Gizmos.color = Color.yellow;
        Gizmos.DrawRay(position, transform.forward * 0.6f);
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(position + transform.forward * 0.6f, 0.1f);
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(position, 0.3f);
    }
}
