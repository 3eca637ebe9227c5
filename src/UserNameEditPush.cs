/*
 * Opens the player name edit popup when @UserNameEditButton is pressed: Start adds the handler
 * once, and each click plays a sound and instantiates the popup prefab with null as its parent
 * argument.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserNameEditPush : UIBase
{
    void Start()
    {
        GetComponentFromName<Button>("@UserNameEditButton").onClick.AddListener(() =>
                                                                                {
                                                                                    SEManager.Play("se101");

                                                                                    //プレイヤー名編集ポップアップ 表示
                                                                                    var popup = InstantiatePrefab(null, "PopupUserNameEdit");
                                                                                });
    }
}
