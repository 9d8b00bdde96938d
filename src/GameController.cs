using UnityEngine;

public class GameController : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void ReturnToHome()
    {
        if (BannerManager.Instance != null)
        {
            BannerManager.Instance.HideBanner();
        }

        Application.LoadLevel("Home");
    }
}
