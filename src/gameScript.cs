using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;


public class gameScript : ManagerBase {

	#region variables
	public GameObject stack0; //stacks with different materials
	public GameObject stack1;
	public GameObject stack2;
	public Transform stackLight;

	public GameObject menuPanel;
	public GameObject materialsPanel;
	public GameObject achievementsPanel;
	public GameObject gameOverPanel;
	public GameObject shopPanel;
	public GameObject gameCompletePanel;
	public GameObject helicopter;
	public Animator menuPanelAnimator;
	public Animator gameOverPanelAnimator;
	public GameObject scorePanel;
	public Text scoreText;
	public Text bestScoreText;
	public GameObject diamondPanel;
	public Text diamondText;
	public Text materialsPanelDiamondText;
	public Text newRecord;
	public Text reversTileDiamondCost;

	[HideInInspector]
	public int score; //score in orderto be saved
	[HideInInspector]
	public int bestScore; //best score
	[HideInInspector]
	public int bestHeight; //best height

	private int diamonds;

	public GameState gameState;
	[HideInInspector]
	public GameObject newStack;
	[HideInInspector]
	public bool isStartFromTheBestHeight;
	
	[HideInInspector]
	public int isTileMultiColor;
	

	private BannerView bannerView;
	private bool bannerReady = false;
	private bool bannerViewAdLoaded = false;
	private InterstitialAd interstitial;
	public GameObject reverseTileButton;
	public Text debugMessages;

	private string[] tileMultiColor1 = {"streaks"};
	private string[] tileMultiColor2 = {"circles", "checkerboard", "leaves", "snowflakes", "moroccan", "butterflies"};
	private int interstitialCount = 1;

	public int Diamonds {
		get {
			return diamonds;
		}
	}
	public GameObject martiansShip;
    #endregion

    #region functions
    void Awake () {
		gameState = GameState.menu;
		menuPanel.SetActive (true);
		achievementsPanel.SetActive (false);
		materialsPanel.SetActive (false);
		gameOverPanel.SetActive (false);
		shopPanel.SetActive (false);
		gameCompletePanel.SetActive (false); 
	}

	void Start () {
        Application.targetFrameRate = 60;
        //show menu panel smoothly
        menuPanelAnimator.SetBool ("show", true);
        DataController.data.Load ();

		// Create new playerPrefs "PlaySound" in order to load setings
		if (!PlayerPrefs.HasKey ("PlaySound")) {
			PlayerPrefs.SetInt ("PlaySound", 1);
		}
        setupGame();

        if (!DataController.data.noAds)
        {
            RequestBanner();
            RequestInterstitial();
        }
    }

	void Update () {
		if (bannerReady) {
            Debug.Log("Update function 'bannerReady = true' - changing reverseTileButton.transform.position");
            reverseTileButton.transform.position = new Vector3 (reverseTileButton.transform.position.x, 358f * (Screen.height / 1920f), 0f);
			bannerReady = false;
		}
	}
		

	void setupGame () {
		//load setings: music on/off
		if (PlayerPrefs.GetInt("PlaySound") == 1)  {
			AudioListener.pause = false;
		} else {
			AudioListener.pause = true;
		}

		isMultiColor ();

		if (isTileMultiColor > 0) {
			stackLight.eulerAngles = new Vector3 (120, 223.3f, 0);
		} else {
			stackLight.eulerAngles = new Vector3 (135.5f, 223.3f, 0);
		}
			
		Camera.main.fieldOfView = 22.5f;

		score = 0;
		diamonds = DataController.data.diamonds;
		bestScore = DataController.data.bestScore;
		bestHeight = DataController.data.bestHeight;
		reversTileDiamondCost.text = "1";
		isStartFromTheBestHeight = false;
		endGameMoving endGameMovingRef = Camera.main.GetComponent<endGameMoving> ();
		endGameMovingRef.activate (false);
		martiansShip.SetActive (false);

		//change score text - score
		scoreText.text = score.ToString ();
		changeDiamondText ();
		//change best score text - bestScore
		bestScoreText.text = "BEST " + bestScore.ToString ();

		//Destroy sample stack - only visually
		GameObject stackSample = GameObject.FindGameObjectWithTag ("Stack-sample");
		Destroy (stackSample);

		GameObject[] stacks = GameObject.FindGameObjectsWithTag("Stack");
		foreach (GameObject stack in stacks){
			Destroy (stack);
		}

		//Instance new stack
		if (DataController.data.currentStackMaterial == "default") {
			newStack = Instantiate (stack0, new Vector3 (0, 0.1f, 0), Quaternion.identity);
		} else if (tileMultiColor1.Contains (DataController.data.currentStackMaterial)) {
			newStack = Instantiate (stack1, new Vector3 (0, 0.1f, 0), Quaternion.identity);
		} else if (tileMultiColor2.Contains (DataController.data.currentStackMaterial)) {
			newStack = Instantiate (stack2, new Vector3 (0, 0.1f, 0), Quaternion.identity);
		} else {
			DataController.data.currentStackMaterial = "default";
			newStack = Instantiate (stack0, new Vector3 (0, 0.1f, 0), Quaternion.identity);
		}
		newStack.name = "Stack";
	}

	public void playGame () {
		gameState = GameState.game;
		menuPanelFade ();

        if (!DataController.data.noAds)
            {
                if (interstitialCount % 4 == 0) {
                    interstitial.Destroy();
                    RequestInterstitial();
                }

                interstitialCount++;

                if (bannerView != null && bannerViewAdLoaded) {
                    bannerView.Show();
                }
            }


		if (!isStartFromTheBestHeight) {
			soundManager.playButtonClickSound ();
			changeHelicopterColor ();
		}
	}

	void changeHelicopterColor (){

		GameObject fuselage = helicopter.transform.Find ("fuselage").gameObject;
		if (fuselage != null) {
			Material[] materials = fuselage.GetComponent<MeshRenderer>().materials;

			switch (UnityEngine.Random.Range(0, 4)) // Choose a random case (0 to 3)
			{
			case 0:
				materials[0].color = new Color32(255, 255, 255, 255); //Canopy
				materials[1].color = new Color32(255, 255, 255, 255); //Body
				break;
			case 1:
				materials[0].color = new Color32(255, 255, 255, 255);
				materials[1].color = new Color32(223, 218, 38, 255);
				break;
			case 2:
				materials[0].color = new Color32(255, 255, 255, 255);
				materials[1].color = new Color32(130, 208, 41, 255);
				break;
			case 3:
				materials[0].color = new Color32(255, 255, 255, 255);
				materials[1].color = new Color32(35, 145, 174, 255);
				break;
			}
		}
	}

	public void retryGame () {
        if (
            !DataController.data.noAds
            && interstitial != null && interstitial.IsLoaded() 
            && interstitialCount % 4 == 0
            )
            {
            interstitial.Show();
            }
            setupGame();
		gameOverPanelFade ();
		gameState = GameState.menu;
		//Moving
		endGameMoving endGameMovingRef = Camera.main.GetComponent<endGameMoving> ();
		endGameMovingRef.moveToStartPosition ();
	}

	//Automatic retry
	public void retryGame2 () {
		setupGame();
		gameCompletePanel.SetActive (false);
		gameState = GameState.menu;
		menuPanel.SetActive (true);
		menuPanelShow ();
		//Moving
		Camera.main.transform.position = new Vector3 (-26.6f, 27.6f, -26.6f);
		Camera.main.transform.Find ("Plane (remove tiles and rubble)").gameObject.SetActive (true);
		Camera.main.fieldOfView = 22.5f;
		Camera.main.transform.eulerAngles = new Vector3 (36.6f, 45f, 0);
	}

	public bool inGame () {
		if (gameState == GameState.game) {
			return true;
		} else {
			return false;
		}
	}

	public void changeBestScore (int score) {
		bestScoreText.text = "BEST " + score.ToString ();
	}
	//add score
	public void addScore (int amount) {
		score += amount;
		scoreText.text = score.ToString ();
	}

	public void reduceScore (int amount) {
		score -= amount;
		scoreText.text = score.ToString ();
	}

	public void addDiamond (int amount) {
		diamonds += amount;
		changeDiamondText ();
	}
	//add diamonds from purchase
	public void purchaseDiamonds (int amount) {
		addDiamond (amount);
		DataController.data.diamonds = DataController.data.diamonds + amount;
		DataController.data.Save ();
	}

	public void reduceDiamond (int cost) {
		//reduce diamonds in order to use a purchase - reversTile
		diamonds -= cost;
		changeDiamondText ();
		//mark cost for reverse tile
		cost++;
		reversTileDiamondCost.text = cost.ToString ();
	}

	void reduceDiamond2 (int cost) {
		//reduce diamonds in order to use a purchase
		diamonds -= cost;
		changeDiamondText ();
		DataController.data.diamonds = diamonds;
		DataController.data.Save ();
	}

	void changeDiamondText () {
		if (diamonds < 1000) {
			diamondText.fontSize = 105;
			materialsPanelDiamondText.fontSize = 105;
			diamondText.text = diamonds.ToString ();
			materialsPanelDiamondText.text = diamonds.ToString ();
		} else {
			diamondText.fontSize = 86;
			diamondText.text = diamonds.ToString ();
			materialsPanelDiamondText.fontSize = 86;
			materialsPanelDiamondText.text = diamonds.ToString ();
		}
	}

	public void menuPanelShow () {
		menuPanelAnimator.SetBool ("show", true);
	}

	public void menuPanelFade () {
		menuPanelAnimator.SetBool ("show", false);
	}

	void gameOverPanelShow () {
		if (Camera.main.transform.position.y < 225f) {
			gameOverPanelAnimator.SetBool ("showBlack", true);
		} else {
			gameOverPanelAnimator.SetBool ("showWhite", true);
		}
	}

	void gameOverPanelFade () {
		gameOverPanelAnimator.SetBool ("showBlack", false);
		gameOverPanelAnimator.SetBool ("showWhite", false);
	}

	//menu buttons functions

	public void showMaterialsMenu () {
		menuPanel.SetActive (false);
		diamondPanel.SetActive (false);
		materialsPanel.SetActive (true);
		gameState = GameState.menu;
		soundManager.playButtonClickSound ();
	}

	public void exitMaterialsMenu () {
		menuPanel.SetActive (true);
		menuPanelShow ();
		diamondPanel.SetActive (true);
		materialsPanel.SetActive (false);
		gameState = GameState.menu;
		soundManager.playButtonClickSound ();
	}

	public void showAchievements () {
		menuPanel.SetActive (false);
		scorePanel.SetActive (false);
		diamondPanel.SetActive (false);
		achievementsPanel.SetActive (true);
		gameState = GameState.menu;
		Camera.main.transform.Find ("Plane (remove tiles and rubble)").gameObject.SetActive (false);
		soundManager.playButtonClickSound ();
	}

	public void exitAchievements () {
		menuPanel.SetActive (true);
		menuPanelShow ();
		scorePanel.SetActive (true);
		diamondPanel.SetActive (true);
		achievementsPanel.SetActive (false);
		gameState = GameState.menu;
		Camera.main.transform.position = new Vector3 (-26.6f, 27.6f, -26.6f);
		Camera.main.transform.Find ("Plane (remove tiles and rubble)").gameObject.SetActive (true);
		soundManager.playButtonClickSound ();
	}

	public void resetBestHeight () {
		menuPanel.SetActive (true);
		menuPanelShow ();
		scorePanel.SetActive (true);
		diamondPanel.SetActive (true);
		achievementsPanel.SetActive (false);
		gameState = GameState.menu;
		Camera.main.transform.position = new Vector3 (-26.6f, 27.6f, -26.6f);
		Camera.main.transform.Find ("Plane (remove tiles and rubble)").gameObject.SetActive (true);
		DataController.data.bestHeight = 0;
		DataController.data.previousBestHeight = 0;
		DataController.data.bestScore = 0;
		bestScoreText.text = "BEST " + DataController.data.bestScore.ToString ();
		DataController.data.Save ();
		setupGame ();
		soundManager.playButtonClickSound ();
	}

	public void changeStackColor (string colorName) {
		if (DataController.data.currentStackColor == colorName) {
			return;
		}

		if (DataController.data.colors.ContainsKey (colorName)) {
			if ((bool)DataController.data.colors [colorName]) {
				GameObject currentColor = GameObject.Find ("Colors/" + DataController.data.currentStackColor);
				GameObject newColor = GameObject.Find ("Colors/" + colorName);
				if (newColor != null && currentColor != null) {
					currentColor.transform.FindChild ("ColorSelectedImage").gameObject.SetActive (false);
					newColor.transform.FindChild ("ColorSelectedImage").gameObject.SetActive (true);
				} 
				DataController.data.currentStackColor = colorName;
			} else if (diamonds > 199) {
				DataController.data.diamonds = DataController.data.diamonds - 199;
				GameObject currentColor = GameObject.Find ("Colors/" + DataController.data.currentStackColor);
				GameObject newColor = GameObject.Find ("Colors/" + colorName);
				if (newColor != null && currentColor != null) {
					currentColor.transform.FindChild ("ColorSelectedImage").gameObject.SetActive (false);
					newColor.transform.FindChild ("LockContent").gameObject.SetActive (false);
					newColor.transform.FindChild ("ColorSelectedImage").gameObject.SetActive (true);
				} 
					
				Analytics.CustomEvent ("buyingColor", new Dictionary<string, object>
					{
						{ "newColor", colorName },
						{ "currentStackColor", DataController.data.currentStackColor },
						{ "currentStackMaterial", DataController.data.currentStackMaterial },
						{ "diamondsCount", DataController.data.diamonds }
					});

				DataController.data.currentStackColor = colorName;
				DataController.data.colors [colorName] = true;
			} else {
				return;
			}
		} else {
			DataController.data.currentStackColor = "ocean";
		}
		DataController.data.Save ();
		setupGame ();
	}

	public void changeStackMaterial (string materialName) {
		if (DataController.data.currentStackMaterial == materialName) {
			return;
		}

		if (DataController.data.materials.ContainsKey (materialName)) {
			if ((bool)DataController.data.materials [materialName]) {
				GameObject currentMaterial = GameObject.Find ("Materials/" + DataController.data.currentStackMaterial);
				GameObject newMaterial = GameObject.Find ("Materials/" + materialName);
				if (newMaterial != null && currentMaterial != null) {
					currentMaterial.transform.FindChild ("MaterialSelectedImage").gameObject.SetActive (false);
					newMaterial.transform.FindChild ("MaterialSelectedImage").gameObject.SetActive (true);
				} 
				DataController.data.currentStackMaterial = materialName;
			} else if (diamonds > 199) {
				DataController.data.diamonds = DataController.data.diamonds - 199;
				GameObject currentMaterial = GameObject.Find ("Materials/" + DataController.data.currentStackMaterial);
				GameObject newMaterial = GameObject.Find ("Materials/" + materialName);
				if (newMaterial != null && currentMaterial != null) {
					currentMaterial.transform.FindChild ("MaterialSelectedImage").gameObject.SetActive (false);
					newMaterial.transform.FindChild ("LockContent").gameObject.SetActive (false);
					newMaterial.transform.FindChild ("MaterialSelectedImage").gameObject.SetActive (true);
				} 

				Analytics.CustomEvent ("buyingMaterial", new Dictionary<string, object>
					{
						{ "newMaterial", materialName },
						{ "currentStackColor", DataController.data.currentStackColor },
						{ "currentStackMaterial", DataController.data.currentStackMaterial },
						{ "diamondsCount", DataController.data.diamonds }
					});

				DataController.data.currentStackMaterial = materialName;
				DataController.data.materials[materialName] = true;
			} else {
				return;
			}
		} else {
			DataController.data.currentStackMaterial = "default";
		}
		DataController.data.Save ();
		setupGame ();
	}

	void isMultiColor () {
		if (DataController.data.currentStackMaterial == "default") {
			isTileMultiColor = 0;
		} else if (tileMultiColor1.Contains (DataController.data.currentStackMaterial)) {
			isTileMultiColor = 1;
		} else if (tileMultiColor2.Contains (DataController.data.currentStackMaterial)) {
			isTileMultiColor = 2;
		} else {
			isTileMultiColor = 0;
		}
	}

	public void reverseTile () {
		//rotate current tile for 90 degrees along the Y axis
		newStack.GetComponent<Stack> ().reverseTile ();
	}

	public void startFromTheBestHeight () {
		if (diamonds >= 70 && DataController.data.bestHeight > 0) {
			reduceDiamond2 (70);
			isStartFromTheBestHeight = true;
			newStack.GetComponent<Stack> ().startFromTheBestHeight (DataController.data.bestHeight);
		} 
		soundManager.playButtonClickSound ();
	}

	public void changeAA () {
		if (QualitySettings.antiAliasing == 2) {
			QualitySettings.antiAliasing = 0;
		} else {
			QualitySettings.antiAliasing = 2;
		}
	}

	public void gameOver () {
        if (!DataController.data.noAds)
            {
            // Hide the banner and set bannerViewAdLoaded to false from the previos game
            if (bannerView != null && bannerViewAdLoaded)
            {
                bannerView.Hide();
            }

            if (interstitialCount % 5 == 0)
            {
                bannerView.Destroy();
                bannerViewAdLoaded = false;
                bannerReady = false;
                reverseTileButton.transform.position = new Vector3(reverseTileButton.transform.position.x, 203.28f * (Screen.height / 1920f), 0f);
                RequestBanner();
            }
        }

		gameState = GameState.over;


		newRecord.gameObject.SetActive(false);
		gameOverPanel.SetActive (true);
		gameOverPanelShow ();
		
		if (isStartFromTheBestHeight) {
			if (DataController.data.bestHeight < DataController.data.bestHeight + score) {
				DataController.data.bestHeight = DataController.data.bestHeight + score;
				reportBestHeight(DataController.data.bestHeight);
			}
		} else {
			if (score > DataController.data.bestHeight) {
				DataController.data.bestHeight = score;
				reportBestHeight (score);
			} else {
				reportBestHeight (score);
			}
		}

		//if its your best score it doesnt matter if you restarted from the best height or not, because it's your best record here
		if (score > DataController.data.bestScore) {
			DataController.data.bestScore = score;
			newRecord.gameObject.SetActive (true);
		}

		reportBestScore (score);
		
		bestScore = DataController.data.bestScore;
		bestScoreText.text = "BEST " + DataController.data.bestScore.ToString ();
		DataController.data.diamonds = diamonds;
		DataController.data.Save ();
	}	

	void reportBestScore(int bestScore) {

        Social.ReportScore( bestScore , GPGSIds.leaderboard_score , (bool success) => {
            if(success) {
                Debug.Log("ReportScore bestScore success!");
            } else {
                Debug.Log("ReportScore bestScore failed");
            }
        });
    }

    void reportBestHeight(int bestHeight) {

        Social.ReportScore( bestHeight , GPGSIds.leaderboard_best_height , (bool success) => {
            if(success) {
                Debug.Log("ReportScore bestHeight success!");
            } else {
                Debug.Log("ReportScore bestHeight failed");
            }
        });
    }

    public void showLeaderboard()
    {
        soundManager.playButtonClickSound();
        Social.ShowLeaderboardUI();
    }

    public void gameCompleted () {
        if (!DataController.data.noAds ){
            if (bannerView != null && bannerViewAdLoaded) {
                bannerView.Hide();
            }
        }	
		gameCompletePanel.SetActive (true);

		if (isStartFromTheBestHeight) {
			if (DataController.data.bestHeight < DataController.data.bestHeight + score) {
				DataController.data.bestHeight = DataController.data.bestHeight + score;
				reportBestHeight (DataController.data.bestHeight);
			}
		} else {
			if (score > DataController.data.bestHeight) {
				DataController.data.bestHeight = score;
				reportBestHeight (score);
			} else {
				reportBestHeight (score);
			}
		}

		//if its your best score it doesnt matter if you restarted from the best height or not, because it's your best record here
		if (score > DataController.data.bestScore) {
			DataController.data.bestScore = score;
		}

		reportBestScore (score);

		bestScore = DataController.data.bestScore;
		bestScoreText.text = "BEST " + DataController.data.bestScore.ToString ();
		DataController.data.diamonds = diamonds;
		DataController.data.Save ();
	}

	//reward for watching the video after the game
	public void ShowRewardedAd () {
		soundManager.playButtonClickSound ();
		if (Advertisement.IsReady("rewardedVideo")) 
		{
			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show ("rewardedVideo", options);
		}
	}

	void HandleShowResult (ShowResult result)
	{
			Debug.Log ("HandleShowResult");
		switch (result)
		{
		case ShowResult.Finished:
			addDiamond (20);
			DataController.data.diamonds = DataController.data.diamonds + 20;
			DataController.data.Save ();
			//video frame is destroyed after 1 video - only 1 the attempt
			gameOverPanel.transform.FindChild ("video").gameObject.SetActive (false);
			break;
		case ShowResult.Skipped:
			Debug.Log("The ad was skipped before reaching the end.");
			break;
		case ShowResult.Failed:
			Debug.LogError("The ad failed to be shown.");
			break;
		}
	}

	//banner - shown only while in game
	private void RequestBanner() {
        #if UNITY_EDITOR
            string adUnitId = "unused";
        #elif UNITY_ANDROID
            string adUnitId = "YOUR_BANNER_AD_UNIT_ID";
        #elif UNITY_IPHONE
            string adUnitId = "YOUR_BANNER_AD_UNIT_ID";
        #else
            string adUnitId = "unexpected_platform";
        #endif

		bannerView = new BannerView (adUnitId, AdSize.SmartBanner, AdPosition.Bottom);
		bannerView.OnAdLoaded += HandleOnAdLoaded;
		bannerView.Hide();
		AdRequest request = new AdRequest.Builder().Build ();
              
        bannerView.LoadAd (request);
	}

	public void HandleOnAdLoaded (object sender, System.EventArgs args) {
		bannerViewAdLoaded = true;
		if (inGame ()) {
			bannerView.Show ();
		}
		bannerReady = true;
	}

	//interstitial - reloaded every 4 games
	private void RequestInterstitial() {

        #if UNITY_EDITOR
            string adUnitId = "unused";
        #elif UNITY_ANDROID
            string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        #elif UNITY_IPHONE
            string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        #else
            string adUnitId = "unexpected_platform";
        #endif

        interstitial = new InterstitialAd (adUnitId);
		AdRequest request = new AdRequest.Builder().Build ();
		interstitial.LoadAd (request);
	}

    public void removeAds()
    {
        Debug.Log("removeAds() in gameScript");

        DataController.data.noAds = true;
        DataController.data.Save();
        reverseTileButton.transform.position = new Vector3(reverseTileButton.transform.position.x, 203.28f * (Screen.height / 1920f), 0f);
        bannerView.Destroy();
        interstitial.Destroy();
    }

    #endregion

    #region other declarations
    public enum GameState {
        menu,
        game,
        over,
        exit,
        gameCompleted
    }
    #endregion

}


public static class GPGSIds
{
    public const string leaderboard_score = "YOUR_LEADERBOARD_SCORE_ID";
    public const string leaderboard_best_height = "YOUR_LEADERBOARD_BEST_HEIGHT_ID";
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public interface PlayerStats
    {
        float getAverageSessionLength();

        float getChurnProbability();

        int getDaysSinceLastPlayed();

        int getNumberOfPurchases();

        int getNumberOfSessions();

        float getSessionPercentile();

        float getSpendPercentile();

        float getSpendProbability();

        float getHighSpenderProbability();

        float getTotalSpendNext28Days();
    }

    public interface Stats
    {
        Com.Google.Android.Gms.Common.Api.PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(Com.Google.Android.Gms.Common.Api.GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
    }
}

namespace Com.Google.Android.Gms.Common.Api
{
    public interface Result
    {
        Status getStatus();
    }

    public interface ResultCallback<R> where R : Result
    {
        void onResult(R arg_Result_1);
    }
}
