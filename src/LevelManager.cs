/*
 * Runs the level selection screen. Start keeps the saved unlocked level within 1 to 10 and
 * deactivates one Levels entry for each unlocked level. LevelSelected stores the chosen level and
 * loads scene 4 in the background while a bar fills.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class LevelManager : MonoBehaviour
{
    public GameObject[] Levels;
    public GameObject Loading;
    
    // Start is called before the first frame update
    void Start()
    {
        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "Level Selection");
                ConsoliAds.Instance.ShowInterstitial(2);
                
        // CurrentLevel is clamped to 1 to 10 so the loop below neither does nothing on a fresh
        // save nor runs past ten entries.
        if(PlayerPrefs.GetInt("CurrentLevel") ==  0){
            PlayerPrefs.SetInt("CurrentLevel", 1);
        }
        if(PlayerPrefs.GetInt("CurrentLevel") > 10){
            PlayerPrefs.SetInt("CurrentLevel", 10);
        }
        // With CurrentLevel 3 this deactivates Levels[0] to Levels[2], so Levels needs at least
        // ten entries.
        for (int i = 0; i < PlayerPrefs.GetInt("CurrentLevel"); i++)
        {
           Levels[i].SetActive(false);
           
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void LevelSelected(int LevelNo){
        Loading.SetActive(true);
        PlayerPrefs.SetInt("SelectedLevel", LevelNo);
        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "Level "+ LevelNo);
        StartCoroutine(AsynchronousLoad(4));
    }


   public void BackButton(){
        SceneManager.LoadScene(1);
   }

    IEnumerator AsynchronousLoad (int scene)
    {
        // Waiting one frame lets the Loading panel appear before loading begins.
        yield return null;
         
        AsyncOperation ao = SceneManager.LoadSceneAsync (scene);
        // While activation is held back, progress stops at 0.9. Dividing by 0.9 maps that to 1,
        // and activation is allowed only at that point, after which isDone can become true.
        ao.allowSceneActivation = false;
        while (! ao.isDone)
        {
            float progress = Mathf.Clamp01(ao.progress / 0.9f);
            Debug.Log("Loading progress: " + (progress * 100) + "%");
              // The bar is the Image on the first child of Loading's first child.
              Loading.transform.GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = progress*2;
            if (ao.progress == 0.9f)
            {
                ao.allowSceneActivation = true;
               
            }
            yield return null;
        }
        
    }

}
