/*
 * On each click of its own Button, plays a sound and its Animation, then loads the relation scene.
 */
using UnityEngine;

public class HomeIconRelation : MonoBehaviour
{
    void Start()
    {
        GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            GetComponent <Animation>().Play();
            SceneLoader_Relation.Load();
        });
    }
}
