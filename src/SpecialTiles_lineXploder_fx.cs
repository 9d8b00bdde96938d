/*
 * Animates up to eight line beams from a special tile. Each frame, each active line's first child
 * gets its alpha, width and horizontal offset from three curves over elapsed time. The whole
 * object is destroyed once the alpha curve reaches zero. SetMask chooses which lines show,
 * switching on the opposite pair of lines for each direction axis.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpecialTiles_lineXploder_fx : MonoBehaviour {

	public RectTransform[] lines;
	public AnimationCurve widthCurve;
	public AnimationCurve alphaCurve;
	public AnimationCurve shiftCurve;
	float timer = 0;

	const float SPEED_MULTIPLIER = 1f;
	const float SHIFT_SPEED = 1.3f;

	Vector2 originalSize;

	float originalPos;
	float targetPos;
	// Use this for initialization
	void Start () {
		originalSize = lines[0].GetChild(0).GetComponent<RectTransform>().sizeDelta;

		originalPos = transform.localPosition.x;
		targetPos = originalPos + 40;

	}
	
	// Update is called once per frame
	void Update () {
		timer += Time.deltaTime;

		for(int i = 0; i < lines.Length; i++)
		{
			Color color = lines[i].GetChild(0).GetComponent<Image>().color;
			float a = alphaCurve.Evaluate(timer);
			float w = widthCurve.Evaluate(timer * SPEED_MULTIPLIER);
			float p = shiftCurve.Evaluate(timer * SHIFT_SPEED);

			if(lines[i].gameObject.activeSelf)
			{
				lines[i].GetChild(0).GetComponent<Image>().color = new Color(color.r, color.g, color.b, a);
				lines[i].GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(originalSize.x * w * 15, originalSize.y);
				// With targetPos at originalPos + 40, x becomes originalPos - 40p. For example,
				// originalPos 10 with p 0.5 gives x = -10.
				lines[i].GetChild(0).localPosition = new Vector3(originalPos + (originalPos - targetPos) * p, lines[i].GetChild(0).localPosition.y, lines[i].GetChild(0).localPosition.z);
			
			}
			if (a <= 0)
			{
				Destroy (gameObject);
			}


		}


	
	}

	public void SetMask(bool n, bool ne, bool e, bool se, bool s, bool sw, bool w, bool nw)
	{

		lines[0].gameObject.SetActive (n || s);
		lines[4].gameObject.SetActive (s || n);

		
		lines[1].gameObject.SetActive (ne || sw);
		lines[5].gameObject.SetActive (sw || ne);

		lines[2].gameObject.SetActive (e || w);
		lines[6].gameObject.SetActive (w || e);

		lines[3].gameObject.SetActive (nw || se);
		lines[7].gameObject.SetActive (nw || se);

	}

}
