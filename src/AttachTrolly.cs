using UnityEngine;

public class AttachTrolly : MonoBehaviour
{
    public GameManager gm;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    void OnTriggerEnter(Collider other)
    {

        if(other.gameObject.tag == "Player"){
            // Level 1 only reveals the finalize button so the player confirms the attach; every
            // other level wins on entering.
            if(PlayerPrefs.GetInt("SelectedLevel") == 1){
                gm.CompleteTask();
            }
            else{
                gm.GameWin();
                
            }
            
        }
    }

    void OnTriggerExit(Collider other){
        if(other.gameObject.tag == "Player"){
            // Leaving the trigger hides the finalize button again.
            gm.TaskExit();

        }
    }
}
