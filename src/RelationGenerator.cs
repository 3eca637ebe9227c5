/*
 * Lays the children out, sorted by name, at even angles on a horizontal circle of _radius around
 * this object, each at a random height from -500 to 500.
 */
using System.Collections.Generic;
using UnityEngine;

public class RelationGenerator : MonoBehaviour
{
    [SerializeField] private float _radius = 400f;
    // Use this for initialization
    void Start()
    {

    }

    private void Deploy()
    {
        List<GameObject> target_list = new List<GameObject>();
        foreach (Transform child in transform)
        {
            target_list.Add(child.gameObject);
        }
        target_list.Sort((a, b) => string.Compare(a.name, b.name));

        float _angle = 360f / target_list.Count;
        for (int i = 0; i < target_list.Count; i++)
        {
            var pos = transform.position;
            // With 10 children the step is 36 degrees. Child 0 sits at 90 degrees, giving an x
            // offset of +_radius and a z offset of 0; child 1 sits at 54 degrees.
            var before_angle = (90 - _angle * i) * Mathf.Deg2Rad;
            var random_angle = (Random.Range(0, 360) - _angle * i) * Mathf.Deg2Rad;
            pos.x += _radius * Mathf.Sin(before_angle);
            pos.z += _radius * Mathf.Cos(before_angle);
            pos.y = Random.Range(-500, 500);
            target_list[i].transform.position = pos;
        }
    }
}
