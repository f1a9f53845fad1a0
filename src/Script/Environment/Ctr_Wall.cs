/*
 * Keeps characters out of a static wall by checking each frame whether the body of a living
 * player-type character overlaps the wall's box and, if so, asking that character to correct its
 * own position. Start caches the box once, picks a sprite, and decides between single play (only
 * the local player) and multiplayer (player-type entries in both ally and enemy lists).
 */
using System.Collections.Generic;
using UnityEngine;

public class Ctr_Wall : MonoBehaviour
{
    private BoxCollider2D wallCollider = null;
    private SpriteRenderer renderer_sprite = null;

    public string Wall_ID = "Wall";
    [SerializeField] private List<Sprite> List_Sprite = new List<Sprite>();
    /// <summary>
    /// Copied from the collider once in Start with depth forced to 10, so the overlap test doesn't
    /// fail on z differences; later wall movement isn't reflected.
    /// </summary>
    private Bounds wallBounds = new Bounds();
    private bool isSinglePlay = true;

    // Start is called before the first frame update
    void Start()
    {
        renderer_sprite = GetComponent<SpriteRenderer>();
        wallCollider = GetComponent<BoxCollider2D>();
        wallBounds.center = wallCollider.bounds.center;
        wallBounds.size = new Vector3(wallCollider.bounds.size.x, wallCollider.bounds.size.y, 10);
        // An empty or null UserGsn selects single play.
        isSinglePlay = string.IsNullOrEmpty(ServerConnectMgr.Instance.UserGsn);

        if (List_Sprite.Count > 0)
        {
            if (List_Sprite.Count > 1)
                renderer_sprite.sprite = List_Sprite[Random.Range(0, List_Sprite.Count)];
            else
                renderer_sprite.sprite = List_Sprite[0];
        }

        // Integer Random.Range(0, 100) yields 0–99, so values 0–29 flip the sprite: a 30% chance
        // for IDs starting with "wall" in any case.
        if (Wall_ID.ToLower().StartsWith("wall") && Random.Range(0, 100) < 30)
            renderer_sprite.flipX = true;
    }

    // Update is called once per frame
    void Update()
    {
        // wallCollider stays null until Start has run.
        if (wallCollider == null || InGameMgr.Instance.Chr_Player == null)
            return;

        if (isSinglePlay)
        {
            if (InGameMgr.Instance.Chr_Player.NowState != Ctr_Chr.ChrState.dead)
            {
                if (wallBounds.Intersects(InGameMgr.Instance.Chr_Player.Collider_Body.bounds))
                {
                    InGameMgr.Instance.Chr_Player.FixPos_CollisionStatic(wallCollider.bounds);
                }
            }
        }
        else
        {
            // Only entries typed Player and not dead are corrected; all other entries are skipped.
            for (int i = InGameMgr.Instance.List_Alliance.Count - 1; i >= 0; --i)
            {
                if (InGameMgr.Instance.List_Alliance[i].NowChrType != Ctr_Chr.ChrType.Player || InGameMgr.Instance.List_Alliance[i].NowState == Ctr_Chr.ChrState.dead)
                    continue;

                if (wallBounds.Intersects(InGameMgr.Instance.List_Alliance[i].Collider_Body.bounds))
                {
                    InGameMgr.Instance.List_Alliance[i].FixPos_CollisionStatic(wallCollider.bounds);
                }
            }

            for (int i = InGameMgr.Instance.List_Enemy.Count - 1; i >= 0; --i)
            {
                if (InGameMgr.Instance.List_Enemy[i].NowChrType != Ctr_Chr.ChrType.Player || InGameMgr.Instance.List_Enemy[i].NowState == Ctr_Chr.ChrState.dead)
                    continue;

                if (wallBounds.Intersects(InGameMgr.Instance.List_Enemy[i].Collider_Body.bounds))
                {
                    InGameMgr.Instance.List_Enemy[i].FixPos_CollisionStatic(wallCollider.bounds);
                }
            }
        }
    }
}
