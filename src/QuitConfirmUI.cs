/*
 * Shows a confirmation popup over the settings overlay. Show parks it 1000 units to the right,
 * then after the delay locks the overlay button and slides the popup in from the right through
 * sc_PopupLerper. Hide slides it out to the left and fades the overlay. ReturnToMenu leaves for
 * home at the cost of one life.
 */
using UnityEngine;
using System.Collections;

public class QuitConfirmUI : MonoBehaviour
{
    public Transform settingsOverlay;

    public void Show(float delay)
    {
        gameObject.SetActive(true);
        GetComponent<RectTransform>().anchoredPosition = (Vector2)Vector3.right * 1000.0f;
        StartCoroutine(Show_(delay));
    }

    IEnumerator Show_(float delay)
    {
        yield return new WaitForSeconds(delay);

        settingsOverlay.GetComponent<UnityEngine.UI.Button>().interactable = false;
        gameObject.SetActive(true);

        GetComponent<sc_PopupLerper>().Show(sc_PopupLerper.EnteringSide.Right);

        SoundsManager.PlayEffect("popup_in");
    }

    public void Hide()
    {
        GetComponent<sc_PopupLerper>().Hide(sc_PopupLerper.EnteringSide.Left);

        //fade the overlay
        StartCoroutine(Hide_());

        SoundsManager.PlayEffect("popup_out");
    }

    IEnumerator Hide_()
    {
        // The fade lasts three quarters of the popup's exit time; alpha falls from 0.5 to 0.
        float fadeOutDuration = GetComponent<sc_PopupLerper>().exitingDuration * 0.75f;
        float t = fadeOutDuration;

        while (t > 0)
        {
            t -= Time.deltaTime;

            settingsOverlay.GetComponent<UnityEngine.UI.Image>().color = new Color(0, 0, 0, 0.5f * (t / fadeOutDuration));

            yield return 0;
        }

        settingsOverlay.gameObject.SetActive(false);
        settingsOverlay.GetComponent<UnityEngine.UI.Button>().interactable = true;
        // Re-enables the grid only if PauseUI found it active when settings opened.
        if (GameUI.Instance.pauseUI.gridInput)
            GameUI.Instance.grid.EnableInput(true);
    }

    public void ReturnToMenu()
    {
        GameUI.Instance.pauseUI.GoToHome(1);
    }
}
