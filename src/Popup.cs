/*
 * Base popup: on Awake each instance registers in a static array shared by all popups and hides
 * its whole hierarchy, and on destroy it unregisters. Activate and Deactivate only restart the
 * opening or closing clip. PopupManager does the actual showing and hiding.
 */
using UnityEngine;

public class Popup : MonoBehaviour {

	private static Popup[] instances;
	
	private Animation mAnimation;
	public AnimationClip mActivateAnimation;
	public AnimationClip mDeactivateAnimation;
	
	public virtual void Awake()
	{
		if( instances == null)
		{
			instances = new Popup[0];
		}
		AddMe();
		mAnimation = animation;
		ActiveRecursively.Set(gameObject, false);

	}
	
	public virtual void OnDestroy()
	{
		RemoveMe();
	}
	
	protected void AddMe()
	{
		ArrayHelper.AddObjectToArray<Popup>(this, instances, out instances);
	}
	
	protected void RemoveMe()
	{
		ArrayHelper.RemoveObjectFromArray<Popup>(this, instances, out instances);
	}
	
	public virtual void Activate()
	{
		if( mAnimation != null && mActivateAnimation != null)
		{
			// Rewinding first makes a clip that is already playing start again from its first
			// frame.
			mAnimation.Rewind(mActivateAnimation.name);
			mAnimation.Play(mActivateAnimation.name);
		}
	}
	
	public virtual void Deactivate()
	{
		if(mAnimation != null && mDeactivateAnimation != null)
		{
			mAnimation.Rewind(mDeactivateAnimation.name);
			mAnimation.Play(mDeactivateAnimation.name);
		}
	}

}
