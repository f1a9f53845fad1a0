/*
 * Fades a grass sprite while any allied character is within 2.5 units and restores it when none
 * is. Each frame it adds nearby allies and enemies from InGameMgr to a tracked list, telling each
 * character through AddSawGrass. It then drops dead or distant characters through RemoveSawGrass.
 * OverlapPointCheck tests a point against the collider bounds.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Ctr_Grass : MonoBehaviour
{
    SpriteRenderer Render_grass;
    bool isFade;

    public Collider2D _Collider;

    [SerializeField]
    List<Sprite> List_Sprite = new List<Sprite>();


    Bounds checkOverlapBounds = new Bounds();


    List<Ctr_Chr> List_hideChrInfo = new List<Ctr_Chr>();

    void Awake()
    {
        Render_grass = GetComponent<SpriteRenderer>();
        _Collider = GetComponent<Collider2D>();
        // A tiny box with depth 10 lets the point test ignore z differences.
        checkOverlapBounds.size = new Vector3(0.01f, 0.01f, 10f);
    }

    void Start()
    {
        // Depth follows height: a y of 200 gives a z of 2.
        transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.y * 0.01f);

        if (List_Sprite.Count > 0)
        {
            if(List_Sprite.Count > 1)
                Render_grass.sprite = List_Sprite[Random.Range(0, List_Sprite.Count)];
            else
                Render_grass.sprite = List_Sprite[0];
        }
    }

    void Update()
    {
        //내팀 일단 포함시킴
        for (int i = InGameMgr.Instance.List_Alliance.Count - 1; i >= 0; i--)
        {
            // Characters already tracked are skipped, so AddSawGrass runs once per entry.
            if (List_hideChrInfo.Contains(InGameMgr.Instance.List_Alliance[i]))
                continue;

            if (Vector2.Distance(InGameMgr.Instance.List_Alliance[i].transform.position, transform.position) <= 2.5f)
            {
                List_hideChrInfo.Add(InGameMgr.Instance.List_Alliance[i]);
                InGameMgr.Instance.List_Alliance[i].AddSawGrass(this);
            }
        }
        
        //타팀
        for (int i = InGameMgr.Instance.List_Enemy.Count - 1; i >= 0; i--)
        {
            if (List_hideChrInfo.Contains(InGameMgr.Instance.List_Enemy[i]))
                continue;

            if (Vector2.Distance(InGameMgr.Instance.List_Enemy[i].transform.position, transform.position) <= 2.5f)
            {
                List_hideChrInfo.Add(InGameMgr.Instance.List_Enemy[i]);
                InGameMgr.Instance.List_Enemy[i].AddSawGrass(this);
            }
        }


        if (List_hideChrInfo.Count > 0)
        {
            float _deltaTime = Time.deltaTime;

            int cntAlliance = 0;
            for (int i = List_hideChrInfo.Count - 1; i >= 0 ; i--)
            {
                // Removal and counting share one backward pass, so RemoveAt does not shift entries
                // not yet visited. Only allies still in range are counted.
                if ( List_hideChrInfo[i].NowState == Ctr_Chr.ChrState.dead ||  Vector2.Distance(List_hideChrInfo[i].transform.position, transform.position) > 2.5f)
                {
                    List_hideChrInfo[i].RemoveSawGrass(this);
                    List_hideChrInfo.RemoveAt(i);
                }
                else if(InGameMgr.Instance.List_Alliance.Contains(List_hideChrInfo[i]))
                {
                    cntAlliance++;
                }
            }

            // Enemies alone never fade the grass. The isFade flag stops a new tween from starting
            // every frame.
            if (cntAlliance > 0 && isFade == false)
            {
                isFade = true;

                // Killing the running fade first keeps an old tween from fighting the new one.
                Render_grass.DOKill(false);
                Render_grass.DOFade(0.35f, 0.5f);
            }
            else if ( cntAlliance == 0 && isFade == true)
            {
                isFade = false;
                
                Render_grass.DOKill(false);
                Render_grass.DOFade(1.0f, 0.5f);
            }




        }//List_hideChrInfo.Count
        else if (isFade)
        {
            // With no one tracked, faded grass returns to full opacity.
            isFade = false;

            Render_grass.DOKill(false);
            Render_grass.DOFade(1.0f, 0.5f);
        }
    }

    public bool OverlapPointCheck(Vector3 _vec)
    {
        // The point is centred in the small box and tested against the collider bounds, not its
        // exact shape.
        checkOverlapBounds.center = _vec;
        return _Collider.bounds.Intersects(checkOverlapBounds);
    }
}
