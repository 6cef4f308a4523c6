using UnityEngine;

/// <summary>
/// Sets an object and every object below it active or inactive, as the engine's old
/// SetActiveRecursively did.
/// </summary>
public class ActiveRecursively
{
	public static void Set(GameObject go, bool active)
	{
		Transform trans = go.transform;
		for( int i = 0; i < trans.childCount; i++)
		{
			Set(trans.GetChild(i).gameObject, active);
		}
		go.SetActive(active);
	}
}
