/*
 * Handles the main menu. It starts analytics, shows an interstitial, keeps the screen awake, and
 * gives button handlers for play, rating, external links, quitting and the Ads flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using GameAnalyticsSDK;


public class MenuManager : MonoBehaviour
{
    public GameObject QuitDialoug;
   

    void Awake()
    {
         // Done in Awake so analytics is ready before Start sends the Main Menu progression event.
         GameAnalytics.Initialize();
         
    }
    void Start()
    {

        ConsoliAds.Instance.ShowInterstitial(0);
        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "Main Menu");
        // This setting is global, so it stays in effect after other scenes load.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void PlayButtonClick()
    {
        SceneManager.LoadScene(2);
    }
     public void RateUs(){
        // Both links come from the ad SDK instance rather than being stored here.
        Application.OpenURL(ConsoliAds.Instance.RateUsURL());
    }
    public void MoreFun(){
        Application.OpenURL(ConsoliAds.Instance.MoreFunURL());

    }

    public void ShowQuitDialog(){
        QuitDialoug.SetActive(true);
    }

    public void QuitGame(){
        Application.Quit();
    }

    public void CancelQuit(){
        QuitDialoug.SetActive(false);
    }
    public void DisableAds(){

     
        PlayerPrefs.SetInt("Ads", 1);
    }


    public void ShareWhatsApp(){
    }
    
       public void MyAppOpen(string Link){
        Application.OpenURL(Link);
    }

    
}
