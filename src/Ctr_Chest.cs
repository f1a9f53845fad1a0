/*
 * Runs a chest or tower that either soaks up damage until it breaks open or, for the potion and
 * jam types, opens right away and waits for a character to collect it. Start gathers the pooled
 * damage and cure labels and then calls InitChest, which sets the first state. HitDamage either
 * sends damage to the server through SIO_SendObjLife, when idx_Chest is set, or applies it locally
 * through UpdateHitDamage. Values coming back through UpdateChangeHp_FromServer also reach
 * UpdateHitDamage. Zero HP leads to the open state, where Update hands the pickup to one nearby
 * Base character and then hides the chest. Every timed state change goes through Invoke by method
 * name, so renaming those methods silently breaks the timers.
 */
using UnityEngine;
using DG.Tweening;

public class Ctr_Chest : MonoBehaviour
{
    /// <summary>
    /// Corner and edge points of the collider bounds that DestBounds_Side can resolve.
    /// </summary>
    private enum BoundsSide : int { LeftBottom, Left, LeftTop, Bottom, Top, RightBottom, Right, RightTop }

    /// <summary>
    /// normal is an alias of locked, so the two compare equal.
    /// </summary>
    public enum ChestState : int { locked, open, hide, normal = locked }; // 상자 상태 값
    public ChestState NowState = ChestState.locked; // 현재 상자 상태
    /// <summary>
    /// none and normal are aliases of neutral, so code that checks for neutral also matches them.
    /// </summary>
    public enum ChestType : int { neutral, alliance, enemy, posion_only, jam_only, none = neutral, normal = neutral }; // 상자 종류

    public ChestType NowChestType = ChestType.neutral;

    private Animator Ani_Chest = null;
    public BoxCollider2D boxCollider = null;

    /// <summary>
    /// leftHp is the current health and SetHp the maximum; their ratio sets the width of the gauge
    /// sprite.
    /// </summary>
    public float leftHp = 1400f; // 체력바 관련
    public float SetHp = 1400f;
    /// <summary>
    /// -1 means damage is applied locally; any index from 0 up sends damage to the server instead.
    /// </summary>
    public int idx_Chest = -1;

    [SerializeField] private float SetTime_Respawn = 30f;

    /// <summary>
    /// Latch that lets ChangeUnableChest_BR schedule its delayed hide only once.
    /// </summary>
    private bool isDisableChestDoing = false;

    /* HP 인터페이스 */
    [SerializeField] private Transform Trans_HpBar = null;
    [SerializeField] private Transform Trans_PoolDamageText = null;
    [SerializeField] private Transform Trans_PoolCureText = null;
    [SerializeField] private SpriteRenderer Renderer_HitRenderer = null;
    [SerializeField] private SpriteRenderer Renderer_HpBar = null;
    [SerializeField] private Custom_TextMesh lbl_leftHp = null;
    [SerializeField] private Texture2D texHpGauge = null;
    [SerializeField] private Texture2D texHpGauge_A = null;
    [SerializeField] private Texture2D texHpGauge_E = null;

    private System.Collections.Generic.List<Custom_TextMesh> List_DamageClbl = new System.Collections.Generic.List<Custom_TextMesh>();
    private System.Collections.Generic.List<Custom_TextMesh> List_CureClbl = new System.Collections.Generic.List<Custom_TextMesh>();
    /// <summary>
    /// Characters already served since the last InitChest, so the same character cannot collect
    /// twice.
    /// </summary>
    private System.Collections.Generic.List<Ctr_Chr> List_ChrHit = new System.Collections.Generic.List<Ctr_Chr>();

    private AudioSource AudioPlayer = null;

    [SerializeField] private AudioClip snd_hit = null;
    [SerializeField] private AudioClip snd_crash = null;
    [SerializeField] private AudioClip snd_spawn = null;
    /* 타워 관련 */
    [SerializeField] private SpriteRenderer Render_Tower = null;
    [SerializeField] private Sprite Sprite_TowerA = null;
    [SerializeField] private Sprite Sprite_TowerE = null;
    [SerializeField] private GameObject Obj_FlagA = null;
    [SerializeField] private GameObject Obj_FlagE = null;

    /// <summary>
    /// Picks the gauge texture for the chest's side; every type other than alliance and enemy uses
    /// the default texture.
    /// </summary>
    private Texture2D NowTexHpGauge
    {
        get
        {
            if (NowChestType == ChestType.alliance)
            {
                return texHpGauge_A;
            }
            else if (NowChestType == ChestType.enemy)
            {
                return texHpGauge_E;
            }
            else
            {
                return texHpGauge;
            }
        }
    }

    private void Awake()
    {
        // Cached in Awake so InitChest, which Start calls, can already play animations.
        Ani_Chest = GetComponent<Animator>();
        boxCollider = GetComponent<BoxCollider2D>();
    }

    // Use this for initialization
    void Start()
    {
        // Children without a Custom_TextMesh are skipped. Labels start inactive because the hit
        // and heal code treats an inactive label as free to use.
        for (int i = 0; i < Trans_PoolDamageText.childCount; i++)
        {
            Custom_TextMesh _setClbl = Trans_PoolDamageText.GetChild(i).GetComponent<Custom_TextMesh>();

            if (_setClbl != null)
            {
                _setClbl.gameObject.SetActive(false);
                List_DamageClbl.Add(_setClbl);
            }
        }

        for (int i = 0; i < Trans_PoolCureText.childCount; i++)
        {
            Custom_TextMesh _setClbl = Trans_PoolCureText.GetChild(i).GetComponent<Custom_TextMesh>();

            if (_setClbl != null)
            {
                _setClbl.gameObject.SetActive(false);
                List_CureClbl.Add(_setClbl);
            }
        }

        AudioPlayer = GetComponent<AudioSource>();

        // Runs last so the spawn sound can use the AudioPlayer found just above.
        InitChest();
    }

    /// <summary>
    /// Reused buffer; DestBounds_Side returns it by value, so callers get their own copy.
    /// </summary>
    private Vector2 destCheckVec = Vector2.zero;

    // 콜라이더의 방향 위치 값 찾기
    private Vector2 DestBounds_Side(BoundsSide _side)
    {
        // Each side adds or subtracts the extents from the center. With center (2, 1) and extents
        // (0.5, 0.25), LeftBottom gives (1.5, 0.75) and Top gives (2, 1.25).
        if (_side == BoundsSide.LeftBottom)
        {
            destCheckVec.x = boxCollider.bounds.center.x - boxCollider.bounds.extents.x;
            destCheckVec.y = boxCollider.bounds.center.y - boxCollider.bounds.extents.y;
        }
        else if (_side == BoundsSide.Left)
        {
            destCheckVec.x = boxCollider.bounds.center.x - boxCollider.bounds.extents.x;
            destCheckVec.y = boxCollider.bounds.center.y;
        }
        else if (_side == BoundsSide.LeftTop)
        {
            destCheckVec.x = boxCollider.bounds.center.x - boxCollider.bounds.extents.x;
            destCheckVec.y = boxCollider.bounds.center.y + boxCollider.bounds.extents.y;
        }
        else if (_side == BoundsSide.Bottom)
        {
            destCheckVec.x = boxCollider.bounds.center.x;
            destCheckVec.y = boxCollider.bounds.center.y - boxCollider.bounds.extents.y;
        }
        else if (_side == BoundsSide.Top)
        {
            destCheckVec.x = boxCollider.bounds.center.x;
            destCheckVec.y = boxCollider.bounds.center.y + boxCollider.bounds.extents.y;
        }
        else if (_side == BoundsSide.RightBottom)
        {
            destCheckVec.x = boxCollider.bounds.center.x + boxCollider.bounds.extents.x;
            destCheckVec.y = boxCollider.bounds.center.y - boxCollider.bounds.extents.y;
        }
        else if (_side == BoundsSide.Right)
        {
            destCheckVec.x = boxCollider.bounds.center.x + boxCollider.bounds.extents.x;
            destCheckVec.y = boxCollider.bounds.center.y;
        }
        else if (_side == BoundsSide.RightTop)
        {
            destCheckVec.x = boxCollider.bounds.center.x + boxCollider.bounds.extents.x;
            destCheckVec.y = boxCollider.bounds.center.y + boxCollider.bounds.extents.y;
        }
        else
        {
            destCheckVec = boxCollider.bounds.center;
        }

        return destCheckVec;
    }

    private void Update()
    {
        // Only an open chest can be collected; locked and hidden chests do nothing each frame.
        if (NowState != ChestState.open || InGameMgr.Instance.EndGame || boxCollider == null)
        {
            return;
        }

        #region 아군 캐릭터가 포션을 먹을 경우
        // Allies are scanned before enemies, and the first match returns at once, so each opening
        // serves at most one character.
        for (int i = InGameMgr.Instance.List_Alliance.Count - 1; i >= 0; i--)
        {
            if (List_ChrHit.Contains(InGameMgr.Instance.List_Alliance[i]) || InGameMgr.Instance.List_Alliance[i].NowChrType != Ctr_Chr.ChrType.Base || InGameMgr.Instance.List_Alliance[i].NowState == Ctr_Chr.ChrState.dead)
            {
                continue;
            }

            // The range is the collider's full width, not its extents. With a width of 1.2, a
            // character within 1.2 units of the chest's position qualifies.
            if (Vector2.Distance(InGameMgr.Instance.List_Alliance[i].transform.position, transform.position) < boxCollider.bounds.size.x)
            {
                List_ChrHit.Add(InGameMgr.Instance.List_Alliance[i]);

                if (NowChestType == ChestType.jam_only)
                {
                    InGameMgr.Instance.List_Alliance[i].GetJam(idx_Chest);
                }
                else
                {
                    InGameMgr.Instance.List_Alliance[i].RecoveryByPotion(idx_Chest);
                }

                // Hiding at once moves NowState away from open, so later frames stop scanning.
                UpdateChangeHide();
                return;
            }
        }
        #endregion

        #region 적군 캐릭터가 포션을 먹을 경우
        for (int i = InGameMgr.Instance.List_Enemy.Count - 1; i >= 0; i--)
        {
            if (List_ChrHit.Contains(InGameMgr.Instance.List_Enemy[i]) || InGameMgr.Instance.List_Enemy[i].NowChrType != Ctr_Chr.ChrType.Base || InGameMgr.Instance.List_Enemy[i].NowState == Ctr_Chr.ChrState.dead)
            {
                continue;
            }

            // Same pickup rule as for allies; an enemy is reached only when no ally qualified this
            // frame.
            if (Vector2.Distance(InGameMgr.Instance.List_Enemy[i].transform.position, transform.position) < boxCollider.bounds.size.x)
            {
                List_ChrHit.Add(InGameMgr.Instance.List_Enemy[i]);
                
                if (NowChestType == ChestType.jam_only)
                {
                    InGameMgr.Instance.List_Enemy[i].GetJam(idx_Chest);
                }
                else
                {
                    InGameMgr.Instance.List_Enemy[i].RecoveryByPotion(idx_Chest);
                }

                UpdateChangeHide();
                return;
            }
        }
        #endregion
    }

    // 상자 초기화 (시작 위치 지정 가능)
    public void InitChest(Vector2 _setPos)
    {
        // z follows y. For example, y = 5 gives z = 0.05 and y = -3 gives z = -0.03, so chests
        // lower on screen sit at a smaller z.
        transform.position = new Vector3(_setPos.x, _setPos.y, _setPos.y * 0.01f);
        InitChest();
    }

    // 상자 초기화
    public void InitChest()
    {
        // An inactive object is left untouched, including when the respawn timer fires.
        if (!gameObject.activeSelf)
        {
            return;
        }

        List_ChrHit.Clear();

        // Potion and jam chests skip the HP setup. They stay hidden while the open animation plays
        // and only become collectable 0.2 s later.
        if (NowChestType == ChestType.posion_only || NowChestType == ChestType.jam_only)
        {
            NowState = ChestState.hide;
            Ani_Chest.Play("open_chest");
            Invoke("UpdateOpenState_Invoke", 0.2f);
        }
        else
        {
            // Breakable chests get full health back and return to the locked state, where they can
            // take hits.
            leftHp = SetHp;
            NowState = ChestState.locked;
            Ani_Chest.Play("idle_chest");

            if (AudioPlayer != null && snd_spawn != null && !InGameMgr.Instance.MuteSFX)
            {
                AudioPlayer.PlayOneShot(snd_spawn);
            }

            Trans_HpBar.localScale = Vector3.one;
            // The pivot sits at the left middle, so a narrower sprite shrinks toward the left
            // edge.
            Renderer_HpBar.sprite = Sprite.Create(NowTexHpGauge, new Rect(0f, 0f, NowTexHpGauge.width, NowTexHpGauge.height), new Vector2(0f, 0.5f));
            lbl_leftHp.text = string.Format("{0:F0}", leftHp);

            // A neutral chest keeps whatever tower sprite and flags it already shows.
            if (NowChestType == ChestType.alliance)
            {
                Render_Tower.sprite = Sprite_TowerA;
                Obj_FlagA.SetActive(true);
                Obj_FlagE.SetActive(false);
            }
            else if (NowChestType == ChestType.enemy)
            {
                Render_Tower.sprite = Sprite_TowerE;
                Obj_FlagE.SetActive(true);
                Obj_FlagA.SetActive(false);
            }
        }
    }

    private void UpdateOpenState_Invoke()
    {
        NowState = ChestState.open;
    }

    // 서버 측에서 현재 체력 갱신
    public void CustomHpSet(float _SetHp)
    {
        // Sets the current and maximum health together, so the ratio becomes 1; only the label is
        // refreshed here.
        SetHp = leftHp = _SetHp;
        lbl_leftHp.text = string.Format("{0:F0}", leftHp);
    }

    // 상자 체력 차감
    public void HitDamage(float _atkPower, Ctr_Chr _shotChr, bool _isBotMasterOrPlayer = false)
    {
        // Hits count only while the chest is locked; open or hidden chests ignore them.
        if (NowState != ChestState.locked)
        {
            return;
        }

        // On the server path nothing changes locally, and the call sends nothing unless
        // _isBotMasterOrPlayer is true.
        if (idx_Chest > -1)
        {
            if (_isBotMasterOrPlayer)
            {
                // The third argument credits the attacker. A turret credits its owner's UserGsn,
                // and a missing attacker, a missing owner or a non-side chest sends an empty
                // string.
                if (NowChestType == ChestType.alliance || NowChestType == ChestType.enemy)
                {
                    if (_shotChr == null)
                    {
                        InGameMgr.Instance.SIO_SendObjLife(-_atkPower, idx_Chest, string.Empty);
                    }
                    else if (_shotChr.NowChrType == Ctr_Chr.ChrType.Turret)
                    {
                        if (_shotChr.OwnerChr != null)
                        {
                            InGameMgr.Instance.SIO_SendObjLife(-_atkPower, idx_Chest, _shotChr.OwnerChr.UserGsn);
                        }
                        else
                        {
                            InGameMgr.Instance.SIO_SendObjLife(-_atkPower, idx_Chest, string.Empty);
                        }
                    }
                    else
                    {
                        InGameMgr.Instance.SIO_SendObjLife(-_atkPower, idx_Chest, _shotChr.UserGsn);
                    }
                }
                else
                {
                    InGameMgr.Instance.SIO_SendObjLife(-_atkPower, idx_Chest, string.Empty);
                }
            }
        }
        else
        {
            UpdateHitDamage(_atkPower);
        }
    }

    public void UpdateHitDamage(float _dmg)
    {
        // Once health is at zero, later hits are ignored until InitChest resets it, so the crash
        // effects fire only once.
        if (leftHp <= 0f)
        {
            return;
        }

        // Stops any running fade before restarting the red flash, so rapid hits do not stack
        // tweens.
        Renderer_HitRenderer.DOKill();
        Renderer_HitRenderer.color = new Color32(255, 0, 0, 200);
        Renderer_HitRenderer.DOFade(0, 0.2f);

        // Uses the first inactive label; when every label is busy, the hit shows no number.
        for (int i = 0; i < List_DamageClbl.Count; i++)
        {
            if (!List_DamageClbl[i].gameObject.activeSelf)
            {
                List_DamageClbl[i].text = string.Format("-{0:F0}", _dmg);
                List_DamageClbl[i].gameObject.SetActive(true);
                break;
            }
        }

        leftHp -= _dmg;

        if (leftHp <= 0f)
        {
            leftHp = 0f;
            Trans_HpBar.localScale = new Vector3(0f, 1f, 1f);
            Ani_Chest.Play("open_chest");
            // The state switches to open 0.5 s later, letting the open animation play before
            // pickup checks start.
            Invoke("ChangeStateOpen_Invoke", 0.5f);

            // Every non-neutral type reports to InGameMgr_TDB; the damage call also passes whether
            // the chest is the alliance's.
            if (NowChestType != ChestType.neutral)
            {
                InGameMgr_TDB.Instance_.DeadTower();
            }

            if (AudioPlayer != null && snd_crash != null && !InGameMgr.Instance.MuteSFX)
            {
                AudioPlayer.PlayOneShot(snd_crash);
            }
        }
        else
        {
            if (NowChestType != ChestType.neutral)
            {
                InGameMgr_TDB.Instance_.DamageTower(NowChestType == Ctr_Chest.ChestType.alliance);
            }

            if (AudioPlayer != null && snd_hit != null && !InGameMgr.Instance.MuteSFX)
            {
                AudioPlayer.PlayOneShot(snd_hit);
            }

            Trans_HpBar.localScale = new Vector3(1, 1, 1);
            // The sprite width follows the health ratio. With a 200 px texture and 700 of 1400 HP
            // left, the rect is 100 px wide. A new sprite is built on every hit.
            Renderer_HpBar.sprite = Sprite.Create(NowTexHpGauge, new Rect(0f, 0f, NowTexHpGauge.width * (leftHp / SetHp), NowTexHpGauge.height), new Vector2(0f, 0.5f));
        }

        lbl_leftHp.text = string.Format("{0:F0}", leftHp);
    }

    // 상자 체력 치료
    public void RecoveryByHealling(float _amount)
    {
        // Same label pooling as for damage; a heal shows no number when every cure label is busy.
        for (int i = 0; i < List_CureClbl.Count; i++)
        {
            if (!List_CureClbl[i].gameObject.activeSelf)
            {
                List_CureClbl[i].text = string.Format("+{0:F0}", _amount);
                List_CureClbl[i].gameObject.SetActive(true);
                break;
            }
        }

        leftHp += _amount;

        // Clamps at the maximum. For example, 1300 + 200 becomes 1400.
        if (leftHp >= SetHp)
        {
            leftHp = SetHp;
            Trans_HpBar.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            Invoke("RecoveryFromTime", 1.5f);
            Trans_HpBar.localScale = new Vector3(1, 1, 1);
        }
        Renderer_HpBar.sprite = Sprite.Create(NowTexHpGauge, new Rect(0f, 0f, NowTexHpGauge.width * (leftHp / SetHp), NowTexHpGauge.height), new Vector2(0f, 0.5f));

        lbl_leftHp.text = string.Format("{0:F0}", leftHp);
    }

    // 서버 측에서 현재 체력 갱신
    public void UpdateChangeHp_FromServer(float _ckHp)
    {
        // The sign decides the action: a negative value such as -150 becomes UpdateHitDamage(150),
        // while positive and zero values change nothing.
        float _setHp = Mathf.Abs(_ckHp);

        if (_ckHp > 0f)
        {
        }
        else if (_ckHp < 0f)
        {
            UpdateHitDamage(_setHp);
        }
    }

    private void ChangeStateOpen_Invoke()
    {
        // Guards against the chest being hidden or reset during the 0.5 s delay.
        if (NowState == ChestState.locked)
        {
            NowState = ChestState.open;
        }
    }

    // 숨김 처리
    public void UpdateChangeHide()
    {
        // Neutral chests call InitChest again after SetTime_Respawn seconds (30 by default). Other
        // types are handed back to their pool 0.1 s later.
        NowState = ChestState.hide;
        Ani_Chest.Play("hide_chest");

        if (NowChestType == ChestType.neutral)
        {
            Invoke("InitChest", SetTime_Respawn);
        }
        else
        {
            Invoke("CheckHideReSpawn_Invoke", 0.1f);
        }
    }

    private void CheckHideReSpawn_Invoke()
    {
        // Reparents only when the matching pool exists; otherwise the chest stays where it is.
        if (NowChestType == ChestType.posion_only && InGameMgr.Instance.Pool_PosionChest != null)
        {
            transform.SetParent(InGameMgr.Instance.Pool_PosionChest);
        }
        else if (NowChestType == ChestType.jam_only && InGameMgr.Instance.Pool_Jam != null)
        {
            transform.SetParent(InGameMgr.Instance.Pool_Jam);
        }
    }

    public void ChangeUnableChest_BR()
    {
        // Repeated calls while the 5 s timer is pending are ignored.
        if (!isDisableChestDoing)
        {
            isDisableChestDoing = true;
            Invoke("ChangeUnableChest_Invoke", 5f);
        }
    }

    private void ChangeUnableChest_Invoke()
    {
        // Unlike UpdateChangeHide, this hides the chest without scheduling a respawn or returning
        // it to a pool.
        NowState = ChestState.hide;
        Ani_Chest.Play("hide_chest");
    }
}
