/*
 * Each frame hides the object nearest to mScrollTrans and shows all the others.
 */
using UnityEngine;

public class SettingsBlockadeManager : MonoBehaviour {

    public Transform mScrollTrans;
    public GameObject[] mObjects;

    void Update()
    {
        int closest = -1;
        // Squared distances of 1,000,000 or more (1000 units) never match, so then every object
        // stays active.
        float distance = 1000000f;
        float curDist = 0;
        for (int i = 0; i < mObjects.Length; i++)
        {
            curDist = (mObjects[i].transform.position - mScrollTrans.position).sqrMagnitude;
            if (curDist < distance)
            {
                closest = i;
                distance = curDist;
            }
        }
        for (int i = 0; i < mObjects.Length; i++)
        {
            mObjects[i].SetActive(!(i == closest));
        }
	}
}
