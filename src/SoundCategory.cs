/*
 * Five sound categories with fixed values 0 to 4, Player through Cartoon.
 */
using UnityEngine;

public enum SoundCategory
{
    Player      = 0,
    Feedback    = 1,
    GUI_Button  = 2,
    GUI_Event   = 3,
    Cartoon     = 4,
}
