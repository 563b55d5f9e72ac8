/*
 * Unloads unused assets, waits 0.125, 1.5 or 2 seconds as reported system memory falls below 2000
 * or 1023 MB, then loads GameSettings.targetSceneName.
 */
using UnityEngine;
using System.Collections;


public class freeMemorySceneController : MonoBehaviour
{

	
    IEnumerator Start()
    {

        Resources.UnloadUnusedAssets();
		
        if (SystemInfo.systemMemorySize >= 2000)
            yield return new WaitForSeconds(.125f);
        else if (SystemInfo.systemMemorySize >= 1023)
            yield return new WaitForSeconds(1.5f);
        else
            yield return new WaitForSeconds(2f);

        Application.LoadLevel(GameSettings.targetSceneName);
    }
}
