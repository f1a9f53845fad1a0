/*
 * Hides characters that enter the cloud's trigger and drifts the cloud back and forth across the
 * play area. InitCloud places the cloud and starts a DOTween move to a random side, and each
 * finished move schedules MoveCloud_Invoke a second later to head the other way. OnTriggerEnter2D
 * records each entering character, hides it and counts it as ally or enemy; if it is an ally, the
 * cloud fades to half opacity. Update drops records whose colliders no longer touch the cloud,
 * unhides them, and restores full opacity once no allies remain.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;


public class Ctr_Cloud : MonoBehaviour
{
    SpriteRenderer Render_Cloud;
    public bool isTransparent;
    Collider2D _CloudCollider;

    /// <summary>
    /// Number of currently recorded characters on each side; Update reads both to decide whether
    /// mixed sides inside a see-through cloud should stay visible.
    /// </summary>
    int CntAlliance;
    int CntEnemy;

    bool isLeft;

    /// <summary>
    /// Defaults only; InitCloud overwrites both, and the move targets lie at 1.5 times these
    /// values.
    /// </summary>
    float worldMinX = -5f;
    float worldMaxX = 5f;

    /// <summary>
    /// Characters currently inside the cloud; entries are added on trigger enter and removed in
    /// Update once contact ends.
    /// </summary>
    List<HideChrInfo> List_hideChrInfo = new List<HideChrInfo>();
    class HideChrInfo
    {
        public Ctr_Chr ctrChr;
        public Collider2D chrCollider;
        public float stayTime;
        
        public HideChrInfo(Ctr_Chr _chr, Collider2D _collider)
        {
            ctrChr = _chr;
            chrCollider = _collider;
            stayTime = 0;
        }
    }

    void Awake()
    {
        Render_Cloud = GetComponent<SpriteRenderer>();
        // Update's IsTouching checks use this collider, so the object must carry a
        // CapsuleCollider2D.
        _CloudCollider = GetComponent<CapsuleCollider2D>();
    }

    public void InitCloud(Vector2 _setPos, float _worldMinX, float _worldMaxX)
    {
        // Kills running tweens without completing them, so a recycled cloud's old move does not
        // fire its OnComplete.
        transform.DOKill(false);

        // Depth follows height: a cloud at y = 3 gets z = 0.03.
        transform.position = new Vector3(_setPos.x, _setPos.y, _setPos.y * 0.01f);
        worldMinX = _worldMinX;
        worldMaxX = _worldMaxX;

        if (Random.Range(0, 100) < 50)
        {
            isLeft = true;
        }
        else
        {
            isLeft = false;
        }
        
        // Duration is four seconds per unit of distance to the bound, e.g. x = 2 with min -5 moves
        // to -7.5 over 28 seconds.
        if(isLeft)
            transform.DOMoveX(_worldMinX * 1.5f, Mathf.Abs(_worldMinX - _setPos.x) * 4.0f).OnComplete(() =>
            {
                Invoke("MoveCloud_Invoke", 1.0f);
            });
        else
            transform.DOMoveX(_worldMaxX * 1.5f, Mathf.Abs(_worldMaxX - _setPos.x) * 4.0f).OnComplete(() =>
            {
                Invoke("MoveCloud_Invoke", 1.0f);
            });

    }

    void MoveCloud_Invoke()
    {
        // Flips direction on every call, so the cloud ping-pongs indefinitely with a one-second
        // pause at each end.
        if (isLeft)
        {
            isLeft = false;
            transform.DOMoveX(worldMaxX * 1.5f, Mathf.Abs(worldMaxX - transform.position.x) * 4.0f).OnComplete(() =>
            {
                Invoke("MoveCloud_Invoke", 1.0f);
            });
        }
        else
        {
            isLeft = true;
            transform.DOMoveX(worldMinX * 1.5f, Mathf.Abs(worldMinX - transform.position.x) * 4.0f).OnComplete(() =>
            {
                Invoke("MoveCloud_Invoke", 1.0f);
            });
        }
    }

    void Update()
    {
        if (List_hideChrInfo.Count > 0)
        {
            float _deltaTime = Time.deltaTime;

            // Iterates backwards so RemoveAt does not shift entries that are still to be visited.
            for (int i = List_hideChrInfo.Count - 1; i >=0 ; i--)
            {
                //빠져나간 경우
                if( _CloudCollider.IsTouching(List_hideChrInfo[i].chrCollider) == false)
                {
                    // A departed character is unhidden and taken off its side's count; membership
                    // in the alliance list decides which count.
                    List_hideChrInfo[i].ctrChr.isHide = false; //은닉상태 종료

                    if( InGameMgr.Instance.List_Alliance.Contains(List_hideChrInfo[i].ctrChr) )
                    {
                        CntAlliance--;
                    }
                    else
                    {
                        CntEnemy--;
                    }

                    List_hideChrInfo.RemoveAt(i);
                }
                else
                {
                    //캐릭터가 같은 구름안에서 서로를 안보는 현상 방지. 25.08.04
                    if(isTransparent && List_hideChrInfo.Count > 1 && CntAlliance > 0 && CntEnemy > 0) 
                        List_hideChrInfo[i].ctrChr.isHide = false;
                    else
                        List_hideChrInfo[i].ctrChr.isHide = true;
                }
            }


            // The last ally has left, so the cloud returns to opaque over half a second and the
            // ally count is clamped to zero.
            if(isTransparent)
            {
                if (CntAlliance <= 0)
                {
                    isTransparent = false;
                    Render_Cloud.DOKill(false);
                    Render_Cloud.DOFade(1f, 0.5f);
                    CntAlliance = 0;
                }
            }
        }//List_hideChrInfo
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The character component is looked up on the collider's parent; colliders without one are
        // ignored.
        Ctr_Chr _currentChr = collision.transform.parent.GetComponent<Ctr_Chr>();
        if (_currentChr == null)
            return;

        List_hideChrInfo.Add(new HideChrInfo(_currentChr, collision));
        _currentChr.isHide = true;

        // An ally inside makes the cloud half transparent over one second, cancelling any fade
        // still running.
        if (InGameMgr.Instance.List_Alliance.Contains(_currentChr))
        {
            isTransparent = true; //투명화된 구름안에 아군캐릭터가 포함
            Render_Cloud.DOKill(false);
            Render_Cloud.DOFade(0.5f, 1f);
            CntAlliance++;
        }
        else
        {
            CntEnemy++;
        }

    }


}
