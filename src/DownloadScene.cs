/*
 * Drives an asset download screen as a coroutine that keeps the device awake, asks the user to
 * confirm the download size, queues the listed assets and updates a progress bar until loading
 * ends, then fades out and unloads the scene loader. Alongside it, IETips cycles through images
 * under UI/Download and hands each to IETipsPlay, which fades it in, holds it, and fades it out.
 * OnDestroy clears the sleep flag set in Start.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

// アセットダウンロードシーン
public class DownloadScene : UIBase
{
	private IEnumerator Start()
	{
		// Without a SceneLoader_Download the coroutine exits before any setup, so the sleep flag
		// is never set.
		var loader = SceneLoader.GetLoader<SceneLoader_Download>();
		if (loader == null)
		{
			yield break;
		}

		// スリープをしない
		NeverSleepManager.SharedInstance.SetNeverSleep(NeverSleepManager.Tag.AssetBundle, true);

		// 画面構成
		this.GetComponentFromName<Animation>("DownloadImage_anim").gameObject.SetActive(false);

		this.GetComponentFromName<Slider>("@Progress Bar").value = 0;
		this.GetComponentFromName<Text>("@ProgressRate").text = "0.00%";

		yield return FadeManager.FadeIn(0.3f);

		var download_list = (string[])loader.GetObject("DownloadList");

		// ダウンロード確認
		{
			var size = AssetBundleManager.GetDownloadSize();
			// Converts bytes to megabytes with two decimals, e.g. 5242880 bytes becomes "5.00MB".
			var size_text = (size / 1024f / 1024f).ToString("f") + "MB";
			var bWait = true;

			// The first callback clears bWait so the loop below can continue; the second reboots,
			// leaving this coroutine waiting.
			PopupManager.Create<PopupYN>("PopupSystemErrorYN").Init(string.Format(Localization.Get("AssetBundleDownloadConfirmation"), size_text),
				() =>
				{
					bWait = false;
				},
				() =>
				{
					SceneLoader_Reboot.Load();
				});

			while (bWait)
			{
				yield return null;
			}
		}

		// The listed assets are queued at low priority, while the tip images requested in IETips
		// use high priority.
		AssetBundleManager.IsDownloadPause = false;
		foreach (var asset_name in download_list)
		{
			AssetBundleManager.LoadRequest(asset_name, AssetBundleManager.Priority.Low);
		}

		// Tips画像表示
		StartCoroutine("IETips");

		// total is sampled after queuing; zero skips the loop and the bar goes straight to 100%.
		var total = AssetBundleManager.GetDownloadSize();
		if (total != 0)
		{
			// ダウンロード待機
			while (AssetBundleManager.IsLoadingAll)
			{
				// Progress comes from the bytes still remaining, e.g. a 200 MB total with 50 MB
				// left gives 0.75, shown as 75.00%.
				var rate = 1 - (float)AssetBundleManager.GetDownloadSize() / total;
				this.GetComponentFromName<Slider>("@Progress Bar").value = rate;
				this.GetComponentFromName<Text>("@ProgressRate").text = rate.ToString("P");

				yield return null;
			}
		}

		this.GetComponentFromName<Text>("@ProgressRate").text = "100.00%";
		this.GetComponentFromName<Slider>("@Progress Bar").value = 1.0f;

		yield return FadeManager.FadeOut(0.3f);

		// Stopping by name only works because both coroutines were started through the string
		// overload.
		StopCoroutine("IETips");
		StopCoroutine("IETipsPlay");

		// 終了タスク
		yield return null;
		loader.Unload();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Pairs with the SetNeverSleep call in Start and also covers leaving the scene before the
		// download finishes.
		NeverSleepManager.SharedInstance.SetNeverSleep(NeverSleepManager.Tag.AssetBundle, false);
	}

	private IEnumerator IETips()
	{
		var asset_list = new List<string>();
		foreach (var file_name in AssetBundleManager.GetAssetList("UI/Download"))
		{
			var path = string.Format("UI/Download/{0}.png", file_name);
			asset_list.Add(path);

			AssetBundleManager.LoadRequest(path, AssetBundleManager.Priority.High);
		}

		// With no tip images this coroutine ends and no tips are shown.
		if (asset_list.Count <= 0)
		{
			yield break;
		}

		var count = 0;
		while (true)
		{
			var path = asset_list[count];
			yield return StartCoroutine("IETipsPlay", path);

			// The index wraps around, e.g. with 3 images it goes 0, 1, 2, 0.
			count = (count + 1) % asset_list.Count;

			yield return null;
		}
	}

	private IEnumerator IETipsPlay(string path)
	{
		// 読み込み完了まで画像を非表示
		this.GetComponentFromName<RawImage>("@DownloadImage").gameObject.SetActive(false);

		yield return AssetBundleManager.GetAssetAsync(path,
			(asset, error) =>
			{
				// The callback can arrive after the scene is destroyed; Unity's overloaded null
				// check catches that. On error the image stays hidden, but the fade animation
				// below still plays.
				if (this == null)
				{
					return;
				}

				if (error)
				{
					return;
				}

				this.GetComponentFromName<RawImage>("@DownloadImage").gameObject.SetActive(true);
				this.GetComponentFromName<RawImage>("@DownloadImage").texture = asset as Texture;
			});

		// フェードイン
		this.GetComponentFromName<Animation>("DownloadImage_anim").gameObject.SetActive(true);
		this.GetComponentFromName<Animation>("DownloadImage_anim").Play("DownloadImage_in");
		while (this.GetComponentFromName<Animation>("DownloadImage_anim").IsPlaying("DownloadImage_in"))
		{
			yield return null;
		}

		// 待機
		var wait_time = 5.0f;
		// Holds the image for about five seconds of frame time, cut short by a tap or click.
		while (true)
		{
			wait_time -= Time.deltaTime;

			// 待機時間終了
			if (wait_time <= 0.0f)
			{
				break;
			}

			// タップして終了
			if (Input.GetMouseButtonDown(0))
			{
				break;
			}

			yield return null;
		}

		// フェードアウト
		this.GetComponentFromName<Animation>("DownloadImage_anim").Play("DownloadImage_out");
		while (this.GetComponentFromName<Animation>("DownloadImage_anim").IsPlaying("DownloadImage_out"))
		{
			yield return null;
		}
	}
}
