/*
 * Runs one pooled 2D projectile from firing until it returns to the pool. Each frame, Update tests
 * the bullet's bounds against walls, chests and characters taken from InGameMgr's lists. Area
 * bullets instead run BoomAreaHitCheck_Invoke, which queries Collider_AreaBoom for overlapping
 * colliders. Hits deal damage, heal, apply a slow or a full stop, and swap the flying object for a
 * hit effect. EndHitBullet_Invoke runs after a timed Invoke or at the end of a coroutine; it
 * resets all shared state, including the List_HitTargetCollider record that stops any target being
 * hit twice in one flight, and reparents the bullet to the pool.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ctr_Bullet : MonoBehaviour
{
    /// <summary>
    /// Only ShotShape_ is read here: shapes 0 and 4 turn off the per-frame hit scan in Update.
    /// </summary>
    public ShotTypeTableData DataShotInfo;
    /// <summary>
    /// Read directly only for the BulletType_ 2 check in BoomBulletDestination and for the timing
    /// fields in BoomAreaHitCheck_Routine; every other type check goes through NowBulletInfo.
    /// </summary>
    public BulletTypeTableData DataBulletInfo;
    /// <summary>
    /// Selects skill stats in the three Now* properties, suppresses SuccessHitBonus, and is sent in
    /// the destroy message.
    /// </summary>
    public bool isSkillBullet;

    /// <summary>
    /// Must be assigned before Start runs, because Start already reads NowBulletInfo through it; it
    /// is dereferenced throughout with no guard.
    /// </summary>
    public Ctr_Chr Owner_Chr;
    /// <summary>
    /// Parent the bullet is returned to by EndHitBullet_Invoke.
    /// </summary>
    public Transform Trans_BulletPool;

    /// <summary>
    /// Each base object has an _E counterpart that is used when it is assigned and the owner is not
    /// in List_Alliance; see the Now* properties below.
    /// </summary>
    [SerializeField] private GameObject Obj_Bullet;
    [SerializeField] private GameObject Obj_Bullet_E;
    [SerializeField] private GameObject Obj_EffHit;
    [SerializeField] private GameObject Obj_EffHit_E;
    [SerializeField] private GameObject Obj_TriggerBullet;
    [SerializeField] private GameObject Obj_TriggerBullet_E;

    [SerializeField] private Collider2D Collider_Bullet;
    [SerializeField] private SpriteRenderer Render_Bullet;
    [SerializeField] private SpriteRenderer Render_Bullet_E;
    /// <summary>
    /// A sprite is picked at random only when the list holds two or more entries.
    /// </summary>
    [SerializeField] private List<Sprite> List_RndBulletSprite = new List<Sprite>();

    [SerializeField] private Animator Ani_BulletParabola;
    /// <summary>
    /// Area used by BoomAreaHitCheck_Invoke; it is queried with hitFilter, not through physics
    /// callbacks.
    /// </summary>
    [SerializeField] private Collider2D Collider_AreaBoom;
    /// <summary>
    /// Seconds the hit effect stays up before EndHitBullet_Invoke; the coroutine path for lingering
    /// areas ignores it.
    /// </summary>
    [SerializeField] private float time_HitEffDuration = 1f;
    /// <summary>
    /// Delay before the first area damage check in BoomBullet_Trigger and in the one-shot branch of
    /// BoomBulletDestination; zero or less checks at once.
    /// </summary>
    [SerializeField] private float Delay_BoomAreaHit = 0.1f;

    [SerializeField] private bool NoRotateAreaEff; //회전 고정할 것인지?
    [SerializeField] private bool LockRotateAreaEff; //바라보는 방향 고정 할 것인지?

    public float NowCustomAtkRate = 1f; //공격력 증감 적용비율

    /// <summary>
    /// Computed live from the owner's current stats at the moment of each hit, so stat changes
    /// after firing still count; for example, nowAtkPower 100 with rate 1.5 gives 150.
    /// </summary>
    public float NowAtkPower
    {
        get
        {
            if (isSkillBullet)
            {
                return Owner_Chr.DataChrInfo.nowSkillPower * NowCustomAtkRate;
            }
            return Owner_Chr.DataChrInfo.nowAtkPower * NowCustomAtkRate;
        }
    }

    /// <summary>
    /// Unlike attack power, healing is not scaled by NowCustomAtkRate.
    /// </summary>
    public float NowCurePower
    {
        get
        {
            if (isSkillBullet)
            {
                return Owner_Chr.DataChrInfo.nowSkillCurePower;
            }
            return Owner_Chr.DataChrInfo.nowCurePower;
        }
    }

    /// <summary>
    /// The owner's current bullet data, which drives every type, debuff and obstacle decision in
    /// this class.
    /// </summary>
    public BulletTypeTableData NowBulletInfo
    {
        get
        {
            if (isSkillBullet)
            {
                return Owner_Chr.DataChrInfo.skill_bulletInfo;
            }
            return Owner_Chr.DataChrInfo.bulletInfo;
        }
    }


    /// <summary>
    /// Identifies this bullet in the network destroy message sent by EndHitBullet_Invoke.
    /// </summary>
    public int bullet_idx;

    /// <summary>
    /// True for a shot from the player, or from a turret whose owner is the player; an ownerless
    /// turret counts only when this client's UserGsn is the current NowBotMaster. Passed to
    /// HitDamage and DebuffMoveSpeed.
    /// </summary>
    private bool isUserShot
    {
        get
        {
            if (Owner_Chr.isPlayer)
            {
                return true;
            }
            if (Owner_Chr.NowChrType == Ctr_Chr.ChrType.Turret)
            {
                if (Owner_Chr.OwnerChr != null && Owner_Chr.OwnerChr.isPlayer)
                {
                    return true;
                }
                else
                {
                    if (Owner_Chr.OwnerChr == null && InGameMgr.Instance.NowBotMaster.Equals(ServerConnectMgr.Instance.UserGsn))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Mirrors the bullet collider's x/y size with a depth of 10, so intersection tests are not
    /// defeated by z offsets; Start sets the size and Update moves the center each frame.
    /// </summary>
    private Bounds bulletBounds = new Bounds();

    /// <summary>
    /// Holds this bullet's debuff effects; an effect whose parent is still this transform is
    /// treated as free to use.
    /// </summary>
    [SerializeField] private Transform Pool_DeBuffEff;

    /// <summary>
    /// Alliance owners, and any bullet without an _E variant, use the base object; every other
    /// owner gets the _E object. The three properties below follow the same rule.
    /// </summary>
    private GameObject NowBulletObj
    {
        get
        {
            if (Obj_Bullet_E == null || InGameMgr.Instance.List_Alliance.Contains(Owner_Chr))
            {
                return Obj_Bullet;
            }
            else { return Obj_Bullet_E; }
        }
    }
    private GameObject NowHitEffObj
    {
        get
        {
            if (Obj_EffHit_E == null || InGameMgr.Instance.List_Alliance.Contains(Owner_Chr))
            {
                return Obj_EffHit;
            }
            else { return Obj_EffHit_E; }
        }
    }

    private GameObject NowTriggerBulletObj
    {
        get
        {
            if (Obj_TriggerBullet_E == null || InGameMgr.Instance.List_Alliance.Contains(Owner_Chr))
            {
                return Obj_TriggerBullet;
            }
            else { return Obj_TriggerBullet_E; }
        }
    }


    private SpriteRenderer NowRenderBullet
    {
        get
        {
            if (Render_Bullet_E == null || InGameMgr.Instance.List_Alliance.Contains(Owner_Chr))
            {
                return Render_Bullet;
            }
            else { return Render_Bullet_E; }
        }
    }

    /// <summary>
    /// Colliders already hit during this flight, so a target overlapping for several frames is hit
    /// only once; cleared in EndHitBullet_Invoke.
    /// </summary>
    private List<Collider2D> List_HitTargetCollider = new List<Collider2D>();

    /// <summary>
    /// The hit effect's authored scale, restored after HitBulletSmall halves it.
    /// </summary>
    private Vector3 SetLocalScale_EffHit = Vector3.one;

    private List<Ctr_DeBuff> List_EffDeBuff = new List<Ctr_DeBuff>();


    /// <summary>
    /// One-time setup: caches and lists are filled, and hitFilter is configured, which
    /// BoomAreaHitCheck_Invoke depends on.
    /// </summary>
    private void Start()
    {
        AudioPlayer = GetComponent<AudioSource>();

        if (NowHitEffObj != null)
        {
            SetLocalScale_EffHit = NowHitEffObj.transform.localScale;
        }
        if (NowRenderBullet != null && List_RndBulletSprite.Count > 1)
        {
            NowRenderBullet.sprite = List_RndBulletSprite[Random.Range(0, List_RndBulletSprite.Count)];
        }

        if (Pool_DeBuffEff != null && Pool_DeBuffEff.childCount > 0)
        {
            // The true argument includes inactive children, so pooled effects that are switched
            // off are still found.
            var list_child_DeBuff = Pool_DeBuffEff.GetComponentsInChildren<Ctr_DeBuff>(true);

            for (int i = 0; i < list_child_DeBuff.Length; i++)
            {
                // Each effect records the pool transform as its home parent.
                list_child_DeBuff[i].Trans_OwnerBullet = Pool_DeBuffEff;
                List_EffDeBuff.Add(list_child_DeBuff[i]);
            }
        }

        // Triggers are included and depth is ignored, so only the layer mask limits the area
        // query; the Enemies layer is added only for bullets that can destroy obstacles.
        hitFilter.useTriggers = true;
        hitFilter.useLayerMask = true;
        if (NowBulletInfo.IsObstacleDestroy_)
        {
            hitFilter.SetLayerMask(LayerMask.GetMask(new string[] { "Player" }) | LayerMask.GetMask(new string[] { "Enemies" }));
        }
        else
        {
            hitFilter.SetLayerMask(LayerMask.GetMask(new string[] { "Player" }));
        }
        hitFilter.useDepth = false;



        if (Collider_Bullet != null)
        {
            bulletBounds.size = new Vector3(Collider_Bullet.bounds.size.x, Collider_Bullet.bounds.size.y, 10f);
        }

        // On the first activation OnEnable runs before Start, so this flag makes OnEnable repeat
        // the show-and-sound step only when the bullet is reused.
        isStart = true;

        NowBulletObj.SetActive(true);


        PlayShotFireSound();
    }

    /// <summary>
    /// On later reuse from the pool, shows the bullet body again and replays the fire sounds.
    /// </summary>
    private void OnEnable()
    {
        if (isStart)
        {
            NowBulletObj.SetActive(true);

            PlayShotFireSound();
        }
    }
    private bool isStart = false;

    [SerializeField] private AudioClip snd_shot;
    [SerializeField] private AudioClip snd_area_boom;
    [SerializeField] private AudioClip snd_fly;
    private AudioSource AudioPlayer;

    /// <summary>
    /// The shot and fly clips play through PlayOneShot, so both layer on the same source; muting
    /// skips both.
    /// </summary>
    private void PlayShotFireSound()
    {
        if (AudioPlayer == null)
        {
            AudioPlayer = GetComponent<AudioSource>();
        }
        if (AudioPlayer != null && snd_shot != null && !InGameMgr.Instance.MuteSFX)
        {
            AudioPlayer.PlayOneShot(snd_shot);
        }
        if (AudioPlayer != null && snd_fly != null && !InGameMgr.Instance.MuteSFX)
        {
            AudioPlayer.PlayOneShot(snd_fly);
        }
    }

    /// <summary>
    /// Resolves a direct character hit according to the bullet type. Type 1 explodes on the spot:
    /// movement stops, the effect shows, one area check runs at once, and the bullet ends after
    /// time_HitEffDuration. Type 5 hands off to BoomBullet_Trigger. Any other type damages only
    /// this target, then runs HitBullet and at most one debuff.
    /// </summary>
    private void HitChrDo(Ctr_Chr _hitChr)
    {
        if (List_HitTargetCollider.Contains(_hitChr.Collider_Body))
        {
            return;
        }
        // Recorded before branching, so later intersections of the same body in this frame or
        // later frames are ignored.
        List_HitTargetCollider.Add(_hitChr.Collider_Body);

        if (NowBulletInfo.BulletType_ == 1)
        {
            // Killing the tweens freezes the bullet where it hit, so the effect plays there.
            transform.DOKill();
            NowBulletObj.SetActive(false);
            NowHitEffObj.SetActive(true);
            BoomAreaHitCheck_Invoke();

            Invoke(nameof(EndHitBullet_Invoke), time_HitEffDuration);
        }
        else if (NowBulletInfo.BulletType_ == 5)
        {
            BoomBullet_Trigger();
        }
        else
        {
            _hitChr.HitDamage(NowAtkPower, Owner_Chr, isUserShot);
            HitBullet();
            // A restriction passes rate 0 for RestrictTime_; because of the else-if,
            // IsSpeedChange_ is ignored whenever IsRestrict_ is set.
            if (NowBulletInfo.IsRestrict_)
            {
                _hitChr.DebuffMoveSpeed(0, NowBulletInfo.RestrictTime_, isUserShot);
                if (List_EffDeBuff.Count > 0)
                {
                    for (int i = 0; i < List_EffDeBuff.Count; i++)
                    {
                        // Uses the first effect still parented under Pool_DeBuffEff; the break
                        // limits it to one visual per hit.
                        if (List_EffDeBuff[i].transform.parent.Equals(Pool_DeBuffEff))
                        {
                            List_EffDeBuff[i].DebuffHitPlayer(_hitChr, NowBulletInfo.RestrictTime_);
                            break;
                        }
                    }
                }
            }
            else if(NowBulletInfo.IsSpeedChange_)
            {
                _hitChr.DebuffMoveSpeed(NowBulletInfo.SpeedChangeRate_, NowBulletInfo.SpeedChangeTime_, isUserShot);
                if (List_EffDeBuff.Count > 0)
                {
                    for (int i = 0; i < List_EffDeBuff.Count; i++)
                    {
                        if (List_EffDeBuff[i].transform.parent.Equals(Pool_DeBuffEff))
                        {
                            List_EffDeBuff[i].DebuffHitPlayer(_hitChr, NowBulletInfo.SpeedChangeTime_);
                            break;
                        }
                    }
                }
            }
        }



    }

    /// <summary>
    /// Per-frame hit scan for flying bullets. It stops when there is no collider, the game has
    /// ended, the shot shape is 0 or 4, or the body object is hidden, which is the state after any
    /// hit.
    /// </summary>
    void Update()
    {
        if (Collider_Bullet == null || InGameMgr.Instance.EndGame || DataShotInfo.ShotShape_ == 4 || DataShotInfo.ShotShape_ == 0 || !NowBulletObj.activeSelf)
        {            
            return;
        }     
        // Wall contact is checked first and wins over any chest or character overlap in the same
        // frame.
        if (InGameMgr.Instance.OverlapBoundsInWall(Collider_Bullet.bounds, true))
        {
            HitBulletSmall(); //구조물이나 벽에 부딪혔을 경우 작은 사이즈로 이펙트 발사 - 190805
            return;
        }
        if (Collider_Bullet != null)
        {
            bulletBounds.center = Collider_Bullet.bounds.center;
            // At most one chest is hit per frame; after a chest hit the method returns, so
            // characters are not checked until the next frame.
            for (int i = InGameMgr.Instance.List_HitAbleChest.Count - 1; i >= 0; i--)
            {
                // Skips chests this bullet already hit and chests not in the normal state.
                if (List_HitTargetCollider.Contains(InGameMgr.Instance.List_HitAbleChest[i].boxCollider) || InGameMgr.Instance.List_HitAbleChest[i].NowState != Ctr_Chest.ChestState.normal)
                {
                    continue;
                }
                if (bulletBounds.Intersects(InGameMgr.Instance.List_HitAbleChest[i].boxCollider.bounds))
                {
                    // A neutral chest can be hit by anyone, an alliance chest only by owners in
                    // List_Enemy, and an enemy chest only by owners in List_Alliance.
                    if (InGameMgr.Instance.List_HitAbleChest[i].NowChestType == Ctr_Chest.ChestType.none   ||
                       (InGameMgr.Instance.List_HitAbleChest[i].NowChestType == Ctr_Chest.ChestType.alliance && InGameMgr.Instance.List_Enemy.Contains(Owner_Chr)) ||  
                       (InGameMgr.Instance.List_HitAbleChest[i].NowChestType == Ctr_Chest.ChestType.enemy && InGameMgr.Instance.List_Alliance.Contains(Owner_Chr)))
                    {
                        //fire save ver. fire damage Data
                        if (InGameMgr.Instance.List_HitAbleChest[i].NowChestType == Ctr_Chest.ChestType.alliance || InGameMgr.Instance.List_HitAbleChest[i].NowChestType == Ctr_Chest.ChestType.enemy)
                        {
                            // Tower damage credit is capped at the chest's remaining HP: leftHp 30
                            // against power 50 credits 30, while leftHp 80 credits 50. The owner's
                            // owner, such as a turret's creator, is credited the same amount.
                            if (InGameMgr.Instance.List_HitAbleChest[i].leftHp - NowAtkPower <= 0f)
                            {
                                Owner_Chr.Dmg_Total_Tower += InGameMgr.Instance.List_HitAbleChest[i].leftHp;
                                if (Owner_Chr.OwnerChr != null)
                                {
                                    Owner_Chr.OwnerChr.Dmg_Total_Tower += InGameMgr.Instance.List_HitAbleChest[i].leftHp;
                                }
                            }
                            else
                            {
                                Owner_Chr.Dmg_Total_Tower += NowAtkPower;
                                if (Owner_Chr.OwnerChr != null)
                                {
                                    Owner_Chr.OwnerChr.Dmg_Total_Tower += NowAtkPower;
                                }
                            }
                        }

                        // The damage is applied after the credit above, so the credit uses the HP
                        // from before this hit.
                        InGameMgr.Instance.List_HitAbleChest[i].HitDamage(NowAtkPower, Owner_Chr, isUserShot);
                        HitBullet();
                        List_HitTargetCollider.Add(InGameMgr.Instance.List_HitAbleChest[i].boxCollider);
                        return;
                    }
                }
            }
            // In BR mode, alliance owners hit only enemies. Other owners hit every alliance
            // character and every other enemy except themselves, their own summons, summons that
            // share their owner, and their own owner.
            if (InGameMgr.Instance.NowGameMode == InGameMgr.GameMode.BR)
            {
                if (InGameMgr.Instance.List_Alliance.Contains(Owner_Chr))
                {
                    // These loops do not stop after a hit, so every overlapping character in the
                    // same frame goes through HitChrDo.
                    for (int i = InGameMgr.Instance.List_Enemy.Count - 1; i >= 0; i--)
                    {
                        if (InGameMgr.Instance.List_Enemy[i].NowState != Ctr_Chr.ChrState.dead && bulletBounds.Intersects(InGameMgr.Instance.List_Enemy[i].Collider_Body.bounds))
                        {
                            HitChrDo(InGameMgr.Instance.List_Enemy[i]);
                        }
                    }
                }
                else
                {
                    for (int i = InGameMgr.Instance.List_Alliance.Count - 1; i >= 0; i--)
                    {
                        if (InGameMgr.Instance.List_Alliance[i].NowState != Ctr_Chr.ChrState.dead && bulletBounds.Intersects(InGameMgr.Instance.List_Alliance[i].Collider_Body.bounds))
                        {
                            HitChrDo(InGameMgr.Instance.List_Alliance[i]);
                        }
                    }

                    for (int i = InGameMgr.Instance.List_Enemy.Count - 1; i >= 0; i--)
                    {
                        if (InGameMgr.Instance.List_Enemy[i].Equals(Owner_Chr))
                        {
                            continue;
                        }

                        // A character that has an owner is skipped when that owner is the shooter
                        // or the shooter's own owner.
                        if (InGameMgr.Instance.List_Enemy[i].OwnerChr != null)
                        {
                            //6봇 관계 처리
                            if (InGameMgr.Instance.List_Enemy[i].OwnerChr.Equals(Owner_Chr))
                            {
                                continue;
                            }
                            if (Owner_Chr.OwnerChr != null && InGameMgr.Instance.List_Enemy[i].OwnerChr.Equals(Owner_Chr.OwnerChr))
                            {
                                continue;
                            }
                        }
                        else if (Owner_Chr.OwnerChr != null && Owner_Chr.OwnerChr.Equals(InGameMgr.Instance.List_Enemy[i]))
                        {
                            continue;
                        }

                        if (InGameMgr.Instance.List_Enemy[i].NowState != Ctr_Chr.ChrState.dead && bulletBounds.Intersects(InGameMgr.Instance.List_Enemy[i].Collider_Body.bounds))
                        {
                            HitChrDo(InGameMgr.Instance.List_Enemy[i]);
                        }
                    }
                }
            }
            else
            {
                // Outside BR, alliance owners hit enemies and all other owners hit alliance
                // characters.
                if (InGameMgr.Instance.List_Alliance.Contains(Owner_Chr))
                {
                    for (int i = InGameMgr.Instance.List_Enemy.Count - 1; i >= 0; i--)
                    {
                        if (InGameMgr.Instance.List_Enemy[i].NowState != Ctr_Chr.ChrState.dead && bulletBounds.Intersects(InGameMgr.Instance.List_Enemy[i].Collider_Body.bounds))
                        {
                            HitChrDo(InGameMgr.Instance.List_Enemy[i]);
                        }
                    }
                }
                else
                {
                    for (int i = InGameMgr.Instance.List_Alliance.Count - 1; i >= 0; i--)
                    {
                        if (InGameMgr.Instance.List_Alliance[i].NowState != Ctr_Chr.ChrState.dead && bulletBounds.Intersects(InGameMgr.Instance.List_Alliance[i].Collider_Body.bounds))
                        {
                            HitChrDo(InGameMgr.Instance.List_Alliance[i]);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Does nothing when no parabola animator is assigned.
    /// </summary>
    public void ChangeAniSpeed_ParabolaShot(float _setSpeed)
    {
        if (Ani_BulletParabola == null)
        {
            return;
        }
        Ani_BulletParabola.speed = _setSpeed;
    }

    /// <summary>
    /// Detonates an armed type-5 bullet. Both the body and the trigger object are hidden, the
    /// effect and blast sound play, area damage runs now or after Delay_BoomAreaHit, and the bullet
    /// ends after time_HitEffDuration.
    /// </summary>
    public void BoomBullet_Trigger()
    {
        NowBulletObj.SetActive(false);
        NowTriggerBulletObj.SetActive(false);

        NowHitEffObj.SetActive(true);

        if (AudioPlayer != null && snd_area_boom != null && !InGameMgr.Instance.MuteSFX)
        {
            AudioPlayer.PlayOneShot(snd_area_boom);
        }


        if (Delay_BoomAreaHit > 0)
        {
            Invoke(nameof(BoomAreaHitCheck_Invoke), Delay_BoomAreaHit);
        }
        else
        {
            BoomAreaHitCheck_Invoke();
        }

        Invoke(nameof(EndHitBullet_Invoke), time_HitEffDuration);
    }

    /// <summary>
    /// Handles the bullet reaching its target point: tweens stop, and the rotation resets unless
    /// NoRotateAreaEff is set. Type 5 only shows its trigger object and waits. Every other type
    /// explodes here, types 3 and 4 attach to the owner, and types 2 (read from DataBulletInfo), 3
    /// and 4 deal repeated area damage through the coroutine.
    /// </summary>
    public void BoomBulletDestination()
    {
        transform.DOKill();
        if (!NoRotateAreaEff)
        {
            transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        }

        if (NowBulletInfo.BulletType_ == 5)
        {
            NowTriggerBulletObj.SetActive(true);
            return;
        }
        
        NowBulletObj.SetActive(false);
        NowHitEffObj.SetActive(true);


        // The audio source is fetched here if it has not been cached yet.
        if (AudioPlayer == null)
        {
            AudioPlayer = GetComponent<AudioSource>();
        }
        if (AudioPlayer != null && snd_area_boom != null && !InGameMgr.Instance.MuteSFX)
        {
            AudioPlayer.PlayOneShot(snd_area_boom);
        }

        if (NowBulletInfo.BulletType_ == 3 || NowBulletInfo.BulletType_ == 4)
        {
            // Type 4 sits at the owner's root and locks the owner's attack and animation until
            // EndHitBullet_Invoke unlocks them.
            if (NowBulletInfo.BulletType_ == 4)
            {
                transform.SetParent(Owner_Chr.transform);
                transform.localPosition = Vector3.zero;
                Owner_Chr.ChangeLockAtk_N_Ani(true);
            }
            else
            {
                // Type 3 follows either the owner root or the body collider's transform, depending
                // on LockRotateAreaEff, with zero local offset and rotation.
                if (LockRotateAreaEff)
                {
                    transform.SetParent(Owner_Chr.transform);
                }
                else
                {
                    transform.SetParent(Owner_Chr.Collider_Body.transform);
                }
                transform.localPosition = Vector3.zero;
                transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            }
        }

        if (DataBulletInfo.BulletType_ == 2 || NowBulletInfo.BulletType_ == 3 || NowBulletInfo.BulletType_ == 4)
        {
            StartCoroutine(BoomAreaHitCheck_Routine());
        }
        else
        {
            if (Delay_BoomAreaHit > 0)
            {
                Invoke(nameof(BoomAreaHitCheck_Invoke), Delay_BoomAreaHit);
            }
            else
            {
                BoomAreaHitCheck_Invoke();
            }

            Invoke(nameof(EndHitBullet_Invoke), time_HitEffDuration);
        }
    }

    /// <summary>
    /// Ticks once at once, then every AttackTerm_ seconds while duration remains after subtraction.
    /// For example, a duration of 1.0 with a term of 0.3 ticks at 0, 0.3, 0.6 and 0.9 s, and the
    /// bullet ends at about 1.2 s once the remaining time reaches -0.2.
    /// </summary>
    private IEnumerator BoomAreaHitCheck_Routine()
    {
        BoomAreaHitCheck_Invoke();
        float leftDuration = DataBulletInfo.AttackDuration_;
        while (leftDuration > 0f)
        {
            yield return new WaitForSeconds(DataBulletInfo.AttackTerm_);
            leftDuration -= DataBulletInfo.AttackTerm_;
            if (leftDuration > 0f)
            {
                BoomAreaHitCheck_Invoke();
            }
        }
        EndHitBullet_Invoke();
    }

    private ContactFilter2D hitFilter = new ContactFilter2D();
    /// <summary>
    /// OverlapCollider writes at most 16 results here, so any further overlapping colliders are not
    /// seen by that check.
    /// </summary>
    private Collider2D[] hitColliders = new Collider2D[16];

    /// <summary>
    /// One area damage pass over everything overlapping Collider_AreaBoom. Chests take damage when
    /// the bullet can destroy obstacles. Body colliders of living characters may be healed and then
    /// damaged by the side rules below.
    /// </summary>
    private void BoomAreaHitCheck_Invoke()
    {
        if (InGameMgr.Instance.EndGame)
        {
            return;
        }
        // A type-3 area attached to a dead owner ends right away instead of ticking again.
        if (Owner_Chr.NowState == Ctr_Chr.ChrState.dead && NowBulletInfo.BulletType_ == 3)
        {
            EndHitBullet_Invoke();
            return;
        }

        int collCount = Collider_AreaBoom.OverlapCollider(hitFilter, hitColliders);
        
        for (int i = 0; i < collCount; i++)
        {
            // Characters are found on the parent of the overlapped collider; colliders with no
            // Ctr_Chr there are only considered as chests, by name prefix.
            Ctr_Chr _targetCtr = hitColliders[i].transform.parent.GetComponent<Ctr_Chr>();
            if (_targetCtr == null)
            {
                if (hitColliders[i].name.StartsWith("chest") && NowBulletInfo.IsObstacleDestroy_)
                {
                    Ctr_Chest hitChest = hitColliders[i].GetComponent<Ctr_Chest>();
                    if (hitChest.NowState == Ctr_Chest.ChestState.normal)
                    {
                        if (hitChest.NowChestType == Ctr_Chest.ChestType.none   ||
                           (hitChest.NowChestType == Ctr_Chest.ChestType.alliance && InGameMgr.Instance.List_Enemy.Contains(Owner_Chr)) ||
                           (hitChest.NowChestType == Ctr_Chest.ChestType.enemy && InGameMgr.Instance.List_Alliance.Contains(Owner_Chr)))
                        {
                            //fire save ver. fire damage Data
                            if (hitChest.NowChestType == Ctr_Chest.ChestType.alliance || hitChest.NowChestType == Ctr_Chest.ChestType.enemy)
                            {
                                if (hitChest.leftHp - NowAtkPower <= 0f)
                                {
                                    Owner_Chr.Dmg_Total_Tower += hitChest.leftHp;
                                    if (Owner_Chr.OwnerChr != null)
                                    {
                                        Owner_Chr.OwnerChr.Dmg_Total_Tower += hitChest.leftHp;
                                    }
                                }
                                else
                                {
                                    Owner_Chr.Dmg_Total_Tower += NowAtkPower;
                                    if (Owner_Chr.OwnerChr != null)
                                    {
                                        Owner_Chr.OwnerChr.Dmg_Total_Tower += NowAtkPower;
                                    }
                                }
                            }

                            // Chest side rules and tower credit match the chest branch in Update.
                            hitChest.HitDamage(NowAtkPower, Owner_Chr, isUserShot);
                            if (!isSkillBullet && Owner_Chr != null && Owner_Chr.NowChrType == Ctr_Chr.ChrType.Player)
                            {
                                Owner_Chr.SuccessHitBonus();
                            }
                        }
                    }
                }
            }
            else
            {
                // Only a character's own Collider_Body counts, so other child colliders cannot hit
                // the same character a second time in one pass.
                if (_targetCtr.NowState == Ctr_Chr.ChrState.dead || !_targetCtr.Collider_Body.Equals(hitColliders[i]))
                {
                    continue;
                }
                // In BR mode healing reaches only the owner; in other modes it reaches every
                // living same-side character in range, the owner included. A bullet with zero
                // attack power stops after healing.
                if (NowCurePower > 0f)
                {
                    if (InGameMgr.Instance.NowGameMode == InGameMgr.GameMode.BR)
                    {
                        if(Owner_Chr.Equals(_targetCtr))
                        {
                            _targetCtr.RecoveryByHealling(NowCurePower);
                        }
                    }
                    else if (
                        (InGameMgr.Instance.List_Alliance.Contains(Owner_Chr) && InGameMgr.Instance.List_Alliance.Contains(_targetCtr)) ||
                        (InGameMgr.Instance.List_Enemy.Contains(Owner_Chr) && InGameMgr.Instance.List_Enemy.Contains(_targetCtr))
                        )
                    {
                        _targetCtr.RecoveryByHealling(NowCurePower);
                    }

                    if (NowAtkPower == 0f)
                    {
                        continue;
                    }
                }

                // The owner is never damaged by its own area.
                if (Owner_Chr != null && Owner_Chr.Equals(_targetCtr))
                {
                    continue;
                }

                bool isEnemy = false;


                if (InGameMgr.Instance.NowGameMode == InGameMgr.GameMode.BR)
                {
                    // In BR mode two List_Enemy members are hostile unless one is the other's
                    // owner.
                    if(InGameMgr.Instance.List_Enemy.Contains(_targetCtr) && InGameMgr.Instance.List_Enemy.Contains(Owner_Chr))
                    {
                        if ((_targetCtr.OwnerChr != null && _targetCtr.OwnerChr.Equals(Owner_Chr)) || (Owner_Chr.OwnerChr != null && _targetCtr.Equals(Owner_Chr.OwnerChr)))
                        {
                            isEnemy = false;
                        }
                        else
                        {
                            isEnemy = true;
                        }
                    }
                    else
                    {
                        if((InGameMgr.Instance.List_Enemy.Contains(Owner_Chr) && InGameMgr.Instance.List_Alliance.Contains(_targetCtr))
                            || (InGameMgr.Instance.List_Alliance.Contains(Owner_Chr) && InGameMgr.Instance.List_Enemy.Contains(_targetCtr)))
                        {
                            isEnemy = true;
                        }                        
                    }
                }
                else
                {
                    if ((InGameMgr.Instance.List_Enemy.Contains(Owner_Chr) && InGameMgr.Instance.List_Alliance.Contains(_targetCtr))
                    || (InGameMgr.Instance.List_Alliance.Contains(Owner_Chr) && InGameMgr.Instance.List_Enemy.Contains(_targetCtr)))
                    {
                        isEnemy = true;
                    }
                }

                // Hostile targets get damage and then at most one debuff, with restriction taking
                // priority, exactly as in HitChrDo.
                if (isEnemy)
                {
                    _targetCtr.HitDamage(NowAtkPower, Owner_Chr, isUserShot);

                    if (NowBulletInfo.IsRestrict_)
                    {
                        _targetCtr.DebuffMoveSpeed(0, NowBulletInfo.RestrictTime_, isUserShot);

                        if (List_EffDeBuff.Count > 0)
                        {
                            for (int i1 = 0; i1 < List_EffDeBuff.Count; i1++)
                            {
                                if (List_EffDeBuff[i1].transform.parent.Equals(Pool_DeBuffEff))
                                {
                                    List_EffDeBuff[i1].DebuffHitPlayer(_targetCtr, NowBulletInfo.RestrictTime_);
                                    break;
                                }
                            }
                        }

                    }
                    else if(NowBulletInfo.IsSpeedChange_)
                    {
                        _targetCtr.DebuffMoveSpeed(NowBulletInfo.SpeedChangeRate_, NowBulletInfo.SpeedChangeTime_, isUserShot);

                        if (List_EffDeBuff.Count > 0)
                        {
                            for (int i1 = 0; i1 < List_EffDeBuff.Count; i1++)
                            {
                                if (List_EffDeBuff[i1].transform.parent.Equals(Pool_DeBuffEff))
                                {
                                    List_EffDeBuff[i1].DebuffHitPlayer(_targetCtr, NowBulletInfo.SpeedChangeTime_);
                                    break;
                                }
                            }
                        }
                    }

                    // The bonus is granted once per damaged target, so a non-skill player blast
                    // that hits three enemies grants it three times.
                    if (!isSkillBullet && Owner_Chr != null && Owner_Chr.NowChrType == Ctr_Chr.ChrType.Player && !isSkillBullet)
                    {
                        Owner_Chr.SuccessHitBonus();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends a direct hit: a non-skill player shot grants the bonus, movement stops, the body swaps
    /// to the effect, and the end is scheduled after time_HitEffDuration.
    /// </summary>
    private void HitBullet()
    {
        if (Owner_Chr != null && Owner_Chr.NowChrType == Ctr_Chr.ChrType.Player && !isSkillBullet)
        {
            Owner_Chr.SuccessHitBonus();
        }

        transform.DOKill();
        NowBulletObj.SetActive(false);
        NowHitEffObj.SetActive(true);

        Invoke(nameof(EndHitBullet_Invoke), time_HitEffDuration);
    }

    /// <summary>
    /// The wall variant grants no bonus and halves the effect scale; EndHitBullet_Invoke restores
    /// it.
    /// </summary>
    private void HitBulletSmall()
    {
        transform.DOKill();
        NowBulletObj.SetActive(false);
        NowHitEffObj.SetActive(true);
        NowHitEffObj.transform.localScale = SetLocalScale_EffHit * 0.5f;

        Invoke(nameof(EndHitBullet_Invoke), time_HitEffDuration);
    }



    /// <summary>
    /// Resets the bullet so it can be reused. It also informs the network layer when the shot
    /// belongs to a player or to a player-owned summon that has a UserGsn.
    /// </summary>
    public void EndHitBullet_Invoke()
    {
        // Cancels pending area checks and end calls and stops the lingering coroutine, so no stray
        // check or second reset follows.
        CancelInvoke();
        StopAllCoroutines();

        transform.SetParent(Trans_BulletPool);

        List_HitTargetCollider.Clear();

        // The body is restored and the effect hidden, so the next firing starts in its flying
        // state.
        NowBulletObj.SetActive(true);
        NowHitEffObj.transform.localScale = SetLocalScale_EffHit;
        NowHitEffObj.SetActive(false);

        // Releases the attack lock that type 4 set in BoomBulletDestination.
        if (NowBulletInfo.BulletType_ == 4)
        {
            Owner_Chr.ChangeLockAtk_N_Ani(false);
        }

        if (!string.IsNullOrEmpty(Owner_Chr.UserGsn)  && (Owner_Chr.isPlayer || (Owner_Chr.OwnerChr != null && Owner_Chr.OwnerChr.isPlayer)))
        {
            InGameMgr.Instance.SIO_SendFireDestroy(Owner_Chr.UserGsn, bullet_idx, isSkillBullet);
        }
    }
}
