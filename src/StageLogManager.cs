/*
 * Shows skill-activation logs as a short stack of animated list items. AddLog chooses a prefab by
 * log type and instantiates it. Before the new item is recorded, MoveLog slides every existing
 * item up by moveStep and scales it down. MoveLog also trims the oldest entries so that, with the
 * new one, at most maxLogs remain. Each item is given a callback that removes the first entry in
 * m_logs when its life time ends.
 */
using DG.Tweening;
using HERO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// スキルが発動した時のログ.
/// </summary>
public class StageLogManager : UIBase
{
    /// <summary>
    /// ログ情報.
    /// </summary>
    private class StageLogInfo
    {
        /// <summary>
        /// Pairs a log object with the anchored position it is tweening towards. That position
        /// starts at its anchored position on creation, or at zero when it has no RectTransform.
        /// </summary>
        public StageLogInfo(GameObject obj)
        {
            this.OwnGameObject = obj;

            RectTransform rect = this.OwnGameObject.GetComponent<RectTransform>();
            if(rect != null)
            {
                TargetPosition = rect.anchoredPosition;
            }
        }

        /// <summary>
	    /// 使用ゲームオブジェクト.
	    /// </summary>
	    public GameObject OwnGameObject { get; private set; }

        /// <summary>
        /// 最終位置.
        /// </summary>
        public Vector2 TargetPosition { get; set; }
    }

    /// <summary>
    /// ログを追加開始する.
    /// </summary>
    /// <param name="type"></param>
    /// <param name="chara"></param>
    /// <param name="voice"></param>
    public static void AddLog(StageLogType type, SyncData_Character chara, SyncData_ActiveSkill skill, string voice = null)
    {
        if (m_instance == null)
        {
            return;
        }
        // The public entry only bundles its arguments into a StageLogData; with no registered
        // instance, the call is ignored.
        m_instance.AddLog(new StageLogData(type, chara, skill, voice));
    }

    /// <summary>
    /// ログを追加.
    /// </summary>
    /// <param name="log"></param>
    private void AddLog(StageLogData log)
	{
        //	ログ追加はこちらに書く..

        string prefabname = string.Empty;

        //	アタックログ
        if (log.LogType == StageLogType.LogAttack)
		{
            // Attack logs use the left-side attack prefab.
            prefabname = "listitemLogAttack_L";
        }
        //	カラーフレーム
        else if (log.LogType == StageLogType.LogCharacterSkill)
        {
            // Character skill logs use the enemy prefab.
            prefabname = "listitemLogAttack_enemy";
        }
        //	スキル
        else
        {
            // Any other log type produces nothing.
            return;
        }

        //	Create log.
        var obj = InstantiatePrefab(gameObject, prefabname);
        if (obj == null)
        {
            return;
        }

        // Only the most recently created item is kept in this field.
        this.LogItemList = obj.GetComponent<StageLogListItem>();
        // The callback removes whichever entry is at index 0 of m_logs, not necessarily this item.
        this.LogItemList.Init(gameObject, log.LogType, log.Character, log.ActiveSkill, this.timeLife, () => DestroyFirstObj());

        var animation = obj.GetComponent<Animation>();
        // Existing logs are moved before the new one is added, so the new item stays at its prefab
        // position.
        this.MoveLog();
        if (animation != null)
        {
            animation.Play();
            // An item without an Animation is not added to m_logs, so it is never moved, counted
            // or cleared by this manager.
            this.m_logs.Add(new StageLogInfo(animation.gameObject));
        }
    }

    private StageLogListItem LogItemList;

	private static StageLogManager m_instance;


    /// <summary>
	/// 移動する値.
	/// </summary>
	[SerializeField]
    private Vector2 moveStep = new Vector2(0, 100);

    /// <summary>
    /// 移動速度.
    /// </summary>
    [SerializeField]
    private float speed = 0.5f;

    /// <summary>
    /// スケールサイズ.
    /// </summary>
    [SerializeField]
    private float scaleAmount = 0.9f;

    /// <summary>
    /// ログが消えるまでの時間.
    /// </summary>
    [SerializeField]
    private float timeLife = 5f;

    /// <summary>
    /// ログを表示する個数.
    /// </summary>
    [SerializeField]
    private int maxLogs = 3;

    /// <summary>
    /// ログ情報.
    /// </summary>
    private List<StageLogInfo> m_logs = new List<StageLogInfo>();

    /// <summary>
	/// Clear log.
	/// </summary>
	public static void ClearLog()
	{
		if (m_instance == null)
		{
			return;
		}
		m_instance._ClearLog();
	}

	/// <summary>
	/// ログを削除する.
	/// </summary>
	private void _ClearLog()
	{
		foreach (var log in m_logs)
		{
			if(log.OwnGameObject != null)
			{
				Destroy(log.OwnGameObject);
			}
		}
		m_logs.Clear();
    }

	/// <summary>
	/// ログを移動させる.
	/// </summary>
	private void MoveLog()
	{
        if (m_logs == null)
        {
            return;
        }

        //	移動処理
        float targetTime = 1f / speed;
        // Each move adds moveStep to the stored target, so a log's target goes (0,0) → (0,100) →
        // (0,200) with the default step. Tween time is 1/speed, which is 2 seconds for speed 0.5.
        foreach (var log in m_logs)
        {
            //	移動
            Vector2 target = log.TargetPosition + moveStep;
            log.TargetPosition = target;

            RectTransform rect = log.OwnGameObject.GetComponent<RectTransform>();
            if (rect == null)
            {
                continue;
            }

            // The scale tween targets the same absolute size each time (0.9 by default), so
            // repeated moves do not shrink a log further.
            rect.DOAnchorPos(target, targetTime);

            //	スケール
            log.OwnGameObject.transform.DOScale(Vector2.one * scaleAmount, targetTime);
        }

        //	ログが大きい数なら削除.
        int count = this.m_logs.Count - maxLogs + 1;
        // Count = logs − maxLogs + 1 leaves room for the incoming log; for example, 3 existing
        // with maxLogs 3 gives 1 removal, and 2 existing gives 0.
        for(int i=0; i<count; ++i)
        {
            DestroyFirstObj();
        }
    }

	private void DestroyFirstObj()
	{
		// An empty list makes this a no-op, so extra timeout callbacks after a clear do no harm.
		if(m_logs.Count == 0)
		{
			return;
		}

		if(m_logs[0].OwnGameObject != null)
		{
			Destroy(m_logs[0].OwnGameObject);
		}
		// This removes the first matching element, which here is index 0.
		m_logs.Remove(m_logs[0]);
    }

    private void Update()
    {
    }

    private void Awake()
    {
        // The latest instance replaces any earlier one as the static target.
        m_instance = this;
    }

    /// <summary>
    /// Carries one log's parameters from the static AddLog to the instance method.
    /// </summary>
    public class StageLogData
    {
        public StageLogType LogType;
        public string VoicePath;
        public SyncData_Character Character;
        public SyncData_ActiveSkill ActiveSkill;

        public StageLogData(StageLogType type, SyncData_Character character, SyncData_ActiveSkill activeskill, string voice = null)
        {
            LogType = type;
            VoicePath = voice;
            Character = character;
            ActiveSkill = activeskill;
        }
    }
}
