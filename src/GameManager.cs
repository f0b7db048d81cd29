/*
 * Runs one gameplay level. Awake reads the saved SelectedLevel and picks a vehicle, target, cargo,
 * arrow and time limit, and Update then turns the arrow toward that target and counts the timer
 * down. Trigger scripts such as AttachTrolly call CompleteTask, TaskExit or GameWin, and the timer
 * calls GameOver when it reaches zero; each outcome sets isFinishedLevel, slows time to a tenth
 * and opens a result dialog. Progress and coins are kept in PlayerPrefs under SelectedLevel,
 * CurrentLevel and Coins. UI buttons call the other public methods to resume, restart, leave or go
 * to the next level, and all of them reload scenes by build index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class GameManager : MonoBehaviour
{
    public GameObject FinalizeButton;
    public GameObject WinDialoug;
    public GameObject GameOverDilog;
    public GameObject GamePauseDilog;

    public GameObject[] Vehicles;

    public GameObject[] LevelTargets;
    public GameObject[] TrollyLoading;
    public GameObject MissionObjective;
    public GameObject Arrow1;
    public GameObject Arrow2;
    /// <summary>
    /// Arrow chosen in Awake. It stays null when SelectedLevel matches no level, which is why
    /// Update checks it before aiming it.
    /// </summary>
    GameObject CurrentArrow;
    /// <summary>
    /// Target the arrow points at. It is set in the same branch as CurrentArrow, so it is non-null
    /// whenever the arrow is.
    /// </summary>
    GameObject CurrentTarget;
    public GameObject BtnRemoveAds;

    public Text ObjectiveStatment;

    public Text timeText;
    /// <summary>
    /// Seconds left in the level. The 150 is only a starting value, because every level branch in
    /// Awake overwrites it.
    /// </summary>
    float timer = 150;
    public GameObject Fuelbar;

    public Image FuelFilling;
    /// <summary>
    /// Set by GameWin on the fuel levels; while it is true, Update raises FuelFilling by one step
    /// each frame.
    /// </summary>
    bool Refilling;
    int min;
    int sec;
    /// <summary>
    /// Set once the level is won or lost. It stops the countdown and makes GameWin return early, so
    /// entering the trigger again can't award coins twice.
    /// </summary>
    bool isFinishedLevel;
    string minsString;
    string secString;
    /// <summary>
    /// Counts GameOver calls so that the interstitial is shown only on the first one in this scene.
    /// </summary>
    int gameOverAdCount;
    /// <summary>
    /// Each branch sets the time limit, objective text and active target, and places or swaps the
    /// vehicle. Levels 1 and 8 use Vehicles[0] with Arrow1, and every other level moves Vehicles[1]
    /// and uses Arrow2. Levels 2, 4 to 7, 9 and 10 also enable one TrollyLoading entry for the
    /// cargo.
    /// </summary>
    void Awake(){
        if(PlayerPrefs.GetInt("SelectedLevel") == 1){
            
            timer = 200;
            ObjectiveStatment.text = "ATTACH THE TROLLY WITH TRACTOR";
            Vehicles[0].SetActive(true);
            Vehicles[1].SetActive(false);
            CurrentArrow = Arrow1;
            LevelTargets[0].SetActive(true);
            CurrentTarget = LevelTargets[0];
        }
        else if (PlayerPrefs.GetInt("SelectedLevel") == 2){
            timer = 220;
            ObjectiveStatment.text = "TRANSPORT COWS FROM ONE FARM HOUSE TO ANOTHER";
            Vehicles[1].transform.position = new Vector3(-579f, 73.6f, 600f);
            LevelTargets[1].SetActive(true);
            TrollyLoading[0].SetActive(true);
            CurrentArrow = Arrow2;
            CurrentTarget = LevelTargets[1];
        }
        else if (PlayerPrefs.GetInt("SelectedLevel") == 3){
            timer = 240;
            Vehicles[1].transform.position = new Vector3(-579f, 73.6f, 600f);
            ObjectiveStatment.text = "GO TO FILLING STATION FOR FUEL";
            LevelTargets[2].SetActive(true);
            CurrentArrow = Arrow2;
            CurrentTarget = LevelTargets[2];
        }
        else if(PlayerPrefs.GetInt("SelectedLevel") == 4){
            timer = 400;
            Vehicles[1].transform.position = new Vector3(811f, 118.6f, -169.8f);
            ObjectiveStatment.text = "TRANSPORT WOODEN LOGS FROM HILL AREA TO FARM HOUSE";
            LevelTargets[3].SetActive(true);
            TrollyLoading[1].SetActive(true);
            CurrentArrow = Arrow2;
            CurrentTarget = LevelTargets[3];
            
        }
        else if(PlayerPrefs.GetInt("SelectedLevel") == 5){
                timer = 400;
            Vehicles[1].transform.position = new Vector3(-579f, 73.6f, 600f);
            ObjectiveStatment.text = "TRANSPORT MILK BARRELS FROM FARM HOUSE TO HILL AREA";
            LevelTargets[4].SetActive(true);
            TrollyLoading[2].SetActive(true);
            CurrentArrow = Arrow2;
            CurrentTarget = LevelTargets[4];
        }
        else if(PlayerPrefs.GetInt("SelectedLevel") == 6){
            timer = 300;
            Vehicles[1].transform.position = new Vector3(-1164f, 36f, -322f);
            ObjectiveStatment.text = "TRANSPORT HORSES FROM FARM HOUSE TO VETERINARY HOSPITAL";
            LevelTargets[5].SetActive(true);
            TrollyLoading[3].SetActive(true);
            CurrentArrow = Arrow2;
            CurrentTarget = LevelTargets[5];
            
        }
        else if(PlayerPrefs.GetInt("SelectedLevel") == 7){
            timer = 420;
            Vehicles[1].transform.position = new Vector3(-1164f, 36f, -322f);
            ObjectiveStatment.text = "TRANSPORT HENS FROM ONE PLACE TO ANOTHER ";
            LevelTargets[6].SetActive(true);
            TrollyLoading[4].SetActive(true);
            CurrentArrow = Arrow2;
            CurrentTarget = LevelTargets[6];


        }
        else if(PlayerPrefs.GetInt("SelectedLevel") == 8){
            
            timer = 120;
            ObjectiveStatment.text = "GO TO FILLING STATION FOR FUEL";
            LevelTargets[7].SetActive(true);
            Vehicles[0].SetActive(true);
            Vehicles[1].SetActive(false);
            CurrentArrow = Arrow1;
            CurrentTarget = LevelTargets[7];

        }
        else if(PlayerPrefs.GetInt("SelectedLevel") == 9){
            timer = 400;
            Vehicles[1].transform.position = new Vector3(-579f, 73.6f, 600f);
            ObjectiveStatment.text = "TRANSPORT DOGS FROM ONE PLACE TO ANOTHER";
            LevelTargets[8].SetActive(true);
            TrollyLoading[5].SetActive(true);
            CurrentArrow = Arrow2;
            CurrentTarget = LevelTargets[8];
        }
        
        else if (PlayerPrefs.GetInt("SelectedLevel") == 10){

            timer = 360;
            Vehicles[1].transform.position = new Vector3(811f, 118.6f, -169.8f);
            ObjectiveStatment.text = "TRANSPORT COWS AND BUFFALOS FROM FARM HOUSE TO FIELDS";
            LevelTargets[9].SetActive(true);

            TrollyLoading[6].SetActive(true);
            CurrentArrow = Arrow2;
            CurrentTarget = LevelTargets[9];

        }

        else{
            // Any SelectedLevel outside 1 to 10 sets no target and loads scene 1 instead. This
            // includes 11, which NextLevel produces after level 10.
            SceneManager.LoadScene(1);
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        
       
        // The objective panel opens with time slowed to a tenth; letsPlay hides it and restores
        // normal speed.
        MissionObjective.SetActive(true);
        Time.timeScale = 0.1f;
    }

    // Update is called once per frame
    void Update()
    {
        if(CurrentArrow != null){
            // Re-aimed every frame so the arrow keeps following the target as the vehicle moves.
            CurrentArrow.transform.LookAt(CurrentTarget.transform);
        }
        if(!isFinishedLevel){
            // Time.deltaTime follows timeScale, so the countdown also runs at a tenth of real
            // speed while the objective or pause dialog is open.
            timer -= Time.deltaTime;
            Timer();
        }
        

        if(Refilling){
            if(FuelFilling.fillAmount <1){
                // Adds 0.005 per frame, not per second, until the bar is full, so an empty bar
                // takes 200 frames.
                FuelFilling.fillAmount += 0.005f;
            }
        }


    }

    /// <summary>
    /// Called by the trolly trigger on level 1. It only reveals the finalize button, and TaskExit
    /// hides it again when the player leaves the trigger.
    /// </summary>
    public void CompleteTask(){
        FinalizeButton.SetActive(true);
    }
    public void TaskExit(){
        FinalizeButton.SetActive(false);
    }
    public void GameWin(){
        if(isFinishedLevel){
            return;
        }
        isFinishedLevel = true;
            ConsoliAds.Instance.ShowInterstitial(4);
        
        
        // Levels 3 and 8 are the fuel levels. There the fuel bar fills first, and waitForReFilling
        // unlocks the next level and shows the win dialog; other levels do both at once.
        if(PlayerPrefs.GetInt("SelectedLevel") == 3 || PlayerPrefs.GetInt("SelectedLevel") == 8){
            Fuelbar.SetActive(true);
            Refilling = true;
            StartCoroutine(waitForReFilling());
        }else{
            Time.timeScale = 0.1f;
            // CurrentLevel only grows. Winning level 3 with CurrentLevel 3 stores 4, but replaying
            // level 3 with CurrentLevel 7 leaves it at 7.
            if(PlayerPrefs.GetInt("SelectedLevel")+1 > PlayerPrefs.GetInt("CurrentLevel")){
                    PlayerPrefs.SetInt("CurrentLevel", PlayerPrefs.GetInt("SelectedLevel")+1);
                }
            WinDialoug.SetActive(true);
        }
         // Coins are added at once in both branches, before the fuel coroutine has finished.
         PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") + 150);
      
        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "Level " + PlayerPrefs.GetInt("SelectedLevel"));
    }

    IEnumerator waitForReFilling(){
        // WaitForSeconds counts scaled time, and timeScale is only slowed after this wait.
        yield return new WaitForSeconds(2);
        Time.timeScale = 0.1f;
        if(PlayerPrefs.GetInt("SelectedLevel")+1 > PlayerPrefs.GetInt("CurrentLevel")){
                    PlayerPrefs.SetInt("CurrentLevel", PlayerPrefs.GetInt("SelectedLevel")+1);
                }
            WinDialoug.SetActive(true);
    }

    public void GamePause(){
        ConsoliAds.Instance.ShowInterstitial(3);
        // Time is slowed to 0.1 rather than stopped, so physics keep moving slowly until
        // GameResume sets it back to 1.
        Time.timeScale = 0.1f;
        GamePauseDilog.SetActive(true);
    }

    public void GameOver(){
        if(gameOverAdCount == 0){
            gameOverAdCount++;
            ConsoliAds.Instance.ShowInterstitial(5);
        }

        Time.timeScale = 0.1f;
    
        GameOverDilog.SetActive(true);
        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, "Level "+  PlayerPrefs.GetInt("SelectedLevel"));
        // Losing still pays 50 coins, against 150 for a win.
        PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") + 50);
    }

    public void GameResume(){
        Time.timeScale = 1f;
        GamePauseDilog.SetActive(false);
    }

    public void GameRestart()
    {
        // Reloads build index 4, the scene LevelManager loads for play, so Awake sets up the same
        // SelectedLevel again.
        SceneManager.LoadScene(4);
    }
    public void MainMenu()
    {
        SceneManager.LoadScene(1);
    }
    public void NextLevel()
    {
        // Raising SelectedLevel before the reload makes the next Awake pick the following level.
        // CurrentLevel is left alone here because GameWin has already raised it.
        PlayerPrefs.SetInt("SelectedLevel", PlayerPrefs.GetInt("SelectedLevel")+1);
        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "Level " + PlayerPrefs.GetInt("SelectedLevel"));
        SceneManager.LoadScene(4);
    }

    public void letsPlay(){
        MissionObjective.SetActive(false);
        Time.timeScale = 1f;
    }
    public void DisableAds(){
    
        // Only stores the Ads flag; MenuManager.DisableAds writes the same key.
        PlayerPrefs.SetInt("Ads", 1);
        }

        
        void Timer(){
           
        if(timer > 0)
        {
            
           // The cast applies before the division: 135.7 seconds becomes 135, giving min 2 and sec
           // 15, which is shown as "02 : 15".
           min = (int)timer / 60;
            sec = (int)timer % 60;
            minsString = min.ToString();
            secString = sec.ToString();
            if (sec < 10)
            {
                secString = "0" + secString;
            } 
            // The text turns red in the last 30 seconds; for example, 29.9 gives min 0 and sec 29.
            // Nothing in this class sets the color back.
            if (sec < 30 && min == 0){
                timeText.color = Color.red;
            }
            if (min < 10)
            {
                minsString = "0" + minsString;
            } 
            timeText.text = minsString + " : " + secString;
        }
        else
        {
            Debug.Log("Level Failed");
            // Setting isFinishedLevel right after GameOver stops Update from calling Timer again,
            // so GameOver runs once when time runs out.
            GameOver();
            isFinishedLevel = true;

        }
    }
}
