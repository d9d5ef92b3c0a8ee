/*
 * Runs a horizontal carousel of UI items laid side by side under this RectTransform, with x = 0 as
 * the centre slot. Dragging shifts every item by the pointer delta. Releasing picks the item
 * nearest the centre and stores its offset in _resetDeltaX, which Update drains over several
 * frames until that item sits at x = 0. With auto-move on, an idle wait of delay seconds calls
 * AutoScrollToNext, which sets the same _resetDeltaX, so drags and auto-scroll share one glide.
 * Every shift goes through UpdateContent, which also rescales and tints items by their distance
 * from the centre and tracks currentIndex.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;

[RequireComponent (typeof(RectTransform))]
public class AutoPositionScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
    
    private RectTransform _rectTransform;
    private System.Action<int> _onStopCallback;
    private System.Action<Button> _onClickCallback;
    private AudioClip _audioClip;
    
    /// <summary>
    /// Remaining offset still to glide. It starts as the target item's x, and Update reduces it as
    /// the content moves. Positive means the content moves left, negative right, and 0 means at
    /// rest.
    /// </summary>
    private float _resetDeltaX;
    private float _minScale;
    private int _spacing;
    private bool _startDrag;
    private bool _autoMove;
    /// <summary>
    /// Seconds spent idle at rest, clamped at delay so the equality test in Update can succeed.
    /// </summary>
    private float _delayPass;
    /// <summary>
    /// Set when an auto-scroll starts. Once the offset is drained it is cleared and _delayPass is
    /// zeroed, so the next idle wait only begins after the motion ends.
    /// </summary>
    private bool _onMove;
    /// <summary>
    /// When less than this many units of offset remain, Update snaps the rest in one frame instead
    /// of stepping.
    /// </summary>
    private float minDistance = 20;
    private int currentIndex = 0;
    /// <summary>
    /// Either +1 or -1. AutoScrollToNext flips it at either end, so with three items auto-scroll
    /// visits 0, 1, 2, 1, 0, 1.
    /// </summary>
    private int direction = 1;

    private List<GameObject> _listGO = new List<GameObject>();
    
    private float _moveFactor = 1f;

    private float delay = 4f;
    public float moveFactor { set { _moveFactor = value; } }
    public bool autoMove { set { _autoMove = value; } }


    void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
    }

    // Use this for initialization
    void Start ()
    {

    }

    // Update is called once per frame
    void Update ()
    {
        // Nothing glides during a drag, because the drag handlers move the content directly.
        if (!_startDrag)
        {
            if (_resetDeltaX > 0f)
            {
                // The step is applied once per frame and is not scaled by Time.deltaTime, so the
                // glide speed follows the frame rate.
                if (_resetDeltaX >= minDistance)
                {
                    float step = CalulateDistance();
                    _resetDeltaX = _resetDeltaX - step;
                    UpdateContent(-step);
                }
                else
                {
                    // Under minDistance, the content moves by exactly the remainder and stops. The
                    // negative branch uses the same expression, which there moves the content
                    // right.
                    UpdateContent(-_resetDeltaX);
                    _resetDeltaX = 0f;
                    if (_onMove)
                    {
                        _delayPass = 0f;
                        _onMove = false;
                    }
                }
            }
            else if (_resetDeltaX < 0f)
            {
                if (_resetDeltaX <= -minDistance)
                {
                    float step = CalulateDistance();
                    _resetDeltaX = _resetDeltaX + step;
                    UpdateContent(step);
                }
                else
                {
                    UpdateContent(-_resetDeltaX);
                    _resetDeltaX = 0f;
                    if (_onMove)
                    {
                        _delayPass = 0f;
                        _onMove = false;
                    }
                }
            }
            else
            {
                if (_onMove)
                {
                    _delayPass = 0f;
                    _onMove = false;
                }
            }
        }

        // The else branch zeroes the timer whenever auto-move is off, a drag is active or an
        // offset is pending, so the wait only counts while fully at rest.
        if (_autoMove && _resetDeltaX == 0f && !_startDrag)
        {
            if (_delayPass < delay)
            {
                _delayPass += Time.deltaTime;
                if (_delayPass >= delay)
                {
                    _delayPass = delay;
                }
            }

            if (_delayPass == delay && _resetDeltaX == 0f)
            {
                AutoScrollToNext();
                _onMove = true;
            }
        }
        else
        {
            _delayPass = 0f;
        }
    }

    /// <summary>
    /// Applies the first delta, then marks the drag so Update pauses both the glide and the idle
    /// timer. Any pending _resetDeltaX is left in place and replaced later by ResetPosition.
    /// </summary>
    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        if (_listGO.Count > 0)
        {
            UpdateContent(eventData.delta.x * _moveFactor);
            _startDrag = true;
            _onMove = false;
            _delayPass = 0f;
        }
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        if (_listGO.Count > 0)
        {
            UpdateContent(eventData.delta.x * _moveFactor);
        }
    }

    /// <summary>
    /// After the last delta, ResetPosition picks the snap target. _startDrag is cleared afterwards,
    /// so Update starts draining on the next frame.
    /// </summary>
    public virtual void OnEndDrag(PointerEventData eventData)
    {
        if (_listGO.Count > 0)
        {
            UpdateContent(eventData.delta.x * _moveFactor);
            ResetPosition();
            _startDrag = false;
        }
    }

    /// <summary>
    /// Destroys the old items and parents the new ones here at x = spacing * index. It then shifts
    /// all of them by -spacing * stopIndex so that item stopIndex starts at x = 0; for example,
    /// spacing 100 and stopIndex 2 give x = -200, -100, 0, 100. Callbacks and the clip are only
    /// overwritten when non-null, so passing null keeps the earlier ones.
    /// </summary>
    public void SetContent(List<GameObject> listGo, int stopIndex = 0, int spacing = 100, float minScale = 1f, System.Action<int> onStopCallback = null, System.Action<Button> onClickCallback = null, AudioClip audioClip = null)
    {
        foreach (GameObject go in _listGO)
        {
            Destroy(go);
        }
        _listGO.Clear();

        RectTransform rect = GetComponent<RectTransform>();
        
        _minScale = minScale;
        _spacing = spacing;
        int i = 1;
        foreach (GameObject go in listGo)
        {
            RectTransform goRect = go.GetComponent<RectTransform>();
            goRect.SetParent(rect, false);
            goRect.anchoredPosition = new Vector2(spacing * (i - 1), 0);
            _listGO.Add(go);
            i++;
        }

        // This shift may change currentIndex and play the clip set by an earlier call. The
        // assignment below then overrides the index with stopIndex.
        UpdateContent(-spacing * stopIndex);

        currentIndex = stopIndex;

        if (onStopCallback != null)
        {
            _onStopCallback = onStopCallback;
        }

        if (onClickCallback != null)
        {
            _onClickCallback = onClickCallback;
        }

        if (audioClip != null)
        {
            _audioClip = audioClip;
        }
    }
    
    /// <summary>
    /// Moves every item by deltaX truncated toward zero, so a delta of 3.7 moves 3 units. It then
    /// finds the item closest to x = 0. If that item differs from currentIndex, it records the new
    /// index and plays _audioClip through RestaurantAudio.
    /// </summary>
    void UpdateContent(float deltaX)
    {
        GameObject temp = null;
        float min = 0f;
        foreach (GameObject go in _listGO)
        {

            RectTransform goRect = go.GetComponent<RectTransform>();
            goRect.anchoredPosition = new Vector2(goRect.anchoredPosition.x + (int)deltaX, goRect.anchoredPosition.y);
            float distance = Math.Abs(goRect.anchoredPosition.x);

            float scale = 0;
            float alpha = 0;
            if (temp != null)
            {
                if (distance < min)
                {
                    min = distance;
                    temp = go;
                }
            }
            else
            {
                min = distance;
                temp = go;
            }

            
            // Beyond half the viewport width, an item gets minScale and alpha 0.5. Inside it, both
            // rise linearly to 1 at the centre: width 800, minScale 0.6 and distance 100 give
            // scale 0.6 + 0.4 * 300/400 = 0.9 and alpha 0.875.
            if (distance > (_rectTransform.rect.width / 2f))
            {
                scale = _minScale;
                alpha = 0.5f;
            }
            else
            {
                scale = _minScale + (1f - _minScale) * (_rectTransform.rect.width / 2f - distance) / (_rectTransform.rect.width / 2f);
                alpha = 0.5f + (0.5f) * (_rectTransform.rect.width / 2f - distance) / (_rectTransform.rect.width / 2f);
            }
            goRect.localScale = new Vector3(scale, scale);

            if (go.GetComponent<UICharacter>() != null)
            {
                UICharacter uiCharacter = go.GetComponent<UICharacter>();
                // Alpha is applied as a grey level on RGB with opaque alpha, rounded to 1/255
                // steps, so 0.875 becomes 223/255.
                Color loadingColor = new Color(Mathf.Round(255f * alpha) / 255f, Mathf.Round(255f * alpha) / 255f, Mathf.Round(255f * alpha) / 255f, 1f);
                uiCharacter.color = loadingColor;
            }
        }

        // With an empty list, temp stays null and IndexOf returns -1.
        int index = _listGO.IndexOf(temp);
        if (index != currentIndex)
        {
            currentIndex = index;

            if (_audioClip != null)
            {
                RestaurantAudio.Instance.PlaySound(_audioClip, 1f);
            }
        }
    }
    
    /// <summary>
    /// Finds the item nearest x = 0 and sets _resetDeltaX to its x, so Update glides that item to
    /// the centre. The stop callback receives a 1-based index. At least one item is needed, which
    /// OnEndDrag checks.
    /// </summary>
    void ResetPosition()
    {
        GameObject temp = null;
        float min = 0f;
        foreach (GameObject go in _listGO)
        {
            RectTransform goRect = go.GetComponent<RectTransform>();
            float distance = Math.Abs(goRect.anchoredPosition.x);
            if (temp != null)
            {
                if (distance < min)
                {
                    min = distance;
                    temp = go;
                }
            }
            else
            {
                min = distance;
                temp = go;
            }
        }

        
        _resetDeltaX = temp.GetComponent<RectTransform>().anchoredPosition.x;

        currentIndex = _listGO.IndexOf(temp);

        if (_onStopCallback != null)
        {
            _onStopCallback(_listGO.IndexOf(temp) + 1);
        }
        
        Debug.Log("reset Delta X :" + _resetDeltaX);
    }

    /// <summary>
    /// With fewer than two items, no offset is set and currentIndex is left unchanged.
    /// </summary>
    void AutoScrollToNext()
    {
        if (_listGO.Count < 2)
        {
            return;
        }
        if (currentIndex + 1 >= _listGO.Count)
        {
            direction = -1;
        }
        else if (currentIndex == 0)
        {
            direction = 1;
        }

        currentIndex += direction;

        // Targets the next item's current x, reusing the drag-release glide in Update. The stop
        // callback again gets the 1-based currentIndex + 1.
        _resetDeltaX = _listGO[currentIndex].GetComponent<RectTransform>().anchoredPosition.x;

        if (_onStopCallback != null)
        {
            _onStopCallback(currentIndex + 1);
        }
    }
    
    /// <summary>
    /// Steps 10 units per frame while the remaining offset is within half the width, and grow
    /// linearly beyond that. For example, width 800 with 600 remaining gives 10 + 90 * 200/400 =
    /// 55.
    /// </summary>
    float CalulateDistance()
    {
        float step = 10;
        if (Math.Abs(_resetDeltaX) > (_rectTransform.rect.width / 2f))
        {
            step = 10 + 90 * ((Math.Abs(_resetDeltaX) - _rectTransform.rect.width / 2f)) / (_rectTransform.rect.width / 2f);
        }

        return step;
    }

    /// <summary>
    /// Forwards the button to the click callback set in SetContent, if one was given.
    /// </summary>
    public void ButtonClick(Button button)
    {
        if (_onClickCallback != null)
        {
            _onClickCallback(button);
        }
    }
}
