// Stand-in for the UI control library that the scripts used: text labels, buttons, text fields, bars,
// panels and scroll lists as plain components. Nothing is drawn; a tap is delivered with Tap().
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>What a pointer did to a control, as handed to input delegates.</summary>
public struct POINTER_INFO
{
	public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, MOVE, MOVE_OFF, RELEASE_OFF, DRAG }

	public INPUT_EVENT evt;
	public AutoSpriteControlBase targetObj;
}

public delegate void UIInputDelegate(ref POINTER_INFO ptr);

/// <summary>A text label.</summary>
public class SpriteText : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	public void SetColor(Color c)
	{
		color = c;
	}
}

/// <summary>
/// Base of the controls: input delegates, a visual state index and a text, shown by spriteText (by default
/// the SpriteText on the control's object or below it; kept in the control when it has none).
/// </summary>
public class AutoSpriteControlBase : MonoBehaviour
{
	public string text = "";
	public SpriteText spriteText;
	public int state;
	UIInputDelegate mInputDelegate;

	public string Text
	{
		get { return Label() != null ? spriteText.Text : text; }
		set
		{
			if (Label() != null)
				spriteText.Text = value;
			else
				text = value;
		}
	}

	SpriteText Label()
	{
		if (spriteText == null)
			spriteText = GetComponentInChildren<SpriteText>();
		return spriteText;
	}

	public void AddInputDelegate(UIInputDelegate del)
	{
		mInputDelegate += del;
	}

	public void RemoveInputDelegate(UIInputDelegate del)
	{
		mInputDelegate -= del;
	}

	public void SetInputDelegate(UIInputDelegate del)
	{
		mInputDelegate = del;
	}

	/// <summary>Shows the state with that index (0 is the normal look).</summary>
	public virtual void SetState(int s)
	{
		state = s;
	}

	/// <summary>Nothing is clipped here, so there is nothing to undo.</summary>
	public void Unclip()
	{
	}

	protected virtual bool IsDisabled
	{
		get { return false; }
	}

	/// <summary>A finger tap: PRESS then TAP, unless the control is disabled or its object inactive.</summary>
	public void Tap()
	{
		if (IsDisabled || !gameObject.activeInHierarchy)
			return;
		Send(POINTER_INFO.INPUT_EVENT.PRESS);
		Send(POINTER_INFO.INPUT_EVENT.TAP);
	}

	void Send(POINTER_INFO.INPUT_EVENT evt)
	{
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = evt;
		ptr.targetObj = this;
		OnInput(ref ptr);
		if (mInputDelegate != null)
			mInputDelegate(ref ptr);
	}

	/// <summary>The control's own reaction to input, before the delegates hear of it.</summary>
	protected virtual void OnInput(ref POINTER_INFO ptr)
	{
	}
}

/// <summary>A button; on a tap it calls methodToInvoke on scriptWithMethodToInvoke.</summary>
public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED }

	public CONTROL_STATE m_ctrlState;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";

	public CONTROL_STATE controlState
	{
		get { return m_ctrlState; }
	}

	public void SetControlState(CONTROL_STATE s)
	{
		m_ctrlState = s;
		SetState((int)s);
	}

	protected override bool IsDisabled
	{
		get { return m_ctrlState == CONTROL_STATE.DISABLED; }
	}

	protected override void OnInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP || scriptWithMethodToInvoke == null || string.IsNullOrEmpty(methodToInvoke))
			return;
		for (Type t = scriptWithMethodToInvoke.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(methodToInvoke, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m != null)
			{
				m.Invoke(scriptWithMethodToInvoke, BindingFlags.DoNotWrapExceptions, null, null, null);
				return;
			}
		}
		Debug.LogError("UIButton " + name + ": no method " + methodToInvoke + " on " + scriptWithMethodToInvoke.GetType().Name);
	}
}

/// <summary>A text entry field; typing sets Text.</summary>
public class UITextField : AutoSpriteControlBase
{
}

/// <summary>A slider showing Value (0..1).</summary>
public class UISlider : AutoSpriteControlBase
{
	public float defaultValue;

	public float Value
	{
		get { return defaultValue; }
		set { defaultValue = Mathf.Clamp01(value); }
	}
}

/// <summary>A bar of the given width filled to Value (0..1).</summary>
public class UIProgressBar : AutoSpriteControlBase
{
	public float width = 1f;
	public float value;

	public float Value
	{
		get { return value; }
		set { this.value = Mathf.Clamp01(value); }
	}
}

/// <summary>A panel that is brought in and dismissed by activating and deactivating its object.</summary>
public class UIPanel : MonoBehaviour
{
	public void BringIn()
	{
		gameObject.SetActive(true);
	}

	public void Dismiss()
	{
		gameObject.SetActive(false);
	}
}

/// <summary>An entry of a scroll list.</summary>
public interface IUIListObject
{
	int Index { get; }
}

/// <summary>The component that makes an object an item of a scroll list.</summary>
public class UIListItemContainer : AutoSpriteControlBase, IUIListObject
{
	public int Index { get; internal set; }

	/// <summary>Nothing to collect here: the item has no drawn parts to clip.</summary>
	public void ScanChildren()
	{
	}
}

/// <summary>
/// A row of items along x: item i stands at the list's position plus (i - scrolled index) * itemSpacing,
/// so the item scrolled to stands at the list's position. Scrolling to an item takes the given time.
/// </summary>
public class UIScrollList : MonoBehaviour
{
	public float itemSpacing = 10f;
	public GameObject[] sceneItems = new GameObject[0];
	List<UIListItemContainer> mItems = new List<UIListItemContainer>();
	int mSelected = -1;
	// scrolled index (fractional while moving), and the running scroll
	float mPos, mFrom, mTo, mTime, mDuration;

	void Start()
	{
		if (sceneItems == null)
			return;
		foreach (GameObject go in sceneItems)
			if (go != null && !mItems.Contains(go.GetComponent<UIListItemContainer>()))
				AddItem(go);
	}

	void Update()
	{
		if (mDuration <= 0f)
			return;
		mTime += Time.deltaTime;
		float t = Mathf.Clamp01(mTime / mDuration);
		mPos = mFrom + (mTo - mFrom) * t;
		if (t >= 1f)
			mDuration = 0f;
		RepositionItems();
	}

	public int Count
	{
		get { return mItems.Count; }
	}

	public IUIListObject GetItem(int index)
	{
		return index >= 0 && index < mItems.Count ? mItems[index] : null;
	}

	/// <summary>0 at the first item, 1 at the last.</summary>
	public float ScrollPosition
	{
		get { return mItems.Count > 1 ? mPos / (mItems.Count - 1) : 0f; }
	}

	/// <summary>The item at the current scroll position, null when the list is empty.</summary>
	public IUIListObject SnappedItem
	{
		get { return GetItem(Mathf.RoundToInt(mPos)); }
	}

	public void AddItem(GameObject item)
	{
		AddItem(item.GetComponent<UIListItemContainer>());
	}

	public void AddItem(IUIListObject item)
	{
		InsertItem(item, mItems.Count, false);
	}

	public void InsertItem(IUIListObject item, int position, bool doEase)
	{
		UIListItemContainer c = (UIListItemContainer)item;
		if (c == null)
			return;
		c.transform.parent = transform;
		mItems.Insert(Mathf.Clamp(position, 0, mItems.Count), c);
		RepositionItems();
	}

	public void RemoveItem(int index, bool destroy)
	{
		UIListItemContainer c = mItems[index];
		mItems.RemoveAt(index);
		if (destroy)
			Destroy(c.gameObject);
		RepositionItems();
	}

	public void ClearList(bool destroy)
	{
		if (destroy)
			foreach (UIListItemContainer c in mItems)
				if (c != null)
					Destroy(c.gameObject);
		mItems.Clear();
		mPos = 0f;
		mDuration = 0f;
		mSelected = -1;
	}

	public void ScrollToItem(int index, float scrollTime)
	{
		if (index < 0 || index >= mItems.Count)
			return;
		if (scrollTime <= 0f)
		{
			mPos = index;
			mDuration = 0f;
			RepositionItems();
			return;
		}
		mFrom = mPos;
		mTo = index;
		mTime = 0f;
		mDuration = scrollTime;
	}

	public void ScrollToItem(IUIListObject item, float scrollTime)
	{
		ScrollToItem(mItems.IndexOf(item as UIListItemContainer), scrollTime);
	}

	/// <summary>Jumps to a position between 0 (first item) and 1 (last item).</summary>
	public void ScrollListTo(float pos)
	{
		mPos = Mathf.Clamp01(pos) * Mathf.Max(0, mItems.Count - 1);
		mDuration = 0f;
		RepositionItems();
	}

	/// <summary>Marks the item with that index as the selected one.</summary>
	public void SetSelectedItem(int index)
	{
		mSelected = index;
	}

	public IUIListObject SelectedItem
	{
		get { return GetItem(mSelected); }
	}

	/// <summary>Numbers the items and lays them out around the current scroll position.</summary>
	public void RepositionItems()
	{
		mItems.RemoveAll(c => c == null);
		mPos = Mathf.Clamp(mPos, 0f, Mathf.Max(0, mItems.Count - 1));
		for (int i = 0; i < mItems.Count; i++)
		{
			mItems[i].Index = i;
			mItems[i].transform.position = transform.position + Vector3.right * ((i - mPos) * itemSpacing);
		}
	}
}
