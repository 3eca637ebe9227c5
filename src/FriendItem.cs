/*
 * Holds one follow-list record and a new flag for a UIBase element.
 */
using HERO.Net;
using UnityEngine;
using UnityEngine.UI;

public class FriendItem : UIBase
{
    public ResRFollowList.FollowList follow_data;

    public bool IsNew;
}
