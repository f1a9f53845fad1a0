using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 인게임 캐릭터 (플레이어, 봇, 다른 유저, 포탑) : 이동, 공격, 체력, 아이템, 봇 AI, 서버 동기화
/// </summary>
public class Ctr_Chr : MonoBehaviour
{
    public enum ChrState { idle, move, dead }
    public enum BattleState { none, atk }

    // 캐릭터(사람이 조종하거나 봇) 또는 포탑. 캐릭터는 여러 이름으로 불린다.
    public enum ChrType
    {
        Character,
        Turret,
        /// <summary>
        /// Every alias has the same value as Character, so a comparison against any of them matches
        /// a character; only Turret differs.
        /// </summary>
        Base = Character,
        Chr_Player = Character,
        Human = Character,
        Normal = Character,
        Player = Character,
        player = Character,
    }

    public static class GAME_TYPE
    {
        /// <summary>
        /// ALIVE is the same value as Character.
        /// </summary>
        public const ChrType ALIVE = ChrType.Character;
    }

    /// <summary>
    /// Basic attacks use a magazine of three; Update refills one bullet per Primary_ReloadTime_.
    /// </summary>
    const int MAX_BULLET = 3;               // 기본 공격 장전 수
    const float RESPAWN_TIME = 5.0f;        // 죽은 뒤 부활까지
    /// <summary>
    /// Each basic hit adds a quarter of Super_ReloadTime_, e.g. a 10 s gauge gains 2.5 s per hit,
    /// so four hits fill it from empty.
    /// </summary>
    const float SKILL_HIT_BONUS = 0.25f;    // 기본 공격 적중시 필살기 충전 비율
    /// <summary>
    /// Remote characters move dt * 15 of the remaining distance each frame, about a quarter of it
    /// at 60 fps.
    /// </summary>
    const float SERVER_MOVE_LERP = 15.0f;   // 서버 위치로 따라가는 속도
    /// <summary>
    /// The bot retargets and shoots at most every 0.3 s, but bot_move runs every frame.
    /// </summary>
    const float BOT_THINK_TIME = 0.3f;

    #region 프리팹 설정
    public string ChrID = string.Empty;     // 캐릭터 테이블 PrefabID (C_001)
    public ChrType NowChrType = ChrType.Character;
    public int Idx_Turret = -1;             // 맵 포탑 번호
    public Ctr_Chr OwnerChr;                // 소환 포탑의 주인
    public Collider2D Collider_Body;
    public SpriteRenderer Renderer_flag;
    public SpriteRenderer Renderer_Body;
    public AudioSource AudioPlayer;
    [SerializeField] Animator Ani_Chr = null;
    [SerializeField] GameObject Obj_Targeting = null;
    [SerializeField] Ctr_Bullet Prf_Bullet = null;
    [SerializeField] Ctr_Bullet Prf_SkillBullet = null;
    [SerializeField] Transform Trans_BulletPool = null;
    #endregion

    #region 상태
    public ChrState NowState = ChrState.idle;
    public BattleState NowBattleState = BattleState.none;
    public AppDefine.UserChrInfo DataChrInfo;
    public string UserGsn = string.Empty;
    public string AiMasterGSN = string.Empty;
    public string nickName = string.Empty;
    public bool isPlayer;
    public bool AutoTargeting;
    public bool smartBot;
    public bool isHide;
    public bool completeDeadDrop;
    public bool isAlliance;

    public float leftHp;
    public float MaxHp;
    public float NowTime_FullSkillBullet;
    public float MoveDirection_Rotate, lastSendMoveDirection_Rotate;
    public Vector3 Vec_NowShotDestination;

    // 전적
    public int Cnt_Total_Kill, Cnt_Total_Death, Cnt_Total_KillTurret, Cnt_Total_GetPotion, Cnt_Total_FireShot, Cnt_Total_FireSkill, Cnt_ComboKill;
    public int Cnt_HasJam, Cnt_HasPotion;
    public float Dmg_Total_Tower;
    #endregion

    /// <summary>
    /// When custom_hp_is_rate_ is true this multiplies the table max HP; otherwise it is the max HP
    /// itself.
    /// </summary>
    float custom_hp_ = 1f;
    bool custom_hp_is_rate_ = true;
    float custom_atk_rate_ = 1f;
    float custom_shot_speed_rate_ = 1f;
    /// <summary>
    /// Multiplies move speed until Time.time reaches speed_rate_end_time_, after which Update
    /// resets it to 1.
    /// </summary>
    float speed_rate_ = 1f;
    float speed_rate_end_time_;
    bool lock_atk_;
    int left_bullet_ = MAX_BULLET;
    float reload_time_;
    /// <summary>
    /// Incremented on every shot and skill and passed to fire, so remote clients can tag and later
    /// destroy matching bullets.
    /// </summary>
    int bullet_idx_;
    float next_bot_think_;
    Ctr_Chr bot_target_;
    Vector3 server_pos_;
    /// <summary>
    /// False until the first server position arrives, so a remote character holds its spawn spot
    /// until then.
    /// </summary>
    bool has_server_pos_;
    /// <summary>
    /// Grass areas the character is touching; while the list is non-empty, Update rechecks the
    /// position against each area to set isHide.
    /// </summary>
    readonly List<Ctr_Grass> List_SawGrass = new List<Ctr_Grass>();
    /// <summary>
    /// Every bullet this character has instantiated; a bullet is free for reuse only while it is
    /// parented under Trans_BulletPool.
    /// </summary>
    readonly List<Ctr_Bullet> List_Bullet = new List<Ctr_Bullet>();

    /// <summary>
    /// 멀티 게임 (서버가 체력, 아이템을 정한다)
    /// </summary>
    bool is_multi { get { return !string.IsNullOrEmpty(UserGsn); } }

    /// <summary>
    /// 이 클라이언트가 조종하는 캐릭터 (싱글 게임의 모두, 플레이어, 내가 소환한 포탑, 내가 마스터인 봇)
    /// </summary>
    bool is_mine { get { return !is_multi || isPlayer || (OwnerChr != null && OwnerChr.isPlayer) || AiMasterGSN == ServerConnectMgr.Instance.UserGsn; } }

    #region 초기화
    public void Init_Chr(Vector3 _pos, int _lvHp, int _lvShot, int _lvSkill)
    {
        DataChrInfo = TableDataMgr.Instance.GetChrInfo_By_ID_LV(ChrID, _lvHp, _lvShot, _lvSkill);
        // Max HP is the table value times the rate, or the fixed custom value; e.g. a table value
        // of 3000 with rate 1.2 gives 3600.
        MaxHp = custom_hp_is_rate_ ? JsonTableMgr.GetMaxHp(DataChrInfo.chrInfo, _lvHp) * custom_hp_ : custom_hp_;
        leftHp = MaxHp;

        // z follows y (y 5 gives z 0.05), the same depth rule that set_world_position uses.
        transform.position = new Vector3(_pos.x, _pos.y, _pos.y * 0.01f);
        server_pos_ = transform.position;
        has_server_pos_ = false;
        NowTime_FullSkillBullet = 0f;
        left_bullet_ = MAX_BULLET;
        reload_time_ = 0f;
        speed_rate_ = 1f;
        lock_atk_ = false;
        completeDeadDrop = false;
        isHide = false;
        Cnt_ComboKill = 0;
        gameObject.SetActive(true);
        SetChrState(ChrState.idle);
    }

    /// <summary>
    /// 맵에 놓인 포탑 (팀 수호 모드) : 스스로 초기화한다. 팀은 들어 있는 목록, 멀티에서는 번호로 gsn 을 만든다.
    /// </summary>
    void Start()
    {
        // Only map-placed turrets set themselves up: characters, turrets that are already
        // initialized and turrets with an owner all return.
        if (ChrType.Turret != NowChrType || null != DataChrInfo || null != OwnerChr)
            return;
        if (!string.IsNullOrEmpty(ServerConnectMgr.Instance.UserGsn))
            UserGsn = string.Format("Turret_{0}", Idx_Turret);
        nickName = ChrID;
        AutoTargeting = true;
        Init_Chr(transform.position, 1, 1, 1);
        SetTeam(InGameMgr.Instance.List_Alliance.Contains(this));
    }

    public void SetNickName(string _nick, string _country)
    {
        nickName = _nick;
        if (Renderer_flag != null)
            Renderer_flag.sprite = Resources.Load<Sprite>(string.Format("flag/{0}", _country));
    }

    public void SetTeam(bool _isAlliance)
    {
        isAlliance = _isAlliance;
        // The layer is "Player" for either team; only isAlliance records the team.
        if (Collider_Body != null)
            Collider_Body.gameObject.layer = LayerMask.NameToLayer("Player");
    }

    public void SetCustomHp(float _value, bool _isRate)
    {
        custom_hp_ = _value;
        custom_hp_is_rate_ = _isRate;
        // 이미 초기화된 캐릭터는 바로 적용
        if (null != DataChrInfo)
        {
            MaxHp = custom_hp_is_rate_ ? JsonTableMgr.GetMaxHp(DataChrInfo.chrInfo, DataChrInfo.lv_hp) * custom_hp_ : custom_hp_;
            leftHp = MaxHp;
        }
    }

    public void SetCustomAtkRate(float _rate)
    {
        custom_atk_rate_ = _rate;
    }

    public void SetCustomShotSpeedRate(float _rate)
    {
        custom_shot_speed_rate_ = _rate;
    }
    #endregion

    #region 상태 변경
    public void SetChrState(ChrState _state)
    {
        // Death clears the battle state and stops tweens on the transform. The animator plays the
        // state named after the enum value, so states named idle, move and dead must exist.
        NowState = _state;
        if (ChrState.dead == _state)
        {
            NowBattleState = BattleState.none;
            transform.DOKill();
        }
        if (Ani_Chr != null)
            Ani_Chr.Play(_state.ToString());
    }

    public void SetBattleState(BattleState _state)
    {
        NowBattleState = _state;
        // Attacking fires at once, and Shot sets the state back to none afterwards.
        if (BattleState.atk == _state)
            Shot();
    }

    public void ChangeLockAtk_N_Ani(bool _lock)
    {
        lock_atk_ = _lock;
        // Locking also freezes the animation by setting its speed to 0.
        if (Ani_Chr != null)
            Ani_Chr.speed = _lock ? 0f : 1f;
    }

    public void SetPlayerTargetingVisible(bool _visible)
    {
        if (Obj_Targeting != null)
            Obj_Targeting.SetActive(_visible);
    }
    #endregion

    #region 이동
    /// <summary>
    /// 조이스틱 방향(_rot 의 위쪽)으로 이동
    /// </summary>
    public void MoveChr_Joystick(Quaternion _rot, float _dt)
    {
        // Dead, locked and turret units ignore input. The step is the rotation's up vector times
        // speed, debuff and dt; e.g. speed 4, rate 0.5 and dt 0.02 give 0.04 units.
        if (ChrState.dead == NowState || lock_atk_ || NowChrType == ChrType.Turret)
            return;

        MoveDirection_Rotate = Mathf.Round(_rot.eulerAngles.z);
        if (Collider_Body != null)
            Collider_Body.transform.rotation = _rot;    // 몸은 이동 방향을 본다 (범위 공격 이펙트가 따라 돈다)
        Vector3 step = _rot * Vector3.up * (DataChrInfo.chrInfo.Speed_ * speed_rate_ * _dt);
        Vector3 dest = transform.position + step;
        // When blocked, the move tries sliding on the x axis alone, then the y axis alone, and
        // otherwise stays in place.
        if (InGameMgr.Instance.OverlapPointInWall(dest))
        {
            // 벽에 막히면 축 하나로만 미끄러진다
            Vector3 slide_x = transform.position + new Vector3(step.x, 0f, 0f);
            Vector3 slide_y = transform.position + new Vector3(0f, step.y, 0f);
            if (!InGameMgr.Instance.OverlapPointInWall(slide_x)) dest = slide_x;
            else if (!InGameMgr.Instance.OverlapPointInWall(slide_y)) dest = slide_y;
            else dest = transform.position;
        }
        set_world_position(dest);
        if (ChrState.move != NowState)
            SetChrState(ChrState.move);
    }

    public void MoveEndChr_Joystick()
    {
        if (ChrState.move == NowState)
            SetChrState(ChrState.idle);
    }

    /// <summary>
    /// 다른 유저 캐릭터 : x, y 위치와 z 방향
    /// </summary>
    public void SetPositionFromServer(Vector3 _cPos)
    {
        // The z of _cPos carries the facing angle, not depth; depth is recomputed from y.
        server_pos_ = new Vector3(_cPos.x, _cPos.y, _cPos.y * 0.01f);
        has_server_pos_ = true;
        MoveDirection_Rotate = _cPos.z;
    }

    /// <summary>
    /// 벽에 겹치면 가장 가까운 바깥으로 밀어낸다
    /// </summary>
    public void FixPos_CollisionStatic(Bounds _wall)
    {
        if (Collider_Body == null)
            return;
        // These are the overlap depths on each side; any non-positive depth means no overlap.
        Bounds body = Collider_Body.bounds;
        float push_left = body.max.x - _wall.min.x;
        float push_right = _wall.max.x - body.min.x;
        float push_down = body.max.y - _wall.min.y;
        float push_up = _wall.max.y - body.min.y;
        if (push_left <= 0f || push_right <= 0f || push_down <= 0f || push_up <= 0f)
            return;

        Vector3 pos = transform.position;
        // The body is pushed out along the shallowest side, e.g. push_left 0.1 and push_up 0.4
        // give x -= 0.1; ties resolve left, right, down, then up.
        float min = Mathf.Min(Mathf.Min(push_left, push_right), Mathf.Min(push_down, push_up));
        if (min == push_left) pos.x -= push_left;
        else if (min == push_right) pos.x += push_right;
        else if (min == push_down) pos.y -= push_down;
        else pos.y += push_up;
        set_world_position(pos);
    }

    public void DebuffMoveSpeed(float _rate, float _time, bool _isUserShot)
    {
        // In multi only the shooter's client sends the debuff, and it is applied when the server
        // calls Update_ChangeMoveSpeed.
        if (is_multi)
        {
            if (_isUserShot)
                InGameMgr.Instance.SIO_SendChangeSpeed(_rate, _time, UserGsn);
            return;
        }
        Update_ChangeMoveSpeed(_rate, _time);
    }

    public void Update_ChangeMoveSpeed(float _rate, float _time)
    {
        // A new debuff replaces the rate and end time; debuffs do not stack.
        speed_rate_ = _rate;
        speed_rate_end_time_ = Time.time + _time;
    }

    public void AddSawGrass(Ctr_Grass _grass)
    {
        if (!List_SawGrass.Contains(_grass))
            List_SawGrass.Add(_grass);
    }

    public void RemoveSawGrass(Ctr_Grass _grass)
    {
        List_SawGrass.Remove(_grass);
        // Leaving the last grass clears hiding here, because Update only re-evaluates it while the
        // list is non-empty.
        if (0 == List_SawGrass.Count)
            isHide = false;
    }

    void set_world_position(Vector3 _pos)
    {
        // Keeps the position inside the world rectangle and sets z from y.
        _pos.x = Mathf.Clamp(_pos.x, InGameMgr.Instance.worldLeftBottom.x, InGameMgr.Instance.worldRightTop.x);
        _pos.y = Mathf.Clamp(_pos.y, InGameMgr.Instance.worldLeftBottom.y, InGameMgr.Instance.worldRightTop.y);
        _pos.z = _pos.y * 0.01f;
        transform.position = _pos;
    }
    #endregion

    #region 공격
    public void SetLookAtFromVector(Vector3 _target)
    {
        if (Renderer_Body != null)
            Renderer_Body.flipX = _target.x < transform.position.x;
    }

    /// <summary>
    /// 기본 공격 : Vec_NowShotDestination 으로 장전된 탄을 쏜다
    /// </summary>
    void Shot()
    {
        if (ChrState.dead == NowState || lock_atk_ || InGameMgr.Instance.EndGame)
            return;

        // Only the local player is told to reload when the magazine is empty; bots and others just
        // skip the shot.
        if (0 >= left_bullet_)
        {
            if (isPlayer && this == InGameMgr.Instance.Chr_Player)
                InGameMgr.Instance.ShowNoti_Reload();
            return;
        }

        --left_bullet_;
        ++Cnt_Total_FireShot;
        fire(DataChrInfo.shotInfo, DataChrInfo.bulletInfo, Prf_Bullet, false, transform.position, Vec_NowShotDestination, bullet_idx_++);
        NowBattleState = BattleState.none;
    }

    /// <summary>
    /// 필살기 : 게이지가 차 있으면 Vec_NowShotDestination 으로 쏜다
    /// </summary>
    public void SkillShot()
    {
        // The skill fires only with a full gauge, and firing resets the gauge to zero.
        if (ChrState.dead == NowState || lock_atk_ || NowTime_FullSkillBullet < DataChrInfo.chrInfo.Super_ReloadTime_)
            return;

        NowTime_FullSkillBullet = 0f;
        ++Cnt_Total_FireSkill;
        fire(DataChrInfo.skill_shotInfo, DataChrInfo.skill_bulletInfo, Prf_SkillBullet, true, transform.position, Vec_NowShotDestination, bullet_idx_++);
    }

    /// <summary>
    /// 기본 공격이 적중하면 필살기 게이지가 찬다
    /// </summary>
    public void SuccessHitBonus()
    {
        // The gauge is capped at Super_ReloadTime_.
        NowTime_FullSkillBullet = Mathf.Min(DataChrInfo.chrInfo.Super_ReloadTime_, NowTime_FullSkillBullet + DataChrInfo.chrInfo.Super_ReloadTime_ * SKILL_HIT_BONUS);
    }

    public void ShootBulletFromServer(Vector3 _cPos, Vector3 _dPos, int _idx, bool _isSkill)
    {
        // 내가 조종하는 캐릭터의 탄은 이미 쐈다
        if (is_mine)
            return;
        if (_isSkill)
            fire(DataChrInfo.skill_shotInfo, DataChrInfo.skill_bulletInfo, Prf_SkillBullet, true, _cPos, _dPos, _idx - 1);
        else
            fire(DataChrInfo.shotInfo, DataChrInfo.bulletInfo, Prf_Bullet, false, _cPos, _dPos, _idx - 1);
    }

    public void ShootBulletDestroyFromServer(int _idx, bool _isSkill)
    {
        foreach (Ctr_Bullet bullet in List_Bullet)
        {
            // Only the first active bullet with a matching index and type is ended.
            if (bullet.bullet_idx == _idx && bullet.isSkillBullet == _isSkill && bullet.gameObject.activeSelf)
            {
                bullet.transform.DOKill();
                bullet.EndHitBullet_Invoke();
                return;
            }
        }
    }

    /// <summary>
    /// 샷 테이블대로 탄을 날린다 : 투사체 수, 퍼지는 각도, 사거리, 속도
    /// </summary>
    void fire(ShotTypeTableData _shot, BulletTypeTableData _bullet, Ctr_Bullet _prefab, bool _isSkill, Vector3 _from, Vector3 _to, int _idx)
    {
        if (null == _prefab)
            return;

        SetLookAtFromVector(_to);
        // In multi the controlling client sends the shot once, before any bullets spawn.
        if (is_mine && is_multi)
            InGameMgr.Instance.SIO_SendFire(UserGsn, _from, _to, _idx, _isSkill);

        Vector3 dir = _to - _from;
        dir.z = 0f;
        // A zero-length aim falls back to straight up.
        if (dir.sqrMagnitude < 0.0001f)
            dir = Vector3.up;
        // A non-positive speed or ShotShape_ 3 gives zero range, so the bullet explodes at its
        // spawn point.
        float range = (_shot.ShotSpeed_ <= 0f || 3 == _shot.ShotShape_) ? 0f : _shot.ShotRange_;
        float base_angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        int count = Mathf.Max(1, _shot.ProjectileCount_);

        for (int i = 0; i < count; ++i)
        {
            float angle = base_angle;
            if (count > 1)
                angle += -_shot.ShotAngle_ * 0.5f + _shot.ShotAngle_ * i / (count - 1);
            Vector3 dest = _from + Quaternion.Euler(0f, 0f, angle) * Vector3.right * range;

            Ctr_Bullet bullet = get_bullet(_prefab, _isSkill);
            bullet.Owner_Chr = this;
            bullet.DataShotInfo = _shot;
            bullet.DataBulletInfo = _bullet;
            bullet.isSkillBullet = _isSkill;
            bullet.bullet_idx = _idx;
            bullet.NowCustomAtkRate = custom_atk_rate_;
            bullet.transform.SetParent(InGameMgr.Instance.Trans_NodeBullet);
            bullet.transform.position = _from;
            // Subtracting 90 turns the bullet's up axis to point along angle.
            bullet.transform.rotation = Quaternion.Euler(0f, 0f, angle - 90f);
            bullet.gameObject.SetActive(true);

            if (range <= 0f)
            {
                bullet.BoomBulletDestination();
                continue;
            }

            // Travel time is range / (speed * rate), e.g. 6 / 12 = 0.5 s; each projectile is
            // delayed by ShotInterval_ * i.
            float duration = range / (_shot.ShotSpeed_ * custom_shot_speed_rate_);
            Ctr_Bullet fired = bullet;
            bullet.transform.DOMove(dest, duration).SetEase(Ease.Linear).SetDelay(_shot.ShotInterval_ * i).OnComplete(() =>
            {
                // Bullets with a non-zero BulletType_ explode at their destination; type 0 just
                // ends.
                if (0 != fired.DataBulletInfo.BulletType_)
                    fired.BoomBulletDestination();
                else
                    fired.EndHitBullet_Invoke();
            });
        }
    }

    Ctr_Bullet get_bullet(Ctr_Bullet _prefab, bool _isSkill)
    {
        // Pooled bullets are reused by their skill flag alone, so the prefab only matters when a
        // new bullet is created. fire reparents bullets to Trans_NodeBullet, which marks them as
        // busy.
        foreach (Ctr_Bullet bullet in List_Bullet)
        {
            if (bullet.isSkillBullet == _isSkill && bullet.transform.parent == Trans_BulletPool)
                return bullet;
        }
        Ctr_Bullet created = Instantiate(_prefab, Trans_BulletPool);
        created.Trans_BulletPool = Trans_BulletPool;
        List_Bullet.Add(created);
        return created;
    }
    #endregion

    #region 체력
    /// <summary>
    /// 피격 : 멀티에서는 쏜 쪽이 서버로 보내고, 싱글에서는 바로 깎는다
    /// </summary>
    public void HitDamage(float _atkPower, Ctr_Chr _shotChr, bool _isUserShot)
    {
        if (ChrState.dead == NowState)
            return;

        if (is_multi)
        {
            if (_isUserShot)
            {
                // A summoned turret's hits are credited to its owner's gsn.
                string shot_gsn = null == _shotChr ? string.Empty : (null != _shotChr.OwnerChr ? _shotChr.OwnerChr.UserGsn : _shotChr.UserGsn);
                InGameMgr.Instance.SIO_SendLife(-_atkPower, UserGsn, shot_gsn);
            }
            return;
        }

        change_hp(-_atkPower);
        if (leftHp <= 0f)
            on_killed(_shotChr);
    }

    public void UpdateChangeHp_FromServer(float _ckHp)
    {
        // Takes signed server deltas: negative values damage and positive values heal. Death here
        // skips the kill stats that on_killed records.
        change_hp(_ckHp);
        if (leftHp <= 0f && ChrState.dead != NowState)
            dead();
    }

    public void RecoveryByHealling(float _amount)
    {
        if (ChrState.dead == NowState)
            return;
        // In multi only the controlling client reports healing, and it takes effect when the
        // server calls UpdateCureHp.
        if (is_multi)
        {
            if (is_mine)
                InGameMgr.Instance.SIO_SendLife(_amount, UserGsn);
            return;
        }
        UpdateCureHp(_amount);
    }

    public void UpdateCureHp(float _amount)
    {
        change_hp(_amount);
        InGameMgr.Instance.PlaySFX_Recovery(this);
    }

    public void RecoveryByPotion(int _idxChest)
    {
        // The pickup stat is counted on every client. In a single game a potion adds one to the
        // count and heals 200.
        ++Cnt_Total_GetPotion;
        if (is_multi)
        {
            if (is_mine)
                InGameMgr.Instance.SIO_SendHasPotion(Cnt_HasPotion + 1, UserGsn, _idxChest);
            return;
        }
        UpdateHasPotion(Cnt_HasPotion + 1);
        UpdateCureHp(200f);
    }

    public void UpdateHasPotion(int _cnt)
    {
        Cnt_HasPotion = _cnt;
    }

    public void GetJam(int _idxChest)
    {
        InGameMgr.Instance.PlaySFX_GetItem(this);
        if (is_multi)
        {
            if (is_mine)
                InGameMgr.Instance.SIO_SendGetJam(Cnt_HasJam + 1, UserGsn, _idxChest);
            return;
        }
        UpdateHasJam(Cnt_HasJam + 1);
    }

    public void UpdateHasJam(int _cnt)
    {
        Cnt_HasJam = _cnt;
        // The jam display is refreshed only when the manager is InGameMgr_TJB.
        InGameMgr_TJB tjb = InGameMgr.Instance as InGameMgr_TJB;
        if (null != tjb)
            tjb.JamCountUpdate();
    }

    void change_hp(float _change)
    {
        // HP is clamped to 0..MaxHp, e.g. 150 + 200 with a max of 200 gives 200.
        leftHp = Mathf.Clamp(leftHp + _change, 0f, MaxHp);
        if (_change < 0f)
        {
            InGameMgr.Instance.PlaySFX_Hit(this);
            if (this == InGameMgr.Instance.Chr_Player)
                InGameMgr.Instance.HitDamagePlayer();
        }
    }

    /// <summary>
    /// 싱글 게임에서 쓰러짐 : 처치 기록과 알림
    /// </summary>
    void on_killed(Ctr_Chr _shotChr)
    {
        // With no shooter the killer nickname is ".".
        string killer_nick = ".";
        if (null != _shotChr)
        {
            // A kill by a summoned turret counts for its owner. A character victim adds a kill and
            // a combo, and the player is notified from the second combo kill on. A map turret
            // victim adds a turret kill, and a summoned turret victim adds no stat.
            Ctr_Chr killer = null != _shotChr.OwnerChr ? _shotChr.OwnerChr : _shotChr;
            killer_nick = killer.nickName;
            if (ChrType.Character == NowChrType)
            {
                ++killer.Cnt_Total_Kill;
                ++killer.Cnt_ComboKill;
                if (killer == InGameMgr.Instance.Chr_Player && killer.Cnt_ComboKill > 1)
                    InGameMgr.Instance.ComboKillNoti(killer.Cnt_ComboKill);
            }
            else if (null == OwnerChr)
            {
                ++killer.Cnt_Total_KillTurret;
            }
        }
        InGameMgr.Instance.DeadNoti(this, killer_nick);
        dead();
    }

    void dead()
    {
        leftHp = 0f;
        Cnt_ComboKill = 0;
        SetChrState(ChrState.dead);
        InGameMgr.Instance.PlaySFX_KillSuccess(this);
        InGameMgr.Instance.DeadChr(this);
        // Items drop unless the drop is already marked done; in multi the drop flag is true only
        // on the controlling client.
        if (!completeDeadDrop)
            InGameMgr.Instance.DropChrDead(this, is_multi && is_mine);
        // Characters respawn after RESPAWN_TIME, but turrets stay dead.
        if (NowChrType == ChrType.Character)
            Invoke("Respawn_Invoke", RESPAWN_TIME);
    }

    void Respawn_Invoke()
    {
        InGameMgr.Instance.RespwanChr(this);
    }
    #endregion

    #region 프레임
    void Update()
    {
        // 게임 시작 전(로딩 중)과 끝난 뒤에는 움직이지 않는다
        if (ChrState.dead == NowState || null == DataChrInfo || null == InGameMgr.Instance || InGameMgr.Instance.EndGame || InGameMgr.Instance.LeftgameTime <= 0f)
            return;

        float dt = Time.deltaTime;

        // 장전, 필살기 게이지, 이동속도 디버프
        if (left_bullet_ < MAX_BULLET)
        {
            reload_time_ += dt;
            if (reload_time_ >= DataChrInfo.chrInfo.Primary_ReloadTime_)
            {
                reload_time_ = 0f;
                ++left_bullet_;
            }
        }
        if (NowTime_FullSkillBullet < DataChrInfo.chrInfo.Super_ReloadTime_)
            NowTime_FullSkillBullet = Mathf.Min(DataChrInfo.chrInfo.Super_ReloadTime_, NowTime_FullSkillBullet + dt);
        if (speed_rate_ != 1f && Time.time >= speed_rate_end_time_)
            speed_rate_ = 1f;

        // 풀숲에 들어가 있으면 은신
        if (List_SawGrass.Count > 0)
        {
            bool in_grass = false;
            foreach (Ctr_Grass grass in List_SawGrass)
                in_grass |= grass.OverlapPointCheck(transform.position);
            isHide = in_grass;
        }

        // 다른 유저 캐릭터는 서버 위치를 따라간다
        if (has_server_pos_ && !is_mine)
        {
            Vector3 pos = Vector3.Lerp(transform.position, server_pos_, dt * SERVER_MOVE_LERP);
            bool moving = Vector3.Distance(pos, server_pos_) > 0.01f;
            transform.position = pos;
            // The animation state changes only when moving versus still changes, judged against a
            // 0.01 threshold.
            if (moving != (ChrState.move == NowState))
                SetChrState(moving ? ChrState.move : ChrState.idle);
        }

        if (AutoTargeting && is_mine && Time.time >= next_bot_think_)
        {
            next_bot_think_ = Time.time + BOT_THINK_TIME;
            bot_think();
        }
        // Turrets think and shoot but never move.
        if (AutoTargeting && is_mine && NowChrType == ChrType.Character)
            bot_move(dt);
    }

    /// <summary>
    /// 봇 : 가장 가까운 적을 노리고, 사거리 안이면 쏜다 (smartBot 은 필살기도 쓴다)
    /// </summary>
    void bot_think()
    {
        bot_target_ = find_nearest_enemy();
        if (null == bot_target_)
            return;

        float dist = Vector2.Distance(transform.position, bot_target_.transform.position);
        // Out of range the bot does not shoot, but it keeps bot_target_, so bot_move keeps
        // approaching.
        if (dist > DataChrInfo.shotInfo.ShotRange_)
            return;

        Vec_NowShotDestination = bot_target_.transform.position;
        SetLookAtFromVector(Vec_NowShotDestination);
        // The skill is used when its gauge is full, by smart bots or by anything other than the
        // local player; the player's auto-targeting otherwise uses basic attacks only.
        if ((smartBot || this != InGameMgr.Instance.Chr_Player) && NowTime_FullSkillBullet >= DataChrInfo.chrInfo.Super_ReloadTime_)
            SkillShot();
        else
            SetBattleState(BattleState.atk);
    }

    void bot_move(float _dt)
    {
        if (null == bot_target_ || ChrState.dead == bot_target_.NowState)
        {
            MoveEndChr_Joystick();
            return;
        }
        Vector3 dir = bot_target_.transform.position - transform.position;
        // The bot stops within 70% of its range, e.g. 5.6 units for a range of 8.
        if (dir.magnitude <= DataChrInfo.shotInfo.ShotRange_ * 0.7f)
        {
            MoveEndChr_Joystick();
            return;
        }
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        // Subtracting 90 makes the rotation's up vector point at the target, matching how
        // MoveChr_Joystick steps along up.
        MoveChr_Joystick(Quaternion.Euler(0f, 0f, angle - 90f), _dt);
    }

    Ctr_Chr find_nearest_enemy()
    {
        InGameMgr mgr = InGameMgr.Instance;
        List<Ctr_Chr> candidates = new List<Ctr_Chr>();
        // In BR mode both lists are candidates, so every character is a target; otherwise only the
        // opposite team is.
        if (InGameMgr.GameMode.BR == mgr.NowGameMode)
        {
            candidates.AddRange(mgr.List_Alliance);
            candidates.AddRange(mgr.List_Enemy);
        }
        else
        {
            candidates.AddRange(mgr.List_Alliance.Contains(this) ? mgr.List_Enemy : mgr.List_Alliance);
        }

        Ctr_Chr nearest = null;
        float best = float.MaxValue;
        foreach (Ctr_Chr chr in candidates)
        {
            // Self, owner, own summons and dead characters are skipped. Hidden targets count only
            // within 2.5 units, and ties keep the first one found.
            if (chr == this || chr == OwnerChr || chr.OwnerChr == this || ChrState.dead == chr.NowState)
                continue;
            float dist = Vector2.Distance(transform.position, chr.transform.position);
            if (chr.isHide && dist > 2.5f)
                continue;
            if (dist < best)
            {
                best = dist;
                nearest = chr;
            }
        }
        return nearest;
    }
    #endregion
}
