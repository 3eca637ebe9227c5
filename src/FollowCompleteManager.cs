/*
 * Fills the follow-complete popup with the followed user's icon and name and sets the entry's
 * status to follow, or to mutual when IsExistFollower finds and upgrades the user in the follower
 * list. On close, it adds the entry as a NEW follow and destroys the whole search popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class FollowCompleteManager : UIBase
{

    public void Init(FriendItem _data)
    {
        //小さいアイコン生成
        GetComponentFromName<CommonCharacterIcon>("CommonChara").Init(new HERO.ModelData(_data.follow_data.model_cn, 1));
        //disableにしないとLongPressタップを受け付けてしまう。
        GetComponentFromName<Button>("CommonChara").enabled = false;
        GetComponentFromName<Text>("@FollowedText").text = _data.follow_data.name + "さんを\nフォローしました!";

        //ステータスを変更してリストに追加
        _data.follow_data.status = 1;
        //他の端末でフォローしていたユーザをフォロー => 相互にする
        if (FriendScene.sInstance.GetComponentFromName<CreateFriendItem>("@FriendScrollView").IsExistFollower(_data.follow_data.user_id))
        {
            _data.follow_data.status = 3;
        }

        GetComponentFromName<Button>("@CloseButton").onClick.AddListener(() =>
        {
            SEManager.Play("se102");
            CreateFriendItem.sInstance.SetNewFollow(_data);
            Destroy(FriendPopUpManager.sInstance.gameObject);
        });


    }
}
