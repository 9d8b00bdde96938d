/*
 * Switches a UI image between two colors at random intervals, like a light going on and off.
 * Update adds up frame time and, once the current interval is passed, resets the time, picks a new
 * interval and flips both the color and isOn.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaitaController : MonoBehaviour {

    public Color LightOff, LightOn;
    public Image Window;

    private float passed;
    private float timer;
    private bool isOn;

    void Start()
    {
        // Random.Range with int arguments excludes the max, so every interval is a whole 4 to 9
        // seconds.
        timer = UnityEngine.Random.Range(4, 10);
    }

	// Update is called once per frame
	void Update () {
        passed += Time.deltaTime;
        if(passed > timer)
        {
            passed = 0;
            timer = UnityEngine.Random.Range(4, 10);
            if (isOn)
            {
                Window.color = LightOff;
            }
            else
            {
                Window.color = LightOn;
            }
            isOn = !isOn;
        }
	}
}
