/*
 * Plays a looping letter-by-letter loading animation while the Home scene loads additively on top,
 * then removes itself. Start launches the animation and, when a network is reachable, downloads
 * the level asset bundle, whose callback starts the load; offline it starts the load at once.
 * LoadGame_ waits in turn for the Home scene plus at least 3 seconds, then up to 7 seconds for
 * Facebook to connect or finish initializing, then for the download flag. It then hides the
 * splash, unloads its image and destroys this object.
 */
using UnityEngine;
using System.Collections;

public class SplashScreen : MonoBehaviour
{
    const float INTERVAL = 0.11f;
    const float MINIMUM_WAIT_LOAD_HOME = 3.0f;
    const float MAXIMUM_WAIT_FACEBOOK_CONNECT = 7.0f;
    
    public BouncyScale[] loadingLetters;

    int maxIndex = -1;

    float timer;

    bool finished_levelDownload;

    public Texture splashImage;
    public GameObject splashObject;

    void Start()
    {
        StartCoroutine(Update_());

        // Check if Internet connection is available and the game isn't in editor test mode

        bool isEditorTest = false;

        if (Application.internetReachability != NetworkReachability.NotReachable && !isEditorTest)
        {
            LevelLoader.DownloadLevelsAssetBundle(this, delegate()
            {
                finished_levelDownload = true;

                StartCoroutine(LoadGame_());
            });
        }
        else
        {
            //fake download
            finished_levelDownload = true;

            //load level
            StartCoroutine(LoadGame_());
        }
    }

    void Update()
    {
        
    }

    IEnumerator Update_()
    {
        while (this.gameObject.activeSelf)
        {
            // With INTERVAL 0.11, a timer of 0.25 gives index 2, the third letter.
            int index = (int)(timer / INTERVAL);

            // maxIndex ensures each letter is started once per cycle.
            if (maxIndex < index && index < loadingLetters.Length && index >= 0)
            {
                loadingLetters[index].enabled = true;
                loadingLetters[index].Go();

                maxIndex = index;
            }

            timer += Time.deltaTime;

            // A cycle lasts INTERVAL × letters × 2.5; with 8 letters that is 2.2 seconds, after
            // which every letter can replay.
            if (timer >= INTERVAL * loadingLetters.Length * 2.5f)
            {
                timer = 0;
                maxIndex = -1;
            }

            yield return 0;
        }
    }

    //YIELD --> continua dopo un determinato tempo, non stoppa la funzione (è una specie di pausa)

    IEnumerator LoadGame_()
    {
        float time = 0;

        bool proLicense = Application.HasProLicense();
        AsyncOperation async = Application.LoadLevelAdditiveAsync("Home");

        //await assets

        while (async.progress < 1 || time < MINIMUM_WAIT_LOAD_HOME)				//aspetta il caricamento della scena Home, almeno per MINIMUM_WAIT_LOAD_HOME secondi
        {
            time += Time.deltaTime;

            yield return 0;
        }

        //await facebook connection
        time = 0;

        bool wait = true;

        while (wait && time < MAXIMUM_WAIT_FACEBOOK_CONNECT)
        {

            // With no connection the Facebook wait ends at once.
            if (Application.internetReachability == NetworkReachability.NotReachable )
            {
                //disable wait
                wait = false;
            }
            else
            {
                if (SocialManager.FBook.IsConnected || SocialManager.FBook._FBInitDone)
                {
                    //disable wait
                    wait = false;
                }
            }
            time += Time.deltaTime;

            yield return 0;
        }

        //await download level
        time = 0;
        while (!finished_levelDownload)
        {
            time += Time.deltaTime;

            yield return 0;
        }

        //destroy splash
        splashObject.SetActive(false);

        // Frees the splash texture before the object itself is destroyed.
        Resources.UnloadAsset(splashImage);
        Destroy(this.gameObject);
    }
}
