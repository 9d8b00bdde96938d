using UnityEngine;
using System.Collections;

public class PointsUI : MonoBehaviour
{
    public UnityEngine.UI.Text text;
    public UnityEngine.UI.Image bar;
    public RectTransform[] starsLines;
    public Transform[] starsOn;
    public AnimationCurve starCurve;

    float[] starsThresholds = new float[] { };
    bool[] starsUnlocked = new bool[] { };

    void Awake()
    {
        text.text = "0";
        bar.fillAmount = 0;

        starsUnlocked = new bool[starsLines.Length];
        for (int i = 0; i < starsUnlocked.Length; i++) starsUnlocked[i] = false;

        if (MatchManager.Instance != null)
        {
            starsThresholds = MatchManager.Instance.levelRules.stars_thresholds;

            //those lines has their center at the anchorMin position... so we use it to determine the position of those cursors
            //in the UI (their relative x position related to the scores bar's fill amount)
            starsLines[0].anchorMin = new Vector2(starsThresholds[0] / starsThresholds[2], 0);
            starsLines[0].anchorMax = new Vector2(starsThresholds[0] / starsThresholds[2], 1);
            starsLines[1].anchorMin = new Vector2(starsThresholds[1] / starsThresholds[2], 0);
            starsLines[1].anchorMax = new Vector2(starsThresholds[1] / starsThresholds[2], 1);

            starsLines[2].anchorMin = new Vector2(1, .5f);         //pins the third one to the maximum
            starsLines[2].anchorMax = new Vector2(1, .5f);
        }
        else
        {
            starsThresholds = new float[] { float.MaxValue, float.MaxValue, float.MaxValue };
        }
    }

    void Update()
    {
        if (starsLines.Length != starsOn.Length)
            return;

        //Update UI Score

        int score = 0;
        if (MatchManager.Instance != null)
        {
            score = MatchManager.Instance.Scores.score;							//prende il valore delle scores attuale
        }

        int maxScore = Mathf.RoundToInt(starsThresholds[2]);
        int currentScore = int.Parse(text.text);																//prende il valore attuale mostrato dalla UI

        if (currentScore < score)
        {

            if ((score - currentScore) / 10 > 0)
            {
                text.text = (currentScore + (score - currentScore) / 10).ToString();			//avvicina il numero mostrato di un decimo della distanza dal punteggio
            }
            else
            {
                text.text = (currentScore + 1).ToString();				//se il decimo è 0, avanza di 1
            }


        }
        else if (currentScore > score)
        {

            text.text = score.ToString();				//se per qualche motivo il punteggio rimenta, forza lo UI text ad combaciare con quello attuale

        }

        //Update UI Bar

        float t = Mathf.Clamp01((float)score / (float)maxScore);		//converte il valore atuale di score in una percentuale da 0 a 1

        if (bar.fillAmount < t)
        {
            if ((t - bar.fillAmount) / 10.0f > 0)
            {
                bar.fillAmount += (t - bar.fillAmount) / 10.0f;			//avvicina la barra di un decimo della distanza dal target
            }
            else
            {
                bar.fillAmount += 0.1f;
            }

        }
        else if (bar.fillAmount > t)
        {
            bar.fillAmount = t;			//se il fillAmount è maggiore del target, lo forza al valore attuale
        }

        //Check for stars

        for (int i = 0; i < starsThresholds.Length; i++)
        {
            if (score >= starsThresholds[i] && !starsUnlocked[i])			//se lo score raggiunge la soglia e la stella non è ancora sbloccata, UNLOCK!
            {
                UnlockStar(i);
            }
        }
    }

    void UnlockStar(int s)
    {
        StartCoroutine(_UnlockStar(s));
    }

    IEnumerator _UnlockStar(int s)
    {
        starsUnlocked[s] = true;

        float pitch = 0;
        if (s == 0) pitch = 1.0f;
        else if (s == 1) pitch = 1.2f;
        else if (s == 2) pitch = 1.5f;

        SoundsManager.PlayEffect("star_cleared", pitch);

        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / 0.5f;

            starsOn[s].localScale = Vector3.one * starCurve.Evaluate(t);

            yield return 0;
        }

        starsOn[s].localScale = Vector3.one;
    }
}
