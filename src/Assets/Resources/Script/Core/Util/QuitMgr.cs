/*
 * On its first frame, a RESTARTGAME preference above zero is cleared and memory is freed. Android
 * then calls the app helper's restart; other platforms destroy the shared manager objects, release
 * the static instances and load IntroScene. Without the flag, it waits 0.3 seconds and calls
 * HomeButtonClick(true).
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class QuitMgr : MonoBehaviour
{
    private IEnumerator Start() {
        if (PlayerPrefs.GetInt("RESTARTGAME", 0) > 0)
        {
            // Consuming and saving the flag before any wait means a later start of this component
            // takes the else branch instead of restarting again.
            PlayerPrefs.DeleteKey("RESTARTGAME");
            PlayerPrefs.Save();

            yield return new WaitForSeconds(0.2f);

            Resources.UnloadUnusedAssets();
            System.GC.Collect();

            yield return new WaitForSeconds(0.2f);
            if (Application.platform == RuntimePlatform.Android)
            {
                GOS_AppHelper.Instance.AppRestart();
            }
            else
            {
                // IconSprList is null-checked, but the table and server managers are assumed to
                // exist.
                if (null != IconSprList.inst_)
                    Destroy(IconSprList.inst_.gameObject);
                Destroy(TableDataMgr.Instance.gameObject);
                Destroy(ServerConnectMgr.Instance.gameObject);

                SystemMsg.release_instance();
                JsonTableMgr.release_instance();
                NetDataMgr.release_instance();

                SceneManager.LoadScene("IntroScene");
            }
        }
        else
        {
            yield return new WaitForSeconds(0.3f);

            GOS_AppHelper.Instance.HomeButtonClick(true);
        }
    }
}
