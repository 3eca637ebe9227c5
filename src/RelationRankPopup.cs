/*
 * Destroys its own game object when the close button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class RelationRankPopup : UIBase
{

    // Use this for initialization
    void Start()
    {
        GetComponentFromName<Button>("@Close", true).onClick.AddListener(() =>
        {
            Destroy(this.gameObject);
        });
    }
}
