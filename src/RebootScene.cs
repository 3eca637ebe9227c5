/*
 * Restarts the app when started: stops BGM, removes the app core, unloads every asset bundle with
 * its loaded objects, forces garbage collection, then reboots the core, reinitializes the scene
 * loader and loads the title.
 */
using HERO.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HERO;

public class RebootScene : UIBase {
    public RebootScene() { }

    void Awake() {
    }

    private IEnumerator Start() {
        // BGM消す
        BGMManager.Stop(0.2f);
        yield return new WaitForSeconds(0.2f);
        AppCore.Remove();

        // AssetBundle Unload
        AssetBundle.UnloadAllAssetBundles(true);
        yield return null;

        // GC
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();

        AppCore.Reboot();

        SceneLoader.Init();

        SceneLoader_Title.Load();
    }
}
