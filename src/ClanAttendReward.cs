/*
 * Panel that only shows or hides its own GameObject on request.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanAttendReward : MonoBehaviour
{
    public void open_ui(bool _open)
    {
        gameObject.SetActive(_open);
    }
}
