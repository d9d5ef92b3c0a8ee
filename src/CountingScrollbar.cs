using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fill bar on the Scrollbar of the same object: after delay it counts its size from "from" to
/// "to"; setting "to" starts a new count.
/// </summary>
public class CountingScrollbar : MonoBehaviour
{
    public float duration = 0.5f;
    public float delay;
    public float from;

    private float _to;
    private float _time;
    private Scrollbar _scrollbar;
    private RectTransform _rectTransform;

    public RectTransform rectTransform
    {
        get
        {
            if (_rectTransform == null)
            {
                _rectTransform = GetComponent<RectTransform>();
            }
            return _rectTransform;
        }
    }

    public float to
    {
        get { return _to; }
        set
        {
            _to = value;
            _time = -delay;
            enabled = true;
        }
    }

    void Awake()
    {
        _scrollbar = GetComponent<Scrollbar>();
    }

    void Update()
    {
        _time += Time.deltaTime;
        if (_time < 0f)
        {
            return;
        }
        float t = duration > 0f ? Mathf.Clamp01(_time / duration) : 1f;
        if (_scrollbar != null)
        {
            _scrollbar.size = Mathf.Lerp(from, _to, t);
        }
        if (t >= 1f)
        {
            enabled = false;
        }
    }
}
