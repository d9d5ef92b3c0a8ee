using UnityEngine;

/// <summary>
/// Target of an animation clip's events: forwards each event's string to eventCallback with this
/// object.
/// </summary>
public class AnimationCallback : MonoBehaviour
{
    public System.Action<string, GameObject> eventCallback;

    public void OnAnimationEvent(string param)
    {
        if (eventCallback != null)
        {
            eventCallback(param, gameObject);
        }
    }
}
