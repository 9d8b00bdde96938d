using UnityEngine;

public class PopupSound : StateMachineBehaviour {
	 //OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (!stateInfo.IsName("Idle"))
            SoundsManager.PlayEffect("popup_in", -1, false);
    }

	 //OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (!stateInfo.IsName("Idle"))
            SoundsManager.PlayEffect("popup_out", -1, false);
    }
}
