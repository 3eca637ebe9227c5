/*
 * Opens the strategy-change popup from a button found by this object's own name. It freezes stage
 * time and blocks pausing until the popup reports either outcome.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageStrategyButton : UIBase
{
	void Start()
	{
		GetComponentFromName<Button>(name, true).onClick.AddListener(() =>
		{
			StageTimeScaleManager.SystemTimeScale = 0.0f;
			StagePause.CanPause = false;
			PopupStrategyChange popup = PopupManager.Create<PopupStrategyChange>(GetObject("PopupStrategyChange"), StageUIManager.RootNode);
			popup.Init(() =>
			{
				// Both popup callbacks restore time scale 1 and re-enable pausing, so either way
				// out resumes the stage.
				StageTimeScaleManager.SystemTimeScale = 1.0f;
				StagePause.CanPause = true;
			},
			() =>
			{
				StageTimeScaleManager.SystemTimeScale = 1.0f;
				StagePause.CanPause = true;
			});
			SEManager.Play("se101");
		});
	}
}
