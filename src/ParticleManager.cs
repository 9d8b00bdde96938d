/*
 * Animator state hooks for the main UI. On entering a state it hides the shared particles object
 * and prepares the coins or lives panel. It allows camera scrolling only in Idle. After the
 * state's length it plays that panel's particles, or in Idle clears pending triggers, and then
 * turns the event system on. On exit it shows the particles again and closes the level popup after
 * LevelPopupClosed.
 */
using UnityEngine;
using System.Collections;

public class ParticleManager : StateMachineBehaviour {
	
	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        UiController.Instance.Particles.SetActive(false);

        // A StateMachineBehaviour cannot start coroutines itself, so the delayed part runs on
        // UiController's instance.
        UiController.Instance.StartCoroutine(OnStateEnterDone(stateInfo));

        if (stateInfo.IsName("CoinsPanelAnim"))
        {
            UiController.Instance.BuyCoinsManager.SetPrices();
        }

        if (stateInfo.IsName("LivesPressed"))
        {
            UiController.Instance.LifeManager.EnableLifeButtons();
        }

        CameraScroll.isEnabled = stateInfo.IsName("Idle");
	}


    System.Collections.IEnumerator OnStateEnterDone(AnimatorStateInfo stateInfo)
    {
        // Waits the state's length as reported at the moment of entry.
        yield return new WaitForSeconds(stateInfo.length);

        if (stateInfo.IsName("CoinsPanelAnim"))
            PlayParticles(UiController.Instance.coinsParticles);
        else if (stateInfo.IsName("LivesPressed"))
            PlayParticles(UiController.Instance.livesParticles);

        //Reset the triggers
        else if (stateInfo.IsName("Idle"))
        {
            // Animator triggers stay set until a transition consumes them. Resetting them in Idle
            // stops a leftover press from firing a transition later.
            UiController.Instance.GraphicsAnimator.ResetTrigger("CoinsPressed");
            UiController.Instance.GraphicsAnimator.ResetTrigger("SettingsPressed");
            UiController.Instance.GraphicsAnimator.ResetTrigger("BackPressed");
            UiController.Instance.GraphicsAnimator.ResetTrigger("LivesPressed");
            UiController.Instance.GraphicsAnimator.ResetTrigger("LevelPopup");
        }

        // Runs after whichever branch was taken, for every state this behaviour handles.
        UiController.Instance.cameraScroller.eventSystem.gameObject.SetActive(true);
    }

    void PlayParticles(ParticleSystem p)
    {
        if (p != null)
            p.Play();
    }
	
	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Undoes the hiding done in OnStateEnter.
        UiController.Instance.Particles.SetActive(true);

        if (stateInfo.IsName("LevelPopupClosed"))
        {
            LevelPopupUI.Instance.CloseUI();
        }
    }
}
