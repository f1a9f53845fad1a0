/*
 * Follows a character as a child transform for a fixed time, counting down each frame. It moves
 * back under Trans_OwnerBullet when the time runs out or the character dies.
 */
using UnityEngine;

public class Ctr_DeBuff : MonoBehaviour
{

    Ctr_Chr NowChr;

    float leftDuration;

    public Transform Trans_OwnerBullet;

    public void DebuffHitPlayer(Ctr_Chr _chr, float _duration)
    {
        NowChr = _chr;
        leftDuration = _duration;

        // Zeroing the local position after parenting keeps the effect centred on the character.
        gameObject.transform.SetParent(NowChr.transform);
        gameObject.transform.localPosition = Vector3.zero;
    }

    void Update()
    {
        if (NowChr == null)
            return;

        if (leftDuration > 0)
        {
            leftDuration -= Time.deltaTime;

            if( NowChr.NowState == Ctr_Chr.ChrState.dead )
            {   //사망
                gameObject.transform.SetParent(Trans_OwnerBullet);
            }
        }
        else
        {
            gameObject.transform.SetParent(Trans_OwnerBullet);
        }
    }
}
