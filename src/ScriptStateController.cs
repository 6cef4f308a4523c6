/*
 * Flips mTarget's enabled state once per press of mKey, which defaults to the Menu key.
 */
using UnityEngine;

public class ScriptStateController : MonoBehaviour
{
	public MonoBehaviour mTarget;
	public KeyCode mKey = KeyCode.Menu;
	
	void Update ()
	{
		if (Input.GetKeyDown(mKey))
			mTarget.enabled = !mTarget.enabled;
	}
}
