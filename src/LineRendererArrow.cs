/*
 * Draws a two-point line every frame from the scene object named "Character" to this object's
 * parent. The far end's width and the line's sorting order depend on the parent's z position.
 * Start caches the two transforms and the renderer, and Update recomputes the positions, width and
 * sorting order each frame.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class LineRendererArrow : MonoBehaviour
{
    private Transform m_origin;
    private Transform m_target;
    private LineRenderer m_lineRenderer;
    private float m_lineWidth;

    // Start is called before the first frame update
    void Start()
    {
        m_origin = GameObject.Find("Character").transform;
        m_target = this.transform.parent.transform;
        m_lineWidth = Random.Range(5f, 30f);

        if (m_lineRenderer == null)
            m_lineRenderer = GetComponent<LineRenderer>();

    }

    // Update is called once per frame
    void Update()
    {
        UpdateArrow();
    }

    private void UpdateArrow()
    {
        Vector3 origin = m_origin.position;
        Vector3 target = m_target.position;

        // The start width is fixed at 0.5 and the end width is -z * 0.01 clamped to 0..1. For
        // example, parent z = -50 gives 0.5, z <= 0 gives a zero-width tip only at z = 0 or above,
        // and z <= -100 gives 1.
        m_lineRenderer.widthCurve = new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(1, Mathf.Clamp01(-this.transform.parent.transform.position.z * 0.01f)));
        m_lineRenderer.SetPositions(new Vector3[] { origin, target });

        CheckForward(origin, target);
    }

    private void CheckForward(Vector3 origin, Vector3 target)
    {
        // Lerp with t = z clamps z to 0..1, so this is 0 exactly when the parent's z is zero or
        // negative. In that case the line is sorted behind others at -2.
        if (Mathf.Lerp(0f, 1f, this.transform.parent.transform.position.z) == 0)
        {
            m_lineRenderer.sortingOrder = -2;
        }
        else
        {
            m_lineRenderer.sortingOrder = 0;
        }
    }
}
