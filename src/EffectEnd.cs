/*
 * Declares an Animator state behaviour that overrides no callbacks, so attaching it changes
 * nothing.
 */
using UnityEngine;

public class EffectEnd : StateMachineBehaviour
{
}
