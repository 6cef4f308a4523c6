using UnityEngine;

/// <summary>
/// The pitch behind the ball: after a kick each ScrollObject moves from where it started to its
/// mBotPosition in mScrollTime seconds, following the ball; Reset puts them back.
/// </summary>
public class GameplayBackground : MonoBehaviour
{
	public ScrollObject[] mScrollObjects;
	public float mScrollTime = 1f;
	
	static GameplayBackground Instance;
	
	private Vector3[] mStartPositions;
	private float mScrollTimer = -1f;
	
	void Awake()
	{
		Instance = this;
		mStartPositions = new Vector3[mScrollObjects.Length];
		for (int i = 0; i < mScrollObjects.Length; i++)
			mStartPositions[i] = mScrollObjects[i].transform.position;
	}
	
	public static void Reset()
	{
		Instance.mScrollTimer = -1f;
		for (int i = 0; i < Instance.mScrollObjects.Length; i++)
			Instance.mScrollObjects[i].mTrans.position = Instance.mStartPositions[i];
	}
	
	public static void Scroll()
	{
		Instance.mScrollTimer = 0f;
	}
	
	void Update()
	{
		if (mScrollTimer < 0f || mScrollTimer >= mScrollTime)
			return;
		mScrollTimer += Time.deltaTime;
		for (int i = 0; i < mScrollObjects.Length; i++)
			mScrollObjects[i].mTrans.position = Vector3.Lerp(mStartPositions[i], mScrollObjects[i].mBotPosition.position, mScrollTimer / mScrollTime);
	}
}
