/*
 * Forwards the static GameLogic.StartSetNow through a public method on a component instance.
 */
using UnityEngine;

public class StartSetProxy : MonoBehaviour
{
    public void StartSetNow()
    {
        GameLogic.StartSetNow();
    }
}
