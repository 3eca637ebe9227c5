/*
 * Marks a named position and facing on the stage, read through Position and Rotation and looked up
 * by name, and draws a yellow marker in the editor.
 */
using UnityEngine;
using UnityEngine.Playables;

public class FieldPoint : MonoBehaviour
{
    public Vector3 Position { get { return transform.position; } }
    public Quaternion Rotation { get { return transform.rotation; } }

    private void Awake()
    {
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
