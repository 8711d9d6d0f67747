/*
 * Fills the player's name and won/lost game counts into text fields on Awake, reading them from
 * LocalDataController. The public refresh methods can be called again after those values change.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerStatsController : MonoBehaviour {

    public Text nameText;

    public Text wonText;
    public Text lostText;

	void Awake () {
        RefreshUserName();
        RefreshWonLost();   
    }
	
	void Update () {
	
	}

    public void RefreshUserName() {
        //Set text
        nameText.text = LocalDataController.GetUsername();
    }

    public void RefreshWonLost() {
        wonText.text = LocalDataController.GetGamesWon().ToString();
        lostText.text = LocalDataController.GetGamesLost().ToString();
    }
}
