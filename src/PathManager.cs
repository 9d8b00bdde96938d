/*
 * Drives the level map by turning stored scores into level states, placing and animating a pointer
 * to the chosen level, and opening that level's popup or a lock panel. Awake maps the scene's
 * level objects into a 135-entry array, then polls a static refresh flag so other code can request
 * Show. Show runs RefreshLevels, places the pointer, scrolls, bounds the scroll, may offer a coin
 * wheel, and sends the pointer to the first unplayed level. SendToLevel locks input until the
 * pointer arrives, then runs its callback, usually LevelReached, and CurrentLevel holds where the
 * pointer stands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class PathManager : MonoBehaviour {
    public const int LEVELS_PER_THEME = 15;
    public const int REQUEST_TO_UNLOCK = 3;
    public const int NUM_OF_LEVELS = 135;

	public PuntatoreManager Puntatore;
	public GameObject[] LevelContainers;
	public GameObject[] LevelsPanel;
	public LevelManager[] levels;
    public CameraScroll Scroller;
    /// <summary>
    /// When true, every level opens on tap and LockScroll always bounds the scroll at the last
    /// panel.
    /// </summary>
    public bool UNLOCKED = true;
    public RectTransform End;
    public Animator UIAnimator;
    public LevelLockedManager levelLockPanel;
    /// <summary>
    /// Set by other code to request Show; Refresh checks it every half second and clears it.
    /// </summary>
    public static bool refresh = false;
    
    public LevelLockedManager lockedManager;



    private int _CurrentLevel = -1;
    
    public int CurrentLevel {
        get {
            return _CurrentLevel;
        }
        set{
            _CurrentLevel = value;
        }
    }

    public static int CurrentPanel = -1;
    public static bool FirstTime = true;

    /// <summary>
    /// Added to a level's position so the pointer sits ten units above it.
    /// </summary>
    public Vector3 Offset = new Vector3(0, 10, 0);


	void Awake(){
		levels = new LevelManager[NUM_OF_LEVELS];


		int Index = 0;


		for(int j = 0; j < LevelContainers.Length; j++){
            
			foreach(Transform T in LevelContainers[j].GetComponentInChildren<Transform>()){

				if(T.name.StartsWith("Level")){
					// Index is not reset between containers, so container j's k-th Level child
					// lands at 15j+14-k: container 0 fills 14 down to 0, and container 1 fills 29
					// down to 15, assuming fifteen Level children each.
					levels[LEVELS_PER_THEME*(j+1)-Index-1+LEVELS_PER_THEME*j] = T.GetComponent<LevelManager>();
					Index++;	
				}
			}		   
		}
    if(Manager.Log) Debug.Log("Awake Path Manager done");
    // Refresh first runs one second after Awake and then every half second, calling Show only when
    // refresh is set.
    InvokeRepeating("Refresh",1,.5f);
    Physics.gravity = Vector3.down * 9.81f;
	}

    private void Refresh()
    {
      if(refresh){
        Show();
        refresh = false;  
      }
    }

    public int  RefreshLevels(){
     // Returns the first level whose score is not positive, which is marked as now; earlier levels
     // are turned on, later ones off, and if every score is positive the result is -1.
     int unlocked = -1;


      for(int i = 0; i < levels.Length; i++){
        int Score = SocialManager.GetScore(i);
          
        // Level 0 is turned on even without a score, and with a score of 0 it also falls through
        // to SetNow and becomes the result.
        if (i == 0) {
          //Force first level
          levels[i].TurnOn(Score);
        }  
        if(Score > 0){
          levels[i].TurnOn(Score);
        }else if(unlocked >= 0){
          levels[i].TurnOff();
        }else{
          levels[i].SetNow(Score);
          unlocked = i;
        }

      }
      if(unlocked == NUM_OF_LEVELS - 1 && SocialManager.GetScore(NUM_OF_LEVELS - 1) < 0){
          Debug.Log("Setto score a 0 per livello 135");
          SocialManager.SetScore(NUM_OF_LEVELS - 1,0);
      }


      return unlocked;
    }

    public void Show(){
      
      if(Manager.Instance.ToShowRate)
      {  
        Manager.Instance.ToShowRate = false;
        Anal.LogEvent("Rate","ShowPopup","RatePressed",0);
        UiController.Instance.GraphicsAnimator.SetTrigger("RatePressed");
        UiController.Instance.rateAnimator.SetBool("RateAnimation",true);
      }
    

      int ToSend = RefreshLevels();
      if(Manager.Log) Debug.Log("ToSend: " + ToSend);

      if(Manager.FinishedLevel > 0 && ToSend > 0 && SocialManager.GetScore(Manager.FinishedLevel+1) == 0){
          // Just after finishing a level whose successor is still unplayed, the pointer starts one
          // level back so SendToLevel below animates it forward to the new level.
          Puntatore.m_transform.localPosition =  levels[ToSend-1].m_transform.localPosition + levels[ToSend-1].transform.parent.localPosition + Offset;
      }else if((Manager.FinishedLevel > 0 || !FirstTime) && ToSend >= 0)
      {
          // Otherwise, after a finished level or on later visits, the pointer is placed directly
          // on the first unplayed level.
          Puntatore.m_transform.localPosition =  levels[ToSend].m_transform.localPosition + levels[ToSend].transform.parent.localPosition + Offset ;
      }else if(MatchManager.Instance != null && MatchManager.Instance.levelNumber > 0)
      {
          Puntatore.m_transform.localPosition =  levels[MatchManager.Instance.levelNumber].m_transform.localPosition + levels[MatchManager.Instance.levelNumber].transform.parent.localPosition + Offset;
      }

      

      // A score on level 134, the last in the array, makes it the target even when RefreshLevels
      // returned -1.
      if(SocialManager.GetScore(134) > 0){
          ToSend = 134;
      }

      // A result of 0 or -1 falls back to level 0, giving it a stored score of 0 if it had none.
      if(ToSend <= 0){
      	 if(levels.Length > 0){
      	     ToSend = 0;
      	     if(SocialManager.GetScore(0) <= 0){
      	     	SocialManager.SetScore(0, 0);
      	     }
      	     levels[0].TurnOn(0);
      	 }
    }

		// Integer division gives the theme panel, so level 47 is in panel 3.
		CurrentPanel = ToSend/LEVELS_PER_THEME;
      Scroller.ScrollToLevel(ToSend);
    LockScroll(ToSend/LEVELS_PER_THEME);
    
    // The daily coin wheel is offered only for a target between levels 2 and 14, and only while
    // free_wheel_showed reads false.
    bool CoinWheelCondition = ToSend >= 2 && ToSend <= 14 && !BetterPrefs.GetBool("free_wheel_showed",false);
    
    if(CoinWheelCondition)
    {
      // If the UI animator is not idle it is sent back before the LevelLocked trigger fires.
      if(!UiController.Instance.GraphicsAnimator.IsCurrentState("Idle",0))
      {
          UiController.Instance.GraphicsAnimator.SetTrigger("BackPressed");
      }  
      UiController.Instance.GraphicsAnimator.SetTrigger("LevelLocked");
      UiController.Instance.LockedManager.ShowWheelPanel(RuotaAnimation.WheelMode.DailyCoins);
    }
    
			// With no finished level or with the wheel showing, the pointer only moves and no
			// popup opens; otherwise the unlock is logged with the days since the previous unlock
			// and LevelReached runs on arrival.
			if(Manager.FinishedLevel == -1 || CoinWheelCondition){
				SendToLevel(ToSend,delegate{
					CurrentLevel = ToSend;
				});
			}else{
                Anal.LogEvent("LevelsUnlock","UNLOCK_"+ (ToSend + 1),"Unlocked level " + (ToSend + 1), getDaysToUnlock(ToSend));

                BetterPrefs.SetDateTime("Unlock" + ToSend.ToString(),DateTime.Now);
                SoundsManager.PlayEffect("new_level_on_map");
			    SendToLevel(ToSend,delegate{
					
			    	LevelReached(ToSend);
				});

			}
			
      // After a finished level an interstitial shows on every third return to the map; on a plain
      // return it shows every time, and never on the first Show.
      if(Manager.FinishedLevel >= 0 && !FirstTime){
          Manager.Instance.InterstitialCounter++;
          if(Manager.Instance.InterstitialCounter == 3){
              Manager.Instance.InterstitialCounter = 0;
              BannerManager.Instance.ShowInterstitial();
          }
      }else if(!FirstTime){
					BannerManager.Instance.ShowInterstitial();
			}
      
			// These resets make the next Show treat the map as a later visit with no finished
			// level.
			FirstTime = false;
			Manager.FinishedLevel = -1;
      StartCoroutine(LateUpdateLock(CurrentLevel));
    }

    private IEnumerator LateUpdateLock(int currentLevel)
    {
          int i = 0;
          // Waits at most ten times 0.2 seconds for the Facebook SDK, then updates the lock UI
          // anyway, reading CurrentLevel at that moment rather than the argument.
          while(!SocialManager.FBook.FBInitDone && i++ < 10) //Wait until facebook is inizialized
              yield return new WaitForSeconds(0.2f);

          UiController.Instance.UpdateLockInterface(CurrentLevel);
    }

    public int getDaysToUnlock(int level)
    {
        DateTime to = DateTime.Now;
        // Reads the time stored for the previous level's unlock, and with none stored it uses now
        // so the result is 0; whole days are truncated, so 36 hours gives 1.
        DateTime from = BetterPrefs.GetDateTime("Unlock" + (level-1).ToString(),to);

        var days = to - from;

        return (int)days.TotalDays;
    }


    public int GetLastLockedPanel()
    {
      int i = -1;
      // Finds the first level without a positive score and returns its panel; with none found,
      // -1/15 truncates to panel 0.
      for (int j = 0; j < NUM_OF_LEVELS; j++)
      {
        if(SocialManager.GetScore(j) <= 0)
        {
          i = j;
          break;
        }
      }
      return i/LEVELS_PER_THEME;

    }


    //Lock panels childrens, set the last chidren buond to last unlocked level         
    public void LockScroll(int Panel){
	    if(UNLOCKED){
	    	Panel = LevelsPanel.Length-1;
	    }
      RectTransform R = LevelsPanel[Panel].transform.GetComponent<RectTransform>();
      // The End marker is set at the top of the panel, 1% beyond it except for panel 8, where it
      // sits exactly at the top.
      if(Panel != 8){
      End.anchoredPosition = new Vector2(End.anchoredPosition.x, R.anchoredPosition.y + R.sizeDelta.y*1.01f);
      }else{
        if(Manager.Log) Debug.Log("ENTRATO");
        End.anchoredPosition = new Vector2(End.anchoredPosition.x, R.anchoredPosition.y + R.sizeDelta.y);        
      }
    }


    public void OnLevelPressed(int LevelPressed){
      // Taps are ignored while a popup is open or the UI animator is not idle.
      if(UiController.Instance.IsPopUpOpen() || !UiController.Instance.GraphicsAnimator.IsCurrentState("Idle",0))
          return;
      
      if(Manager.Log) Debug.Log(levels[LevelPressed].Score);
      // Levels with a score of 0 or more open, and negative scores stay closed unless UNLOCKED is
      // set.
      if(levels[LevelPressed].Score >= 0 || UNLOCKED){

          SendToLevel(LevelPressed,delegate
                              {
                                 LevelReached(LevelPressed);
                              });

         
        
      }
    }
    
    public void LevelReached(int Level){
        CurrentLevel = Level;
        if(Manager.Log) Debug.Log("LevelReached: " + CurrentLevel + " togo: " + Level);
        if(Manager.Instance.Lifes > 0)
        {
              // Locked theme-start levels show the unlock wheel while LastWheelPrizeWon is -1 and
              // the plain lock panel once a prize is recorded.
              if(IsCurrentLevelLocked(Level)){
                  UiController.Instance.UpdateLockInterface(Level);
                  UIAnimator.SetTrigger("LevelLocked");
                  if(BetterPrefs.GetInt("LastWheelPrizeWon",-1) == -1)
                  {
                    
                      levelLockPanel.ShowWheelPanel(RuotaAnimation.WheelMode.LevelUnlock);
                  }else
                  {   
                      levelLockPanel.ShowLockPanel();
                  }
                 

              }
              else
              {
                LevelPopupUI.Instance.EnableStartButton(true);
                LevelPopupUI.ShowPopup(Level);
                
                //if next level to unlock is current
                if(Level%PathManager.LEVELS_PER_THEME == 1 && Level >= GetLastLockedPanel() * PathManager.LEVELS_PER_THEME)
                {
                  BetterPrefs.SetInt("LastWheelPrizeWon",-1);
                  levelLockPanel.Reset();

                }
              }
        }else
        {
            // Without lives the lives prompt shows instead of the popup.
            UIAnimator.SetTrigger("LivesPressed");
        }
    }

    public bool HasLevelToUnlock()
    {
      // Level 0 gives false, so only later theme starts count.
      return (GetLevelToUnlock() > 0); 
    }

    public int GetLevelToUnlock()
    {
     int unlocked = -1;
     for (int i = 0; i < NUM_OF_LEVELS; i++){
        int Score = SocialManager.GetScore(i);
        // Only a score of exactly 0 counts, and the first such level is kept only if it starts a
        // theme, so 30 is returned while 31 gives -1.
        if(Score == 0){
          unlocked = i;
          break;
        }
      }
      if(Manager.Log) Debug.Log("First: " + unlocked + " check : " + (unlocked%PathManager.LEVELS_PER_THEME) );
      if(unlocked%PathManager.LEVELS_PER_THEME!=0)
        unlocked = -1;
      return unlocked;
    }


    public void SendToLevel(int LevelToGo, System.Action Callback = null){
      // Input stays locked until the pointer arrives and the callback has run.
      UiController.Instance.LockInput(this.gameObject);


      UiController.Instance.animating = true;
      // Before moving, the old level's marker is refreshed from its score and the target is marked
      // as now.
      if(CurrentLevel >= 0)
      {
        levels[CurrentLevel].UpdateState(SocialManager.GetScore(CurrentLevel));
        levels[LevelToGo].SetNow(SocialManager.GetScore(LevelToGo));
      }

      if(Manager.Log) Debug.Log("Current: " + CurrentLevel + " togo: " + LevelToGo);

      // No move is needed for the same level, so the callback runs at once.
      if(CurrentLevel == LevelToGo){
        CurrentLevel = LevelToGo;
        UiController.Instance.animating = false;
        if(Callback != null)Callback();
        UiController.Instance.UnlockInput(this.gameObject);
      }else{
        // The target position uses the same sum as Show: the level's local position plus its
        // container's plus Offset.
        Puntatore.StartAnimation(levels[LevelToGo].m_transform.localPosition + levels[LevelToGo].transform.parent.localPosition + Offset, 1, delegate {
          UiController.Instance.animating = false;
          Callback();
          UiController.Instance.UnlockInput(this.gameObject);
        });
      }
      
    }
    
    public bool IsCurrentLevelLocked(int Level)
    {
        // Only theme starts other than level 0 can be locked, so level 30 asks about panel 2.
        if(Level == 0) return false;
        if(Level%PathManager.LEVELS_PER_THEME == 0)
        {
            return SocialManager.IsPanelLocked(Level/LEVELS_PER_THEME);
        }

        return false;
    }
}
