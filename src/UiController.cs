/*
 * Drives the map screen's interface: the header counters and life timer, the popups that open over
 * the map, friend pins on the level path, social requests and a word-suggestion form. Popups go
 * through one state machine: OnPanelPressed or SettingsPressed sets PopupOpen and the animating
 * flag. OnPanelOpened and OnPopupClosed then clear animating, and the close handler restores the
 * home buttons. Login and logout events from Manager rebuild the social parts of the map, such as
 * pins, the Facebook button and the request badge. Purchases and request handling change Manager's
 * lives and coins and the lock slots kept by SocialManager, then refresh the interface from them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Cloud.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SimpleJSON;

/// <summary>
/// Scene-wide singleton reached through Instance; most members assume that Manager.Instance,
/// SocialManager.FBook and PathManager are already set up.
/// </summary>
public class UiController : MonoBehaviour
{
	/// <summary>
	/// The suggested word is URL-escaped and appended directly after this prefix, so the prefix
	/// must end with the query parameter and its equals sign.
	/// </summary>
	const string BASE_URL = "https://word-suggest.example/?word=";
	/// <summary>
	/// NONE and the constants below are popup ids held in PopupOpen; NONE also marks "no finished
	/// level" when the fb_level analytics value is built.
	/// </summary>
	public const int NONE = -1;
	private const int LIFE = 0;
	private const int MONEY = 1;
	private const int RATE = 2;
	private const int SETTINGS = 3;
	private const int REQUESTS = 4;
	public const int LEVEL = 5;
	public const int LEVEL_LOCKED = 6;
	public const int PRIZES = 7;
	/// <summary>
	/// Set by the first instance's Awake and cleared in OnDestroy only when it still points to this
	/// object.
	/// </summary>
	public static UiController Instance;
	public RectTransform Home;
	public RectTransform Facebook;
	public GameObject PopUpBackground;

	public GameObject BackButton;
	public BuyCoinsPopupManager LifeManager;
	public PopupManager RateManager;
	public PopupManager RequestsManager;
	public PopupManager LevelLockedManager;
	public PopupManager PrizesManager;
	public BuyCoinsPopupManager BuyCoinsManager;
	public SettingsManager SettingsManager;
	public LevelPopupUI LevelPopup;
	public FriendsRequestsManager RequestManager;
	public Text LifeText;
	public Text LifeCount;
	/// <summary>
	/// Each distinct GameObject that has asked to block input; the EventSystem stays off while this
	/// list is non-empty.
	/// </summary>
	private List<GameObject> inputLocks = new List<GameObject>();
	public Image AddLifes;
	public Text LifeCounter;
	public Text CoinsCounter;
	public Text Timer;
	public Text RequestsCounter;
	public Text[] Prices;
	public GameObject LevelPopupUI;
	public GameObject Particles;
	public GameObject HomePanel;
	public GameObject GraphicsPanel;
	public GameObject JourneyPanel;
	public ParticleSystem coinsParticles;
	public ParticleSystem livesParticles;
	public LevelLockedManager LockedManager;
	public GameObject PrizesButton;
	public GameObject[] LevelRequests;
	public CameraScroll cameraScroller;
	public EventSystem eventSystem;
	public Texture2D wheelFreeFriendImage;
	public AnimatorHelper GraphicsAnimator;
	/// <summary>
	/// Popup id currently shown, or NONE; written only through SetPopupOpen so the particle
	/// visibility follows it.
	/// </summary>
	private int PopupOpen = NONE;
	/// <summary>
	/// Action stored by OnBackPressed(Action) and run once by OnPopupClosed after the popup has
	/// finished closing.
	/// </summary>
	Action BackCallback;
	/// <summary>
	/// Guards against overlapping open and close animations; OnPanelOpened, OnPopupClosed and the
	/// suggest panel handlers reset it to false.
	/// </summary>
	public bool animating;
	public Animator rateAnimator;
	public PathManager PathManager;
	public InputField input;
	public GameObject SuggestPanel;
	/// <summary>
	/// Friend pin objects created on the path, kept so RemoveFriendsPin can destroy them on logout
	/// or before a rebuild.
	/// </summary>
	private List<GameObject> Friends = new List<GameObject>();

	/// <summary>
	/// A second copy destroys its own GameObject and returns before subscribing, so only the
	/// surviving instance listens to the login and logout events.
	/// </summary>
	void Awake(){
		if (Instance != null) {
			Destroy(this.gameObject);
			return;
		}
		Instance = this;

		UpdateTime();
		Manager.OnFacebookLogin += FacebookLoginDone;
		Manager.OnFacebookLogout += FacebookLogoutDone;
	}

	/// <summary>
	/// True only when last falls on today's date and "last_prize" has never been stored, because
	/// the read defaults to -1.
	/// </summary>
	public static bool isFirstTime(DateTime last){
		return IsSameDay(DateTime.Now, last) && BetterPrefs.GetInt("last_prize",-1) == -1;
	}


	/// <summary>
	/// Compares calendar dates only, e.g. 23:59 on the 3rd as reference and 00:01 on the 4th gives
	/// true, although only two minutes pass.
	/// </summary>
	public static bool IsTheNextDay(DateTime toBeVerified, DateTime referenceDate)
	{
		return referenceDate.Date.AddDays(1) == toBeVerified.Date;
	}

	/// <summary>
	/// Time of day is ignored; two moments on the same date always match.
	/// </summary>
	public static bool IsSameDay(DateTime toBeVerified, DateTime referenceDate)
	{
		return referenceDate.Date == toBeVerified.Date;
	}

	/// <summary>
	/// Pressing Space fires the animator's settings trigger directly, bypassing SettingsPressed and
	/// its animating guard.
	/// </summary>
	void Update(){
		if (Input.GetKeyDown (KeyCode.Space)) {
			GraphicsAnimator.SetTrigger("SettingsPressed");
		}
	}

	/// <summary>
	/// Picks the first screen: while "ToSkipMap" is still true (the default), a player with no
	/// score on level 0 or level 1 is sent straight into that level. Otherwise the map panels are
	/// shown.
	/// </summary>
	void Start () {
		Debug.Log("DeviceID: "+SystemInfo.deviceUniqueIdentifier);
		Manager.Instance.DoGooglePlusLogin();
		if (BetterPrefs.GetBool("ToSkipMap", true)) {
		
			// Without a DebugMode object the skip logic always runs; with one, its
			// SkipMapOnFirstRun flag can force the map instead.
			if ((DebugMode.instance==null)|| DebugMode.instance.SkipMapOnFirstRun) {
				// A score of zero or less counts as not completed; after level 0 and level 1 both
				// have scores, the flag is cleared so later starts go straight to the map.
				if (SocialManager.GetScore(0) <= 0) {
					LevelLoader.LoadLevel(0);
				} else if (SocialManager.GetScore(1) <= 0) {
					LevelLoader.LoadLevel(1);
				} else {
					BetterPrefs.SetBool("ToSkipMap", false);
					Anal.LogScreen("Map");
					JourneyPanel.SetActive(true);
					GraphicsPanel.SetActive(true);
					Particles.SetActive(true);
					HomePanel.SetActive(false);
					UpdateMapGraphics();
					PathManager.Show();
				}
			} else {
				Anal.LogScreen("Map");
				JourneyPanel.SetActive(true);
				GraphicsPanel.SetActive(true);
				Particles.SetActive(true);
				HomePanel.SetActive(false);
				UpdateMapGraphics();
				PathManager.Show();
			}
		} else {
			Anal.LogScreen("Map");
			JourneyPanel.SetActive(true);
			GraphicsPanel.SetActive(true);
			Particles.SetActive(true);
			HomePanel.SetActive(false);
			UpdateMapGraphics();
			PathManager.Show();
		}
		UpdateHeader();
		// The stored check time defaults to now, so a first run is treated as "same day"; the
		// value is only used for the log line below.
		DateTime last = BetterPrefs.GetDateTime("last_prize_check", DateTime.Now);

		if (Manager.Log) Debug.Log("Next: " + IsTheNextDay(DateTime.Now, last)+ " first: " + isFirstTime(last) );
	}

	/// <summary>
	/// True only for spans longer than 24 hours; exactly one day returns false.
	/// </summary>
	private bool IsReset(TimeSpan t)
	{
		return t.TotalDays > 1;
	}

	/// <summary>
	/// Rebuilds the social part of the map from the current Facebook state and fills the shop price
	/// labels from the store items. Unlike FacebookLoginDone it runs synchronously and does not
	/// remove existing pins first.
	/// </summary>
	public void UpdateMapGraphics(){
		if (SocialManager.FBook.IsConnected) {
			if (Manager.Log) Debug.Log("UpdateMapGraphics is Connected");
			Facebook.gameObject.SetActive(false);
			RequestManager.gameObject.SetActive(true);
			LifeText.GetComponent<Text>().text = "CHIEDI A UN AMICO";
			LifeCount.GetComponent<Text>().text = "1";
			// The one-time bonus life for a first Facebook connection is tied to
			// HasEverConnectedFacebook, so it is granted once even if this or FacebookLoginDone
			// runs again.
			if (!Manager.Instance.HasEverConnectedFacebook){
				Manager.Instance.HasEverConnectedFacebook = true;
				Manager.Instance.Lifes++;
			}
			// Requests are fetched only after the Facebook SDK reports initialization; otherwise
			// the badge keeps its previous value.
			if(SocialManager.FBook.FBInitDone){
				SocialManager.FBook.GetAppRequests(AppRequestCallBack);
			}

			Utils.FillImage(PuntatoreManager.Instance.image, SocialManager.FBook.Pic, Manager.Instance.DefaultImage, Manager.Instance);

			// Groups pins by level index so friends on the same level can be spread sideways
			// afterwards.
			Dictionary<int,List<RectTransform>> m_ScoreTransform = new Dictionary<int, List<RectTransform>>();

			if (Manager.Log) Debug.Log("Friends count: " + SocialManager.FBook.Friends.Count);
			for (int i = 0; i < SocialManager.FBook.Friends.Count; i++) {
				if (Manager.Log) Debug.Log(SocialManager.FBook.Friends[i].firstName + " " + SocialManager.FBook.Friends[i].scores[0]);
				int closerLevel = 0;
				// Finds the first level with a non-positive score, e.g. scores 50, 30, 0 gives
				// level 2. If level 0 itself is unplayed, or no unplayed level exists in range,
				// closerLevel stays 0.
				for (int j = 0; j < PathManager.NUM_OF_LEVELS; j++) {
					int score = SocialManager.FBook.Friends[i].scores[j];
					if (Manager.Log) Debug.Log("Punteggio di " + SocialManager.FBook.Friends[i].firstName + " livello " + j + " score " + score);
					if (score <= 0 && closerLevel == 0) {
						closerLevel = j;
						break;
					}
				}
				// When the scan ends at 0 and index 134 has a positive score, the pin goes to
				// level 134 instead of level 0.
				if (closerLevel == 0 && SocialManager.FBook.Friends[i].scores[134] > 0) {
					closerLevel = 134;
				}
				if (!m_ScoreTransform.ContainsKey(closerLevel)) {
					m_ScoreTransform[closerLevel] = new List<RectTransform>();
				}
				if (Manager.Log) Debug.Log("Trovato amico " + SocialManager.FBook.Friends[i].firstName + " livello: " + closerLevel);
				GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/Home Elements/FriendsPointer"));
				go.transform.SetParent(PathManager.gameObject.transform,false);
				// Pin position is the level marker's local position plus its parent's local
				// position plus PathManager.Offset, which places it in the path's own space.
				go.GetComponent<RectTransform>().localPosition = PathManager.levels[closerLevel].m_transform.localPosition + PathManager.levels[closerLevel].transform.parent.localPosition + PathManager.Offset;

				go.GetComponent<PuntatoreFriends>().SetFriend(SocialManager.FBook.Friends[i].firstName, SocialManager.FBook.Friends[i].ID);
				go.name = SocialManager.FBook.Friends[i].firstName;
					m_ScoreTransform[closerLevel].Add(go.GetComponent<RectTransform>());
				PuntatoreManager.Instance.gameObject.transform.SetAsLastSibling();
				Friends.Add(go);

			}

			// Spreads pins on a shared level 30 units apart, centred on the marker: count =
			// (n-1)/2, so three pins get offsets -30, 0 and +30, and two pins get -15 and +15.
			foreach (var item in m_ScoreTransform) {
				if (item.Value.Count > 1) {
					float count = (item.Value.Count-1)/2f;
					Vector3 xOffset = new Vector3(30, 0, 0);
					for (int i = 0; i < item.Value.Count; i++) {
						item.Value[i].localPosition = PathManager.levels[item.Key].m_transform.localPosition + PathManager.levels[item.Key].transform.parent.localPosition + PathManager.Offset - count * xOffset + i * xOffset ;
					}
				}
			}
		} else {
			// Logged-out state: show the connect button, hide the request manager, reset the
			// player pin picture and drop all friend pins.
			Facebook.gameObject.SetActive(true);
			RequestManager.gameObject.SetActive(false);

			PuntatoreManager.Instance.image.texture = Manager.Instance.DefaultImage;
			RemoveFriendsPin();
			LifeText.GetComponent<Text>().text = "CONNETTI";
			LifeCount.GetComponent<Text>().text = "1";
		}

		// Prices are written only once the store reports ready; before that the labels keep their
		// designer text.
		if (IAPManager.IsReady) {
			
			for (int i = 0; i < IAPManager.AvailableItems.Count; i++) {
				if (Manager.Log) Debug.Log("Considero : "+IAPManager.AvailableItems[i].sku);
				// Only the first Prices.Length store items are considered, and each is mapped to
				// its label through the order Manager derives from its SKU.
				if(i < Instance.Prices.Length) {
					int order = Manager.Instance.GetOrderFromSku (IAPManager.AvailableItems[i].sku);
					if (order >= 0 && Instance.Prices.Length > order) {
						if (Manager.Log) Debug.Log("Trovo : "+Instance.Prices[order].text);
						if (Manager.Log) Debug.Log("Setto : "+IAPManager.AvailableItems[i].price.Replace ("$", string.Empty).Replace ("€", string.Empty).Replace ("EUR", string.Empty).Replace ("USD", string.Empty) + " " + IAPManager.AvailableItems[i].currency);
						// Strips currency symbols and codes from the store string, then appends
						// the currency code, e.g. "€0.99" with currency "EUR" becomes "0.99 EUR".
						Instance.Prices[order].text = IAPManager.AvailableItems[i].price.Replace ("$", string.Empty).Replace ("€", string.Empty).Replace ("EUR", string.Empty).Replace ("USD", string.Empty) + " " + IAPManager.AvailableItems[i].currency;
					}
				}
			}
		}
	}

	/// <summary>
	/// Unsubscribes so the events do not call into a destroyed object; Instance is cleared only if
	/// it still refers to this copy.
	/// </summary>
	void OnDestroy(){
		Manager.OnFacebookLogin -= FacebookLoginDone;
		Manager.OnFacebookLogout -= FacebookLogoutDone;
		if (Instance == this)
			Instance = null;
	}

	public void QuitGame(){
		Application.Quit();
	}

	public void Button_OpenQuitConfirmUI(){
		GraphicsAnimator.SetTrigger("QuitConfirm");
	}
	/// <summary>
	/// Each caller is counted once, so locking twice from the same object still needs only one
	/// unlock.
	/// </summary>
	public void LockInput(GameObject callingObj){
		if (!inputLocks.Contains(callingObj)) {
			inputLocks.Add(callingObj);
			if(eventSystem.gameObject.activeSelf)
				eventSystem.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Unknown callers are ignored; input returns only when the last registered caller has
	/// unlocked.
	/// </summary>
	public void UnlockInput(GameObject callingObj){
		if (inputLocks.Contains(callingObj)) {
			inputLocks.Remove(callingObj);
			if(inputLocks.Count == 0){
				eventSystem.gameObject.SetActive(true);
			}
		}
	}
	/// <summary>
	/// The story share call runs on every press. The popup then opens only when lives are below
	/// MAX_LIFES, or it closes when it is already the open one.
	/// </summary>
	public void LifePopupPressed(){
		SocialManager.FBook.ShareSbloccatoStory(()=>{},Peanult.Lives);
		// At full lives the popup stays closed, but pressing again while it is open still toggles
		// it shut.
		if (Manager.Instance.Lifes < Manager.MAX_LIFES || PopupOpen == LIFE) {
			OnPanelPressed(LIFE);		
		}
	}

	/// <summary>
	/// Toggles the settings menu without using OnPanelPressed; the close path lets the menu's own
	/// close sequence finish the popup state.
	/// </summary>
	public void SettingsPressed(){
		if (animating) {
			return;
		}
		animating = true;
		if (!IsPopUpOpen()) {
			SetPopupOpen(SETTINGS);
			Home.gameObject.SetActive(false);
			Facebook.gameObject.SetActive(false);
			SettingsManager.gameObject.SetActive(true);
			SettingsManager.OpenPauseMenu();
			Anal.LogScreen("Settings");

		} else if (PopupOpen == SETTINGS) {
			BackButton.SetActive(false);
			SettingsManager.ClosePauseMenu(true);
			Anal.LogScreen("Map");
		}

	}
	
	public void MoneyPopupPressed(){
		OnPanelPressed(MONEY);
	}

	/// <summary>
	/// The requests panel is driven only by animator triggers: from Idle it opens and refreshes the
	/// requests, and from any other state it sends BackPressed.
	/// </summary>
	public void RequestsPopupPressed(){
		if (GraphicsAnimator.IsCurrentState("Idle")) {
			GraphicsAnimator.SetTrigger("RequestsPressed");
			SocialManager.FBook.GetAppRequests(AppRequestCallBack);
		}
		else{
			GraphicsAnimator.SetTrigger("BackPressed");
		}
	}
	
	/// <summary>
	/// The lock slots are filled before the popup opens, so the panel shows the friend slots for
	/// the given level's theme.
	/// </summary>
	public void LevelLockedPopupPressed(int level){
		UpdateLockInterface(level);
		OnPanelPressed(LEVEL_LOCKED);
	}

	public void RatePopupPressed(){
		OnPanelPressed(RATE);
	}
	
	public void PrizesPopupPressed(){
		OnPanelPressed(PRIZES);
	}

	/// <summary>
	/// The hardware back action reuses each popup's toggle handler, which closes whatever popup is
	/// open; with no popup open, nothing happens.
	/// </summary>
	public void OnBackPressed(){
		if (PopupOpen == LIFE) {
			LifePopupPressed ();
		} else if (PopupOpen == MONEY) {
			MoneyPopupPressed ();
		} else if (PopupOpen == RATE) {
			RatePopupPressed ();
		} else if (PopupOpen == SETTINGS) {
			SettingsPressed ();
		} else if (PopupOpen == REQUESTS) {
			RequestsPopupPressed();
		} else if (PopupOpen == LEVEL) {
			LevelPopup.CloseUI ();
		} else if (PopupOpen == LEVEL_LOCKED) {
			// Reopening through LevelLockedPopupPressed refreshes the lock interface for the
			// current level before the toggle closes it.
			LevelLockedPopupPressed(PathManager.CurrentLevel);
		} else if (PopupOpen == PRIZES) {
			PrizesPopupPressed();
		}
	}
	
	/// <summary>
	/// The callback is stored before closing, so it runs only after OnPopupClosed is reached.
	/// </summary>
	public void OnBackPressed(Action BackCallback){
		this.BackCallback = BackCallback;
		OnBackPressed ();
	}

	/// <summary>
	/// Opens PanelNumber when no popup is shown, or closes it when it is the one open; a press for
	/// a different panel while another is open does nothing.
	/// </summary>
	void OnPanelPressed(int PanelNumber){
		/*ONLY OPEN PANELS IF THE CURRENT STATE IS IDLE */
		if (animating) {
			return;
		}

		if (Manager.Log) Debug.Log("OnPanelPressed " + PanelNumber);
		// "Open" means the graphics animator is outside its Idle state, so a press during any
		// transition also counts as open.
		if(!IsPopUpOpen()){
			animating = true;
			// The request manager stays visible only while the requests panel itself is shown.
			if(PanelNumber != REQUESTS && RequestManager.gameObject.activeSelf == true){
				RequestManager.gameObject.SetActive(false);
			}
			if(PanelNumber == REQUESTS && RequestManager.gameObject.activeSelf == false){
				RequestManager.gameObject.SetActive(true);
			}

			if (Manager.Log) Debug.Log("OnPanelPressed Apro " + PanelNumber);
			SetPopupOpen(PanelNumber);
			Home.gameObject.SetActive(false);
			Facebook.gameObject.SetActive(false);
			Anal.LogScreen(GetGameObjFromPanel(PanelNumber).gameObject.name);
			GetGameObjFromPanel(PanelNumber).gameObject.SetActive(true);
			// Each panel is opened with its own value passed to OpenPauseMenu: 75, 48, 120 or 60,
			// and 0 for the rest.
			if (PopupOpen == PRIZES) {
				GetGameObjFromPanel(PanelNumber).OpenPauseMenu(75);
			}
			else if (PopupOpen == MONEY) {
				GetGameObjFromPanel(PanelNumber).OpenPauseMenu(48);
			}
			else if (PopupOpen == LIFE) {
				GetGameObjFromPanel(PanelNumber).OpenPauseMenu(120);
			}
			else if (PopupOpen == REQUESTS) {
				GetGameObjFromPanel(PanelNumber).OpenPauseMenu(60);
			}			else {
				GetGameObjFromPanel(PanelNumber).OpenPauseMenu(0);
			}
		} else if(PopupOpen == PanelNumber){
			if (Manager.Log) Debug.Log("OnPanelPressed Chiudo " + PanelNumber);
			animating = true;
			BackButton.SetActive(false);
			GetGameObjFromPanel(PanelNumber).ClosePauseMenu();
			Anal.LogScreen("Map");
		}
	}

	/// <summary>
	/// Final step of any popup close: clears animating and PopupOpen, then restores the home button
	/// and either the Facebook button or the request manager, depending on the connection.
	/// </summary>
	public void OnPopupClosed(){
		if (Manager.Log) Debug.Log("OnPopupClosed");
		animating = false;
		if(PopupOpen == RATE){
			rateAnimator.SetBool("RateAnimation", false);
		}
		SetPopupOpen(NONE);
		Home.gameObject.SetActive(true);
		if(!SocialManager.FBook.IsConnected)
			Facebook.gameObject.SetActive(true);
		else
			RequestManager.gameObject.SetActive(true);
		if (Manager.Log) Debug.Log("OnPopupClosed2");
		//If the popup has closed, execute the action
		if (BackCallback != null) {
			BackCallback();
			BackCallback = null;
		}
	}

	/// <summary>
	/// Lights the chosen number of stars at once; the follow-up action waits in DelayedRate.
	/// </summary>
	public void RatePressed(int stars) {
		Debug.Log("RatePressed: " + stars);
		rateAnimator.SetInteger("StarsOn", stars);
		StartCoroutine(DelayedRate(stars));	
	}

	/// <summary>
	/// Waits half a second, closes the popup, waits another half second, then sends four or five
	/// stars to the store page and lower ratings to a feedback email.
	/// </summary>
	private IEnumerator DelayedRate(int stars)
	{
		yield return new WaitForSeconds(0.5f);
		GraphicsAnimator.SetTrigger("BackPressed");
		yield return new WaitForSeconds(0.5f);
		if (stars >= 4) {
			RateUs ();	
		} else {
			// EscapeURL encodes spaces as '+', which mail clients show literally, so every '+' is
			// turned into %20.
			string subject = WWW.EscapeURL("VerBoom").Replace("+","%20");
			string body = WWW.EscapeURL("Non mi piace VerBoom perché: \n\n\nInviato da: " + SystemInfo.deviceModel).Replace("+","%20");
			GoToMail (subject, body);
		}
	}

	public void ContactUs() {
		string subject = WWW.EscapeURL("Problema a VerBoom").Replace("+","%20");
			string body = WWW.EscapeURL("Vi contatto per \n\n\nInviato da: " + SystemInfo.deviceModel).Replace("+","%20");
			GoToMail (subject, body);
	}

	/// <summary>
	/// Subject and text are inserted into the mailto URI as given, so callers must already have
	/// escaped them.
	/// </summary>
	public static void GoToMail(string subject, string text)
	{
		Application.OpenURL("mailto:info@veltevio.com?subject=" + subject + "&body=" + text);
	}

	/// <summary>
	/// Called when a popup finishes opening: allows input again through the animating flag and
	/// shows the back button.
	/// </summary>
	public void OnPanelOpened(){
		animating = false;
		BackButton.SetActive(true);
		if(PopupOpen == REQUESTS){
			SocialManager.FBook.GetAppRequests(AppRequestCallBack);
		}
		else if(PopupOpen == RATE){
			rateAnimator.SetBool("RateAnimation", true);
		}
	}

	/// <summary>
	/// Receives the fetched requests, replaces the scroll view's data and rebuilds it, then updates
	/// the badge count.
	/// </summary>
	public void AppRequestCallBack(List<SingleRequest> requests){
		// Returns quietly if the scene objects are gone or the fetch gave null, which leaves the
		// previous list and badge in place.
		if (Instance == null  || RequestsScrollview.Instance == null || RequestsCounter == null || requests == null) {
			return;
		}
		if (Manager.Log) Debug.Log("GetAppRequests");
		if (Manager.Log) Debug.Log("GetAppRequests n: "+requests.Count);
		if (Manager.Log) Debug.Log("GetAppRequests n2: "+RequestsScrollview.Instance);
		RequestsScrollview.Instance.data = requests;
		RequestsScrollview.Instance.Reset();
		if (Manager.Log) Debug.Log("GetAppRequests 2");
		RequestsCounter.text = requests.Count.ToString();
		// The badge's parent object is hidden when there are no requests, so a "0" is never shown.
		if (requests.Count <= 0) {
			if (Manager.Log) Debug.Log("GetAppRequests 2a");
			RequestsCounter.transform.parent.gameObject.SetActive(false);
		} else {
			if (Manager.Log) Debug.Log("GetAppRequests 2b");
			RequestsCounter.transform.parent.gameObject.SetActive(true);
		}
		if (Manager.Log) Debug.Log("GetAppRequests 3");
	}

	/// <summary>
	/// Maps a popup id to its manager; LIFE, MONEY and any id not listed return null.
	/// </summary>
	PopupManager GetGameObjFromPanel(int PanelNumber){
		switch(PanelNumber){
		case LIFE:
			return null;
		case MONEY:
			return null;
		case RATE:
			return RateManager;

		case REQUESTS:
			return RequestsManager;
		case LEVEL_LOCKED:
			return LevelLockedManager;
		case  PRIZES :
			return PrizesManager;
		default:
			return null;
		}
	}

	/// <summary>
	/// Shows achievements straight away when logged in; otherwise it logs in first and shows them
	/// from the login callback.
	/// </summary>
	public void OpenGooglePlus() {
		if (SocialManager.GPG.IsLoggedIn) {
			Anal.LogScreen("GooglePlus Achievements");
			GooglePlayGames.ShowAchievementsUI();
			return;
		} else {
			Manager.Instance.GooglePlusLogin(()=> {
				Anal.LogEvent("Google+","Login","Map",0);
				Dictionary<string,object> d = new Dictionary<string, object>();
				d.Add("Type", "Login");
				d.Add("Screen", "Map");
				UnityAnalytics.CustomEvent("Google+",d);
				GooglePlayGames.ShowAchievementsUI();
			});
			return;
		}
	}

	/// <summary>
	/// Handler for Manager.OnFacebookLogin. Its work is queued through Threader.RunOnUIThread and
	/// rebuilds the logged-in map much like UpdateMapGraphics, but it clears old pins first and
	/// checks the level array bounds.
	/// </summary>
	public void FacebookLoginDone(bool success) {
		Threader.RunOnUIThread(()=>{
			if (Instance != null && success) {
				if (Manager.Log) Debug.Log("FacebookLoginDone Login callback");
				PathManager.RefreshLevels();
				Facebook.gameObject.SetActive(false);
				RequestManager.gameObject.SetActive(true);
				LifeText.GetComponent<Text>().text = "CHIEDI A UN AMICO";
				LifeCount.GetComponent<Text>().text = "1";
				if (!Manager.Instance.HasEverConnectedFacebook){
					Manager.Instance.HasEverConnectedFacebook = true;
					Manager.Instance.Lifes++;
				}
				SocialManager.FBook.GetAppRequests(AppRequestCallBack);
				if(PuntatoreManager.Instance != null && Manager.Instance != null)
					Utils.FillImage(PuntatoreManager.Instance.image, SocialManager.FBook.Pic, Manager.Instance.DefaultImage, Manager.Instance);

				Dictionary<int,List<RectTransform>> m_ScoreTransform = new Dictionary<int, List<RectTransform>>();
				// Old pins are destroyed before new ones are made, so repeated logins do not stack
				// duplicate pins.
				RemoveFriendsPin();
				
				if (Manager.Log) Debug.Log("Friends count: " + SocialManager.FBook.Friends.Count);
				for (int i = 0; i < SocialManager.FBook.Friends.Count; i++) {
					int closerLevel = 0;
					for (int j = 0; j < PathManager.NUM_OF_LEVELS; j++) {
						int score = SocialManager.FBook.Friends[i].scores[j];
						if (Manager.Log) Debug.Log("Punteggio di " + SocialManager.FBook.Friends[i].firstName + " livello " + j + " score " + score);
						if (score <= 0 && closerLevel == 0) {
							closerLevel = j;
							break;
						}
					}
					if (closerLevel == 0 && SocialManager.FBook.Friends[i].scores[134] > 0) {
						closerLevel = 134;
					}
					if (!m_ScoreTransform.ContainsKey(closerLevel)) {
						m_ScoreTransform[closerLevel] = new List<RectTransform>();
					}
					if (Manager.Log) Debug.Log("Trovato amico " + SocialManager.FBook.Friends[i].firstName + " livello: " + closerLevel + " " + SocialManager.FBook.Friends[i].ID);
					GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/Home Elements/FriendsPointer"));
					go.transform.SetParent(PathManager.gameObject.transform,false);
					
					// A pin whose level lies past the levels array keeps the prefab's position and
					// is left out of the spreading pass, but it is still tracked in Friends.
					if (PathManager.levels != null && PathManager.levels.Length > closerLevel) {
						go.GetComponent<RectTransform>().localPosition = PathManager.levels[closerLevel].m_transform.localPosition + PathManager.levels[closerLevel].transform.parent.localPosition + PathManager.Offset;
						m_ScoreTransform[closerLevel].Add(go.GetComponent<RectTransform>());
					}
					go.GetComponent<PuntatoreFriends>().SetFriend(SocialManager.FBook.Friends[i].firstName, SocialManager.FBook.Friends[i].ID);
					go.name = SocialManager.FBook.Friends[i].firstName;
					
					if(PuntatoreManager.Instance != null)
						PuntatoreManager.Instance.gameObject.transform.SetAsLastSibling();
					Friends.Add(go);

				}

				foreach (var item in m_ScoreTransform) {
					if (item.Value.Count > 1) {
						float count = (item.Value.Count-1)/2f;
						Vector3 xOffset = new Vector3(30, 0, 0);
						for (int i = 0; i < item.Value.Count; i++) {
							item.Value[i].localPosition = PathManager.levels[item.Key].m_transform.localPosition + PathManager.levels[item.Key].transform.parent.localPosition + PathManager.Offset - count * xOffset + i * xOffset ;
						}
					}
				}
			} else {
				Facebook.gameObject.SetActive(true);
				RequestManager.gameObject.SetActive(false);
				if (PuntatoreManager.Instance != null) {
					PuntatoreManager.Instance.image.texture = Manager.Instance.DefaultImage;
				}
				RemoveFriendsPin();
				LifeText.GetComponent<Text>().text = "CONNETTI";
				LifeCount.GetComponent<Text>().text = "1";
			}
		});
	}

	/// <summary>
	/// Destroys every tracked pin and empties the list, so calling it twice is harmless.
	/// </summary>
	public void RemoveFriendsPin() {
		for (int i = 0; i < Friends.Count; i++) {
			Destroy(Friends[i]);
		}
		Friends.Clear();
	}

	/// <summary>
	/// Handler for Manager.OnFacebookLogout; resets the same interface elements as the logged-out
	/// branch of UpdateMapGraphics.
	/// </summary>
	public void FacebookLogoutDone() {
		Facebook.gameObject.SetActive(true);

		RequestManager.gameObject.SetActive(false);
		PuntatoreManager.Instance.image.texture = Manager.Instance.DefaultImage;
		RemoveFriendsPin();
		LifeText.GetComponent<Text>().text = "CONNETTI";
		LifeCount.GetComponent<Text>().text = "1";
	}

	/// <summary>
	/// Without network it only shows a toast. This method passes no login callback;
	/// FacebookLoginDone, subscribed in Awake, is this class's handler for login results.
	/// </summary>
	public void FacebookPressed(){
		if (Application.internetReachability != NetworkReachability.NotReachable) {
			PathManager.FirstTime = true;
			Facebook.gameObject.SetActive(false);
			Manager.Instance.FacebookLogin(null);
			Anal.LogEvent("Facebook","Login","Map",0);
			Dictionary<string,object> d = new Dictionary<string, object>();
			d.Add("Type", "Login");
			d.Add("Screen", "Map");
			UnityAnalytics.CustomEvent("Facebook",d);
		} else {
			Toast.ShowToast("Nessuna connessione",1,0.25f );
		}
	}
	/// <summary>
	/// Spends coins on the life pack at LifesIndex. With too few coins it shows a toast, toggles
	/// the life popup and fires the animator's coins trigger instead.
	/// </summary>
	public void BuyLifes(int LifesIndex){
		if(Manager.Instance.Coins >= IAPManager.GetLifesPricesFromIndex(LifesIndex) ){
			Dictionary<string, object> d = new Dictionary<string, object> ();
			d.Add ("Type", "Buy");
			d.Add ("Num", IAPManager.GetLifesFromIndex (LifesIndex));
			d.Add ("lives", Manager.Instance.Lifes);
			d.Add ("coins", Manager.Instance.Coins);
			UnityAnalytics.CustomEvent ("Lives", d);
			Manager.Instance.Coins -= IAPManager.GetLifesPricesFromIndex (LifesIndex);
			if (GooglePlayGames.IsLoggedIn) {
				GooglePlayGames.SubmitEvent(GooglePlayGames.COINS_OUT,IAPManager.GetLifesPricesFromIndex(LifesIndex));
			}
			var tParams = new Dictionary<string, object>();
			tParams["fb_content_type"] = "Lives";
			// Reports the level after the last finished one, or NONE (-1) when no level has been
			// finished.
			var level = (Manager.FinishedLevel != NONE) ? Manager.FinishedLevel + 1 : NONE;
			tParams["fb_level"] = level; //the level in which the currency was spent
			Anal.LogFBAppEvent(Anal.FB_EVENTS.SpentCredits,IAPManager.GetLifesPricesFromIndex(LifesIndex),tParams);
			Manager.Instance.Lifes += IAPManager.GetLifesFromIndex(LifesIndex);
			Toast.ShowToast("Vite aggiunte",1,0.25f );
			Anal.LogEvent("Life","Buy "+IAPManager.GetLifesFromIndex(LifesIndex),"Button in map",IAPManager.GetLifesFromIndex(LifesIndex));
		}
		else{
			Toast.ShowToast("Non hai abbastanza monete",1,0.25f );
			LifePopupPressed ();
			GraphicsAnimator.SetTrigger("CoinsPressed");
		}
	}
	/// <summary>
	/// Any animator state other than Idle, transitions included, is treated as a popup being open.
	/// </summary>
	public bool IsPopUpOpen(){
		return (!GraphicsAnimator.IsCurrentState("Idle"));
	}
	/// <summary>
	/// Map particles are shown only when no popup is open.
	/// </summary>
	public void SetPopupOpen(int popup){
		if (popup == NONE) {
			Particles.SetActive(true);
		} else {
			Particles.SetActive(false);
		}
		PopupOpen = popup;
	}

	/// <summary>
	/// Sends a life request to Facebook friends, or starts the Facebook login when not connected.
	/// </summary>
	public void AskFriend(){
		if (SocialManager.FBook.IsConnected) {
			SocialManager.FBook.SendRequest("LIFE_REQUEST", (bool success,string response)=>{
				if (Manager.Log) Debug.Log("Apprequest: SendRequest "+success);
				Anal.LogEvent("Life","AskFriend ","Button in map",1);
				if (SocialManager.GPG.IsConnected) {
					// The response is parsed as JSON and the length of its "to" array is used as
					// the number of recipients, which becomes the achievement increment.
					JSONNode parsed = JSON.Parse(response); 
					if(parsed["to"]!=null){
						int amount = parsed["to"].AsArray.Count;
						if (SocialManager.GPG.IsLoggedIn) {
							IncrementAchievement(amount);
						} else {
							SocialManager.GPG.Login(delegate() {
								IncrementAchievement(amount);
							}, null);
						}	
					}
				}
			}, null, "Mandami una vita per giocare!", "Ho bisogno del tuo aiuto");
		} else {
			FacebookPressed ();
			Dictionary<string,object> d = new Dictionary<string, object>();
			d.Add("Type", "Login");
			d.Add("Screen", "LivesPopup");
			UnityAnalytics.CustomEvent("Facebook",d);
		}
	}
	/// <summary>
	/// Does nothing without network; when not connected to Facebook, it starts the login instead of
	/// sending.
	/// </summary>
	public void AskLevelToFriend(){
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return;
		}
		if (SocialManager.FBook.IsConnected) {
			SocialManager.FBook.SendRequest("LEVEL_REQUEST", (bool success,string response)=>{
				// Stays 0 unless Google Play is connected and the response has a "to" array, so
				// the analytics event then reports zero recipients.
				int amount = 0;
				if (SocialManager.GPG.IsConnected) {
					JSONNode parsed = JSON.Parse(response); 
					if(parsed["to"]!=null){
						amount = parsed["to"].AsArray.Count;
						if (SocialManager.GPG.IsLoggedIn) {
							IncrementAchievement(amount);
						} else {
							SocialManager.GPG.Login(delegate() {
								IncrementAchievement(amount);
							}, null);
						}	
					}
				}
				Anal.LogEvent("Level "+PathManager.GetLevelToUnlock(),"AskFriend ","Button in map",amount);
			}, null, "Aiutami a sbloccare il prossimo tema", "Ho bisogno del tuo aiuto");
		} else {
			FacebookPressed ();
		}
	}
	/// <summary>
	/// Both the life and the level request flows use this same achievement, stepped up by the
	/// recipient count, with 3 passed as the further argument.
	/// </summary>
	private void IncrementAchievement(int increment) {
		SocialManager.GPG.IncrementAchievement("YOUR_ACHIEVEMENT_ID", increment, 3, null);
	}
	/// <summary>
	/// Request IDs already handled by AcceptSingleRequests in this object's lifetime; the list is
	/// never cleared.
	/// </summary>
	List<string> acceptedRequests = new List<string>();
	/// <summary>
	/// Handles the request at a scroll-view index: applies a received gift, deletes the request
	/// through Facebook, and answers incoming asks with the matching accepted type.
	/// </summary>
	public void AcceptSingleRequests(int position){
		// A repeated tap on the same request returns here before any lives or unlocks are granted
		// twice.
		if (acceptedRequests.Contains(RequestsScrollview.Instance.data[position].requestID)) {
			return;
		}
		acceptedRequests.Add(RequestsScrollview.Instance.data[position].requestID);
		if (RequestsScrollview.Instance.data[position].type == "LIFE_ACCEPTED") {
			Anal.LogEvent("Life","GetFromFriend ","Button in map",1);
			// A received life is capped at 5, e.g. 5 lives plus one gift stays 5.
			Manager.Instance.Lifes = Mathf.Min(5,Manager.Instance.Lifes + 1);
		} else if (RequestsScrollview.Instance.data[position].type == "LEVEL_ACCEPTED") {
			if (Manager.Log) Debug.Log("Hanno accettato uno sblocco tema");
			if (PathManager.HasLevelToUnlock()) {
				// The friend's id goes into the lock of the theme holding the next locked level;
				// with LEVELS_PER_THEME at 10, level 23 maps to theme 2.
				SocialManager.SetLock(PathManager.GetLevelToUnlock() / PathManager.LEVELS_PER_THEME, RequestsScrollview.Instance.data[position].id);
				SocialManager.UploadScores();
				Anal.LogEvent("Level "+PathManager.GetLevelToUnlock(),"GetFromFriend ","Button in map",1);
				Dictionary<string,object> d = new Dictionary<string, object>();
				d.Add("Level", PathManager.GetLevelToUnlock());
				d.Add("Type", "Facebook");
				UnityAnalytics.CustomEvent("UnlockLevel",d);
			}
		}
		// The local list entry is removed and the counter updated only in the delete callback, so
		// the UI changes after the call returns.
		SocialManager.FBook.DeleteRequest (RequestsScrollview.Instance.data[position].requestID, new Action<bool> ((bool success) => {
			RequestsScrollview.Instance.data.RemoveAt (position);
			RequestsScrollview.Instance.Reset ();
			RequestsCounter.text = RequestsScrollview.Instance.data.Count.ToString ();
		}));
		// Replies go to the single friend who asked, using the accepted request type that the
		// receiving side handles above.
		if (RequestsScrollview.Instance.data[position].type == "LIFE_REQUEST") {
			string[] toAccept = new string[1];
			toAccept [0] = RequestsScrollview.Instance.data[position].id;
			SocialManager.FBook.SendRequest ("LIFE_ACCEPTED", (bool success, string response) => {
				if (Manager.Log) Debug.Log ("SendRequestAll: " + success);
				Anal.LogEvent("Life","AcceptFriendRequest ","Button in map",1);
			}, toAccept, string.Empty, "Aiuta " + RequestsScrollview.Instance.data[position].name);
		} else if (RequestsScrollview.Instance.data[position].type == "LEVEL_REQUEST") {
			string[] toAccept = new string[1];
			toAccept [0] = RequestsScrollview.Instance.data[position].id;
			SocialManager.FBook.SendRequest ("LEVEL_ACCEPTED", (bool success, string response) => {
				if (Manager.Log) Debug.Log ("SendRequestAll: " + success);
				Anal.LogEvent("Level","AcceptFriendRequest ","Button in map",1);
			}, toAccept, string.Empty, "Aiuta " + RequestsScrollview.Instance.data[position].name);
		}
	}
	/// <summary>
	/// Processes every listed request in one pass, then empties the list locally without waiting
	/// for the deletes, sends the batched replies and closes the panel.
	/// </summary>
	public void AcceptAllRequests(){
		if (RequestsScrollview.Instance == null || Manager.Instance == null) {
			return;
		}
		List<string> toAccept = new List<string>();
		List<string> tosLevels = new List<string>();
		// Gifts are applied immediately, and life and level asks are only gathered into toAccept
		// and tosLevels for one reply each.
		for (int i = 0; i < RequestsScrollview.Instance.data.Count; i++) {
			if (RequestsScrollview.Instance.data[i].type == "LIFE_ACCEPTED") {
				Manager.Instance.Lifes = Mathf.Min(5,Manager.Instance.Lifes + 1);
				Anal.LogEvent("Life","GetFromFriend ","Button in map",1);
			} else if (RequestsScrollview.Instance.data[i].type == "LEVEL_ACCEPTED") {
				if (Manager.Log) Debug.Log("AcceptAllRequests: Hanno accettato uno sblocco tema");
				if (PathManager.HasLevelToUnlock()) {
					SocialManager.SetLock (PathManager.GetLevelToUnlock () / PathManager.LEVELS_PER_THEME, RequestsScrollview.Instance.data [i].id);
					Anal.LogEvent("Level "+PathManager.GetLevelToUnlock(),"GetFromFriend ","Button in map",1);
				}
			} else if (RequestsScrollview.Instance.data[i].type == "LIFE_REQUEST") {
				toAccept.Add (RequestsScrollview.Instance.data [i].id);
			} else if (RequestsScrollview.Instance.data[i].type == "LEVEL_REQUEST") {
				tosLevels.Add (RequestsScrollview.Instance.data [i].id);
			}

			// Each request is deleted whatever its type, and the delete result is ignored.
			SocialManager.FBook.DeleteRequest (RequestsScrollview.Instance.data [i].requestID, (bool success1) => {
			});
		}
		// Scores are uploaded once after the loop, which sends all the lock changes made above
		// together.
		SocialManager.UploadScores();
		RequestsScrollview.Instance.data = new List<SingleRequest> ();
		RequestsScrollview.Instance.Reset();
		RequestsCounter.text = "0";
		if (toAccept.Count > 0) {
			string[] accept = new string[toAccept.Count];
			for (int i = 0; i < toAccept.Count; i++) {
				accept [i] = toAccept [i];
			}
			SocialManager.FBook.SendRequest ("LIFE_ACCEPTED", (bool success, string response) => {
				if (Manager.Log) Debug.Log ("SendRequestAll: " + success);
				Anal.LogEvent("Life","AcceptFriendRequest ","Button in map",accept.Length);
				// When there are life replies, the level replies are sent from inside the life
				// reply callback, so the two sends are never outstanding at once.
				if (tosLevels.Count > 0) {
					string[] acceptL = new string[tosLevels.Count];
					for (int i = 0; i < tosLevels.Count; i++) {
						acceptL [i] = tosLevels [i];
					}
					SocialManager.FBook.SendRequest ("LEVEL_ACCEPTED", (bool successL, string responseL) => {
						if (Manager.Log) Debug.Log ("tosLevels: SendRequestAll: " + successL);
						Anal.LogEvent("Level","AcceptFriendRequest ","Button in map",acceptL.Length);
					}, acceptL, string.Empty,  string.Empty);
				}
			}, accept, string.Empty,  string.Empty);
		} else if (tosLevels.Count > 0) {
			string[] acceptL = new string[tosLevels.Count];
			for (int i = 0; i < tosLevels.Count; i++) {
				acceptL [i] = tosLevels [i];
			}
			SocialManager.FBook.SendRequest ("LEVEL_ACCEPTED", (bool successL, string responseL) => {
				if (Manager.Log) Debug.Log ("tosLevels: SendRequestAll: " + successL);
				Anal.LogEvent("Level","AcceptFriendRequest ","Button in map",acceptL.Length);
			}, acceptL, string.Empty, string.Empty);
		}
		GraphicsAnimator.SetTrigger("BackPressed");
	}
	/// <summary>
	/// Converts elapsed life-timer time into lives, then shows the remaining time as minutes and
	/// seconds.
	/// </summary>
	public void UpdateTime(){
		
		if (Manager.Instance != null) {
			// Each pass with Seconds at or below zero adds a life while Lifes is 4 or less,
			// carrying the overshoot into a new period; e.g. -30 becomes LIFE_SECONDS - 30.
			// Otherwise the timer resets to a full period, which ends the loop.
			while (Manager.Instance.Seconds <= 0) {
				if (Manager.Instance.Lifes <= 4) {
					Manager.Instance.Lifes += 1;
					Manager.Instance.Seconds =  Manager.LIFE_SECONDS - Mathf.Abs(Manager.Instance.Seconds);
					UpdateHeader();
				} else {
					Manager.Instance.Seconds = Manager.LIFE_SECONDS;
				}

			}
		}
		// The remaining seconds are shown as minutes and two-digit seconds, e.g. 125 shows "2:05".
		var t = new TimeSpan(0,0,Manager.Instance.Seconds);
		string time = string.Format("{0}:{1:00}", (int)t.TotalMinutes, t.Seconds);
		// At full lives the timer text is left alone, so the text UpdateHeader wrote stays
		// visible.
		if (Manager.Instance != null) {
			if (Manager.Instance.Lifes < Manager.MAX_LIFES) {
				Timer.text = time;
			}
		} else {
			Timer.text = time;
		}
	}

	/// <summary>
	/// Copies lives and coins into the header. At MAX_LIFES or more it resets the timer, greys the
	/// add-lives button and writes the full-lives text into Timer.
	/// </summary>
	public void UpdateHeader(){

		LifeCounter.text = Manager.Instance.Lifes.ToString();
		CoinsCounter.text = Manager.Instance.Coins.ToString();
		if (Manager.Instance.Lifes >= Manager.MAX_LIFES) {
			Manager.Instance.Seconds = Manager.LIFE_SECONDS;
			AddLifes.sprite = Manager.Instance.AddDisabled;
			Timer.text = "PIENO";
		} else {
			AddLifes.sprite = Manager.Instance.AddEnabled;
		}
	}

	/// <summary>
	/// Same routing as Start for the play button, but it skips the DebugMode check and does not
	/// rebuild map graphics.
	/// </summary>
	public void PlayPressed(){
		if (BetterPrefs.GetBool("ToSkipMap", true)) {
			
			if (SocialManager.GetScore(0) <= 0) {
				LevelLoader.LoadLevel(0);
			} else if (SocialManager.GetScore(1) <= 0) {
				LevelLoader.LoadLevel(1);
			} else {
				BetterPrefs.SetBool("ToSkipMap", false);
				JourneyPanel.SetActive(true);
				GraphicsPanel.SetActive(true);
				Particles.SetActive(true);
				HomePanel.SetActive(false);
				PathManager.Show();
			}
		} else {
			Anal.LogScreen("Map");
			JourneyPanel.SetActive(true);
			GraphicsPanel.SetActive(true);
			Particles.SetActive(true);
			HomePanel.SetActive(false);
			PathManager.Show();
		}
	}

	/// <summary>
	/// Setting animating while the form is open makes OnPanelPressed and SettingsPressed ignore
	/// presses.
	/// </summary>
	public void SuggestWordPressed(){
		input.text = string.Empty;
		animating = true;
		SuggestPanel.SetActive(true);
	}
	public void SuggestCancel(){
		SuggestPanel.SetActive(false);
		animating = false;
	}
	public void SuggestConfirm(){
		string text = input.text;
		// Words with a space or an apostrophe are rejected with a toast and the form stays open;
		// an empty word passes this check.
		if(!text.Contains(" ") && !text.Contains("\'")){
			Debug.Log("INVIO: "+text);
			StartCoroutine(SendWord(text));
			SuggestPanel.SetActive(false);
			animating = false;
		}
		else{
			Toast.ShowToast("La parola non può contenere spazi e simboli di punteggiatura",1,0.25f );
		}
	}
	/// <summary>
	/// Sends the escaped word with a GET request and waits for it; any non-null error, including a
	/// network failure, shows the retry toast.
	/// </summary>
	IEnumerator SendWord(string word){
		WWW www = new WWW (BASE_URL + WWW.EscapeURL(word));
		yield return www;
		if (www.error == null) {
			Toast.ShowToast("Suggerimento inviato con successo",1,0.25f );
		} else {
			Toast.ShowToast("Problemi con l'invio del suggerimento. Riprova più tardi",1,0.25f );
		}
	}

	/// <summary>
	/// Fills up to three friend slots from the lock list of the level's theme, then shows the coin
	/// price to unlock.
	/// </summary>
	public void UpdateLockInterface(int level){
		List<string> lockStatus = SocialManager.GetLock (level / PathManager.LEVELS_PER_THEME);
		if (lockStatus != null) {
			// Lists longer than three are cut to three slots, and shorter lists leave the
			// remaining slots unchanged.
			for (int i = 0; i < Mathf.Min(lockStatus.Count, 3); i++) {
				if (!lockStatus [i].Equals (string.Empty)) {
					LevelRequests [i].transform.Find ("Mask").gameObject.SetActive (true);
					// Entries starting with "freeInvite" show the fixed wheel image; any other
					// non-empty entry is treated as a Facebook id and its picture is loaded.
					if (lockStatus [i].StartsWith ("freeInvite")) {
						LevelRequests [i].transform.Find ("Mask").Find ("FriendPic").GetComponent<RawImage> ().texture = wheelFreeFriendImage;
					} else {
						Utils.GetFacebookImage ((LevelRequests [i].transform.Find ("Mask").Find ("FriendPic")).GetComponent<RawImage> (), lockStatus [i], Manager.Instance.DefaultImage, Manager.Instance);
						LevelRequests [i].transform.Find ("Toggle").Find ("ToggleOn").gameObject.SetActive (true);
					}
				} else {
					LevelRequests [i].transform.Find ("Mask").gameObject.SetActive (false);
				} 
			}
		}
		LockedManager.SetPrice (Manager.CoinsToUnlockLevel ());
	}

	/// <summary>
	/// Logs the rating with the current level, opens the store page and pushes the stored "first"
	/// date ten years ahead.
	/// </summary>
	public void RateUs(){
		string uri = string.Empty;
		uri = "https://play.google.com/store/apps/details?id=com.VelteVio.Verboom";
		Anal.LogEvent("Rate","ButtonPressed","RatePressed",1);
		Dictionary<string,object> d = new Dictionary<string, object>();
		d.Add("level", PathManager.CurrentLevel);
		UnityAnalytics.CustomEvent("Rate",d);
		if (!uri.Equals (string.Empty)) {
			Application.OpenURL(uri);
		}
		BetterPrefs.SetDateTime("first", DateTime.Now.AddYears(10));
	}

	/// <summary>
	/// Unlocks the current level's theme by paying coins, or sends the player toward the coin shop
	/// when the balance is short.
	/// </summary>
	public void UnlockLevelWithCoins(){
				if (Manager.Instance.Coins < Manager.CoinsToUnlockLevel ()) {
		PathManager.UIAnimator.SetTrigger("LevelLocked");
		PathManager.UIAnimator.SetTrigger("CoinsPressed");
				} else {
						int toSub = Manager.CoinsToUnlockLevel ();
						Manager.Instance.Coins -= toSub;
						if (GooglePlayGames.IsLoggedIn) {
							GooglePlayGames.SubmitEvent(GooglePlayGames.COINS_OUT,toSub);
						}
						var tParams = new Dictionary<string, object>();
						tParams["fb_content_type"] = "UnlockLevel";
						var level = (Manager.FinishedLevel != NONE) ? Manager.FinishedLevel + 1 : NONE;
						tParams["fb_level"] = level; //the level in which the currency was spent
						Anal.LogFBAppEvent(Anal.FB_EVENTS.SpentCredits,toSub,tParams);

						// The lock is read from the current level's theme, while the writes below
						// go to GetLastLockedPanel's index.
						var lockStatus = SocialManager.GetLock (PathManager.CurrentLevel / PathManager.LEVELS_PER_THEME);
						int lastLockedPanel = PathManager.GetLastLockedPanel();
						Anal.LogEvent("Level "+PathManager.CurrentLevel,"UnlockWithCoins ","Button in map", PathManager.CurrentLevel);
						Dictionary<string,object> d = new Dictionary<string, object>();
						d.Add("Level", PathManager.CurrentLevel);
						d.Add("Type", "Coins");
						UnityAnalytics.CustomEvent("UnlockLevel",d);
						// Every empty slot gets "c" plus its index plus the same random number,
						// e.g. random 4821 gives "c04821" and "c14821", so coin entries are
						// non-empty and differ per slot.
						int random = UnityEngine.Random.Range(0,1000000);
						if (lockStatus != null) {
							for (int i = 0; i < 3; i++) {
								if (lockStatus [i].Equals (string.Empty)) {
									SocialManager.SetLock (lastLockedPanel, "c" + i.ToString() + random.ToString());
									Debug.Log("UnlockLevelWithCoins: SetLock c" + i.ToString() + random.ToString());
								}
							}
						}
						SocialManager.UploadScores ();
						// Refreshes the slots through the first level of the unlocked theme, since
						// UpdateLockInterface divides by LEVELS_PER_THEME again.
						UpdateLockInterface (lastLockedPanel * PathManager.LEVELS_PER_THEME);
						PathManager.UIAnimator.SetTrigger ("BackPressed");
				}
	}
}
