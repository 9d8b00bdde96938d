/*
 * Animator state behaviour with one saved flag and no callbacks.
 */
using UnityEngine;

public class ButtonAnimationReset : StateMachineBehaviour 
{
	bool savedStatus;
}
