using UnityEngine;

/// <summary>
/// Shows the child at an index (e.g. the league's marker) and hides its siblings.
/// </summary>
public class IndicateIndex : MonoBehaviour
{
	public void Indicate(int index)
	{
		for( int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(i == index);
		}
	}
}
