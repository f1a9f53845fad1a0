/*
 * Each frame, tests every character in InGameMgr's alliance and enemy lists that is not dead and
 * has a body collider against this object's 2D collider, and reports only changes. Entering calls
 * PoisonAddChr, and leaving, dying or losing the collider calls PoisonRemoveChr. inside_ remembers
 * who was reported, so each character is added once. On disable, every remembered character is
 * removed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 배틀로얄 독 구역 : 안에 들어온 캐릭터를 InGameMgr 에 알린다 (독 피해는 InGameMgr_BR 이 준다)
/// </summary>
public class Ctr_WaveBR : MonoBehaviour
{
    Collider2D area_ = null;
    readonly List<Ctr_Chr> inside_ = new List<Ctr_Chr>();

    void Awake()
    {
        area_ = GetComponent<Collider2D>();
    }

    void Update()
    {
        check(InGameMgr.Instance.List_Alliance);
        check(InGameMgr.Instance.List_Enemy);
    }

    void check(List<Ctr_Chr> _list)
    {
        for (int i = _list.Count - 1; i >= 0; i--)
        {
            Ctr_Chr chr = _list[i];
            // This compares bounding boxes, not exact shapes, so near the corners of a round area
            // a character can count as inside.
            bool now_inside = chr.NowState != Ctr_Chr.ChrState.dead && chr.Collider_Body != null && area_.bounds.Intersects(chr.Collider_Body.bounds);
            if (now_inside && !inside_.Contains(chr))
            {
                inside_.Add(chr);
                InGameMgr.Instance.PoisonAddChr(chr, this);
            }
            else if (!now_inside && inside_.Contains(chr))
            {
                inside_.Remove(chr);
                InGameMgr.Instance.PoisonRemoveChr(chr, this);
            }
        }
    }

    void OnDisable()
    {
        if (null == InGameMgr.Instance)
            return;
        foreach (Ctr_Chr chr in inside_)
            InGameMgr.Instance.PoisonRemoveChr(chr, this);
        inside_.Clear();
    }
}
