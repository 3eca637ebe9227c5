/*
 * Fills one recycled friend cell in an infinite scroll view. The cell's parent name chooses
 * CreateFriendItem's following or follower list, and the row index picks the FriendItem passed to
 * FriendItemManager.
 */
using UnityEngine;
using OneP.InfinityScrollView;

public class InfinityFriendItem : InfinityBaseItem
{
    public override void Reload(InfinityScrollView _infinity, int _index)
    {
        base.Reload(_infinity, _index);
        // Nothing is filled until CreateFriendItem has an instance.
        if (CreateFriendItem.sInstance == null)
            return;
        FriendItem item = null;

        // Any other parent name leaves item null, and that null is still passed to Init.
        switch (transform.parent.name)
        {
            case "@FollowingContent":
                // An index past the end of the list returns early, leaving the cell with its
                // previous content.
                if (CreateFriendItem.sInstance.FollowList.Count <= _index)
                    return;
                item = CreateFriendItem.sInstance.FollowList[_index];
                break;

            case "@FollowerContent":
                if (CreateFriendItem.sInstance.FollowerList.Count <= _index)
                    return;
                item = CreateFriendItem.sInstance.FollowerList[_index];
                break;
        }

        gameObject.GetComponent<FriendItemManager>().Init(item);
    }
}
