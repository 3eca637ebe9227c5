/*
 * A marker component whose only behaviour is drawing a yellow position-and-facing gizmo in the
 * editor.
 */
using UnityEngine;
using UnityEngine.Playables;

public class FieldSpawner : MonoBehaviour
{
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
