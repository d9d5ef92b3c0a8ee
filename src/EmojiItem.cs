/*
 * Pops up an emoji that scales itself on Start and listens for events from the AnimationCallback
 * on its child named "Animator". On the "EmojiEnd" event it reports itself through callback and
 * then destroys its own GameObject.
 */
using System;
using UnityEngine;

public class EmojiItem : MonoBehaviour
{
    private CanvasGroup _canvasGroup;
    public           Action<EmojiItem>   callback;
    public           AnimationCallback   animationCallback;

    public           Vector3 deltaPosition = Vector3.zero;
    public           float   scale         = 0.3f;

    private Transform _parentTransform;

    public Transform parentTransform
    {
        get {
            return _parentTransform;
        }
        set {
            _parentTransform = value;
        }
    }

    void Start ()
    {
        if (animationCallback == null)
        {
            animationCallback = transform.Find("Animator").GetComponent<AnimationCallback>();
        }

        // Replaces any handler already set on eventCallback.
        animationCallback.eventCallback = OnAnimationEvent;

        GetComponent<RectTransform>().localRotation = Quaternion.identity;
        // scale must be set before Start; the default 0.3 gives localScale (0.3, 0.3, 0.3).
        GetComponent<RectTransform>().localScale    = new Vector3(scale, scale, scale);
    }

    // Update is called once per frame
    void Update ()
    {
    
    }
    
    public void OnAnimationEvent(string param, GameObject gameObject)
    {
        if (param == "EmojiEnd")
        {
            if (callback != null)
            {
                callback.Invoke(this);
            }
            // Runs whether or not callback is set; Unity finishes the destruction at the end of
            // the frame, so the callback still gets a usable object.
            Destroy(this.gameObject);
        }
    }
}
