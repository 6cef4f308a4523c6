using UnityEngine;

/// <summary>
/// Has no members. VeldeRiaNotifications only holds a reference of this type.
/// </summary>
public class PushNotificationsIOS : MonoBehaviour
{
}
