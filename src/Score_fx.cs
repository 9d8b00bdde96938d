/*
 * Shows a floating score number. Go sets the text, matches the grid's rotation, picks a color by
 * score type and starts a coroutine that slides the text half a unit along its up direction while
 * fading it. At the end the object is destroyed or hidden, and Recycle re-enables a hidden one at
 * a new position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Score_fx : MonoBehaviour {

	public enum FinishedAction
	{
		Destroy,
		Hide
	}

	Text txt;
	Outline oline;
	Transform t;

	Color startingColor;

	public FinishedAction whenFinished;

	/// <summary>
	/// Lets Recycle run Awake's component caching by hand if it is called before Unity wakes the
	/// object, without repeating it later.
	/// </summary>
	bool initialized = false;

	void Awake () {
		if(!initialized)
		{
			t = transform;
			txt = GetComponent<Text>();
			oline = GetComponent<Outline>();
			startingColor = txt.color;
			initialized = true;
		}
	}

	public void Go (int score, int scoreType = 0) {
		// A scoreType of -1 shows nothing and starts no coroutine.
		if(scoreType != -1)
		{
			gameObject.SetActive(true);
			if(GameUI.Instance != null && GameUI.Instance.grid != null)
			{
				t.localEulerAngles = new Vector3(0, 0, GameUI.GetUIRotation(GameUI.Instance.grid.currentOrientation));
			}
			txt.text = score.ToString();
			
			switch (scoreType) 
			{
			case 0:
			default:
				txt.color = new Color(253f / 255f, 137f / 255f, 38f / 255f, 1);
				break;
			case 1: //combo
				txt.color = new Color(255f / 255f, 175f / 255f, 105f / 255f, 1);
				break;
			case 2: //cascade
				txt.color = new Color(253f / 255f, 137f / 255f, 38f / 255f, 1);
				break;
			}
			startingColor = txt.color;
			StartCoroutine(_Go());


		}
	}

	IEnumerator _Go()
	{
		float i = 0;
		Vector3 sP = t.localPosition;
		Vector3 eP = sP + t.up * 0.5f;
		Color eC = startingColor; eC.a = 0;

		AnimationCurve alphaCurve = new AnimationCurve();

		// Alpha stays 0 for the first half and then rises to 1. The text keeps full color until
		// halfway, then fades while the outline fades the other way. At 0.9 per second, the whole
		// move takes about 1.1 seconds.
		alphaCurve.AddKey(new Keyframe(0, 0));
		alphaCurve.AddKey(new Keyframe(0.5f, 0));
		alphaCurve.AddKey(new Keyframe(1, 1));

		while(i < 1)
		{
			i += Time.deltaTime * 0.9f;
			t.localPosition = Vector3.Lerp(sP, eP, i);
			float a = alphaCurve.Evaluate(i);
			txt.color = Color.Lerp(startingColor, eC, a);
			oline.effectColor = new Color(oline.effectColor.r, oline.effectColor.g, oline.effectColor.b, 1 - a);
			
			yield return 0;
		}
		switch (whenFinished) 
		{
			case FinishedAction.Destroy:
				Destroy(gameObject);
				break;
			case FinishedAction.Hide:
				gameObject.SetActive(false);
				break;
		}
	}

	public void Recycle(Vector3 position)
	{
		if(!initialized) Awake();
		transform.position = position;
		GetComponent<BouncyScale>().enabled = false;
		gameObject.SetActive(true);
		txt.color = startingColor;
	}
}
