/*
 * Adds nothing to the base, so presses reach the base's empty handler.
 */
using UnityEngine;

public class ButtonChangePassword : ButtonAction {
	
	
}
