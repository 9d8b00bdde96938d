/*
 * Keeps the player's best score per level and three unlock slots per panel in BetterPrefs, and
 * mirrors them to one App42 storage document whose "i" key is "f" plus the Facebook ID. Init loads
 * the local state, builds the App42 services and starts Facebook. The Facebook init callback leads
 * to login, which fetches the profile, creates or finds the App42 user, subscribes to push and, if
 * asked, loads friends and merges their stored scores for leaderboards. Remote work runs as chains
 * of asynchronous callbacks, and small request objects retry themselves a bounded number of times.
 * The nested FBook and GPG classes keep their pending login callbacks in static fields that are
 * cleared when a flow ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Timers;
using System.Globalization;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Cloud.Analytics;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.user;

using com.shephertz.app42.paas.sdk.csharp.push;
using com.shephertz.app42.paas.sdk.csharp.storage;
using com.shephertz.app42.paas.sdk.csharp.util;

using Facebook;
using SimpleJSON;

public class SocialManager
{
    /// <summary>
    /// One entry per level index, holding the best score or -1 for none. Init fills it, so
    /// GetScore, SetScore and uploads see an empty list until Init has run.
    /// </summary>
    private static List<int> myScores = new List<int>();
    /// <summary>
    /// Maps each panel index (0 to 8 after Init) to three slot strings, where an empty string marks
    /// a free slot. IsPanelLocked treats a panel as open only when all three slots are non-empty.
    /// </summary>
    public static Dictionary<int, List<string>> levelsLock = new Dictionary<int, List<string>>();
    public static bool App42ApiInited = false;
    public const int SOCIAL_ACTION_SHARE = 1;
    private const string APP42_KEY = "<APP42_API_KEY>";
    private const string APP42_SECRET = "<APP42_SECRET_KEY>";
    private const string APP42_DB = "TheDB";
    private const string APP42_COLLECTION = "WordsData";
    static UserService userService;
    static StorageService storageService;
    private const string AppDocIDKey = "APP42_Doc_ID2";
    /// <summary>
    /// The cached storage document id, with "-" meaning none. HaveDocID tests the same sentinel, so
    /// assigning "-" makes the next upload insert a new document.
    /// </summary>
    private static string App42DocID { get { return BetterPrefs.GetString(AppDocIDKey, "-"); } set { BetterPrefs.SetString(AppDocIDKey, value); } }
    private static bool HaveDocID { get { return !BetterPrefs.GetString(AppDocIDKey, "-").Equals("-"); } }
    public static NotificationData notificationData;

    /// <summary>
    /// The order matters. Local prefs are read before the services are built, and the services
    /// exist before FB.Init, because the Facebook init callback starts a login that ends in App42
    /// user and storage calls.
    /// </summary>
    public static void Init()
    {
        myScores.Clear();
        // Each score is read from the key "S_<level>", with -1 when the key is absent.
        for (int i = 0; i < PathManager.NUM_OF_LEVELS; i++)
            myScores.Add(BetterPrefs.GetInt("S_" + i, -1));
        // Nine panels with three slots each, read from keys "l<panel>_<slot>" with an empty-string
        // default, so an unsaved slot counts as free.
        for (int p = 0; p < 9; p++)
        {
            levelsLock[p] = new List<string>();
            for (int i = 0; i < 3; i++)
                levelsLock[p].Add(BetterPrefs.GetString("l" + p + "_" + i, string.Empty));
        }
        App42API.Initialize(APP42_KEY, APP42_SECRET);
        userService = App42API.BuildUserService();
        storageService = App42API.BuildStorageService();
        App42ApiInited = true;
        // When Facebook finishes initialising, OnFBInitComplete runs and starts the login chain.
        FB.Init(OnFBInitComplete);
    }

    /// <summary>
    /// A linear search with string Equals. It returns false for an empty pool and throws on a null
    /// pool or a null element.
    /// </summary>
    public static bool IsInArray(string message, string[] pool)
    {
        for (int i = 0; i < pool.Length; i++)
        {
            if (pool[i].Equals(message))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Uploads only when a Facebook ID is cached and APP42_User is set. That flag is set once a
    /// storage lookup has answered, so local scores are not pushed before the saved document has
    /// been looked for.
    /// </summary>
    public static void UploadScores()
    {
        if (FBook.IsConnected && BetterPrefs.GetBool("APP42_User"))
        {
            FBook.UploadScores(null);
        }
    }

    /// <summary>
    /// Marks Facebook as ready, asks the Manager to log in, fetches pending app requests when a UI
    /// controller exists, and logs an activation app event with the current time and app version.
    /// </summary>
    private static void OnFBInitComplete()
    {
        if (Manager.Log) Debug.Log("FB init done");
        FBook._FBInitDone = true;
        Manager.Instance.DoFacebookLogin();
        if (UiController.Instance != null)
        {
            FBook.GetAppRequests(UiController.Instance.AppRequestCallBack);
        }
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("Date", DateTime.Now.ToString());
        parameters.Add("Version", AppVersion.GetCurrentVersion());
        Anal.LogFBAppEvent(Anal.FB_EVENTS.ActivatedApp, 0f, parameters);
    }

    #region APP42

    /// <summary>
    /// Groups the App42 work: push subscription, sending pushes, creating the user, and finding and
    /// merging the saved score documents.
    /// </summary>
    class App42
    {
        /// <summary>
        /// Created on the first SubscribeToPush call. Until then SendPushToUser reports failure at
        /// once.
        /// </summary>
        static PushInterface push;

        public static bool subscribedToPush = false;
        /// <summary>
        /// Builds the PushReceiver GameObject with an AndroidPush component only once and reuses it
        /// afterwards. reset chooses ReSubscribe over Subscribe, both on the channels from
        /// GetPushChannels.
        /// </summary>
        public static void SubscribeToPush(string userID, bool reset = false)
        {
            subscribedToPush = true;

            if (push == null)
            {
                GameObject receiver = new GameObject("PushReceiver");
                push = receiver.AddComponent<AndroidPush>();
            }
            if (reset == false)
            {
                push.Subscribe(userID, SocialManager.GetPushChannels());
            }
            else
            {
                push.ReSubscribe(userID, SocialManager.GetPushChannels());
            }
        }

        /// <summary>
        /// One push send with up to three tries. Each exception from the service calls Start again,
        /// and success reports true to the caller's callback.
        /// </summary>
        private class SendPushRequest
        {
            private string user;
            private string data;
            private Action<bool> callback;
            private int attempts = 3;

            public SendPushRequest(string user, string data, Action<bool> callback = null)
            {
                this.user = user;
                this.data = data;
                this.callback = callback;
            }

            public void Start()
            {
                // The post-decrement tests the value before lowering it, so the counts 3, 2 and 1
                // pass and a fourth Start reports false. A null or empty user or payload reports
                // false without any try.
                if (attempts-- > 0 && user != null && data != null && user.Length > 0 && data.Length > 0)
                {
                    push.pushService.SendPushMessageToUser(user, data, new SendPushCallback(this));
                }
                else if(callback != null)
                {
                    callback(false);
                }
            }

            private class SendPushCallback : App42CallBack
            {
                private SendPushRequest request;
                public SendPushCallback(SendPushRequest request)
                {
                    this.request = request;
                }

                public void OnSuccess(object response)
                {
                    if (request.callback != null)
                        request.callback(true);
                }

                /// <summary>
                /// A failed send goes back into Start, which spends one more attempt or gives up.
                /// </summary>
                public void OnException(Exception ex)
                {
                    request.Start();
                }
            }
        }
        /// <summary>
        /// Fails at once with callback(false) when no push receiver has been created yet, that is
        /// before any SubscribeToPush.
        /// </summary>
        public static void SendPushToUser(string user, string jsonData, Action<bool> callback = null)
        {
            if (push == null)
            {
                if (Manager.Log) Debug.LogError("Error with pushservice (is null)");
                if (callback != null) callback(false);
                return;
            }
            SendPushRequest req = new SendPushRequest(user, jsonData, callback);
            req.Start();
        }

        /// <summary>
        /// Both outcomes of CreateUser continue to AfterUserInit, so an existing user still goes on
        /// to the document search. A thrown App42Exception continues only when its message contains
        /// "EmailAddress is Not Valid"; any other one ends the chain here.
        /// </summary>
        public static void InitApp42User(string ID, string mail)
        {
            try
            {
                userService.CreateUser(ID, "pwd", mail, new InitUserCallback());
            }
            catch (App42Exception ex)
            {
                if (ex.Message.Contains("EmailAddress is Not Valid"))
                {
                    if (Manager.Log) Debug.Log("App42Exception catched: " + ex.Message);
                    AfterUserInit();
                }
            }
        }

        private class InitUserCallback : App42CallBack
        {
            public InitUserCallback()
            {
            }

            public void OnSuccess(object response)
            {
                AfterUserInit();
            }
            public void OnException(Exception ex)
            {
                AfterUserInit();
            }
        }

        /// <summary>
        /// Searches for the player's documents by key "i" in reupload mode, which parses the first
        /// page only, then re-subscribes to push under the Facebook ID.
        /// </summary>
        private static void AfterUserInit()
        {
            storageService.FindDocumentByKeyValue(APP42_DB, APP42_COLLECTION, "i", "f" + FBook.ID, new SearchDocIDCallback(true));
            SubscribeToPush(FBook.ID, true);
        }

        /// <summary>
        /// Looks up the cached document by id when one is known, otherwise searches by the
        /// "f"-prefixed Facebook ID.
        /// </summary>
        public static void LoadData()
        {
            if (HaveDocID)
            {
                storageService.FindDocumentById(APP42_DB, APP42_COLLECTION, App42DocID, new SearchDocIDCallback(false));
            }
            else
            {
                storageService.FindDocumentByKeyValue(APP42_DB, APP42_COLLECTION, "i", "f" + FBook.ID, new SearchDocIDCallback(true));
            }
        }

        /// <summary>
        /// Collects the storage documents that belong to the player and then merges them. With
        /// reupload false it keeps paging until a page comes back empty. With reupload true it
        /// parses the first page it gets.
        /// </summary>
        class SearchDocIDCallback : App42CallBack
        {
            List<Storage.JSONDocument> allDocs = new List<Storage.JSONDocument>();
            bool reupload;
            int paging;
            public SearchDocIDCallback(bool reupload)
            {
                this.reupload = reupload;
            }
            public void OnSuccess(object response)
            {
                // Any successful answer, even an empty one, marks the player as an App42 user, and
                // that enables UploadScores.
                BetterPrefs.SetBool("APP42_User", true);
                Storage storage = (Storage)response;
                IList<Storage.JSONDocument> jsonDocList = storage.GetJsonDocList();
                if (jsonDocList.Count > 0)
                {
                    allDocs.AddRange(jsonDocList);

                    // Advances the shared page offset by the number of documents received and
                    // repeats the key-value search with this same callback, so allDocs grows. For
                    // example, an id lookup that returns 1 document leads to a key search at
                    // offset 1.
                    if (!reupload)
                    {
                        paging += jsonDocList.Count;
                        storageService.SetPageOffset(paging);
                        storageService.FindDocumentByKeyValue(APP42_DB, APP42_COLLECTION, "i", "f" + FBook.ID, this);
                    }
                    else
                    {
                        ParseData();
                    }
                }
                else
                {
                    // An empty page ends the collection, in either mode.
                    ParseData();
                }
            }

            /// <summary>
            /// Merges every collected document into local state. The first document's id becomes
            /// the cached id, and a level score is taken only when it beats the local one. Lock
            /// strings go through SetLock, which skips duplicates and full panels, so slots from
            /// several documents can combine, up to three per panel.
            /// </summary>
            void ParseData()
            {
                storageService.SetPageOffset(0); // the paging is over: later finds start at the first document
                if (allDocs.Count > 0)
                {
                    App42DocID = allDocs[0].docId;
                    for (int i = 0; i < allDocs.Count; i++)
                    {
                        JSONNode node = JSON.Parse(allDocs[i].jsonDoc);

                        for (int j = 0; j < myScores.Count; j++)
                        {
                            // Score keys are the level indexes as strings ("0", "1", …). SetScore
                            // is called only for a higher value, which also runs its first-clear
                            // and forced-unlock logic.
                            if (node[j.ToString()] != null && node[j.ToString()].AsInt > myScores[j])
                            {
                                SetScore(j, node[j.ToString()].AsInt);
                            }
                        }
                        for (int j = 0; j < levelsLock.Count; j++)
                        {
                            for (int k = 0; k < 3; k++)
                            {
                                // Only non-empty slot values are passed on, because SetLock
                                // ignores empty strings anyway and an empty slot carries no
                                // unlock.
                                if ((node[("l" + j + "_" + k)] != null) && (!node[("l" + j + "_" + k)].Equals(string.Empty)))
                                {
                                    SetLock(j, node[("l" + j + "_" + k)].Value);
                                }
                            }
                        }
                    }
                    // Marks the path view for refresh now that scores or locks may have changed.
                    PathManager.refresh = true;
                }

                // When there are duplicate documents, the merged state is first uploaded into the
                // first one (its id was cached above), then the others are deleted one at a time.
                if (allDocs.Count > 1)
                {
                    UploadScores();
                    List<string> extraDocIds = new List<string>();

                    for (int i = 1; i < allDocs.Count; i++)
                    {
                        extraDocIds.Add(allDocs[i].docId);
                    }
                    if (extraDocIds.Count > 0)
                    {
                        string next = extraDocIds[0];
                        extraDocIds.RemoveAt(0);
                        storageService.DeleteDocumentById(APP42_DB, APP42_COLLECTION, next, new DeleteCallback(extraDocIds));
                    }
                }
                else if(BetterPrefs.GetBool("FIRST_NEW", true)) {
                    BetterPrefs.SetBool("FIRST_NEW", false, true);
                    UploadScores();
                }
            }

            /// <summary>
            /// Deletes the queued document ids one after another. Success and failure both move on
            /// to the next id, and the same list is handed to each new callback until it is empty.
            /// </summary>
            class DeleteCallback : App42CallBack
            {
                List<string> docIds = new List<string>();
                public DeleteCallback(List<string> remainingDocIds)
                {
                    docIds = remainingDocIds;
                }

                public void OnSuccess(object response)
                {
                    Proceed();
                }
                public void OnException(Exception ex)
                {
                    Proceed();
                }

                void Proceed()
                {
                    if (docIds.Count > 0)
                    {
                        string next = docIds[0];
                        docIds.RemoveAt(0);
                        storageService.DeleteDocumentById(APP42_DB, APP42_COLLECTION, next, new DeleteCallback(docIds));
                    }
                }
            }
            /// <summary>
            /// If pages were already collected, a failure ends the paging and parses them.
            /// Otherwise, and only while APP42_User is unset, it sets the flag and retries as a key
            /// search (after a failed id lookup) or uploads local data. For example, a failed id
            /// lookup followed by a failed key search stops there, because the flag is now set.
            /// </summary>
            public void OnException(Exception ex)
            {
                if (allDocs.Count > 0)
                {
                    ParseData();
                }
                else
                {
                    if (!BetterPrefs.GetBool("APP42_User"))
                    {
                        BetterPrefs.SetBool("APP42_User", true);
                        if (!reupload)
                        {
                            storageService.FindDocumentByKeyValue(APP42_DB, APP42_COLLECTION, "i", "f" + FBook.ID, new SearchDocIDCallback(true));
                        }
                        else
                        {
                            UploadScores();
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Returns true only when score is strictly above the stored one, and false for a level outside
    /// the list. Analytics, notifications and forced unlocks run even when the score is not a new
    /// best.
    /// </summary>
    public static bool SetScore(int level, int score)
    {
        if(Manager.Log) Debug.Log("SetScore "+level+" score "+score);
        if (myScores.Count > level)
        {
            if (Manager.Log) Debug.Log("SetScore " + level + " score " + score+" old: "+myScores[level]);
            // A first clear means the stored value is -1 (never scored) or 0, and the new score is
            // positive.
            if (myScores[level] <= 0 && score > 0)
            {
                Anal.LogEvent("LevelPoints", "PassedLevel"+ (level + 1).ToString(), "Points", score);
                Anal.LogEvent("LevelTries", "PassedLevel" + (level + 1).ToString(), "Tries", getNumTries(level));
                Anal.LogEvent("LevelTriesOpening", "PassedLevel" + (level + 1).ToString(), "Level opening before victory", getNumTriesOpening(level));

                Dictionary<string, object> parameters = new Dictionary<string, object>();
                // level is zero-based, so level+1 names the level just passed and level+2 the next
                // one.
                parameters.Add("LevelUnlocked", level+2);
                Anal.LogFBAppEvent(Anal.FB_EVENTS.UnlockedLevel, 0f, parameters);

                //notifica livello successivo
                if ((level + 1) % PathManager.LEVELS_PER_THEME == 0 && level + 1 < PathManager.NUM_OF_LEVELS)
                {
                    // Runs only when the passed level closes a theme and is not the last level.
                    // Level index 14 sets a smaller countdown than the other theme ends.
                    // IsPanelLocked reads this countdown and opens the panel once it is zero or
                    // less.
                    if (level + 1 == 15)
                        Manager.Instance.UnlockedSeconds = 86400;
                    else
                        Manager.Instance.UnlockedSeconds = 259200;

                    NotificationData nd = new NotificationData("VerBoom", "Il livello è stato sbloccato! Gioca ora", "-");
                    Notifications.ScheduleNotification(nd.ToJSON().ToString(), DateTime.Now.AddDays(3), (int)NotificationData.Type.OpenFriend, false);
                }
            }
            // A positive score on the first level of a panel forces that panel open. The slot
            // index in each id keeps the three strings distinct, since SetLock rejects a string
            // already in the panel.
            if (score > 0 && level % PathManager.LEVELS_PER_THEME == 0)
            {
                if (IsPanelLocked(level / PathManager.LEVELS_PER_THEME))
                {
                    if (Manager.Log) Debug.Log("Sbocco forzatamente livello : " + level);
                    int randomID = UnityEngine.Random.Range(0, 1000000);
                    for (int i = 0; i < 3; i++)
                    {
                        SetLock(level / PathManager.LEVELS_PER_THEME, "p" + i + randomID);
                    }
                }
            }
            // Only a strictly higher score is stored, in memory and under "S_<level>".
            if (myScores[level] < score)
            {
                myScores[level] = score;
                BetterPrefs.SetInt("S_" + level, score);
                return true;
            }

        }
        return false;
    }

    /// <summary>
    /// Adds one to the counter stored under "TriesLevel&lt;level&gt;".
    /// </summary>
    public static int getNumTries(int level)
    {
        return BetterPrefs.GetInt("TriesLevel" + level) + 1;
    }

    /// <summary>
    /// Adds one to the counter stored under "TriesLevelOpenings&lt;level&gt;".
    /// </summary>
    public static int getNumTriesOpening(int level)
    {
        return BetterPrefs.GetInt("TriesLevelOpenings" + level) + 1;
    }

    /// <summary>
    /// Puts fID into the first empty slot of the panel and saves it. It returns false for an
    /// unknown panel, an fID already present, an empty fID or a full panel. Slots fill in order, so
    /// filling slot 2 means the panel is now full, and the friend-unlock notifications are then
    /// cleared.
    /// </summary>
    public static bool SetLock(int currentPanel, string fID)
    {
        if (levelsLock.ContainsKey(currentPanel) && (!levelsLock[currentPanel].Contains(fID)))
        {
            for (int i = 0; i < levelsLock[currentPanel].Count; i++)
            {
                if ((levelsLock[currentPanel][i].Equals(string.Empty)) && (!fID.Equals(string.Empty)))
                {
                    levelsLock[currentPanel][i] = fID;
                    BetterPrefs.SetString("l" + currentPanel + "_" + i, fID, true);
                    if (Manager.Log) Debug.Log("SETTO LOCK per pannello: " + currentPanel + " i: " + i + " id: " + fID);
                    if (UiController.Instance != null)
                    {
                        // The UI update receives the panel index multiplied by 15.
                        UiController.Instance.UpdateLockInterface(15 * currentPanel);
                    }
                    if (i == 2)
                    {
                        Notifications.ClearAll(new int[] { (int)NotificationData.Type.OpenFriend });
                    }
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the list stored in the dictionary, so changes to it change the lock state, or null
    /// for an unknown panel.
    /// </summary>
    public static List<string> GetLock(int level)
    {
        if (levelsLock.ContainsKey(level))
        {
            return levelsLock[level];
        }
        return null;
    }

    /// <summary>
    /// True while fewer than three slots are filled, and for an unknown panel. If the Manager's
    /// unlock countdown is zero or less, it fills the free slots with "t"-prefixed ids, uploads and
    /// reports the panel open. For example, slots ["a","",""] with a countdown of 0 become full and
    /// the method returns false.
    /// </summary>
    public static bool IsPanelLocked(int Panel)
    {
        if (levelsLock.ContainsKey(Panel))
        {
            int sum = 0;
            for (int i = 0; i < levelsLock[Panel].Count; i++)
            {
                if (!levelsLock[Panel][i].Equals(string.Empty))
                {
                    sum++;
                }
            }
            if (Manager.Instance.UnlockedSeconds <= 0)
            {
                List<string> locks = GetLock(Panel);

                int rand = UnityEngine.Random.Range(0, 1000000);
                for (int i = 0; i < 3; i++)
                {
                    // Indexes slots 0 to 2 directly, which relies on Init having given every panel
                    // three entries.
                    if (locks[i].Equals(string.Empty))
                    {
                        SocialManager.SetLock(Panel, "t" + i + rand);
                    }
                }
                UploadScores();
                sum = 3;
            }
            if (Manager.Log) Debug.Log("IsPanelLocked Pannello: " + Panel + "Found: " + sum);
            return sum < 3;
        }
        return true;
    }
    /// <summary>
    /// Returns -1 for a level index past the list, the same value as for a level without a score.
    /// </summary>
    public static int GetScore(int level)
    {
        if (myScores.Count > level)
        {
            return myScores[level];
        }
        return (-1);
    }

    /// <summary>
    /// Counts the thresholds the stored score reaches, clamped to 0–3. For example, thresholds
    /// [100, 200, 300] and a score of 250 give 2 stars. A level without rules gives 0.
    /// </summary>
    public static int GetStars(int level)
    {
        MatchManager.LevelRules? levelInfo = Rules.GetLevelRules(level);
        int stars = 0;
        if (levelInfo.HasValue)
        {
            float[] thresholds = levelInfo.Value.stars_thresholds;
            int score = GetScore(level);
            for (int i = 0; i < thresholds.Length; i++)
            {
                if (score >= thresholds[i])
                {
                    stars++;
                }
            }
        }
        return Mathf.Clamp(stars,0,3);
    }


    /// <summary>
    /// Takes friends whose score for the level is 0 or more (once friend scores are loaded), adds
    /// the player when their own score is 0 or more, and sorts with FBFriend.ScoresComparer for
    /// that level.
    /// </summary>
    public static List<FBFriend> GenerateLeaderboard(int level)
    {
        List<FBFriend> leaderboard = new List<FBFriend>();

        if (FBFriend.scoresLoaded)
        {
            foreach (FBFriend f in FBook.Friends)
            {
                if (Manager.Log) Debug.Log("friend " + f.firstName + " " + f.scores[level]);
                if (f.scores[level] >= 0)
                    leaderboard.Add(f);
            }
        }

        if (myScores[level] >= 0)
        {
            // The player's entry is built from the cached Facebook profile and is given the
            // myScores list itself as its scores.
            FBFriend known = new FBFriend(FBook.ID, FBook.FirstName, FBook.LastName, FBook.Pic);
            known.scores = myScores;
            leaderboard.Add(known);
        }

        foreach (FBFriend f in leaderboard)
        {
            if (Manager.Log) Debug.Log(f.firstName + " " + f.scores[level]);
        }

        leaderboard.Sort(new FBFriend.ScoresComparer(level));

        foreach (FBFriend f in leaderboard)
        {
            if (Manager.Log) Debug.Log(f.firstName + " " + f.scores[level]);
        }


        return leaderboard;
    }
    #endregion


    #region Android/IOS

    /// <summary>
    /// Writes the image bytes to screenshot.jpg under persistentDataPath, replacing any earlier
    /// file. It logs the share and opens the Java ShareUtils.OpenImageShareDialog with the file
    /// path, the dialog title and the current Unity activity.
    /// </summary>
    public static void Share(byte[] pic, string dialogTitle)
    {

        Anal.LogEvent("Social", "Share", "Share_Android_Request", 1);

        string path = Application.persistentDataPath + "/screenshot.jpg";
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        FileStream file = File.Open(path, FileMode.Create);
        BinaryWriter writer = new BinaryWriter(file);
        writer.Write(pic);
        // Closing the stream flushes the written bytes to the file before its path is handed to
        // the Java side.
        file.Close();

        if (Manager.Log) Debug.Log("Share: pic: " + !(pic == null));

        Anal.RegisterCustomEvent(new Anal_Share(VerboomScreenshot.sharedWord, Application.loadedLevelName));

        using (AndroidJavaClass jc = new AndroidJavaClass("com.VelteVio.Utils.ShareUtils"))
        {
            using (AndroidJavaObject jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"))
            {
                if (Manager.Log) Debug.Log("Share: pic: calling CallStatic");
                jc.CallStatic("OpenImageShareDialog", path, dialogTitle, jo);
            }
        }
    }

    private static void SharePhotoFB(WWWForm wwwForm)
    {
        bool status = false;

        if (Manager.Log) Debug.Log("SharePhotoFB called");

        if (status == true)
            Anal.RegisterCustomEvent(new Anal_Share(VerboomScreenshot.sharedWord, Application.loadedLevelName));
    }

    #endregion

    #region PUSH

    /// <summary>
    /// Push subscriptions always use the single channel "All".
    /// </summary>
    public static string[] GetPushChannels()
    {
        return (new string[] { "All" });
    }

    /// <summary>
    /// Asks the Java MainActivity for the notification JSON that came with the launch. It returns
    /// null when there is none or when the parsed type is -1.
    /// </summary>
    public static NotificationData GetNotificationData()
    {
        string json = null;
        NotificationData returnData = null;
        using (AndroidJavaClass jc = new AndroidJavaClass("com.VelteVio.GPG.MainActivity"))
        {
            using (AndroidJavaObject jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"))
            {
                json = jc.CallStatic<string>("NotificationData", jo);
            }
        }
        if (json == null)
            return returnData;

        returnData = new NotificationData(json);

        if (Manager.Log) Debug.Log("Before return  ");
        if (returnData.type == -1)
            return null;
        return returnData;

    }

    #endregion
    /// <summary>
    /// Adds a "date" field holding a random int from 0 up to but not including Int32.MaxValue, then
    /// sends the JSON text through App42.SendPushToUser.
    /// </summary>
    public static void SendPushToUser(string user, NotificationData notification, Action<bool> callback = null)
    {
        JSONClass json = notification.ToJSON();
        json["date"].AsInt = UnityEngine.Random.Range(0, Int32.MaxValue);

        App42.SendPushToUser(user, json.ToString(), callback);
    }

    public static void Test()
    {
        FBook.Test();
    }

    #region facebook
    /// <summary>
    /// Caches the Facebook profile in BetterPrefs, with "-" for a missing value. Login runs
    /// _FBLogin, then _FBgetUserData, then ParseMeJSON (App42 user or push), then optionally
    /// _FBgetFriends, _FBParseFriends and GetScores, and finally LoginCallback. The pending
    /// callbacks sit in static fields and are cleared at the end or on failure, so a new Login
    /// replaces those of an unfinished one.
    /// </summary>
    public class FBook
    {
        const string FB_SCOPE = "publish_actions,user_friends,user_birthday,email";

        #region gets

        #region variables
        public static string _ID { get { return BetterPrefs.GetString("FB_ID", "-"); } set { BetterPrefs.SetString("FB_ID", value); } }
        public static string ID { get { return _ID; } }

        private static string _FirstName { get { return BetterPrefs.GetString("FB_FNAME", "-"); } set { BetterPrefs.SetString("FB_FNAME", value); } }
        public static string FirstName { get { return _FirstName; } }

        private static string _LastName { get { return BetterPrefs.GetString("FB_LNAME", "-"); } set { BetterPrefs.SetString("FB_LNAME", value); } }
        public static string LastName { get { return _LastName; } }

        private static string _Pic { get { return BetterPrefs.GetString("FB_PIC", "-"); } set { BetterPrefs.SetString("FB_PIC", value); } }
        public static string Pic { get { return _Pic; } }

        private static string _Gender { get { return BetterPrefs.GetString("FB_GENDER", "-"); } set { BetterPrefs.SetString("FB_GENDER", value); } }
        public static string Gender { get { return _Gender; } }

        private static string _Email { get { return BetterPrefs.GetString("FB_EMAIL", "-"); } set { BetterPrefs.SetString("FB_EMAIL", value); } }
        public static string Email { get { return _Email; } }

        /// <summary>
        /// A year-1000 date stands for an unknown birthday.
        /// </summary>
        private static DateTime _Birthday { get { return BetterPrefs.GetDateTime("FB_BDAY", new DateTime(1000, 1, 1)); } set { BetterPrefs.SetDateTime("FB_BDAY", value); } }
        public static DateTime Birthday { get { return _Birthday; } }
        #endregion

        public static bool _FBInitDone = false;
        private static List<FBFriend> _Friends = new List<FBFriend>();

        static Action LoginCallback = null;
        static Action<string> LoginCallbackFail = null;
        static bool FBgetFriends = false;
        static bool loginInProgress = false;
        /// <summary>
        /// Holds the callback of the one outstanding SendRequest. A second request before the first
        /// answers replaces it.
        /// </summary>
        static Action<bool, string> AppRequestCallBack = null;

        #region public gets
        public static bool FBInitDone
        {
            get
            {
                return _FBInitDone;
            }
        }

        public static List<FBFriend> Friends
        {
            get
            {
                return _Friends;
            }
        }

        public static bool IsLoggedIn
        {
            get
            {
                return FB.IsLoggedIn;
            }
        }

        /// <summary>
        /// Based on the cached ID, not the live session, so it stays true across restarts until
        /// Logout.
        /// </summary>
        public static bool IsConnected
        {
            get
            {
                return !(ID.Equals("-"));
            }
        }
        #endregion
        #endregion

        public static void Test()
        {
        }

        #region login

        /// <summary>
        /// Stores the friend flag and both callbacks before the asynchronous login starts, because
        /// the later steps read them from the static fields.
        /// </summary>
        public static void Login(bool getFriends, Action onSuccess = null, Action<string> onFail = null)
        {
            FBgetFriends = getFriends;
            LoginCallback = onSuccess;
            LoginCallbackFail = onFail;

            _FBLogin();
        }

        /// <summary>
        /// Clears the cached profile, the storage document id and the APP42_User flag, so the next
        /// login creates the user and searches for documents again. It also drops the friends and
        /// their loaded-scores flag.
        /// </summary>
        public static void Logout()
        {
            _ID = "-";
            _FirstName = "-";
            _LastName = "-";
            _Pic = "-";
            App42DocID = "-";
            BetterPrefs.SetBool("APP42_User", false);

            FB.Logout();

            FBFriend.scoresLoaded = false;
            Friends.Clear();
        }

        private static void _FBLogin()
        {
            FB.Login(FB_SCOPE,
                delegate (FBResult result)
                {
                    if (result.Error == null)
                    {
                        if (result.Text != null)
                        {
                            JSONNode node = JSON.Parse(result.Text);
                            // A cancelled login, or one without a user_id, counts as failure.
                            // Error is null on this path, so the fail callback receives null.
                            if ((node["cancelled"] != null && node["cancelled"].AsBool == true) || (node["user_id"] == null))
                            {
                                if (LoginCallbackFail != null) LoginCallbackFail(result.Error);
                                _FBResetCallbacks();
                            }
                            else
                            {
                                if (Manager.Log) Debug.Log("FB.Login cancelled: " + node["cancelled"].AsBool);
                                // The ID is stored from the SDK before the profile request, and
                                // ParseMeJSON may overwrite it with the profile's "id".
                                _ID = FB.UserId;
                                _FBgetUserData();
                            }
                        }
                        else
                        {
                            if (LoginCallbackFail != null) LoginCallbackFail(result.Error);
                            _FBResetCallbacks();
                        }
                    }
                    else
                    {
                        if (LoginCallbackFail != null) LoginCallbackFail(result.Error);
                        _FBResetCallbacks();
                    }
                }
            );
        }



        public static void _FBgetUserData()
        {
            // Requests the profile fields that ParseMeJSON reads. On error the fail callback runs
            // and the pending callbacks are cleared.
            FB.API("/me?fields=id,first_name,last_name,email,gender,birthday,picture", HttpMethod.GET,
                delegate (FBResult result)
                {

                    if (result.Error == null)
                    {
                        ParseMeJSON(JSON.Parse(result.Text));
                    }
                    else
                    {
                        if (LoginCallbackFail != null) LoginCallbackFail(result.Error);
                        _FBResetCallbacks();
                    }

                });
        }
        #endregion login

        #region me
        public static void ParseMeJSON(JSONNode data)
        {
            if (data["id"] != null)
                _ID = data["id"].Value;

            if (data["first_name"] != null)
                _FirstName = data["first_name"].Value;
            else
                _FirstName = "-";

            if (data["last_name"] != null)
                _LastName = data["last_name"].Value;
            else
                _LastName = "-";

            if (data["picture"]["data"]["url"] != null)
                _Pic = data["picture"]["data"]["url"].Value;
            else
                _Pic = "-";

            if (data["email"] != null)
                _Email = data["email"].Value;
            else
                _Email = _ID + "@email.com";

            if (data["gender"] != null)
                _Gender = data["gender"].Value;
            else
                _Gender = "-";

            string bday = "01/01/1000";
            if (data["birthday"] != null)
                bday = data["birthday"].Value;
            DateTime date = new DateTime(1000, 1, 1);
            // TryParseExact writes to date even when it fails, with DateTime.MinValue, so an
            // unparsable birthday is stored as year 1. Both that and the year-1000 fallback stay
            // below the 1920 check.
            DateTime.TryParseExact(bday, "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date);
            _Birthday = date;

            UnityAnalytics.SetUserGender(GetSex(_Gender));
            if (_Birthday.Year > 1920)
                UnityAnalytics.SetUserBirthYear(_Birthday.Year);

            // Without the APP42_User flag, the user is created, which leads on to the document
            // search and push subscription. With the flag, only push is re-subscribed.
            if (!BetterPrefs.GetBool("APP42_User", false))
            {
                App42.InitApp42User(_ID, _Email);
            } else {
                App42.SubscribeToPush(ID, true);
            }

            if (Manager.Log) Debug.Log("Getting Facebook friends....");
            if (FBgetFriends)
            {
                // A fresh list is used before friends are fetched, so pages from this login are
                // not appended to an earlier list.
                _Friends = new List<FBFriend>();
                _FBgetFriends();
            }
            else
            {
                if (LoginCallback != null) LoginCallback();
                _FBResetCallbacks();
            }

        }

        /// <summary>
        /// Compares case-insensitively: "male" or "m" gives M, "female" or "f" gives F, and
        /// anything else, including "-", gives U.
        /// </summary>
        private static SexEnum GetSex(string sex)
        {
            if (sex.ToLower().Equals("male") | sex.ToLower().Equals("m"))
                return SexEnum.M;
            if (sex.ToLower().Equals("female") | sex.ToLower().Equals("f"))
                return SexEnum.F;
            return SexEnum.U;
        }
        #endregion me

        #region appRequests
        /// <summary>
        /// On success the callback receives the parsed list, which may be empty. On a request error
        /// it receives null.
        /// </summary>
        public static void GetAppRequests(Action<List<SingleRequest>> CallBack)
        {
            FB.API("/me/apprequests", HttpMethod.GET,
                delegate (FBResult result)
                {
                    if (result.Error == null)
                    {
                        ParseAppRequestsJSON(JSON.Parse(result.Text), CallBack);
                    }
                    else
                    {
                        if (CallBack != null) CallBack(null);
                    }
                });
        }


        /// <summary>
        /// Posts the app's "Sbloccato" action with the level as the "livello" parameter. The
        /// callback runs whatever the result.
        /// </summary>
        public static void ShareSbloccatoStory(Action CallBack, int level)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["livello"] = "" + level;
            FB.API("/me/" + FB.AppId + ":Sbloccato", HttpMethod.POST,
                delegate (FBResult r)
                {
                    if (Manager.Log) Debug.Log("Result: " + r.Text);
                    CallBack();
                }, parameters);
        }

        /// <summary>
        /// Posts the app's "Superare" action with the friend id as "profile". The callback runs
        /// whatever the result.
        /// </summary>
        public static void ShareSuperareStory(Action CallBack, string friendId)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["profile"] = friendId;
            FB.API("/me/" + FB.AppId + ":Superare", HttpMethod.POST,
                delegate (FBResult r)
                {
                    if (Manager.Log) Debug.Log("Result: " + r.Text);
                    CallBack();
                }, parameters);
        }

        /// <summary>
        /// Builds one SingleRequest per entry, with the sender id upper-cased name, the request id,
        /// the list position, a picture taken from a matching friend (empty if none) and the
        /// "o_type" read from the request data. An exception stops parsing, but the callback still
        /// gets the entries parsed so far.
        /// </summary>
        private static void ParseAppRequestsJSON(JSONNode data, Action<List<SingleRequest>> CallBack)
        {
            List<SingleRequest> list = new List<SingleRequest>();
            try
            {
                if (Manager.Log) Debug.Log("risultato fb: " + data.ToString());

                JSONArray dataArray = data["data"].AsArray;

                if (Manager.Log) Debug.Log("risultato 2");
                for (int i = 0; i < dataArray.Count; i++)
                {
                    string requestId = dataArray[i]["id"].Value;
                    string fId = dataArray[i]["from"]["id"].Value;
                    string name = dataArray[i]["from"]["name"].Value.ToUpperInvariant();

                    string type = string.Empty;
                    string pic = string.Empty;

                    if (dataArray[i]["data"] != null)
                    {
                        string tmp = dataArray[i]["data"].Value;
                        // Data wrapped in doubled braces loses one character at each end. For
                        // example, "{{"o_type":"x"}}" becomes "{"o_type":"x"}" before parsing.
                        if (tmp.StartsWith("{{"))
                        {
                            tmp = tmp.Substring(1);
                        }
                        if (tmp.EndsWith("}}"))
                        {
                            tmp = tmp.Substring(0, tmp.Length - 1);
                        }
                        JSONNode dataN = JSON.Parse(tmp);
                        type = dataN["o_type"].Value;
                    }

                    if (Manager.Log) Debug.Log("Leggo richiesta di: " + name +" tipo: "+type);

                    for (int j = 0; j < Friends.Count; j++)
                    {
                        if (Friends[j].ID.Equals(fId))
                        {
                            pic = Friends[j].pic;
                            break;
                        }
                    }

                    SingleRequest request = new SingleRequest();
                    request.name = name;
                    request.id = fId;
                    request.position = i;
                    request.requestID = requestId;
                    request.pic = pic;
                    request.type = type;

                    list.Add(request);
                }
                if (Manager.Log) Debug.Log("risultato 3");
            }
            catch (Exception e)
            {
                if (Manager.Log) Debug.Log(e.Message + e.StackTrace);
            }

            if (CallBack != null) CallBack(list);
            CallBack = null;
        }

        /// <summary>
        /// Attaches {"o_type": type} as the request data, which ParseAppRequestsJSON reads back
        /// later, and uses default message and title texts when they are empty.
        /// </summary>
        public static void SendRequest(string type, Action<bool, string> Callback, string[] to = null, string message = "", string title = "")
        {
            JSONClass requestData = new JSONClass();
            requestData["o_type"] = type;
            string data = requestData.ToString();

            string m = message;
            AppRequestCallBack = Callback;

            if (m.Equals(string.Empty))
                m = "Come play this great game!";

            string t = title;
            if (t.Equals(string.Empty))
                t = "Asking you";

            FB.AppRequest(
            message: m,
            to: to,
            data: data,
            title: t,
            callback: AppRequestCall
          );
        }

        private static void AppRequestCall(FBResult response)
        {
            // The stored callback is taken and cleared before it runs, so a callback that starts a
            // new request keeps its own callback.
            Action<bool, string> callback = AppRequestCallBack;
            AppRequestCallBack = null;
            if (response.Error == null)
            {
                if (Manager.Log) Debug.Log("FB: AppRequestCall Error = null " + response.Text);
                if (callback != null) callback(true, response.Text);
            }
            else
            {
                if (Manager.Log) Debug.Log("FB: AppRequestCall Error != null " + response.Text + " error: " + response.Error);
                if (callback != null) callback(false, response.Error);
            }
        }

        /// <summary>
        /// Deletes the request by its id through the Graph API and reports success or failure to
        /// the callback.
        /// </summary>
        public static void DeleteRequest(string request_id, Action<bool> Callback)
        {
            if (Manager.Log) Debug.Log("FB: DeleteRequest: " + request_id);
            FB.API("/" + request_id, HttpMethod.DELETE,
            delegate (FBResult result)
            {
                if (result.Error == null)
                {
                    if (Manager.Log) Debug.Log("FB: " + request_id + " Error = null " + result.Text);
                    if (Callback != null) Callback(true);
                }
                else
                {
                    if (Manager.Log) Debug.Log("FB: " + request_id + " Error != null " + result.Text + " error: " + result.Error);
                    if (Callback != null) Callback(false);
                }
            });
        }
        #endregion appRequests


        #region friends
        /// <summary>
        /// Clears any login callbacks first, so a failed friends fetch reports nothing. Callback
        /// runs after friends and their stored scores have been loaded.
        /// </summary>
        public static void GetFriends(Action callback)
        {
            if (Manager.Log) Debug.Log("Calling SocialManager.GetFriends");
            _FBResetCallbacks();
            LoginCallback = callback;
            _Friends = new List<FBFriend>();
            _FBgetFriends();
        }

        /// <summary>
        /// Asks for up to 5000 friends starting at offset. On error the fail callback runs and the
        /// pending callbacks are cleared.
        /// </summary>
        public static void _FBgetFriends(string offset = "0")
        {
            FB.API("/me/friends?fields=picture,id,first_name,last_name&limit=5000&offset=" + offset, HttpMethod.GET,
                delegate (FBResult result)
                {
                    if (result.Error == null)
                    {
                        _FBParseFriends(result.Text);
                    }
                    else
                    {
                        if (LoginCallbackFail != null)
                            LoginCallbackFail(result.Error);
                        _FBResetCallbacks();
                    }
                });
        }

        /// <summary>
        /// Counts every entry but adds only friends with an id, both names and a picture URL. It
        /// fetches another page only when paging.next exists and this page held exactly 5000
        /// entries. Otherwise it loads scores, passing LoginCallback in before the callback fields
        /// are cleared.
        /// </summary>
        private static void _FBParseFriends(string result)
        {
            JSONNode data = JSON.Parse(result);
            int count = 0;
            if (data["data"] != null)
            {
                JSONArray dataArray = data["data"].AsArray;
                foreach (JSONNode f in dataArray)
                {
                    count++;
                    if (f["id"] != null && f["first_name"] != null && f["last_name"] != null && f["picture"]["data"]["url"] != null)
                    {
                        _Friends.Add(new FBFriend(f["id"].Value, f["first_name"].Value, f["last_name"].Value, f["picture"]["data"]["url"].Value));
                    }
                }
            }
            if (data["paging"]["next"] != null && count == 5000)
            {
                // "null" is the default text returned when the next URL has no offset parameter,
                // and it ends the paging.
                string offset = Utils.GetUriParam(data["paging"]["next"].Value, "offset", "null");
                if (!offset.Equals("null"))
                {
                    if (Manager.Log) Debug.Log("Getting Facebook fiends (inside _FBParseFriends method)");
                    _FBgetFriends(offset);
                }
                else
                {
                    GetScores(LoginCallback);
                    _FBResetCallbacks();
                }
            }
            else
            {
                GetScores(LoginCallback);
                _FBResetCallbacks();
            }
        }

        private static void _FBResetCallbacks()
        {
            LoginCallback = null;
            LoginCallbackFail = null;
        }
        #endregion friends

        #region APP42 Data



        #region get scores
        /// <summary>
        /// Runs the compound queries one after another. Each answer, good or failed, starts the
        /// next one, and after the last the friend scores are marked loaded and the callback runs.
        /// </summary>
        class GetScoresRequest
        {
            private Action callback;
            private List<Query> queries = new List<Query>();

            public GetScoresRequest(List<Query> queries, Action callback)
            {
                this.callback = callback;
                this.queries = queries;
            }

            public void Start()
            {
                if (queries.Count > 0)
                {
                    storageService.FindDocumentsByQuery(APP42_DB, APP42_COLLECTION, queries[0], new GetScoresCallback(this));
                    queries.RemoveAt(0);
                }
                else
                {
                    FBFriend.scoresLoaded = true;
                    if (callback != null) callback();
                }
            }
            class GetScoresCallback : App42CallBack
            {
                GetScoresRequest req;
                public GetScoresCallback(GetScoresRequest req)
                {
                    this.req = req;
                }
                /// <summary>
                /// Matches each document's "i", with leading 'f' characters trimmed, to a friend ID
                /// and raises that friend's per-level scores to the stored values. A page with no
                /// documents is handled like a failure and moves on to the next query.
                /// </summary>
                public void OnSuccess(object response)
                {
                    Storage storage = (Storage)response;
                    IList<Storage.JSONDocument> jsonDocList = storage.GetJsonDocList();
                    if (jsonDocList.Count > 0)
                    {
                        for (int i = 0; i < jsonDocList.Count; i++)
                        {
                            JSONNode node = JSON.Parse(jsonDocList[i].jsonDoc);
                            if (node["i"] != null)
                            {
                                for (int k = 0; k < FBook.Friends.Count; k++)
                                {
                                    if (FBook.Friends[k].ID.Equals(node["i"].Value.TrimStart(new char[] { 'f' })))
                                    {
                                        for (int j = 0; j < FBook.Friends[k].scores.Count; j++)
                                        {
                                            if (node[j.ToString()] != null && FBook.Friends[k].scores[j] < node[j.ToString()].AsInt)
                                            {
                                                FBook.Friends[k].scores[j] = node[j.ToString()].AsInt;
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                        req.Start();
                    }
                    else {
                        OnException(null);
                    }
                }

                public void OnException(Exception ex)
                {
                    req.Start();
                }
            }
        }
        /// <summary>
        /// Resets every friend's scores to -1 for all levels, then ORs friend lookups in groups of
        /// 70. For example, 150 friends give three queries of 70, 70 and 10. With no friends,
        /// scores count as loaded and the callback runs at once.
        /// </summary>
        public static void GetScores(Action callback = null)
        {
            FBFriend.scoresLoaded = false;
            List<Query> listq = new List<Query>();
            foreach (FBFriend f in Friends)
            {
                f.scores = new List<int>();
                for (int i = 0; i < PathManager.NUM_OF_LEVELS; i++)
                {
                    f.scores.Add(-1);
                }
            }
            int j = 0;
            while (j < Friends.Count)
            {
                List<Query> query = new List<Query>();
                for (int i = 0; j < Friends.Count && i < 70; j++, i++)
                {
                    query.Add(QueryBuilder.Build("i", "f" + Friends[j].ID, Operator.EQUALS));
                }
                if (query.Count <= 0) break;

                //unisco le query in una query complessiva con operatore OR
                Query compoundedQuery = query[0];
                for (int i = 1; i < query.Count; i++)
                {
                    compoundedQuery = QueryBuilder.CompoundOperator(compoundedQuery, Operator.OR, query[i]);
                }

                //aggiungo la query alla lista di query solo se ne anche una
                listq.Add(compoundedQuery);
            }
            if (listq.Count == 0)
            {
                FBFriend.scoresLoaded = true;
                if (callback != null) callback();
                return;
            }
            GetScoresRequest req = new GetScoresRequest(listq, callback);
            req.Start();
        }
        #endregion get scores

        #region upload scores
        /// <summary>
        /// One upload with up to three tries. It updates keys in the cached document, or inserts a
        /// new one when no id is cached. Empty data reports false without sending.
        /// </summary>
        class UploadScoresRequest
        {

            private Action<bool> callback;
            private string data = string.Empty;
            private int attempts = 3;

            public UploadScoresRequest(string data, Action<bool> callback)
            {
                this.data = data;
                this.callback = callback;
            }

            public void Start()
            {
                if (attempts-- > 0 && !data.Equals(string.Empty))
                {
                    if (HaveDocID)
                    {
                        storageService.AddOrUpdateKeys(APP42_DB, APP42_COLLECTION, App42DocID, data, new UploadScoresCallback(this));
                    }
                    else
                    {
                        storageService.InsertJSONDocument(APP42_DB, APP42_COLLECTION, data, new UploadScoresCallback(this));
                    }
                }
                else if (callback != null)
                {
                    callback(false);
                }
            }

            class UploadScoresCallback : App42CallBack
            {
                UploadScoresRequest req;
                public UploadScoresCallback(UploadScoresRequest req)
                {
                    this.req = req;
                }
                public void OnSuccess(object response)
                {
                    Storage storage = (Storage)response;
                    IList<Storage.JSONDocument> jsonDocList = storage.GetJsonDocList();
                    if (jsonDocList.Count > 0)
                    {
                        // The returned id is cached, so later uploads update this document instead
                        // of inserting new ones. An answer with no documents counts as a failed
                        // try.
                        App42DocID = jsonDocList[0].docId;
                        if (req.callback != null)
                            req.callback(true);
                    }
                    else {
                        OnException(null);
                    }
                }

                public void OnException(Exception ex)
                {
                    req.Start();
                }
            }
        }

        /// <summary>
        /// Builds {"i": "f"+ID} with a key for each level whose score is 0 or more, plus every
        /// panel slot under "l&lt;panel&gt;_&lt;slot&gt;", including empty ones. For example,
        /// scores [120, -1] give "0":120 and no "1". It relies on panel keys 0 to Count-1, as set
        /// by Init.
        /// </summary>
        private static string GenerateScoresJSON()
        {
            JSONClass node = new JSONClass();
            node["i"] = "f" + ID;
            for (int i = 0; i < myScores.Count; i++)
            {
                if (myScores[i] >= 0)
                {
                    node[i.ToString()].AsInt = myScores[i];
                }
            }
            for (int j = 0; j < levelsLock.Count; j++)
            {
                for (int k = 0; k < 3; k++)
                {
                    node["l" + j + "_" + k] = levelsLock[j][k];
                }
            }
            return node.ToString();
        }

        private static bool HaveScore()
        {
            foreach (int s in myScores)
            {
                if (s >= 0) return true;
            }

            return false;
        }

        /// <summary>
        /// With no level scored, it reports success without sending anything.
        /// </summary>
        public static void UploadScores(Action<bool> callback = null)
        {
            if (!HaveScore())
            {
                if (callback != null) callback(true);
            }
            else
            {
                string data = GenerateScoresJSON();
                UploadScoresRequest req = new UploadScoresRequest(data, callback);
                req.Start();
            }
        }
        #endregion upload scores

        #endregion APP42 Data

    }
    #endregion



    #region GPG
    /// <summary>
    /// Caches the Google Play Games profile in BetterPrefs, with "-" for unknown. Login callbacks
    /// are used once, and achievements and scores go through GPGRequest with an attempt count
    /// chosen by the caller.
    /// </summary>
    public class GPG
    {

        private static Action LoginCallback = null;
        private static Action<string> LoginCallbackFail;

        #region gets
        private static string _ID { get { return BetterPrefs.GetString("GPG_ID", "-"); } set { BetterPrefs.SetString("GPG_ID", value); } }
        public static string ID { get { return _ID; } }

        private static string _Name { get { return BetterPrefs.GetString("GPG_NAME", "-"); } set { BetterPrefs.SetString("GPG_NAME", value); } }
        public static string Name { get { return _Name; } }

        private static string _Pic { get { return BetterPrefs.GetString("GPG_PIC", "-"); } set { BetterPrefs.SetString("GPG_PIC", value); } }
        public static string Pic { get { return _Pic; } }


        public static bool IsLoggedIn
        {
            get
            {
                return GooglePlayGames.IsLoggedIn;
            }
        }

        public static bool IsConnected
        {
            get
            {
                return !(ID.Equals("-"));
            }
        }
        #endregion gets

        public static void Login(Action onSuccess = null, Action<string> onFail = null)
        {

            LoginCallback = onSuccess;
            LoginCallbackFail = onFail;

            GooglePlayGames.Login(_OnLogin);
        }

        public static void Logout()
        {
            _ID = "-";
            _Name = "-";
            _Pic = "-";

            GooglePlayGames.Logout();
        }

        public static void UnlockAchievement(string achievementID, int attempts, Action<bool> callback = null)
        {
            GPGRequest req = new GPGRequest(GPGRequest.Request.UnlockAchievement, achievementID, attempts, callback);
            req.Start();
        }

        public static void RevealAchievement(string achievementID, int attempts, Action<bool> callback = null)
        {
            GPGRequest req = new GPGRequest(GPGRequest.Request.RevealAchievement, achievementID, attempts, callback);
            req.Start();
        }

        public static void IncrementAchievement(string achievementID, int increment, int attempts, Action<bool> callback = null)
        {
            GPGRequest req = new GPGRequest(GPGRequest.Request.IncrementAchievement, achievementID, increment, attempts, callback);
            req.Start();
        }

        public static void SendScore(string leaderboardID, long score, int attempts, Action<bool> callback = null)
        {
            GPGRequest req = new GPGRequest(GPGRequest.Request.SendScore, leaderboardID, score, attempts, callback);
            req.Start();
        }

        /// <summary>
        /// On failure the fail callback receives the userID argument. Both callbacks are cleared
        /// either way.
        /// </summary>
        private static void _OnLogin(bool success, string userID, string name, string pic)
        {
            if (success)
            {
                _ID = userID;
                _Name = name;
                _Pic = pic;

                if (LoginCallback != null) LoginCallback();
            }
            else
            {
                if (LoginCallbackFail != null) LoginCallbackFail(userID);
            }

            _ResetCallbacks();
        }

        private static void _ResetCallbacks()
        {
            LoginCallback = null;
            LoginCallbackFail = null;
        }

        /// <summary>
        /// One achievement or score call that is retried when the service reports failure. An
        /// attempt count of 0 or less reports false at once. numData stays -9999 when no number was
        /// given, and an increment or score with that value is refused.
        /// </summary>
        private class GPGRequest
        {
            public enum Request { UnlockAchievement, IncrementAchievement, RevealAchievement, SendScore };
            private Request request;
            private int attemptsLeft;
            private string data = string.Empty;
            private long numData = -9999;
            private Action<bool> callback;

            public GPGRequest(Request request, string data, int attempts, Action<bool> callback = null)
            {
                this.request = request;
                this.attemptsLeft = attempts;
                this.data = data;
                this.callback = callback;
            }

            public GPGRequest(Request request, string data, long num_data, int attempts, Action<bool> callback = null)
            {
                this.request = request;
                this.attemptsLeft = attempts;
                this.data = data;
                this.numData = num_data;
                this.callback = callback;
            }

            private void CallCallback(bool value)
            {
                if (this.callback != null) callback(value);
            }

            public void Start()
            {
                if (attemptsLeft <= 0)
                {
                    CallCallback(false);
                    return;
                }

                if (request == Request.UnlockAchievement || request == Request.RevealAchievement)
                {
                    if (!data.Equals(string.Empty))
                    {
                        if (request == Request.UnlockAchievement)
                        {
                            GooglePlayGames.UnlockAchievement(data, OnRequestDone);
                        }
                        else if (request == Request.RevealAchievement)
                        {
                            GooglePlayGames.RevealAchievement(data, OnRequestDone);
                        }
                    }
                    else
                    {
                        CallCallback(false);
                    }
                }
                else if (request == Request.IncrementAchievement || request == Request.SendScore)
                {
                    if (!data.Equals(string.Empty) && numData != -9999)
                    {
                        if (request == Request.IncrementAchievement)
                        {
                            // The increment is narrowed from long to int for the Play Games call.
                            GooglePlayGames.IncrementAchievement(data, (int)numData, OnRequestDone);
                        }
                        else if (request == Request.SendScore)
                        {
                            GooglePlayGames.SendScore(data, numData, OnRequestDone);
                        }
                    }
                    else
                    {
                        CallCallback(false);
                    }
                }
            }

            /// <summary>
            /// Ignores results whose id differs from this request's data. A failure lowers
            /// attemptsLeft and retries while some remain. For example, 2 attempts and two failures
            /// give 1, a retry, then 0 and false.
            /// </summary>
            private void OnRequestDone(string request, object success)
            {
                if (request.Equals(this.data))
                {
                    if ((bool)success)
                    {
                        CallCallback(true);
                    }
                    else
                    {
                        if ((--attemptsLeft) > 0)
                        {
                            Start();
                        }
                        else
                        {
                            CallCallback(false);
                        }
                    }
                }
            }
        }
    }
    #endregion //GPG

}
