/*
 * Each LateUpdate, moves this object toward the target's position plus Offset, clamps X and Y to
 * the bounds and fixes z at Offset.z.
 */
using UnityEngine;

/// <summary>
/// 대상을 부드럽게 따라가는 카메라 (맵 범위 안으로 제한)
/// </summary>
public class FollowCamera : MonoBehaviour
{
    public Transform target;
    public Vector3 Offset = new Vector3(0f, 0f, -10f);
    public float smoothTime = 0.1f;
    public float minMoveX = -10f, maxMoveX = 10f;
    public float lowMoveY = -10f, highMoveY = 10f;

    void LateUpdate()
    {
        if (null == target)
            return;

        Vector3 dest = target.position + Offset;
        dest.x = Mathf.Clamp(dest.x, minMoveX, maxMoveX);
        dest.y = Mathf.Clamp(dest.y, lowMoveY, highMoveY);
        dest.z = Offset.z;
        // Fraction of the remaining gap to close this frame: with smoothTime 0.1 at 60 fps, t is
        // about 0.167; a smoothTime of zero or less snaps at once, and Lerp clamps t to 1 on long
        // frames.
        float t = smoothTime <= 0f ? 1f : Time.deltaTime / smoothTime;
        transform.position = Vector3.Lerp(transform.position, dest, t);
    }
}
