/*
 * Shows a staff skill's description while the pointer is over its icon, growing the tooltip's
 * scale with an easing curve on enter, and shrinking it after a delay on exit. It uses the same
 * fade state machine as the item tooltip, but it tracks the hovered IconBase instead of an id and
 * ends a fade-out at scale zero rather than moving off screen.
 */
using UnityEngine;
using UnityEngine.UI;
using EaseEquations;
using SolneNo.UI_Page;

public class StaffSkillDescTooltip : MonoBehaviour
{
	public Text descText;

	public IconBase currSelectedIconBase;


	public bool isPlaying = false;
	public float fadeDuration = 0.5f;
	public float delayFadeOut = 2f;
	public Ease ease = Ease.EaseOutExpo;

	private float _loopDirection = 1f;
	private RectTransform _selfRT;
	private float _currDelay = 0f;
	private float _deltaTime;
	private float _fadeAniT;
	
	// Use this for initialization
	void Start () 
	{
		_selfRT = transform as RectTransform;
		_selfRT.localScale = Vector3.zero;
		
		_deltaTime = 0f;
		_fadeAniT = 0f;
		_loopDirection = 1f;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(isPlaying)
		{
			if(_loopDirection > 0f)
			{
				_deltaTime += Time.deltaTime * _loopDirection;
				_fadeAniT = _deltaTime/fadeDuration;
				if(_fadeAniT < 0f || _fadeAniT > 1f)
				{
					_fadeAniT = Mathf.Clamp01(_fadeAniT);
					_deltaTime = Mathf.Clamp(_deltaTime, 0f, fadeDuration);
					
					if(_currDelay > 0f)
					{
						_loopDirection = -1f;
					}
					else
					{
						isPlaying = false;
					}
				}
			}
			else
			{
				if(_currDelay > 0f)
				{
					_currDelay -= Time.deltaTime;
					return;
				}
				else
				{
					_deltaTime += Time.deltaTime * _loopDirection;
					_fadeAniT = _deltaTime/fadeDuration;
					if(_fadeAniT < 0f || _fadeAniT > 1f)
					{
						_fadeAniT = Mathf.Clamp01(_fadeAniT);
						_deltaTime = Mathf.Clamp(_deltaTime, 0f, fadeDuration);
						isPlaying = false;
					}
				}
			}
			
			float t = EasingFunction.Easing(0f, 1f, _fadeAniT, ease);
			_selfRT.localScale = Vector3.one * t;
		}
	}
	

	public void OnPointerEnterIcon(IconBase iconBase)
	{
		// Re-entering the shown icon is ignored; a new icon restarts growth from the current
		// scale.
		if(currSelectedIconBase != iconBase)
		{
			StaffSkillData data = (StaffSkillData)iconBase.iconData;
			if(data != null)
			{
				currSelectedIconBase = iconBase;
				descText.text = data.GetSkillDesc();
				_loopDirection = 1f;
				_currDelay = 0f;
				isPlaying = true;
			}
		}
	}
	
	public void OnPointerExitIcon(IconBase iconBase)
	{
		// The selection is cleared at once, so re-entering the same icon during the delay starts
		// growing again.
		if(currSelectedIconBase == iconBase)
		{
			if(isPlaying)
			{
				_currDelay = delayFadeOut;
				currSelectedIconBase = null;
			}
			else
			{
				_loopDirection = -1f;
				_currDelay = delayFadeOut;
				isPlaying = true;
				currSelectedIconBase = null;
			}
		}
	}
	
	/// <summary>
	/// Replaces any enter or exit callbacks the icon already had.
	/// </summary>
	public void SetupListener(IconBase iconBase)
	{
		iconBase.enterCallback = OnPointerEnterIcon;
		iconBase.exitCallback = OnPointerExitIcon;
	}
}
