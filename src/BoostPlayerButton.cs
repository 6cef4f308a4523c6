/*
 * Holds one button's three state visuals and toggle sounds, and Switch shows the visual that
 * matches a state number.
 */
using UnityEngine;

[System.Serializable]
public class BoostPlayerButton
{
    public AutoSpriteControlBase mButton;

    public GameObject mNotSelected;
    public GameObject mSelected;
    public GameObject mGrey;

    public SoundEffect mToggleOn;
    public SoundEffect mToggleOff;

    /// <summary>
    /// 0 shows mNotSelected, 1 shows mSelected and 2 shows mGrey; any other value hides all three,
    /// and unassigned objects are skipped.
    /// </summary>
    public void Switch(int state)
    {
        if (mNotSelected != null)
        {
            ActiveRecursively.Set(mNotSelected, state == 0 ? true : false);
        }
        if (mSelected != null)
        {
            ActiveRecursively.Set(mSelected, state == 1 ? true : false);
        }
        if (mGrey != null)
        {
            ActiveRecursively.Set(mGrey, state == 2 ? true : false);
        }
    }
}
