/*
 * Singleton that reacts when Escape is released by offering the press to each active
 * BackkeyTrigger in loaded scenes until one's Execute returns true. If no such trigger was found,
 * it runs DefaultBackkeyAction instead.
 */
using System;
using UnityEngine;

public class BackkeyManager : MonoBehaviour
{
    public static BackkeyManager SharedInstance;

    public Action DefaultBackkeyAction { get; set; }

    //=========================================================================
    // unity event functions.

    private void Awake()
    {
        // A second instance destroys its own GameObject, so only the first survives across scene
        // loads.
        if (SharedInstance != null)
        {
            Destroy(gameObject);
            return;
        }

        SharedInstance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Debug.Log("BackKeyManager : Search BackKey Trigger Button");

            // BackkeyTriggerコンポーネントを探す.
            var backkeyTriggers = Resources.FindObjectsOfTypeAll<BackkeyTrigger>();
            // FindObjectsOfTypeAll also returns inactive objects and assets, so the checks below
            // skip anything not in a loaded scene or not active in the hierarchy.
            var numScanObject = 0;
            foreach (var backkeyTrigger in backkeyTriggers)
            {
                // gameObjectの属すシーンが有効であるか？
                if (!backkeyTrigger.gameObject.scene.isLoaded)
                {
                    continue;
                }

                // gameObjectがアクティブであるか？
                if (!backkeyTrigger.gameObject.activeInHierarchy)
                {
                    continue;
                }

                // チェック数をカウント.
                ++numScanObject;

                // バックキーコールバック処理が行われた.
                if (backkeyTrigger.Execute())
                {
                    break;
                }
            }

            // The default action depends on the count, not on Execute results: if triggers were
            // scanned but all returned false, nothing else runs.
            if (numScanObject == 0 && DefaultBackkeyAction != null)
            {
                Debug.Log("BackKeyManager : Call Default Action");
                // バックキーコールバック定義がない場合はデフォルトのバックキー実行.
                DefaultBackkeyAction.Invoke();
            }
        }
    }
}
