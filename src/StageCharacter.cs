using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using CodeStage.AntiCheat.ObscuredTypes;
using HERO;
using System.Linq;
using DG.Tweening;

// ゲーム内のキャラクター
public class StageCharacter : MonoBehaviour
{
    [SerializeField]
    public float gravitySpeed = 500f; // 重力

    [SerializeField]
    [Tooltip("重力による落下対象となるレイヤ")]
    public LayerMask RayCastLayerMask = 1 << 8;

    [SerializeField]
    [Tooltip("プレイヤーの移動速度")]
    public float movementSpeed = 6;
    [SerializeField]
    [Tooltip("着地中のプレイヤーの回転速度")]
    public float rotationSpeedGrounded = 10.0F;
    [SerializeField]
    [Tooltip("着地していないときのプレイヤーの回転速度")]
    public float rotationSpeedFly = 5.0F;

    private bool m_isInvincible = false;
    private bool m_isSpArmor = false;

    /// <summary>キャラクターのシンクデータ</summary>
    protected SyncData_Character m_characterSync;

    /// <summary>ターゲットキャラクターのシンクデータ</summary>
    protected SyncData_Character m_targetCharacterSync;

    /// <summary>キャラクターのコントローラ</summary>
    protected CharacterController m_characterController;

    /// <summary>ナビゲーションメッシュエージェント</summary>
    protected NavMeshAgent m_navMeshAgent;

    /// <summary>リジットボディ</summary>
    protected Rigidbody m_rigidbody;

    /// <summary>速度</summary>
    private Vector3 m_velocity;

    /// <summary>角速度</summary>
    private Vector3 m_angularVelocity;

    /// <summary>攻撃ターゲット</summary>
    private System.Object m_targetObject;

    /// <summary>キャラクターの前方衝突判断距離</summary>
    private float distForward;
    /// <summary>キャラクターの下方衝突判断距離</summary>
    private float distDown;
    /// <summary>キャラクターの後方衝突判断距離</summary>
    private float distBack;
    /// <summary>キャラクターの回転速度</summary>
    private float rotationSpeed;

    /// <summary>地面に接触状態</summary>
    public bool isGrounded = false;

    /// <summary>キャラクターの移動 true=ON false=OFF</summary>
    private bool move;

    /// <summary>キャラクターのジャンプ true=ON false=OFF</summary>
    private bool isJump = false;        // ジャンプ 

    /// <summary>壁走り中 true=ON false=OFF</summary>
    private bool m_isWallRunning = false;

    /// <summary>壁走り開始 true=ON false=OFF</summary>
    private bool m_isWallRunningStart = false;

    /// <summary>壁走り終了 true=ON false=OFF</summary>
    private bool m_isWallRunningFinish = false;

    private GameObject m_effectPlusUltra;

    /// <summary>コンボ</summary>
    private int m_comboCount = 0;

    /// <summary>攻撃</summary>
    private SkillData m_attackSkillData = null;

    /// <summary>攻撃</summary>
    private SyncData_ActiveSkill m_attackSkillSync = null;

    /// <summary>AI</summary>
    private int m_combo;

    /// <summary>AI</summary>
    private int m_aiMainState;

    /// <summary>AI</summary>
    private int m_aiMainSubState;

    /// <summary>AI</summary>
    private float m_aiMainValue1;

    /// <summary>AI</summary>
    private float m_aiMainValue2;

    /// <summary>AI</summary>
    private float m_aiMainValue3;

    private float m_aiDelayAttack;

    public SyncData_ActiveSkill AttackSkillSync;

    public SyncData_ActiveSkill AttackSkillSyncSend;

    public bool IsComboInputTime = false;

    /// <summary>攻撃</summary>
    private bool m_isSendAttack = false;

    private bool m_isMoving = false;

    private Vector3 m_movingVector = Vector3.zero;

    private bool m_inDush;

    private NavMeshPath m_meshPath;

    private int m_meshPathCount;

    private MeshPathState m_meshPathState = MeshPathState.None;

    private Vector3 m_destination = Vector3.zero;

    private float m_moveSpeed;

    private bool m_isAccess = false;

    // ナビメッシュの挙動状態
    private enum MeshPathState
    {
        None,       // 何もしていない
        Moving,     // 移動中
        Arrival,    // 到着した
    }

    // AIの状態
    public enum AI
    {
        None,
       
        Access,
        Battle,

        Idle,
        Step,
        Attack,
        SpecialMove,
        PlusUltra,
    }

    /// <summary>攻略の戦術（AIレベル）</summary>
    public enum Tactics
    {
        None,
        Normal, // 通常
        Boss,   // 強敵
        Noob,   // 雑魚
        Rest,   // 避難
        StateAbnormal,  // 状態異常
        Help,           // 救助
    }

    protected float m_gravity = 0f;

    public CharacterController CharacterController
    {
        get
        {
            return m_characterController;
        }
    }

    public SyncData_Character CharacterSync
    {
        get
        {
            return m_characterSync;
        }
    }

    public Transform LookAt
    {
        get
        {
            return m_characterController.LookAt;
        }
    }

    public Transform LookAtTop
    {
        get
        {
            return m_characterController.LookAtTop;
        }
    }

    public bool IsEnemy
    {
        get
        {
            return CharacterSync.IsEnemy;
        }
    }

    public bool IsDuringJump
    {
        get
        {
            return isJump;
        }
    }

    public bool IsWallRunning
    {
        get
        {
            return m_isWallRunning;
        }
    }

    public bool IsGrounded
    {
        get
        {
            return m_isGrounded;
        }
    }

    bool m_isGrounded = true;

    public bool IsInvincible
    {
        get
        {
            string pn = (m_characterController.CurrentPlayable != null) ? m_characterController.CurrentPlayable.name : string.Empty;

            int idx = 0;
            int.TryParse(pn, out idx);

            // Playables named 3000 to 3100 make the character invincible whatever the flag says.
            // Names that are not numbers parse to 0 and do not count.
            if (3000 <= idx && idx <= 3100)
            {
                // 仙武奥義は無敵
                return true;
            }

            return m_isInvincible;
        }

        set
        {
            m_isInvincible = value;
        }
    }

    public bool IsSpArmor
    {
        get
        {
            string pn = (m_characterController.CurrentPlayable != null) ? m_characterController.CurrentPlayable.name : string.Empty;
       
            switch (pn)
            {
                // These playables force super armor. Damage treats IsSpArmor as guaranteed super
                // armor.
                case "1020":    // 360度回転切り
                case "1021":    // 真空ブレード
                case "1022":    // 薙ぎ払い切り
                case "1023":    // 回し蹴り
                case "1024":    // しゃがみ蹴り
                case "1025":    // 払い蹴り
                case "1026":    // 叩き蹴り
                case "1027":    // 突き蹴り
                case "1028":    // 覇気弾
                case "1029":    // 魔弾
                    return true;
            }

            return m_isSpArmor;
        }

        set
        {
            m_isSpArmor = value;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(SyncData_Character characterSync)
    {
        m_characterSync = characterSync;

        // キャラクターコントローラー
        m_characterController = gameObject.GetComponent<CharacterController>();
    }

    /// <summary>
    /// キャラクターの更新処理
    /// </summary>
    /// <param name="deltaTime"></param>
    public void UpdateCharacter(float deltaTime)
    {
        SetDebugText("CharaRising", "CharaRising:" + m_characterSync.IsDuringPlusUltra);

        // プラスウルトラ発動中は再生を早める
        if (m_characterSync.IsDuringPlusUltra)
        {
            // The effect is created only once, but a load still in flight is not tracked. Several
            // frames in a row can each request it until the callback sets the field.
            if (m_effectPlusUltra == null)
            {
                AssetBundleManager.GetAssetSync("Effect/Fx_plus_ultra.prefab", (asset, error) =>
                {
                    // The load callback can arrive after this object is destroyed. Unity's
                    // overloaded == on a MonoBehaviour makes this check catch that case.
                    if (this == null)
                    {
                        return;
                    }

                    if (error)
                    {
                        return;
                    }

                    m_effectPlusUltra = Instantiate(asset) as GameObject;
                    m_effectPlusUltra.transform.SetParent(CharacterController.RootNode, false);
                }, false);
            }

            if (m_characterController.CurrentPlayable != null
                && m_characterController.CurrentPlayable.time < m_characterController.CurrentPlayable.duration)
            {
                // Plus ultra plays animations at 2.5× speed, one normal step plus 1.5 extra. The
                // time is clamped to duration so the playable is not pushed past its end.
                double time = m_characterController.CurrentPlayable.time + (Time.deltaTime * 1.5f);
                if (time < m_characterController.CurrentPlayable.duration)
                {
                    m_characterController.CurrentPlayable.time = time;
                }
                else
                {
                    m_characterController.CurrentPlayable.time = m_characterController.CurrentPlayable.duration;
                }
            }
        }
        else
        {
            if (m_effectPlusUltra != null)
            {
                // プラスウルトラ中でないならエフェクトを削除
                Destroy(m_effectPlusUltra);
                m_effectPlusUltra = null;
            }
        }

        // パッシブスキルの演出を更新する
        foreach (var syncPassive in CharacterSync.PassiveSkillList.Values)
        {
            if (syncPassive.ActivateType != (int)ActiveType.Use)
            {
                continue;
            }

            if (syncPassive.IsEnabled == false)
            {
                syncPassive.EffectStop();
                continue;
            }

            syncPassive.EffectPlay(gameObject);
        }

        // 自分が操作権を持っていないキャラは位置と回転を補間するだけ
        if (m_characterSync.IsOwner == false)
        {
            float t = deltaTime * 8f;
            transform.position = Vector3.Lerp(transform.position, m_characterSync.Position, t);

            t = deltaTime * 8f;
            transform.rotation = Quaternion.Lerp(transform.rotation, m_characterSync.Rotation, t);
            return;
        }

        // アクティブスキルを発動する
        ActivateSkill();

        // 死亡していなければ行動する
        if (m_characterSync.HP > 0)
        {
            // 属性ダメージを入れる
            if ((HERO.WaveEffectType)FieldManager.GetWaveEffectType() == HERO.WaveEffectType.Burning)
            {
                CharacterSync.FieldEffectTime += Time.deltaTime;

                WaveEffectDamage waveEffectDamage = new WaveEffectDamage(HERO.WaveEffectType.Burning);
                if (FieldManager.GetWaveIsEffect())
                {
                    waveEffectDamage.FieldEffectTime = FieldManager.GetWaveEffectTime();
                    waveEffectDamage.FieldEffectDamage = FieldManager.GetWaveEffectDamage();
                }

                // Subtracting one interval instead of resetting keeps the leftover time, so the
                // tick rate stays steady whatever the frame time. Only one tick runs per frame
                // even after a long frame.
                if (CharacterSync.FieldEffectTime > waveEffectDamage.FieldEffectTime)
                {
                    CharacterSync.FieldEffectTime -= waveEffectDamage.FieldEffectTime;

                    float rate = 1f;
                    rate -= CharacterSync.GetPassiveSkillEffectValue((int)HERO.EffectType.WaveMagma20) / 100f;

                    // Burning damage is a fraction of max HP per interval, reduced by the
                    // WaveMagma20 passive as a percentage. For example, HPMax 1000 × 0.01 × (1 -
                    // 20/100) = 8 per second.
                    int addDamage = (int)((int)CharacterSync.HPMax * waveEffectDamage.FieldEffectDamage * rate);
                    if (addDamage > 0)
                    {
                        CharacterSync.HP -= addDamage;
                        Send_Damage(addDamage, (IsEnemy) ? (int)DamageNumberType.ReceiveEnemy : (int)DamageNumberType.ReceivePlayer, 1, false);
                    }
                }
            }

            // プラスウルトラ発動中は減り続ける
            if (CharacterSync.IsDuringPlusUltra)
            {
                // The gauge drains by deltaTime/15, so a full gauge of 1 lasts 15 seconds. Hitting
                // zero ends plus ultra.
                CharacterSync.PlusUltra -= deltaTime / 15f;
                if (CharacterSync.PlusUltra <= 0f)
                {
                    CharacterSync.IsDuringPlusUltra = false;
                }
            }

            // スーパーアーマーのとき
            if (CharacterSync.IsSpArmor)
            {
                CharacterSync.SpArmorTime -= deltaTime;
            }

            // ターゲットを更新する
            UpdateTarget();

            // アタック更新
            AttackUpdate();

            // スキル更新する
            SkillUpdate();

            // AI更新
            AIUpdate();

            // プラスウルトラ発動中などは回復量が違う
            if (CharacterSync.IsDuringPlusUltra)
            {
                // プラスウルトラ発動中
                m_characterSync.SPSec += 10f * Time.deltaTime;
            }
            else
            {
                // それ以外
                m_characterSync.SPSec += 1f * Time.deltaTime;
            }

            // SP builds up as a fraction in SPSec, and only whole points move into SP. For
            // example, 1 point per second normally and 10 during plus ultra. The remainder is
            // kept.
            if (m_characterSync.SPSec >= 1f)
            {
                int sp = (int)m_characterSync.SPSec;

                m_characterSync.SP += sp;
                m_characterSync.SPSec -= (float)sp;
            }
        }

        // 重なり回避
        Vector3 subPosition = Vector3.zero;
        foreach (var item in PhotonView_Character.CharacterList.Values)
        {
            if (item.IsEnabled == false)
            {
                continue;
            }

            if (item == CharacterSync)
            {
                continue;
            }

            if (item.CharacterController == null)
            {
                continue;
            }

            // Separation works only on XZ. Each overlapping neighbour within both radii plus 0.5
            // pushes this character away by the overlap depth. 80% of the summed push is applied
            // per frame, so pairs settle over several frames instead of overshooting. Two
            // characters at exactly the same XZ give a zero-length vector, and no push comes from
            // that pair.
            Vector3 pos = new Vector3(transform.position.x - item.Position.x, 0f, transform.position.z - item.Position.z);

            float subRadiusCollider = CharacterController.Radius + item.CharacterController.Radius + 0.5f;
            float dist = subRadiusCollider - pos.magnitude;

            if (dist <= 0f)
            {
                continue;
            }

            subPosition += pos.normalized * dist;
        }

        MoveVector(subPosition * 0.8f);

        // このあたりの順番を間違えないように気をつけよう
        UpdateVelocity();
        UpdateGround();
        UpdatePlayable();

        // 座標更新
        UpdateSyncData();

        // キャラクターの移動 true=ON false=OFF
        m_inDush = false;
        m_isMoving = false;
        m_isWallRunningStart = false;
        m_isWallRunningFinish = false;
    }

    /// <summary>
    /// Velocity更新
    /// </summary>
    private void UpdateVelocity()
    {
        // The empty branch is deliberate. When nothing is playing the Gimmick check is skipped,
        // and only a playing gimmick playable blocks the update.
        if (m_characterController.IsPlaying() == false)
        {
        }
        else if (m_characterController.CurrentPlayableTag == CharacterController.PlayableTag.Gimmick)
        {
            // ギミック操作中はなにもやらせない
            return;
        }

        // 速度の更新
        if (!m_isGrounded)
        {
            // Airborne characters gain 15 units/s² downward. Grounded ones damp velocity toward
            // zero: fast (8×) while idle "0000" and slower (4×) otherwise, so knockback slides
            // further out of idle.
            m_velocity += Vector3.down * Time.deltaTime * 15f;
        }
        else if (m_characterController.IsPlaying("0000"))
        {
            m_velocity = Vector3.Lerp(m_velocity, Vector3.zero, Time.deltaTime * 8f);
            m_angularVelocity = Vector3.Lerp(m_angularVelocity, Vector3.zero, Time.deltaTime * 8f);
        }
        else
        {
            m_velocity = Vector3.Lerp(m_velocity, Vector3.zero, Time.deltaTime * 4f);
            m_angularVelocity = Vector3.Lerp(m_angularVelocity, Vector3.zero, Time.deltaTime * 4f);
        }

        if (m_isGrounded)
        {
            // Grounded characters are eased upright. The cross product keeps the current yaw and
            // drops pitch and roll.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(Vector3.Cross(transform.right, Vector3.up), Vector3.up), Time.deltaTime * rotationSpeed);
        }

        MoveVector(m_velocity * Time.deltaTime);

        Vector3 a = m_angularVelocity * Time.deltaTime;
        transform.rotation *= Quaternion.Euler(a.x, a.y, a.z);
    }

    /// <summary>
    /// 壁走り更新
    /// </summary>
    private void UpdateWallRunning()
    {
        if (m_characterController.IsPlaying() == false)
        {
        }
        else if (m_characterController.CurrentPlayableTag == CharacterController.PlayableTag.Gimmick)
        {
            // ギミック操作中はなにもやらせない
            return;
        }

        CapsuleCollider capsuleCollider = gameObject.GetComponent<CapsuleCollider>();

        // The distance from the capsule centre to the bottom sphere centre, minus a 0.1 skin, is
        // used to keep the capsule just above the surface hit.
        float distance = (capsuleCollider.height * 0.5f) - capsuleCollider.radius - 0.1f;

        // 重力
        bool isHitDistance = false;

        Vector3 hitVec = Vector3.zero;

        Vector3[] rayVecList = new Vector3[]
        {
            new Vector3(0f, -1f, 0f),
            new Vector3(0f, -1f, 1f),
            new Vector3(0f, -1f, -1f),
            new Vector3(1f, -1f, 0f),
            new Vector3(-1f, -1f, 0f),
        };

        RaycastHit rayCastHit = new RaycastHit();

        // 例外ケース
        bool isWallRunning = true;
        if (isJump)
        {
            isWallRunning = false;
        }
        else if (IsDuringAttack)
        {
            isWallRunning = false;
        }
        else if (m_characterSync.Mode == GameCommon.StageMode.Aim)
        {
            isWallRunning = false;
        }

        Vector3 floorNormal = Vector3.zero;
        if (!isWallRunning)
        {
            RaycastHit hitInfo;
            if (Physics.SphereCast(transform.position, capsuleCollider.radius, Vector3.down, out hitInfo, distance + 0.3f, Physics.AllLayers, QueryTriggerInteraction.Ignore))
            {
                isHitDistance = true;
                hitVec = Vector3.down;
                rayCastHit = hitInfo;
            }
        }
        else
        {
            foreach (var item in rayVecList)
            {
                RaycastHit hitInfo;

                if (!Physics.SphereCast(transform.position, capsuleCollider.radius, transform.TransformVector(item), out hitInfo, distance + 3.5f, RayCastLayerMask))
                {
                    continue;
                }

                floorNormal += hitInfo.normal;

                // The nearest of the five casts wins. floorNormal still adds up every hit normal.
                if (isHitDistance)
                {
                    if (hitInfo.distance >= rayCastHit.distance)
                    {
                        continue;
                    }
                }

                isHitDistance = true;
                
                hitVec = transform.TransformVector(item);
                rayCastHit = hitInfo;
            }
        }

        if (isHitDistance)
        {
            float dot = Vector3.Dot(rayCastHit.normal, Vector3.up);

            // 壁走り判定
            if (!isWallRunning)
            {
                // 壁走り回避状態
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(Vector3.Cross(transform.right, Vector3.up), Vector3.up), Time.deltaTime * rotationSpeed);
                m_isWallRunning = false;
            }
            else if (dot < 0.8f)
            {
                // 壁走り状態
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(Vector3.Cross(transform.right, rayCastHit.normal), rayCastHit.normal), Time.deltaTime * rotationSpeed);

                if (!m_isWallRunning)
                {
                    // 壁走り開始
                    m_isWallRunningStart = true;
                }

                m_isWallRunning = true;
            }
            else
            {
                if (m_isWallRunning)
                {
                    // 壁走り終了
                    m_isWallRunningFinish = true;
                }

                // 壁走り解除状態
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(Vector3.Cross(transform.right, rayCastHit.normal), rayCastHit.normal), Time.deltaTime * rotationSpeed);

                m_isWallRunning = false;
            }

            // Snaps along the cast direction so the capsule rests 0.1 from the surface. A negative
            // value pulls the capsule in.
            MoveVector(hitVec.normalized * (rayCastHit.distance - 0.1f - distance));

            m_isGrounded = true;
        }
        else
        {
            m_isGrounded = false;
        }
    }

    /// <summary>
    /// 地面更新
    /// </summary>
    private void UpdateGround()
    {
        if (m_characterController.IsPlaying() == false)
        {
        }
        else if (m_characterController.CurrentPlayableTag == CharacterController.PlayableTag.Gimmick)
        {
            // ギミック操作中はなにもやらせない
            return;
        }

        CapsuleCollider capsuleCollider = gameObject.GetComponent<CapsuleCollider>();
        float h = capsuleCollider.height - capsuleCollider.radius;

        Vector3 height = Vector3.up * h;

        // キャラの足元の地面の位置
        Vector3 targetPoint = Vector3.zero;

        {
            RaycastHit hit;
            // Casts down from above the character's synced position onto layer 8 only, with a 50
            // unit range. If nothing is hit, the synced position is used as the foot point.
            if (Physics.SphereCast(m_characterSync.Position + height, capsuleCollider.radius, Vector3.down, out hit, 50f, 1 << 8))
            {
                // キャラの表面位置に修正する
                targetPoint = hit.point;
            }
            else
            {
                targetPoint = m_characterSync.Position;
            }
        }

        NavMeshHit navMeshHit;
        // Samples the nav mesh on area mask 1 << 10 within 50 units. If no nav mesh is close, the
        // position is left as it is for this frame.
        if (NavMesh.SamplePosition(transform.position, out navMeshHit, 50f, 1 << 10))
        {
            Vector3 movePosition = GetRaycastNavMesh(targetPoint, navMeshHit.position);

            // While rising, only XZ follows the nav mesh, so jumps are not snapped back down.
            if (m_velocity.y > 0f)
            {
                transform.position = new Vector3(movePosition.x, transform.position.y, movePosition.z);
                m_isGrounded = false;
            }
            else
            {
                // Within 0.1 above the nav mesh, or below it, the character snaps onto it and is
                // grounded. Higher than that, it keeps falling.
                if (transform.position.y - 0.1f <= movePosition.y)
                {
                    transform.position = movePosition;
                    m_isGrounded = true;
                }
                else
                {
                    transform.position = new Vector3(movePosition.x, transform.position.y, movePosition.z);
                    m_isGrounded = false;
                }
            }
        }
        else
        {
            return;
        }
    }

    private Vector3 GetRaycastNavMesh(Vector3 startPoint, Vector3 endPoint)
    {
        return endPoint;
    }

    /// <summary>
    /// 移動できるように調整した位置を返す
    /// </summary>
    /// <returns>The navmesh sample position.</returns>
    private Vector3 GetNavMeshSamplePosition()
    {
        NavMeshHit hit;

        // Raycast returns true when it is blocked, so the hit point becomes the furthest reachable
        // spot. If the ray is not blocked, the nearest point within 8 is used. Otherwise a point
        // 100 below is returned, far under any floor.
        if (NavMesh.Raycast(transform.position, m_characterSync.Position, out hit, NavMesh.AllAreas))
        {
            return hit.position;
        }
        else if (NavMesh.SamplePosition(transform.position, out hit, 8f, NavMesh.AllAreas))
        {
            return hit.position;
        }
        else
        {
            return transform.position + new Vector3(0f, -100f, 0f);
        }
    }

    /// <summary>
    /// キャラクターとの距離
    /// </summary>
    /// <param name="target"></param>
    /// <returns></returns>
    private float CharacterDistance(SyncData_Character target)
    {
        // Gap between capsule surfaces, not between centres, so it can go negative when
        // overlapping.
        float distance = Vector3.Distance(transform.position, target.Position);
        distance -= CharacterController.Radius;
        distance -= target.CharacterController.Radius;

        return distance;
    }

    /// <summary>
    /// 座標を更新する
    /// </summary>
    private void UpdateSyncData()
    {
        m_characterSync.Position = transform.position;
        m_characterSync.Rotation = transform.rotation;
    }

    void Awake()
    {
        rotationSpeed = 10f;
    }

    public void SetDebugTextVisible(bool visible)
    {
    }

    public void SetDebugText(string key, string text)
    {
    }

    public void ClearDebugText(string key)
    {
    }

    #region AI

    /// <summary>
    /// AI更新
    /// </summary>
    private void AIUpdate()
    {
        // メイン
        AIMainState();

        SetDebugText("StageAI"
                     ,
                     string.Format("AI main:{0}, sub:{1}", ((AI)m_aiMainState).ToString(), m_aiMainSubState));
    }

    /// <summary>
    /// AIのメインアルゴリズム
    /// </summary>
    private void AIMainState()
    {
        // Plus ultra removes the wait between attacks.
        if (m_characterSync.IsDuringPlusUltra)
        {
            m_aiDelayAttack = 0f;
        }

        if (m_aiDelayAttack > 0f)
        {
            m_aiDelayAttack -= Time.deltaTime;
        }

        switch ((AI)m_aiMainState)
        {
            // State None only starts the game with a random 0–3 s delay before the first attack.
            // It then falls through to choose a state.
            case AI.None:
                {
                    m_aiDelayAttack = UnityEngine.Random.Range(0f, 3f);
                }
                break;
            case AI.Idle:
                {
                    // ターゲットのほうに向く
                    if (AIStateIdle() == false)
                    {
                        return;
                    }
                }
                break;
            case AI.Step:
                {
                    // 横移動
                    if (AIStateStep() == false)
                    {
                        return;
                    }
                }
                break;
            case AI.SpecialMove:
                {
                    // 奥義発動
                    if (AIStateSpecialMove() == false)
                    {
                        return;
                    }
                }
                break;
            case AI.Attack:
                {
                    // 攻撃する
                    if (AIStateAttack() == false)
                    {
                        return;
                    }

                    // Reached only when the attack state has finished, which arms a 3 s wait
                    // before the next attack choice.
                    m_aiDelayAttack = 3f;
                }
                break;
            case AI.PlusUltra:
                {
                    // プラスウルトラ
                    if (AIStatePlusUltra() == false)
                    {
                        return;
                    }
                }
                break;
                
        }

        if (AIDirectionPlusUltra())
        { 
            return;
        }

        // 奥義発動する
        if (AIDirectionSpecialMove())
        {
            return;
        }

        // 攻撃する
        if (AIDirectionAttack())
        {
            return;
        }

        // 横移動する
        if (AIDirectionStep())
        {
            return;
        }

        AIMainDirection(AI.Idle, 1f);
    }

    /// <summary>
    /// AIのアイドル
    /// </summary>
    private bool AIStateIdle()
    {
        if (IsDuringTarget)
        {
            Vector3 targetLocal;
            targetLocal = transform.worldToLocalMatrix.MultiplyPoint(TargetCharacterSync.Position);
            targetLocal = new Vector3(targetLocal.x, 0, targetLocal.z);

            Vector3 positionWorld = transform.localToWorldMatrix.MultiplyPoint(targetLocal);

            Vector3 rotateVec = positionWorld - transform.position;
            float springArmPitchSpeed = 180f * Time.deltaTime;

            Quaternion wantedRotation = Quaternion.LookRotation(rotateVec, transform.up);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, wantedRotation, springArmPitchSpeed);
        }

        m_aiMainValue1 -= Time.deltaTime;
        if (m_aiMainValue1 > 0f)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// AIの移動
    /// </summary>
    private bool AIStateStep()
    {
        switch (m_aiMainSubState)
        {
            case 0:
                {
                    Send_Playable("0006", CharacterController.PlayableTag.State);

                    Vector3 vec = Vector3.zero;
                    // Random backstep in local space: up to 2 sideways and 0 to 8 backwards.
                    // UpdateVelocity then damps it out.
                    vec = new Vector3(UnityEngine.Random.Range(-2f, 2f), 0f, UnityEngine.Random.Range(0f, -8f));

                    m_velocity = transform.TransformVector(vec);

                    m_aiMainSubState++;
                    return false;
                }

            case 1:
                {
                    if (IsDuringTarget)
                    {
                        Vector3 targetLocal;
                        targetLocal = transform.worldToLocalMatrix.MultiplyPoint(TargetCharacterSync.Position);
                        targetLocal = new Vector3(targetLocal.x, 0, targetLocal.z);
                       
                        Vector3 positionWorld = transform.localToWorldMatrix.MultiplyPoint(targetLocal);

                        Vector3 rotateVec = positionWorld - transform.position;
                        float springArmPitchSpeed = 180f * Time.deltaTime;

                        Quaternion wantedRotation = Quaternion.LookRotation(rotateVec, transform.up);
                        transform.rotation = Quaternion.RotateTowards(transform.rotation, wantedRotation, springArmPitchSpeed);
                    }

                    if (CharacterController.IsPlaying("0006"))
                    {
                        return false;
                    }               
                }
                break;
        }

        return true;
    }

    /// <summary>
    /// AIの攻撃
    /// </summary>
    private bool AIStateAttack()
    {
        switch (m_aiMainSubState)
        {
            case 0:
                {
                    m_combo = 1;

                    m_aiMainSubState++;
                    return false;
                }

            case 1:
                {
                    if (CharacterSync.Tactics == (int)Tactics.Rest)
                    {
                        break;
                    }

                    if (!AttackCombo(m_combo))
                    {
                        break;
                    }

                    m_combo++;
                    m_aiMainSubState++;
                    return false;
                }

            // Waits for the queued combo skill to be sent, then loops back to queue the next
            // combo. The state ends only when AttackCombo fails or the tactics is Rest.
            case 2:     // アタック終了待ち
                {
                    if (m_attackSkillSync != null)
                    {
                        return false;
                    }

                    m_aiMainSubState = 1;
                    return false;
                }
        }

        return true;
    }

    /// <summary>
    /// AIの必殺技発動
    /// </summary>
    private bool AIStateSpecialMove()
    {
        switch (m_aiMainSubState)
        {
            case 0:
                {
                    if (CharacterSync.Tactics == (int)Tactics.Rest)
                    {
                        break;
                    }

                    int rnd = UnityEngine.Random.Range(0, 3);

                    for (int i = 1; i <= 3; ++i)
                    {
                        // Tries the three special moves starting from a random one and wrapping.
                        // For example, rnd 1 tries 3, 1, 2. It stops at the first that sends.
                        int specialMoveType = ((i + rnd) % 3) + 1;
                        if (AttackSpecialMove(specialMoveType))
                        {
                            break;
                        }
                    }

                    m_aiMainSubState++;

                    return false;
                }

            // AttackSpecialMove clears m_attackSkillSync on success, so this normally passes at
            // once.
            case 1:     // アタック開始待ち
                {
                    if (m_attackSkillSync != null)
                    {
                        return false;
                    }

                    m_aiMainSubState++;
                    return false;
                }

            case 2:     // アタック終了待ち
                {
                    if (IsDuringAttack)
                    {
                        return false;
                    }
                }
                break;
        }

        return true;
    }

    /// <summary>
    /// プラスウルトラAI
    /// </summary>
    private bool AIStatePlusUltra()
    {
        switch (m_aiMainSubState)
        {
            case 0:
                {
                    if (!CharacterSync.IsDuringPlusUltra)
                    {
                        // Waits until the network round trip actually turns plus ultra on.
                        return false;
                    }

                    m_aiMainSubState++;
                    break;
                }
        }

        return true;
    }

    /// <summary>
    /// AIの方向づけ
    /// </summary>
    /// <param name="aiState"></param>
    /// <param name="aiValue1"></param>
    /// <param name="aiValue2"></param>
    private void AIMainDirection(AI aiState, float aiValue1 = 0f, float aiValue2 = 0f)
    {
        m_aiMainState = (int)aiState;
        m_aiMainSubState = 0;

        m_aiMainValue1 = aiValue1;
        m_aiMainValue2 = aiValue2;
    }

    /// <summary>
    /// AIの攻撃方向づけ
    /// </summary>
    /// <returns></returns>
    private bool AIDirectionAttack()
    {
        if (m_aiDelayAttack > 0f)
        {
            return false;
        }

        if (!IsAttackable)
        {
            return false;
        }

        if (!IsDuringTarget)
        {
            return false;
        }

        if (CharacterSync.Tactics == (int)Tactics.Rest)
        {
            return false;
        }

        // 相手が必殺技中
        if (TargetCharacterSync.StageCharacter.IsDuringAttackSpecialMove)
        {
            return false;
        }

        // A 100% chance means the attack fires whenever the earlier checks pass. The roll is kept
        // so the rate can be tuned.
        float attackPer = 100f;

        if (UnityEngine.Random.Range(0f, 100f) > attackPer)
        {
            return false;
        }

        AIMainDirection(AI.Attack);

        return true;
    }

    /// <summary>
    /// AIのプラウルトラ方向づけ
    /// </summary>
    /// <returns></returns>
    private bool AIDirectionPlusUltra()
    {
        if (CharacterSync.Mode != GameCommon.StageMode.Normal)
        {
            return false;
        }

        if (!StageAuto.IsFullAuto)
        {
            return false;
        }

        if (CharacterSync.StageCharacter == null)
        {
            // バグ対応
            return false;
        }

        if (!CharacterSync.StageCharacter.IsPlusUltrable)
        {
            return false;
        }

        PlusUltraSend();
        AIMainDirection(AI.PlusUltra);

        return true;
    }

    /// <summary>
    /// AIの上体発動方向づけ
    /// </summary>
    /// <returns></returns>
    private bool AIDirectionSpecialMove()
    {
        if (!IsAttackable)
        {
            return false;
        }

        if (!IsDuringTarget)
        {
            return false;
        }

        if (CharacterSync.Tactics == (int)Tactics.Rest)
        {
            return false;
        }

        if (CharacterSync.Mode == GameCommon.StageMode.Normal)
        {
            if (!StageAuto.IsFullAuto)
            {
                return false;
            }
        }

        // The chance grows with SP as a share of SP + SPMax, minus 30. For example, SP equal to
        // SPMax gives 50 - 30 = 20%. Below about 43% of SPMax it never fires.
        float attackPer = 100f * CharacterSync.SP / (float)(CharacterSync.SP + CharacterSync.SPMax) - 30f;

        if (UnityEngine.Random.Range(0f, 100f) > attackPer)
        {
            return false;
        }

        AIMainDirection(AI.SpecialMove);

        return true;
    }

    /// <summary>
    /// AIの移動
    /// </summary>
    /// <returns></returns>
    private bool AIDirectionStep()
    {
        if (!IsMovable)
        {
            return false;
        }

        if (!IsDuringTarget)
        {
            return false;
        }

        // Steps are only considered when the target is within 4 units, with a 20% chance per
        // frame.
        if (Vector3.Distance(transform.position, TargetCharacterSync.Position) > 4f)
        {
            return false;
        }

        float attackPer = 20f;

        if (UnityEngine.Random.Range(0f, 100f) > attackPer)
        {
            return false;
        }

        AIMainDirection(AI.Step);

        return true;
    }
    #endregion // AI

    #region Attack

    /// <summary>
    /// 攻撃中
    /// </summary>
    public bool IsDuringAttack
    {
        get
        {
            if (m_isSendAttack)
            {
                return true;
            }

            // A playable tagged Attack counts as attacking only while it is still playing.
            if (m_characterController.IsPlaying() == false)
            {
                return false;
            }

            if (m_characterController.CurrentPlayableTag == CharacterController.PlayableTag.Attack)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// 攻撃中かみ (必殺技)
    /// </summary>
    public bool IsDuringAttackSpecialMove
    {
        get
        {
            if (!IsDuringAttack) return false;

            var attackSkillSync = AttackSkillSyncSend;
            if (attackSkillSync == null) return false;

            var skillData = attackSkillSync.SkillData;
            if (skillData == null) return false;

            if (skillData.Kind == (int)SkillType.SpecialMove) return true;
            if (skillData.Kind == (int)SkillType.SpecialMove2) return true;

            return false;
        }
    }

    /// <summary>
    /// 必殺技が発動できるか
    /// </summary>
    public bool IsAvailableAttackSpecialMove
    {
        get
        {
            // 封じ込めで禁止されている行動
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopFly))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopShif))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopGuard))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopMove))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopNeck))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopArts))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopRelease))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.InhibitionSpecialMove))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.InhibitionAll))
            {
                return false;
            }

            // With nothing playing, the special move is allowed once the status checks pass.
            if (m_characterController.IsPlaying() == false)
            {
                return true;
            }

            // 最優先ステートが必殺技などであれば攻撃を許可しない
            if (m_characterController.IsPlaying("1020")         // 360度回転切り
                || m_characterController.IsPlaying("1021")      // 真空ブレード
                || m_characterController.IsPlaying("1022")      // 薙ぎ払い切り
                || m_characterController.IsPlaying("1023")      // 回し蹴り
                || m_characterController.IsPlaying("1024")      // しゃがみ蹴り
                || m_characterController.IsPlaying("1025")      // 払い蹴り
                || m_characterController.IsPlaying("1026")      // 叩き蹴り
                || m_characterController.IsPlaying("1027")      // 突き蹴り
                || m_characterController.IsPlaying("1028")      // 覇気弾
                || m_characterController.IsPlaying("1029")      // 魔弾
                || m_characterController.IsPlaying("2000")      // 攻撃くらい近
                || m_characterController.IsPlaying("2001")      // 攻撃くらい遠
                || m_characterController.IsPlaying("2002")      // 攻撃吹き飛び
                || m_characterController.IsPlaying("2003")
                || m_characterController.IsPlaying("2004")
                || m_characterController.IsPlaying("2005")
                || m_characterController.IsPlaying("2006")
                || m_characterController.IsPlaying("2007")
                || m_characterController.IsPlaying("2008")
                || m_characterController.IsPlaying("2009")
                || m_characterController.IsPlaying("death")     // 死亡
                || m_characterController.IsPlaying("3000")      // 自爆
                || m_characterController.IsPlaying("3001")      // 呪い
                || m_characterController.IsPlaying("3002")      // 攻撃力ダウン
                || m_characterController.IsPlaying("3003")
                || m_characterController.IsPlaying("3004")      // HP回復
                || m_characterController.IsPlaying("3005")      // SP回復
                || m_characterController.IsPlaying("3006")      // 状態異常回復
                || m_characterController.IsPlaying("3007")      // 攻撃力アップ
                || m_characterController.IsPlaying("3008")      // 防御力アップ
                || m_characterController.IsPlaying("3009"))     // 攻撃回数アップ
            {
                // 攻撃付加しない
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// AIが攻撃できる状態かみ
    /// </summary>
    public bool IsAttackable
    {
        get
        {
            // 封じ込めで禁止されている行動
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopFly))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopShif))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopGuard))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopMove))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopNeck))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopArts))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopRelease))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.InhibitionSpecialMove))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.InhibitionAll))
            {
                return false;
            }

            if (CharacterSync.HP <= 0)
            {
                return false;
            }

            if (m_characterController.IsPlaying() == false)
            {
            }
            else if (m_characterController.CurrentPlayableTag == CharacterController.PlayableTag.Gimmick)
            {
                return false;
            }

            // 最優先ステートが攻撃だったら攻撃付加しない
            if (m_characterController.IsPlaying("0004")         // 回避
                || m_characterController.IsPlaying("0006")      // ステップ (仙星)
                || m_characterController.IsPlaying("2000")      // 攻撃くらい近
                || m_characterController.IsPlaying("2001")
                || m_characterController.IsPlaying("2002")      // 吹き飛び
                || m_characterController.IsPlaying("2002_2")    // 吹き飛び
                || m_characterController.IsPlaying("2003")
                || m_characterController.IsPlaying("2004")
                || m_characterController.IsPlaying("2005")
                || m_characterController.IsPlaying("1020")      // 360度回転切り
                || m_characterController.IsPlaying("1021")      // 真空ブレード
                || m_characterController.IsPlaying("1022")      // 薙ぎ払い切り
                || m_characterController.IsPlaying("3000")      // 自爆
                || m_characterController.IsPlaying("death"))    // 死亡
            {
                // 攻撃付加しない
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// AIがプラスウルトラできる状態かみ
    /// </summary>
    public bool IsPlusUltrable
    {
        get
        {
            // 封じ込めで禁止されている行動
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopFly))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopShif))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopGuard))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopMove))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopNeck))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopArts))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopRelease))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.InhibitionSpecialMove))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.InhibitionAll))
            {
                return false;
            }

            if (CharacterSync.HP <= 0)
            {
                return false;
            }

            if (CharacterSync.IsPlusUltraMax == false)
            {
                return false;
            }

            if (CharacterSync.IsDuringPlusUltra)
            {
                return false;
            }

            if (IsDuringDamage)
            {
                return false;
            }

            if (IsDuringAttackSpecialMove)
            {
                return false;
            }

            return true;
        }
    }

    private bool AttackCombo(int combo = 0)
    {
        if (m_attackSkillSync != null)
        {
            return false;
        }

        // combo 0 means "continue from the playing motion". 1000 to 1004 lead to the next step,
        // and the last step 1005 ends the chain.
        if (combo == 0)
        {
            combo = 1;

            if (m_characterController.IsPlaying("1000"))
            {
                combo = 2;
            }
            else if (m_characterController.IsPlaying("1001"))
            {
                combo = 3;
            }
            else if (m_characterController.IsPlaying("1002"))
            {
                combo = 4;
            }
            else if (m_characterController.IsPlaying("1003"))
            {
                combo = 5;
            }
            else if (m_characterController.IsPlaying("1004"))
            {
                combo = 6;
            }
            else if (m_characterController.IsPlaying("1005"))
            {
                return false;
            }
        }

        // 名前からスキルのシンクデータ取得
        m_attackSkillSync = CharacterSync.GetComboSkillSync(combo);
        if (m_attackSkillSync == null)
        {
            return false;
        }

        return true;
    }

    public bool AttackSpecialMove(int index)
    {
        // 名前からスキルのシンクデータ取得
        SyncData_ActiveSkill skillSync = CharacterSync.GetSpecialMoveSkillSync(index);
        if (skillSync == null)
        {
            return false;
        }

        SkillData skillData = skillSync.SkillData;
        if (skillData == null)
        {
            return false;
        }

        if (AttackSend(skillSync))
        {
            m_attackSkillSync = null;
            return true;
        }

        return false;
    }

    public bool IsDuringSpecialMove(int index)
    {
        if (!IsDuringAttackSpecialMove) return false;
        if (AttackSkillSync == null) return false;

        if (AttackSkillSync != CharacterSync.GetSpecialMoveSkillSync(index)) return false;
        return true;
    }


    /// <summary>
    /// 攻撃更新
    /// </summary>
    private void AttackUpdate()
    {
        if (m_attackSkillSync == null)
        {
            return;
        }

        // 攻撃不可能であったらアタック状態を打ち消す
        if (!IsAttackable)
        {
            m_attackSkillSync = null;
            return;
        }

        if (TargetCharacterSync == null)
        {
            m_attackSkillSync = null;
            return;
        }

        Vector3 targetPosition = TargetCharacterSync.Position;

        // Range is compared against the surface gap, not the centres. Out of range, the character
        // walks toward the target at MoveSpeed and turns up to 720°/s, without overshooting the
        // target.
        float skillRange = m_attackSkillSync.SkillData.AttackRange;
        float distance = Vector3.Distance(transform.position, targetPosition);
        distance -= CharacterController.Radius;
        distance -= TargetCharacterSync.CharacterController.Radius;

        // 自分から相手に向かって近づくように補完
        if (distance <= skillRange)
        {
            // スキルの適用範囲内であったらスキルを発動
            if (AttackSend(m_attackSkillSync))
            {
                m_attackSkillSync = null;
                return;
            }
        }

        // 移動不能だったら近づくのやめる
        if (!IsMovable)
        {
            return;
        }

        Vector3 targetLocal;
        targetLocal = transform.worldToLocalMatrix.MultiplyPoint(targetPosition);
        targetLocal = new Vector3(targetLocal.x, 0, targetLocal.z);

        Vector3 positionWorld;
        positionWorld = transform.localToWorldMatrix.MultiplyPoint(targetLocal);

        Vector3 rotateVec = positionWorld - transform.position;

        float distVec = Time.deltaTime * CharacterSync.MoveSpeed;
        float springArmPitchSpeed = Time.deltaTime * 720f;

        Quaternion wantedRotation = Quaternion.LookRotation(rotateVec, transform.up);
        transform.rotation = Quaternion.RotateTowards(transform.rotation, wantedRotation, springArmPitchSpeed);

        if (rotateVec.magnitude > distVec)
        {
            rotateVec = rotateVec.normalized * distVec;
        }

        MoveVector(rotateVec);

        m_isMoving = true;
    }

    /// <summary>
    /// 攻撃送信
    /// </summary>
    private bool AttackSend(SyncData_ActiveSkill skillSync)
    {
        // m_isSendAttack stays true from send until AttackRecv or its delayed callback clears it.
        // It blocks a second send and makes IsDuringAttack true in between.
        if (m_isSendAttack)
        {
            return false;
        }

        if (skillSync == null)
        {
            return false;
        }

        switch (skillSync.SkillData.Kind)
        {
            case (int)SkillType.SpecialMove:
            case (int)SkillType.SpecialMove2:
                {
                    // 必殺技が発動できない
                    if (!IsAvailableAttackSpecialMove)
                    {
                        return false;
                    }
                }
                break;
            default:
                {
                    // 攻撃できない状態
                    if (!IsAttackable)
                    {
                        return false;
                    }

                    // 攻撃中
                    if (IsDuringAttack)
                    {
                        return false;
                    }
                }
                break;
        }

        // SP is spent here on the sender before the echo. It is not refunded if AttackRecv fails
        // to find the skill.
        int spCost = CharacterSync.GetSPCost(skillSync.SkillData.SP);

        // SPが足りない
        if (spCost > CharacterSync.SP)
        {
            return false;
        }

        // スキルの消費SP
        CharacterSync.SP -= spCost;

        m_isSendAttack = true;

        IsComboInputTime = false;
        PhotonView_Character.Send_CharacterAttack((int)CharacterSync.SyncID, skillSync.SyncKey);

        return true;
    }

    /// <summary>
    /// 攻撃受信
    /// </summary>
    /// <param name="syncID"></param>
    public void AttackRecv(string syncID)
    {
        // ID化したスキルのシンクデータを取得
        SyncData_ActiveSkill skillSync = CharacterSync.GetActiveSkillSync(syncID);
        if (skillSync == null)
        {
            m_isSendAttack = false;
            return;
        }

        // スキルデータ
        SkillData skillData = skillSync.SkillData;
        if (skillData == null)
        {
            m_isSendAttack = false;
            return;
        }

        if (CharacterSync.IsOur)
        {
            StageLog.AddSkillInfo(skillData.CN);
        }

        bool isSpecialMoveAction = false;
        if (skillSync.EnergyData != null)
        {
            // The special move event is only used offline. Online the attack plays at once, and
            // AttackSkillSync stays on the old skill until the event callback runs.
            if (PhotonNetwork.offlineMode)
            {
                if (skillData.Kind == (int)SkillType.SpecialMove2)
                {
                    // 百式演出を出す
                    isSpecialMoveAction = true;
                }
            }
        }

        if (isSpecialMoveAction)
        {
            StageEventManager.CharacterSpecialMove(CharacterSync, skillSync, () =>
            {
                // 再生
                m_isSendAttack = false;
                CharacterController.Play(skillSync.SkillData.PlayableName, CharacterController.PlayableTag.Attack);
                AttackSkillSync = skillSync;
            });
        }
        else
        {
            m_isSendAttack = false;

            // 再生
            CharacterController.Play(skillSync.SkillData.PlayableName, CharacterController.PlayableTag.Attack);
            AttackSkillSync = skillSync;
        }

        // AttackSkillSyncSend is set straight away, even when AttackSkillSync is delayed.
        // IsDuringAttackSpecialMove relies on it.
        AttackSkillSyncSend = skillSync;

        if (skillData.Kind == (int)SkillType.SpecialMove || skillData.Kind == (int)SkillType.SpecialMove2)
        {
            // ログ
            StageLogManager.AddLog(StageLogType.LogActiveSkill, CharacterSync, skillSync);
        }
    }

    #endregion // Attack

    #region Damage

    /// <summary>
    /// ダメージ状態かみ
    /// </summary>
    public bool IsDuringDamage
    {
        get
        {
            if (m_characterController.IsPlaying("2000")         // 攻撃くらい近
                || m_characterController.IsPlaying("2001")      // 攻撃くらい遠
                || m_characterController.IsPlaying("2002")      // 攻撃吹き飛び
                || m_characterController.IsPlaying("2003")
                || m_characterController.IsPlaying("2004")
                || m_characterController.IsPlaying("2005")
                || m_characterController.IsPlaying("2006")
                || m_characterController.IsPlaying("2007")
                || m_characterController.IsPlaying("2008")
                || m_characterController.IsPlaying("2009")
                || m_characterController.IsPlaying("death"))    // 死亡
            {
                return true;
            }

            return false;
        }
    }

    public bool IsAvailableAvoid
    {
        get
        {
            if (IsDuringDamage)
            {
                return false;
            }

            // 封じ込めで禁止されている行動
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopFly))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopShif))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopGuard))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopMove))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopNeck))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopArts))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopRelease))
            {
                return false;
            }

            return true;
        }
    }

    public bool IsAvailableGuard
    {
        get
        {
            if (IsDuringDamage)
            {
                return false;
            }

            // 封じ込めで禁止されている行動
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopFly))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopShif))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopGuard))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopMove))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopNeck))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopArts))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopRelease))
            {
                return false;
            }

            return true;
        }
    }

    public void Damage()
    {
        string animName = string.Empty;

        animName = "2001";

        if (string.IsNullOrEmpty(animName))
        {
            return;
        }

        Send_Playable(animName, CharacterController.PlayableTag.State);
    }

    /// <summary>
    /// ダメージ
    /// </summary>
    public void Damage(StageCharacter attackCharacter, CharacterDamageType damageType = CharacterDamageType.Blow01, float damageRate = 100f)
    {
        // 操作権を持たないキャラは無視
        if (!CharacterSync.IsOwner)
        {
            return;
        }

        // 死亡してたらなにもしない
        if (CharacterSync.HP <= 0)
        {
            return;
        }

        // 同じチームからの攻撃はなにもしない
        if (CharacterSync.Team == attackCharacter.CharacterSync.Team)
        {
            return;
        }

        // 無敵の間はなにもしない
        if (IsInvincible)
        {
            return;
        }

        // AttackSkillSync is read without a null check, so the attacker must have received an
        // attack through AttackRecv before any hit lands.
        SyncData_ActiveSkill attackSkillSync = attackCharacter.AttackSkillSync;
        SkillData skillData = attackSkillSync.SkillData;

        if (skillData == null)
        {
            return;
        }

        float avoidProbability = AvoidProbabilityCalc(attackCharacter, this);
        float guardProbability = GuardProbabilityCalc(attackCharacter, this);
        float criticalProbability = CriticalProbabilityCalc(attackCharacter, this);

        #region スキルボーナス

        // 攻撃側のスキル効果
        avoidProbability += skillData.CorrectionAvoid;
        guardProbability += skillData.CorrectionGuard;
        criticalProbability += skillData.CorrectionCritical;

        avoidProbability += CharacterSync.GetPassiveSkillEffectValue((int)EffectType.Avo2);
        if (skillData.Range == (int)SkillRangeType.Short)
        {
            avoidProbability += CharacterSync.GetPassiveSkillEffectValue((int)EffectType.Avo2Short);
        }
        if (skillData.Range == (int)SkillRangeType.Mid)
        {
            avoidProbability += CharacterSync.GetPassiveSkillEffectValue((int)EffectType.Avo2Mid);
        }
        if (skillData.Range == (int)SkillRangeType.Far)
        {
            avoidProbability += CharacterSync.GetPassiveSkillEffectValue((int)EffectType.Avo2Far);
        }

        guardProbability += CharacterSync.GetPassiveSkillEffectValue((int)EffectType.Guard2);
        if (skillData.Range == (int)SkillRangeType.Short)
        {
            guardProbability += CharacterSync.GetPassiveSkillEffectValue((int)EffectType.Guard2Short);
        }
        if (skillData.Range == (int)SkillRangeType.Mid)
        {
            guardProbability += CharacterSync.GetPassiveSkillEffectValue((int)EffectType.Guard2Mid);
        }
        if (skillData.Range == (int)SkillRangeType.Far)
        {
            guardProbability += CharacterSync.GetPassiveSkillEffectValue((int)EffectType.Guard2Far);
        }

        // 防御側のスキル効果
        criticalProbability += attackCharacter.CharacterSync.GetPassiveSkillEffectValue((int)EffectType.Critical1);

        bool isWeak = IsWeakAttr((int)CharacterSync.Attr, skillData.Attr);
        bool isStrong = IsStrongAttr((int)CharacterSync.Attr, skillData.Attr);
        #endregion // スキルボーナス

        #region ダメージ計算とダメージログ送信 (初回のみ)

        // 攻撃を計算して、それが回避したか
        bool isAvoid = false;
        if (IsAvailableAvoid)
        {
            isAvoid = UnityEngine.Random.Range(0f, 100f) < avoidProbability;
        }

        // 攻撃を計算して、それが防御に成功したか
        bool isGuard = false;
        if (IsAvailableGuard)
        {
            isGuard = UnityEngine.Random.Range(0f, 100f) < guardProbability;
        }

        // 攻撃を計算して、それがクリティカルヒットか
        bool isCritical = UnityEngine.Random.Range(0f, 100f) < criticalProbability;

        // 回避していたらなし
        bool isSuperArmor = false;
        if (!isAvoid)
        {
            // スーパーアーマー率
            isSuperArmor = UnityEngine.Random.Range(0f, 100f) < CharacterSync.GetPassiveSkillEffectValue((int)EffectType.SuperArmor);

            // 仙武奥義はスーパーアーマーと無敵を兼ね備えているためスーパーアーマーを強制してる
            if (IsSpArmor)
            {
                // スーパーアーマーを強制
                isSuperArmor = true;
            }
        }

        // 待機中でなければ向きを変えない
        bool isOldDamage = false;

        // モーション決めたりパラメータ決める
        int damageEffect = 0;
        Vector3 velocity = Vector3.zero;
        string animName = string.Empty;
        // Super armor takes priority over avoid and guard for the effect and push back. It is only
        // rolled when the hit was not avoided, so it never combines with avoid.
        if (isSuperArmor)
        {
            damageEffect = 5;
            velocity = new Vector3(0f, 0f, 1f);
        }
        else if (isAvoid)
        {
            // ダメージエフェクト
            if (CharacterSync.Team == (int)StageCamp.Leader)
            {
                damageEffect = 4;
            }
            else
            {
                damageEffect = 6;
            }

            // 回避がヒットした
            if (CharacterController.IsPlaying("0000"))
            {
                velocity = new Vector3(UnityEngine.Random.Range(-4f, 4f), 0f, UnityEngine.Random.Range(0f, -4f));
                velocity = velocity.normalized * 8f;

                animName = "0006";
            }
            else
            {
                isOldDamage = true;
            }
        }
        else if (isGuard)
        {
            damageEffect = 5;

            if (CharacterController.IsPlaying("0000"))
            {
                velocity = new Vector3(0f, 0f, 1f);
                animName = "0004";
            }
            else
            {
                isOldDamage = true;
            }
        }
        else
        {
            // 被ダメージ
            if (damageType == CharacterDamageType.Blow01)
            {
                damageEffect = 1;
                velocity = new Vector3(0f, 0f, 2f);
                animName = "2000";
            }
            else if (damageType == CharacterDamageType.Blow02)
            {
                damageEffect = 3;
                velocity = new Vector3(0f, 0f, 4f);
                animName = "2001";
            }
            else if (damageType == CharacterDamageType.Blow03)
            {
                damageEffect = 3;
                velocity = new Vector3(0f, 4f, 8f);
                animName = "2002";
            }
            else if (damageType == CharacterDamageType.Blow04)
            {
                damageEffect = 3;
                velocity = new Vector3(0f, 8f, 16f);
                animName = "2002";
            }
        }

        int damage = DamageCalc(attackCharacter, this);
        damage = (int)((float)damage * damageRate / 100f);

        // プラウルトラ中はボーナス
        if (attackCharacter.CharacterSync.IsDuringPlusUltra)
        {
            // The attacker's plus ultra bonus is applied before avoid, guard and critical, so it
            // is halved or doubled along with the rest.
            damage = (int)(damage * PhotonView_Room.RoomData.PlusUltraChainBonus);
        }

        // 回避であればダメージなし
        if (isAvoid)
        {
            damage = 0;
        }
        else if (isGuard)
        {
            damage = damage / 2;
        }
        else if (isCritical)
        {
            damage = damage * 2;
        }

        // スキル効果
        float effect = 0f;
        if (isCritical)
        {
            effect += attackCharacter.CharacterSync.GetPassiveSkillEffectValue((int)EffectType.Def5Up) / 100f;
        }

        if (skillData.Kind == (int)SkillType.Normal)
        {
            effect += attackCharacter.CharacterSync.GetPassiveSkillEffectValue((int)EffectType.Def3Atk) / 100f;
            effect -= CharacterSync.GetPassiveSkillEffectValue((int)EffectType.Def3) / 100f;
        }
        else
        {
            effect += attackCharacter.CharacterSync.GetPassiveSkillEffectValue((int)EffectType.Def4Sp) / 100f;
            effect -= CharacterSync.GetPassiveSkillEffectValue((int)EffectType.Def4) / 100f;
        }

        if (skillData.Range == (int)SkillRangeType.Short)
        {
            effect -= CharacterSync.GetPassiveSkillEffectValue((int)EffectType.Def4Short) / 100f;
        }
        else if (skillData.Range == (int)SkillRangeType.Mid)
        {
            effect -= CharacterSync.GetPassiveSkillEffectValue((int)EffectType.Def4Mid) / 100f;
        }
        else if (skillData.Range == (int)SkillRangeType.Far)
        {
            effect -= CharacterSync.GetPassiveSkillEffectValue((int)EffectType.Def4Far) / 100f;
        }

        if (CharacterSync.Attr == (int)Element.Fire)
        {
            effect += attackCharacter.CharacterSync.GetPassiveSkillEffectValue((int)EffectType.Def6Fire) / 100f;
        }
        else if (CharacterSync.Attr == (int)Element.Water)
        {
            effect += attackCharacter.CharacterSync.GetPassiveSkillEffectValue((int)EffectType.Def6Water) / 100f;
        }
        else if (CharacterSync.Attr == (int)Element.Earth)
        {
            effect += attackCharacter.CharacterSync.GetPassiveSkillEffectValue((int)EffectType.Def6Earth) / 100f;
        }
        else if (CharacterSync.Attr == (int)Element.Thunder)
        {
            effect += attackCharacter.CharacterSync.GetPassiveSkillEffectValue((int)EffectType.Def6Thunder) / 100f;
        }
        else if (CharacterSync.Attr == (int)Element.Wind)
        {
            effect += attackCharacter.CharacterSync.GetPassiveSkillEffectValue((int)EffectType.Def6Wind) / 100f;
        }

        if (effect < -1f)
        {
            effect = -1f;
        }

        // effect is a signed multiplier on top of the damage, kept at -1 or above so the extra can
        // cancel the damage but never turn it into healing. For example, damage 100 with effect
        // -0.3 gives damageL -30, so HP drops by 70.
        int damageL = (int)(damage * effect);

        // HPを減らす
        CharacterSync.HP -= damage + damageL;

        // 死んでたら吹き飛びを確定する
        if (CharacterSync.HP <= 0)
        {
            if (animName != "2002")
            {
                damageEffect = 3;
                velocity = new Vector3(0f, 4f, 8f);
                animName = "2002";
            }
        }

        // The displayed number includes a reduction from effect but leaves out an increase. The
        // increase travels separately as damageL, Send_Damage's damage bonus.
        int damageS = (damageL < 0) ? damage + damageL : damage;

        if (isWeak)
        {
            Send_Damage(damageS, (IsEnemy) ? (int)DamageNumberType.ReceiveStrongEnemy : (int)DamageNumberType.ReceiveStrongPlayer, damageEffect, isCritical, damageL, skillData.Attr, (int)AttributeRelation.Strong);
        }
        else if (isStrong)
        {
            Send_Damage(damageS, (IsEnemy) ? (int)DamageNumberType.ReceiveWeakEnemy : (int)DamageNumberType.ReceiveWeakPlayer, damageEffect, isCritical, damageL, skillData.Attr, (int)AttributeRelation.Weak);
        }
        else
        {
            Send_Damage(damageS, (IsEnemy) ? (int)DamageNumberType.ReceiveEnemy : (int)DamageNumberType.ReceivePlayer, damageEffect, isCritical, damageL, 0, 0);
        }
        
        #endregion // ダメージ (初回のみ)

        #region モーション調整

        // もし浮遊中なら強制的に浮かしておく
        if (!m_isGrounded)
        {
            animName = "2002";
        }
        else if (m_characterController.IsPlaying("2003"))
        {
            animName = string.Empty;
        }
        else if (m_characterController.IsPlaying("2004"))
        {
            animName = string.Empty;
        }
        else if (m_characterController.IsPlaying("2005"))
        {
            animName = string.Empty;
        }
        else if (m_characterController.IsPlaying("2006"))
        {
            animName = string.Empty;
        }

        if (!string.IsNullOrEmpty(animName))
        {
            Send_Playable(animName, CharacterController.PlayableTag.State);
        }

        #endregion // モーション調整

        // プラウルトラゲージ増やす
        {
            // プラウルトラが発動していたら回数増えない
            if (attackCharacter.CharacterSync.IsPlusUltraMax)
            {
            }
            else if(attackCharacter.CharacterSync.IsDuringPlusUltra)
            {
            }
            else
            {
                attackCharacter.CharacterSync.PlusUltra += 0.1f;

                if (attackCharacter.CharacterSync.IsOur)
                {
                    if (attackCharacter.CharacterSync.IsPlusUltraMax)
                    {
                        SEManager.Play("se129");
                    }
                }
            }
        }

        // 方向決める
        {
            // The push back is built in the attacker's yaw frame, with the attacker to target
            // direction flattened on the attacker's local Y. Local z of velocity therefore pushes
            // the target away from the attacker.
            Vector3 pointLocal = attackCharacter.transform.worldToLocalMatrix.MultiplyPoint(transform.position);
            pointLocal.y = 0f;
            Vector3 point = attackCharacter.transform.localToWorldMatrix.MultiplyPoint(pointLocal);

            Vector3 subVec = point - attackCharacter.transform.position;

            Quaternion rotation = Quaternion.LookRotation(subVec);
            Matrix4x4 m = Matrix4x4.identity;
            m.SetTRS(Vector3.zero, rotation, Vector3.one);

            m_velocity = m.MultiplyVector(velocity);

            if (isSuperArmor)
            {
            }
            else if (isOldDamage)
            {
            }
            else
            {
                transform.LookAt(attackCharacter.transform);
            }

            if (isAvoid)
            {
                // 回避
                StageSkillManager.ActivateDefAvoid(attackCharacter.CharacterSync, CharacterSync);
            }
            else
            {
                // 攻撃が当たる
                StageSkillManager.ActivateAtkHit(skillData, attackCharacter.CharacterSync, CharacterSync);

                // 防御側はダメージを受けた
                StageSkillManager.ActivateDefHit(attackCharacter.CharacterSync, CharacterSync);
            }

            if (isCritical)
            {
                // 攻撃が当たる(クリティカル)
                StageSkillManager.ActivateAtkHitCri(skillData, attackCharacter.CharacterSync, CharacterSync);

                // 防御側がダメージを受けた(クリティカル)
                StageSkillManager.ActivateDefHitCri(attackCharacter.CharacterSync, CharacterSync);
            }

            if (isGuard)
            {
                // 防御した
                StageSkillManager.ActivateDefGuard(attackCharacter.CharacterSync, CharacterSync);
            }

            // ダメージを受けて発動するパッシブスキル
            StageSkillManager.ActivateUnderHPRate(CharacterSync);
        }
    }

    /// <summary>
    /// ダメージ通知送信
    /// </summary>
    /// <param name="numberValue"></param>
    /// <param name="numberType"></param>
    /// <param name="bCritical"></param>
    public void Send_Damage(int numberValue, int numberType, int damageEffect, bool bCritical, int damageBonus = 0, int attr = 0, int attrRelated = 0)
    {
        PhotonView_Character.Send_Damage((int)CharacterSync.SyncID, numberValue, numberType, damageEffect, bCritical, damageBonus, attr, attrRelated);
    }

    /// <summary>
    /// ダメージ通知
    /// </summary>
    /// <param name="numberValue"></param>
    /// <param name="numberType"></param>
    /// <param name="bCritical"></param>
    public void Recv_Damage(int numberValue, int numberType, int damageEffect, bool bCritical, int attr = 0, int attrRelated = 0, int damageBonus = 0)
    {
        if (numberValue != 0)
        {
            DamageNumberManager.NumberDisplay(this
                                              ,
                                              numberValue
                                              ,
                                              numberType
                                              ,
                                              bCritical
                                              ,
                                              attr
                                              ,
                                              attrRelated
                                              ,
                                              damageBonus);

            //ダメージが発生した時点でステータスパネルを振動させる
            if (CharacterSync.SyncID == PhotonView_Character.CharacterSyncID_Leader)
            {
                StagePlayerStatus.Shake(1);
            }
            else if (CharacterSync.SyncID == PhotonView_Character.CharacterSyncID_SideKick01)
            {
                StagePlayerStatus.Shake(2);
            }
            else if (CharacterSync.SyncID == PhotonView_Character.CharacterSyncID_SideKick02)
            {
                StagePlayerStatus.Shake(3);
            }
        }
        
        if (damageEffect == 1)
        {
            EffectManager.Play("Fx_Blow_Punch_Small01", LookAt.gameObject);
        }
        else if (damageEffect == 3)
        {
            EffectManager.Play("Fx_Blow_Punch_Big01", LookAt.gameObject);
        }
        else if (damageEffect == 5)
        {
            GameObject block = EffectManager.Play("Fx_guard", this.gameObject);
        }
        else if (damageEffect == 4)
        {
            DamageNumberManager.EffectDisplay(this, "StageAvoidance");
        }
        else if (damageEffect == 6)
        {
            DamageNumberManager.EffectDisplay(this, "StageMISS");
        }
    }

    public int DamageCalc(StageCharacter atkCharacter, StageCharacter defCharacter)
    {
        // キャラクターの攻撃力を基本にする
        SkillData atkSkillData = atkCharacter.AttackSkillSync.SkillData;
        if (atkSkillData == null)
            return 0;

        // 属性相性
        int atkAttr = atkSkillData.Attr;

        // 攻撃者のスキル等で攻撃力を決める数値
        float atkRate = (float)atkSkillData.AttackPower / 100f + UnityEngine.Random.Range(-0.01f, 0.01f);

        if (atkCharacter.IsEnemy)
        {
            // NPCスキル効果によるダメージ補正
            if (atkSkillData.Kind == (int)SkillType.SpecialMove)
            {
                atkRate *= 0.6F;
            }
            else if (atkSkillData.Kind == (int)SkillType.SpecialMove2)
            {
                atkRate *= 0.5F;
            }
        }

        // 各ステータス Atk(Offence)/Def(Diffence) 
        float atk;
        if (atkCharacter.IsEnemy)
        {
            atk = (int)atkCharacter.CharacterSync.Atk * 100f;
        }
        else
        {
            atk = (int)atkCharacter.CharacterSync.Atk * 100f;     // 攻撃者の攻撃力
        }

        float def;
        if (atkCharacter.IsEnemy)
        {
            def = (int)defCharacter.CharacterSync.Def * 100f;
        }
        else
        {
            def = (int)defCharacter.CharacterSync.Def * 100f;   // 防御者の防御力
        }

        // 各効果値
        // 属性相性
        float attr = 1f;

        // 属性有利/不利対応
        if (IsWeakAttr((int)defCharacter.CharacterSync.Attr, atkAttr))
        {
            // On a favourable matchup the multiplier grows by 0.1 for each matched attribute the
            // attacker holds. For example, 3 matches give attr 1.3. An unfavourable matchup is a
            // flat -0.15 whatever the count.
            attr += atkCharacter.CharacterSync.GetAttrMatchedCount(atkAttr) * 0.1f;
        }
        else if (IsStrongAttr((int)defCharacter.CharacterSync.Attr, atkAttr))
        {
            attr -= 0.15f;
        }

        // 一致ダメージアップ
        if (atkCharacter.CharacterSync.GetAttrMatchedCount(atkAttr) >= 2)
        {
            atkRate += atkCharacter.CharacterSync.GetAttrMatchedCount(atkAttr) * 0.02f;
        }

        // Damage is atkRate * atk² / (atk + def) * attr, so defence only dilutes attack. For
        // example, atk 100, def 100, atkRate 1.0 and attr 1.0 give 100*100/200 = 50. If atk and
        // def are both 0, this divides zero by zero.
        return (int)(atkRate * atk * atk / (atk + def) * attr);
    }

    /// <summary>
    /// 回避確率計算
    /// </summary>
    /// <param name="atkCharacter"></param>
    /// <param name="defCharacter"></param>
    /// <returns></returns>
    public float AvoidProbabilityCalc(StageCharacter atkCharacter, StageCharacter defCharacter)
    {
        float atkHit = (int)atkCharacter.CharacterSync.Hit;
        float atkAvo = (int)defCharacter.CharacterSync.Avo;
        // The share of Avo in Avo + Hit, minus a 25-point floor, then clamped to 0..100. For
        // example, Avo 50 and Hit 50 give 50 - 25 = 25%. If both are 0, the result is NaN. Clamp
        // passes the NaN through, and then no roll can beat it.
        float percentage = 100f * atkAvo / (atkAvo + atkHit) - 25f;

        percentage = Mathf.Clamp(percentage, 0f, 100f);

        return percentage;
    }

    /// <summary>
    /// ガード確率計算
    /// </summary>
    /// <param name="atkCharacter"></param>
    /// <param name="defCharacter"></param>
    /// <returns></returns>
    public float GuardProbabilityCalc(StageCharacter atkCharacter, StageCharacter defCharacter)
    {
        float atkHit = (int)atkCharacter.CharacterSync.Hit;
        float atkDef = (int)defCharacter.CharacterSync.Def;
        // Same shape as avoid but with a 40-point floor. For example, Def 60 and Hit 40 give 60 -
        // 40 = 20% guard.
        float percentage = 100f * atkDef / (atkDef + atkHit) - 40f;

        percentage = Mathf.Clamp(percentage, 0f, 100f);

        return percentage;
    }

    /// <summary>
    /// クリティカル確率計算
    /// </summary>
    /// <param name="atkCharacter"></param>
    /// <param name="defCharacter"></param>
    /// <returns></returns>
    public float CriticalProbabilityCalc(StageCharacter atkCharacter, StageCharacter defCharacter)
    {
        float atkLuk = (int)atkCharacter.CharacterSync.Luk;
        float atkLuk2 = (int)defCharacter.CharacterSync.Luk;
        // Attacker luck against defender luck, minus 40. For example, equal luck gives 50 - 40 =
        // 10% critical.
        float percentage = 100f * atkLuk / (atkLuk + atkLuk2) - 40f;      // 防御側の運も影響する

        percentage = Mathf.Clamp(percentage, 0f, 100f);

        return percentage;
    }

    /// <summary>
    /// 相性が不利か
    /// </summary>
    public bool IsWeakAttr(int attr1, int attr2)
    {
        switch (attr1)
        {
            // 火は土に不利
            case (int)Element.Fire: { return (attr2 == (int)Element.Earth); }
            // 水は火に不利
            case (int)Element.Water: { return (attr2 == (int)Element.Fire); }
            // 土は水に不利
            case (int)Element.Earth: { return (attr2 == (int)Element.Water); }
            // 雷は風に不利
            case (int)Element.Thunder: { return (attr2 == (int)Element.Wind); }
            // 風は雷に不利
            case (int)Element.Wind: { return (attr2 == (int)Element.Thunder); }
            default: { return false; }
        }
    }

    /// <summary>
    /// 相性が有利か
    /// </summary>
    public bool IsStrongAttr(int attr1, int attr2)
    {
        switch (attr1)
        {
            // 火は水に有利
            case (int)Element.Fire: { return (attr2 == (int)Element.Water); }
            // 水は土に有利
            case (int)Element.Water: { return (attr2 == (int)Element.Earth); }
            // 土は火に有利
            case (int)Element.Earth: { return (attr2 == (int)Element.Fire); }
            default: { return false; }
        }
    }

    #endregion //Damage

    #region Move

    /// <summary>
    /// 移動できるか
    /// </summary>
    protected bool IsMovable
    {
        get
        {
            // 封じ込めで禁止されている行動
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopFly))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopShif))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopGuard))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopMove))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopNeck))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopArts))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopRelease))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.StopActsAll))
            {
                return false;
            }
            if (CharacterSync.IsPassiveSkill((int)EffectType.Stagnation))
            {
                return false;
            }

            if (m_characterController.IsPlaying() == false)
            {
                return true;
            }

            // Idle, walk, run, dash, jump and stop motions allow movement. Any other playing
            // motion blocks it.
            if (m_characterController.CurrentPlayableTag == CharacterController.PlayableTag.Gimmick
                && m_characterController.IsPlaying())
            {
                return false;
            }

            if (m_characterController.IsPlaying("0000")         //待機
                || m_characterController.IsPlaying("0001")      //歩行
                || m_characterController.IsPlaying("0002")      //走る
                || m_characterController.IsPlaying("0003")      //ダッシュ
                || m_characterController.IsPlaying("0005")      //ジャンプ
                || m_characterController.IsPlaying("0007")      //歩行 -> 失速
                || m_characterController.IsPlaying("0008")      //走る -> 失速
                || m_characterController.IsPlaying("0014"))     //歩行 -> 停止
            {
                return true;
            }

            return false;
        }
    }

    #endregion // Move

    /// <summary>
    /// ワープする
    /// </summary>
    /// <param name="warpPoint">ワープポイント.</param>
    public void Warp(Transform warpPoint)
    {
        Warp(warpPoint.position);
        transform.rotation = warpPoint.rotation;
    }

    /// <summary>
    /// ワープする
    /// </summary>
    /// <param name="warpPoint">ワープポイント.</param>
    public void Warp(Vector3 warpPoint)
    {
        transform.position = warpPoint;
        m_characterSync.Position = transform.position;
    }

    /// <summary>
    /// 移動更新
    /// </summary>
    private void Update_Move(float deltaTime, Vector3 destination, float stopDistance = 4f)
    {
        Vector3 targetLocal = transform.worldToLocalMatrix.MultiplyPoint(destination);
        targetLocal = new Vector3(targetLocal.x, 0, targetLocal.z);

        Vector3 positionWorld = transform.localToWorldMatrix.MultiplyPoint(targetLocal);

        Vector3 rotateVec = positionWorld - transform.position;

        // 目的地に十分近ければ移動しない
        if (rotateVec.magnitude < stopDistance)
        {
            return;
        }

        // A fixed 6 units/s and 360°/s, and it stops once within stopDistance on the flattened XZ
        // offset.
        float distVec = 6f * deltaTime;
        float springArmPitchSpeed = 360 * deltaTime;

        Quaternion wantedRotation = Quaternion.LookRotation(rotateVec, transform.up);
        transform.rotation = Quaternion.RotateTowards(transform.rotation, wantedRotation,
                                                      springArmPitchSpeed);

        if (rotateVec.magnitude > distVec)
        {
            rotateVec = rotateVec.normalized * distVec;
        }

        MoveVector(rotateVec);

        StageGimmick stageGimmick = FieldManager.GetActionGimmick(transform.position, rotateVec);
        if (stageGimmick != null)
        {
            Send_GimmickPlayable(stageGimmick);
        }

        m_isMoving = true;
    }

    /// <summary>
    /// 残りの道のり計算
    /// </summary>
    /// <returns></returns>
    private float RemainingDistance()
    {
        float totalLength = 0f;
        Vector3 point = transform.position;

        // Sums XZ lengths of the path legs still ahead, starting at corner m_meshPathCount. Height
        // differences are ignored.
        for (int i = m_meshPathCount; i < m_meshPath.corners.Length; ++i)
        {
            Vector3 corner = m_meshPath.corners[i];
            Vector3 vec = new Vector3(corner.x - point.x, 0f, corner.z - point.z);
            totalLength += vec.magnitude;
            point = corner;
        }

        return totalLength;
    }

    /// <summary>
    /// 経路再計算するか
    /// </summary>
    /// <returns></returns>
    private bool NeedsRecalculationPath(Vector3 destination)
    {
        // 現在進んでいる経路データではない
        if (m_meshPathState == MeshPathState.None)
        {
            return true;
        }

        // 経路データからXZ線上に1m離れたら更新する
        if (GetMeshPathClosestPoint() > 1f)
        {
            return true;
        }

        // 移動先が1m離れたら更新する
        if (Vector3.Distance(m_destination, destination) > 1f)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 経路データの最近線上の距離
    /// </summary>
    /// <returns></returns>
    private float GetMeshPathClosestPoint()
    {
        if (m_meshPathState == MeshPathState.None)
        {
        }
        else if (m_meshPathCount > 0 && m_meshPathCount < m_meshPath.corners.Length)
        {
            Vector3 p = AppUtil.GetLineNearestPoint(m_meshPath.corners[m_meshPathCount - 1], m_meshPath.corners[m_meshPathCount], transform.position);
            Vector3 d = new Vector3(p.x - transform.position.x, 0, p.z - transform.position.z);
            return d.magnitude;
        }

        return 0f;
    }

    /// <summary>
    /// キャラクターを移動します。
    /// </summary>
    /// <param name="vec">移動量.</param>
    public void MoveVector2(Vector3 vec)
    {
        CapsuleCollider capsuleCollider = gameObject.GetComponent<CapsuleCollider>();
        float r = capsuleCollider.radius + 0.3f;
        Vector3 height = Vector3.up * r;

        RaycastHit hit;
        if (Physics.SphereCast(transform.position + height, capsuleCollider.radius, vec, out hit, vec.magnitude + 0.1f, Physics.AllLayers, QueryTriggerInteraction.Ignore))
        {
            transform.position = transform.position + (vec.normalized * (hit.distance - (0.1f)));
        }
        else
        {
            transform.position = transform.position + vec;
        }
    }
    
    public void MoveVectorH(Vector3 vec)
    {
        CapsuleCollider capsuleCollider = gameObject.GetComponent<CapsuleCollider>();
        float r = capsuleCollider.radius + 0.3f;
        Vector3 height = Vector3.up * r;

        RaycastHit hit;
        if (Physics.SphereCast(transform.position + height, capsuleCollider.radius, vec, out hit, vec.magnitude + 0.1f, Physics.AllLayers, QueryTriggerInteraction.Ignore))
        {
            transform.position = transform.position + (vec.normalized * (hit.distance - (0.1f)));
        }
        else
        {
            transform.position = transform.position + vec;
        }
    }

    public void MoveVectorV(Vector3 vec)
    {
        CapsuleCollider capsuleCollider = gameObject.GetComponent<CapsuleCollider>();
        float r = capsuleCollider.height - capsuleCollider.radius;
        Vector3 height = Vector3.up * r;

        RaycastHit hit;
        // Casts from the upper sphere centre and then offsets back by it, so the bottom of the
        // capsule stops at the hit surface.
        if (Physics.SphereCast(transform.position + height, capsuleCollider.radius, vec, out hit, vec.magnitude + r, Physics.AllLayers, QueryTriggerInteraction.Ignore))
        {
            transform.position = transform.position + (vec.normalized * (hit.distance - r + capsuleCollider.radius));
        }
        else
        {
            transform.position = transform.position + vec;
        }
    }

    public void MoveVector(Vector3 vec)
    {
        transform.position = transform.position + vec;
    }

    /// <summary>
    /// ナビメッシュ上を通過しないように移動させます。
    /// </summary>
    /// <param name="vec">移動量.</param>
    private void MoveVectorNavMesh2(Vector3 vec)
    {
        Vector3 movePosition = transform.position + vec;

        // 範囲外は移動しない
        NavMeshHit hit;
        if (NavMesh.SamplePosition(movePosition, out hit, 50f, NavMesh.AllAreas))
        {
            // ナビメッシュ上での移動にクランプ
            Vector3 nm = MoveVectorNavMesh(hit.position);

            // Keeps the nav mesh XZ, but lets the character stay above it vertically.
            if (movePosition.y <= nm.y)
            {
                transform.position = nm;
            }
            else
            {
                transform.position = new Vector3(nm.x, movePosition.y, nm.z);
            }
        }
        else
        {
            transform.position = movePosition;
        }
    }

    /// <summary>
    /// ナビメッシュ上を通過しないように移動させます。
    /// </summary>
    /// <param name="movePosition">移動位置.</param>
    private Vector3 MoveVectorNavMesh(Vector3 movePosition)
    {
        NavMeshHit hit;
        if (NavMesh.Raycast(m_characterSync.Position, movePosition, out hit, NavMesh.AllAreas))
        {
            return hit.position;
        }
        else
        {
            return movePosition;
        }
    }

    /// <summary>
    /// キャラクターエディタでワールド座標確認用
    /// </summary>
    void OnDrawGizmos()
    {
        if (m_meshPathState != MeshPathState.Moving)
            return;

        Gizmos.color = Color.red;

        for (int i = 1; i < m_meshPath.corners.Length; ++i)
        {
            Vector3 a = m_meshPath.corners[i - 1];
            Vector3 b = m_meshPath.corners[i];
            Gizmos.DrawLine(a, b);
        }
    }

    /// <summary>
    /// キャラクター情報を送信
    /// </summary>
    /// <param name="name"></param>
    /// <param name="tag"></param>
    public void Send_Playable(string name, CharacterController.PlayableTag tag = CharacterController.PlayableTag.State)
    {
        PhotonView_Character.Send_CharacterPlayable((int)CharacterSync.SyncID, name, (int)tag);
    }

    /// <summary>
    /// キャラクター情報を受信
    /// </summary>
    /// <param name="name"></param>
    /// <param name="tag"></param>
    public void Recv_Playable(string name, int tag)
    {
        m_characterController.Play(name, (CharacterController.PlayableTag)tag);
    }

    /// <summary>
    /// キャラクター情報を送信
    /// </summary>
    /// <param name="gimmick"></param>
    public void Send_GimmickPlayable(StageGimmick gimmick)
    {
        PhotonView_Character.Send_CharacterGimmickPlayable((int)CharacterSync.SyncID, gimmick.Index);
    }

    /// <summary>
    /// キャラクター情報を受信
    /// </summary>
    /// <param name="gimmickIndex"></param>
    public void Recv_GimmickPlayable(int gimmickIndex)
    {
        // システムではないギミック一覧を探索してみて
        StageGimmick stageGimmick = FieldManager.GetStageGimmick(gimmickIndex);
        if (stageGimmick != null)
        {
            stageGimmick.Play(m_characterController);
        }
    }

    /// <summary>
    /// アクティブスキルを発動
    /// </summary>
    private void ActivateSkill()
    {
        string pn = (m_characterController.CurrentPlayable != null) ? m_characterController.CurrentPlayable.name : string.Empty;

        switch (pn)
        {
            case "1000":     // コンボ０１
            case "1001":     // コンボ０２
            case "1002":     // コンボ０３
            case "1003":     // コンボ０４
            case "1004":     // コンボ０５
            case "1005":     // コンボ０６
            case "1006":     // コンボ０７
            case "1014":     // ダッシュ攻撃
            case "1020":     // 360度回転切り
            case "1021":     // 真空ブレード
            case "1022":     // 薙ぎ払い切り
            case "1023":     // 回し蹴り
            case "1024":     // しゃがみ蹴り
            case "1025":     // 払い蹴り
            case "1026":     // 叩き蹴り
            case "1027":     // 突き蹴り
            case "1028":     // 覇気弾
            case "1029":     //魔弾
            case "3000":     // 自爆
            case "3001":     // 呪い
            case "3002":     // 攻撃力ダウン
            case "3003":     // 今は不使用
            case "3004":     // HP回復
            case "3005":     // SP回復
            case "3006":     // 状態異常回復
            case "3007":     // 攻撃力アップ
            case "3008":     // 防御力アップ
            case "3009":     // 攻撃回数アップ
                {
                    // 再生し終えた攻撃スキルを発動
                    if (m_characterController.IsPlaying())
                    {
                        return;
                    }
                    StageSkillManager.ActivateSkill(CharacterSync);
                }
                break;
        }
    }

    private void UpdatePlayable()
    {
        string animName = string.Empty;

        if (m_characterController.IsPlaying() == false)
        {
        }
        else if (m_characterController.CurrentPlayableTag == CharacterController.PlayableTag.Gimmick)
        {
            // ギミック操作中はなにもやらせない
            return;
        }

        string pn = (m_characterController.CurrentPlayable != null) ? m_characterController.CurrentPlayable.name : string.Empty;

        // 権利者のステートが優先されてる場合は、その更新を優先する
        switch (pn)
        {
            case "0003": // ダッシュ 
            case "0004": // 回避
            case "0005": // ジャンプ
            case "0006": // ステップ 
            case "0005_00":
            case "0005_00_wall":
            case "0005_03":
                {
                    // 最後まで再生したらステートをクリア　
                    if (m_characterController.IsPlaying())
                    {
                        return;
                    }
                }
                break;

            case "1000":     // コンボ０１
            case "1001":     // コンボ０２
            case "1002":     // コンボ０３
            case "1003":     // コンボ０４
            case "1004":     // コンボ０５
            case "1005":     // コンボ０６
            case "1006":     // コンボ０７
            case "1014":     // ダッシュ攻撃
            case "1020":     // 360度回転切り
            case "1021":     // 真空ブレード
            case "1022":     // 薙ぎ払い切り
            case "1023":     // 回し蹴り
            case "1024":     // しゃがみ蹴り
            case "1025":     // 払い蹴り
            case "1026":     // 叩き蹴り
            case "1027":     // 突き蹴り
            case "1028":     // 覇気弾
            case "1029":     // 魔弾
                {
                    // Airborne attacks break out at once, so jump and fall handling below takes
                    // over.
                    if (!m_isGrounded)
                    {
                        break;
                    }

                    // 最後まで再生したらステートをクリア
                    if (m_characterController.IsPlaying())
                    {
                        return;
                    }
                }
                break;
            case "1009":     // ダッシュグレア
                {
                    // 最後まで再生したらステートをクリア　
                    if (m_characterController.IsPlaying())
                    {
                        return;
                    }
                }
                break;

            // The landing follow-up only starts on touchdown, and it resets velocity and tilt
            // first.
            case "1011_01":
                {
                    if (!m_isGrounded)
                    {
                        return;
                    }

                    isJump = false;
                    m_velocity = Vector3.zero;
                    m_angularVelocity = Vector3.zero;
                    transform.rotation = Quaternion.LookRotation(Vector3.Cross(transform.right, Vector3.up), Vector3.up);
                    Send_Playable("1011_02");
                    return;
                }

            case "1011_02":
                {
                    // 最後まで再生したらステートをクリア　
                    if (m_characterController.IsPlaying())
                    {
                        return;
                    }
                }
                break;
                
            case "2000":     // 攻撃くらい
            case "2001":     // 攻撃くらい
                {
                    // 最後まで再生したらステートをクリア　
                    if (m_characterController.IsPlaying())
                    {
                        return;
                    }
                }
                break;

            // Knockback waits until grounded, then keeps horizontal slide but clears vertical
            // velocity.
            case "2002":     // 吹き飛び近
                {
                    if (!m_isGrounded)
                    {
                        return;
                    }

                    m_velocity.y = 0f;
                    m_angularVelocity = Vector3.zero;
                    transform.rotation = Quaternion.LookRotation(Vector3.Cross(transform.right, Vector3.up), Vector3.up);
                    Send_Playable("2005");
                    return;
                }

            case "2002_2":   // 吹き飛び
                {
                    if (m_characterController.IsPlaying())
                    {
                        return;
                    }

                    Send_Playable("2003");
                }
                return;

            case "2003":     // 吹き飛び浮遊
                {
                    if (m_characterController.IsPlaying())
                    {
                        return;
                    }

                    if (m_characterSync.HP <= 0)
                    {
                        Send_Playable("death");
                    }
                    else
                    {
                        Send_Playable("2004");
                    }
                }
                return;

            case "2004":     // 吹き飛び落下
                {
                    // 最後まで再生したらステートをクリア　
                    if (m_characterController.IsPlaying())
                    {
                        return;
                    }
                }
                break;
            case "2005":     // 吹き飛び着地
                {
                    if (m_characterController.IsPlaying())
                    {
                        return;
                    }

                    Send_Playable("2003");
                }
                return;

            case "2006":     // 吹き飛び着地
                {
                    if (m_characterController.IsPlaying())
                    {
                        return;
                    }

                    // Replays "2006" while alive, so the character stays down. This branch is
                    // reached from the HP ≤ 0 idle fallback.
                    if (m_characterSync.HP <= 0)
                    {
                        Send_Playable("2007");
                    }
                    else
                    {
                        Send_Playable("2006");
                    }
                }
                return;

            case "2007":     // 吹き飛び着地
                {
                    if (m_characterController.IsPlaying())
                    {
                        return;
                    }

                    Send_Playable("death");
                }
                return;

            case "3000": // 自爆
            case "3001": // 呪い
            case "3002": // 攻撃力ダウン
            case "3003": // 今は不使用
            case "3004": // HP回復
            case "3005": // SP回復
            case "3006": // 状態異常回復
            case "3007": // 攻撃力アップ
            case "3008": // 防御力アップ
            case "3009": // 攻撃回数アップ
                {
                    // 最後まで再生したらステートをクリア　
                    if (m_characterController.IsPlaying())
                    {
                        return;
                    }
                }
                break;

            case "death":    // 死亡
                {
                    if (m_characterController.IsPlaying())
                    {
                        return;
                    }

                    // Stays on "death" and returns every frame, so nothing else plays after death.
                    CharacterSync.IsDead = true;
                }
                return;
        }

        // The jump phase follows the vertical velocity: 0005_01 while rising, 0005_02 while
        // falling, and 0005_03 on landing.
        if (isJump)
        {
            if (m_isGrounded)
            {
                isJump = false;
                m_velocity = Vector3.zero;
                m_angularVelocity = Vector3.zero;
                transform.rotation = Quaternion.LookRotation(Vector3.Cross(transform.right, Vector3.up), Vector3.up);

                // 接地した
                Send_Playable("0005_03");
            }
            else if (m_velocity.y > 0f)
            {
                // 浮上状態
                Send_Playable("0005_01");
            }
            else
            {
                // 下降状態
                Send_Playable("0005_02");
            }
        }
        else
        {
            // 接地中でない
            if (!m_isGrounded)
            {
                // ジャンプ開始
                isJump = true;
            }
            // ダメージ
            else if (m_characterSync.HP <= 0)
            {
                Send_Playable("2006");
            }
            else if (m_inDush)
            {
                Send_Playable("0003");
            }
            else if (m_isMoving)
            {
                Send_Playable("0002");
            }
            else if (m_characterSync.IsPassiveSkill((int)EffectType.StopFly))
            {
                Send_Playable("2018_fault_floating");                
            }
            else if (m_characterSync.IsPassiveSkill((int)EffectType.StopShif))
            {
                Send_Playable("2019_fault_frozen");
            }
            else if (m_characterSync.IsPassiveSkill((int)EffectType.StopGuard))
            {
                Send_Playable("2020_fault_shock");
            }
            else if (m_characterSync.IsPassiveSkill((int)EffectType.StopMove))
            {
                Send_Playable("2021_fault_sleep");
            }
            else if (m_characterSync.IsPassiveSkill((int)EffectType.StopNeck))
            {
                Send_Playable("2020_fault_shock");
            }
            else if (m_characterSync.IsPassiveSkill((int)EffectType.StopArts))
            {
                Send_Playable("2021_fault_sleep");
            }
            else if (m_characterSync.IsPassiveSkill((int)EffectType.StopRelease))
            {
                Send_Playable("2020_fault_shock");
            }
            else if (m_characterSync.IsPassiveSkill((int)EffectType.StopActsAll))
            {
                Send_Playable("2022_fault_stop");
            }
            else
            {
                Send_Playable("0000");
            }
        }

        // animName is never set above, so this local play is always skipped. Motions go through
        // Send_Playable.
        if (string.IsNullOrEmpty(animName))
        {
            return;
        }

        m_characterController.Play(animName, CharacterController.PlayableTag.State);
    }

    /// <summary>
    /// ギミック使用できるか？
    /// </summary>
    public bool IsGimmickUsable
    {
        get
        {
            if (TargetStageGimmick == null)
            {
                return false;
            }

            if (Vector3.Distance(transform.position, TargetStageGimmick.transform.position) > 4f)
            {
                return false;
            }

            return true;
        }
    }

    private void UpdateCharacter_Player(float deltaTime)
    {
        // プレイヤーのアクション
        if (ActionController.IsTap)
        {
            AttackCombo();
        }

        PlayerMove(deltaTime);
    }

    private void PlayerMove(float deltaTime)
    {
        if (!IsMovable)
        {
            return;
        }

        // スワイプが発生した
        if (ActionController.IsSwipe)
        {
            // 移動ベクトル
            Vector3 rotateVec = ActionController.GetAxis(transform, ActionController.SwipeAxis);

            // 向きはスワイプと一致させる
            transform.rotation = Quaternion.LookRotation(rotateVec, transform.up);
            // A swipe turns to the swipe direction and marks a dash for this frame, without moving
            // the character here.
            m_inDush = true;
            return;
        }

        if (ActionController.Axis.magnitude <= 0f)
        {
            // 移動していない
            return;
        }

        float distVec;
        Vector3 rotateVec2;

        // 移動距離
        distVec = CharacterSync.MoveSpeed;
        
        // 移動ベクトル
        rotateVec2 = ActionController.GetAxis(transform, ActionController.Axis);

        MoveVector(distVec * rotateVec2 * Time.deltaTime);

        // 向きは移動する方向にいい感じに追従させる
        {
            Quaternion rotationTo = Quaternion.LookRotation(rotateVec2, transform.up);

            float springArmPitchSpeed = 720f * Time.deltaTime;
            transform.rotation = Quaternion.RotateTowards(transform.rotation, rotationTo, springArmPitchSpeed);
        }

        StageGimmick stageGimmick = FieldManager.GetActionGimmick(transform.position, rotateVec2);
        if (stageGimmick != null)
        {
            Send_GimmickPlayable(stageGimmick);
        }

        m_isMoving = true;
        // Manual movement cancels any queued AI or combo attack.
        m_attackSkillSync = null;
    }

    // プラスウルトラ送信中
    private bool m_sendingPlusUltra;

    public void PlusUltraSend()
    {
        if (m_sendingPlusUltra)
        {
            return;
        }

        m_sendingPlusUltra = true;
        // Blocks repeat sends until the plus ultra event callback comes back in Recv_PlusUltra.
        PhotonView_Character.Send_PlusUltra((int)CharacterSync.SyncID);
    }

    public void Recv_PlusUltra()
    {
        StageEventManager.PlayPlusUltra(CharacterSync, () =>
        {
            m_sendingPlusUltra = false;
        });
    }

    /// <summary>
    /// スキルエフェクト受信
    /// </summary>
    public void Recv_SkillEffect(int effectType, float effectValue)
    {
        // 再生エフェクトがある場合は再生する
        switch (effectType)
        {
            case (int)EffectType.Heal:{ EffectManager.Play("Fx_recovery", gameObject); break; }
            case (int)EffectType.HealHPRate:{ EffectManager.Play("Fx_recovery", gameObject); break; }
        }

        // 所有権がないから、ここまでで抜ける
        if (!CharacterSync.IsOwner)
        {
            return;
        }

        // 効果を適用する
        switch (effectType)
        {
            case (int)EffectType.Heal:{ CharacterSync.HP += (int)effectValue; break; }
            // HealHPRate is a percentage of max HP. For example, 1000 × 20 / 100 = 200.
            case (int)EffectType.HealHPRate: { CharacterSync.HP += (int)((int)CharacterSync.HPMax * effectValue / 100f); break; }
        }
    }

    /// <summary>
    /// スキル更新
    /// </summary>
    public void SkillUpdate()
    {
        float deltaTime = Time.deltaTime;
        foreach (var syncPassive in CharacterSync.PassiveSkillList.Values)
        {
            if (syncPassive.ActivateType != (int)ActiveType.Use)
            {
                continue;
            }

            if (syncPassive.IsEnabled == false)
            {
                continue;
            }

            // 経過時間計算
            if (syncPassive.EffectTime != 0f)
            {
                syncPassive.CountTime += deltaTime;
            }

            if (syncPassive.EffectInterval != 0f)
            {
                // 継続時間を考慮して、丁度EffectIntervalの倍数の時だけ発動させる
                syncPassive.CountInterval += deltaTime;
                if (syncPassive.CountInterval < syncPassive.EffectInterval)
                {
                    continue;
                }

                syncPassive.CountInterval -= syncPassive.EffectInterval;
            }

            if (syncPassive.EffectType == (int)EffectType.TimeLagPoison)
            {
                // 独自スキル 継続ダメージ毒
               
                int damage = (int)syncPassive.EffectValue;
                CharacterSync.HP -= damage;
                Send_Damage(damage, (IsEnemy) ? (int)DamageNumberType.ReceiveEnemy : (int)DamageNumberType.ReceivePlayer, 0, false);
            }
            else if (syncPassive.EffectType == (int)EffectType.TimeLagFire)
            {
                // 独自スキル 継続ダメージ炎
               
                int damage = (int)syncPassive.EffectValue;
                CharacterSync.HP -= damage;
                Send_Damage(damage, (IsEnemy) ? (int)DamageNumberType.ReceiveEnemy : (int)DamageNumberType.ReceivePlayer, 0, false);
            }
        }
    }

    public static string GetTacticsName(Tactics tactics)
    {
        // Keys are zero-padded to two digits. For example, Boss gives "Tactics_02".
        return Localization.Get("Tactics_" + ((int)tactics).ToString("d2"));
    }

    public static readonly Dictionary<SkillEffectType, int> TacticsStateAbnormalScore = new Dictionary<SkillEffectType, int>()
    {
        { SkillEffectType.Floating, 4000 },
        { SkillEffectType.Frozen, 4000 },
        { SkillEffectType.Shock, 4000 },
        { SkillEffectType.Sleep, 4000 },
        { SkillEffectType.Blood, 4000 },
        { SkillEffectType.Wei, 4000 },
        { SkillEffectType.StopAction, 4000 },
        { SkillEffectType.DotAcid, 3000 },
        { SkillEffectType.DotBurning, 3000 },
        { SkillEffectType.Eraserhead, 2000 },
        { SkillEffectType.StopAttack, 2000 },
        { SkillEffectType.Mogi, 1000 },
        { SkillEffectType.Cellophane, 1000 },
        { SkillEffectType.StopMove, 1000 },
    };

    public bool IsDuringTarget
    {
        get
        {
            return (TargetCharacterSync != null);
        }
    }

    /// <summary>
    /// ターゲットのキャラクターシンクデータ
    /// </summary>
    public SyncData_Character TargetCharacterSync
    {
        get
        {
            if (m_targetObject == null)
            {
            }
            else if (m_targetObject.GetType() == typeof(SyncData_Character))
            {
                return m_targetObject as SyncData_Character;
            }

            return null;
        }
    }

    /// <summary>
    /// ターゲットのギミックデータ
    /// </summary>
    public StageGimmick TargetStageGimmick
    {
        get
        {
            if (m_targetObject == null)
            {
            }
            else if (m_targetObject.GetType() == typeof(StageGimmick))
            {
                return m_targetObject as StageGimmick;
            }

            return null;
        }
    }

    public void UpdateTarget()
    {
        // ターゲットが設定されて
        if (m_targetCharacterSync != null)
        {
            if (m_attackSkillSync != null)
            {
                return;
            }

            if (IsDuringAttack)
            {
                return;
            }
        }

        SyncData_Character ccMax = null;
        float dist = 0f;

        foreach (var item in TargetCandidatesListAcquisition())
        {
            if (item.StageCharacter == null)
            {
                continue;
            }

            float values = 0f;

            // 属性有利
            if (AttributeManager.IsWeak((int)item.Attr, (int)CharacterSync.Attr))
            {
                values += 10f;
            }
            else if (AttributeManager.IsStrong((int)item.Attr, (int)CharacterSync.Attr))  // 属性不利
            {
                values -= 10f;
            }

            // 距離補正
            var vec = item.Position - transform.position;
            float mag = vec.magnitude;
            // The score favours the advantaged matchup (+10 / -10), nearness (10 - distance),
            // facing (up to ±2), and targets that others are not already attacking. It adds +2 for
            // a target this character already holds and -2 for each other character on it.
            values += 10f - mag;

            // 前方向補正
            float dot = Vector3.Dot(transform.forward, vec.normalized);
            values += dot * 2f;

            // ターゲットを中心にキャラクターの数を調べて

            foreach (var items in PhotonView_Character.CharacterList.Values)
            {
                if (items.IsEnabled == false)
                {
                    continue;
                }

                // 実態がない
                if (items.StageCharacter == null)
                {
                    continue;
                }

                // 別のターゲットに攻撃
                if (items.StageCharacter.TargetCharacterSync != item)
                {
                    continue;
                }

                if (items == CharacterSync)
                {
                    values += 2f;
                }
                else
                {
                    values -= 2f;
                }
            }

            // 戦術補正
            if (CharacterSync.Tactics == (int)Tactics.Boss)
            {
                // ボス型の場合
                values += item.HPMax * 0.1f + item.Atk * 1f;
            }
            else if (CharacterSync.Tactics == (int)Tactics.Noob)
            {
                // 雑魚型の場合
                values += 9999f - item.HP * 0.1f;
            }
            else if (CharacterSync.Tactics == (int)Tactics.StateAbnormal)
            {
                // 状態異常型の場合
                foreach (var syncData in item.ActiveSkillList.Values)
                {
                    if (syncData == null)
                    {
                        continue;
                    }

                    values += syncData.StateAbnormalValue;
                }

                foreach (var syncData in item.PassiveSkillList.Values)
                {
                    if (syncData == null)
                    {
                        continue;
                    }

                    values += syncData.StateAbnormalValue;
                }
            }
            else if (CharacterSync.Tactics == (int)Tactics.Help)
            {
                // 救助型の場合
				if (item.StageCharacter.TargetCharacterSync != null)
				{
					// Help scores by how hurt the target's own target is. For example, 30% HP left
					// adds 700. HPMax of 0 would divide by zero.
					float per = 1f - ((float)item.StageCharacter.TargetCharacterSync.HP / (float)item.StageCharacter.TargetCharacterSync.HPMax);
					values += 1000 * per;
				}
            }

            // Ties keep the earlier candidate. When no candidate has a StageCharacter, the target
            // becomes null.
            if (ccMax != null)
            {
                if (dist >= values)
                {
                    continue;
                }
            }

            ccMax = item;
            dist = values;
        }

        m_targetObject = ccMax;
    }
    
    public void ChangeTarget()
    {
        var set = TargetCandidatesListAcquisition();
        if (set.Length <= 0)
        {
            return;
        }

        // ターゲットがいなければとりあえず最初を設定しておく
        if (m_targetObject == null)
        {
            m_targetObject = set[0];
        }

        // 順次捜査して返す
        for (int i = 0; i < set.Length; ++i)
        {
            var item = set[i];
            if (item != TargetCharacterSync)
            {
                continue;
            }

            // Cycles to the next candidate after the current one and wraps to the first.
            int index = (i + 1) % set.Length;
            m_targetObject = set[index];
            break;
        }
    }

    /// <summary>
    /// 敵を索敵
    /// </summary>
    /// <returns>The target get.</returns>
    public SyncData_Character[] TargetCandidatesListAcquisition()
    {
        List<SyncData_Character> list = new List<SyncData_Character>();
        // 他キャラクターを調べる
        foreach (var item in PhotonView_Character.CharacterList.Values)
        {
            if (item.IsEnabled == false)
            {
                continue;
            }

            //　死亡したキャラクターは除外
            if (item.HP <= 0)
            {
                continue;
            }

            // 味方キャラは除外
            if (item.Team == CharacterSync.Team)
            {
                continue;
            }

            list.Add(item);
        }

        return list.ToArray();
    }
    
    private bool IsAlreadyTarget(SyncData_Character character)
    {
        foreach (var item in PhotonView_Character.CharacterList.Values)
        {
            if (item.IsEnabled == false)
            {
                continue;
            }

            // 実態がない
            if (item.StageCharacter == null)
            {
                continue;
            }

            // 既に他のキャラクターのターゲットになっている
            if (item.StageCharacter.TargetCharacterSync == character)
            {
                return true;
            }
        }

        return false;
    }

    private class WaveEffectDamage
    {
        private static readonly Dictionary<WaveEffectType, WaveEffectDamage> s_waveEffectDamage = new Dictionary<WaveEffectType, WaveEffectDamage>()
        {
            { WaveEffectType.Burning, new WaveEffectDamage(1f, 0.01f)},
        };

        // 定義から属性ダメージを初期化します
        public WaveEffectDamage(WaveEffectType type)
        {
            // An unknown type gets a 10000 s interval and 0 damage, so it never deals damage.
            if (s_waveEffectDamage.ContainsKey(type))
            {
                this.FieldEffectTime = s_waveEffectDamage[type].FieldEffectTime;
                this.FieldEffectDamage = s_waveEffectDamage[type].FieldEffectDamage;
            }
            else
            {
                this.FieldEffectTime = 10000f;
                this.FieldEffectDamage = 0f;
            }
        }

        // 指定値で初期化します
        public WaveEffectDamage(float time, float damage)
        {
            this.FieldEffectTime = time;
            this.FieldEffectDamage = damage;
        }

        public float FieldEffectTime { get; set; }

        public float FieldEffectDamage { get; set; }
    }
}
