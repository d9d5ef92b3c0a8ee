/*
 * Shows Localization.Get(key) on a sibling Text, or on the InputField that uses that Text, and
 * also runs in edit mode. It refreshes on Start, on each later enable, and whenever Localization
 * selects a language. An empty key is taken from the Text's current text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolneNo.Localization
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    [AddComponentMenu("Dorretra/UI/LocalizePlus")]
    public class UILocalizePlus : MonoBehaviour
    {
        public string key;

        public string value
        {
            set
            {
                // Empty values are ignored. A Text is preferred over an Image. When the Text is an
                // InputField's textComponent, the field's text is set instead so the field keeps
                // it. The Image branch renames the sprite and resizes to native size.
                if (!string.IsNullOrEmpty(value))
                {
                    Text _text = GetComponent<Text>();
                    Image _image = GetComponent<Image>();

                    if (_text != null)
                    {
                        InputField _input = _text.GetComponentInParent<InputField>();
                        if (_input != null && _input.textComponent == _text)
                        {
                            _input.text = value;
                        }
                        else
                        {
                            _text.text = value;
                        }
                    }
                    else if (_image != null)
                    {
                        _image.sprite.name = value;
                        _image.SetNativeSize();
                    }
                }
            }
        }

        /// <summary>
        /// Keeps OnEnable from refreshing before Start, which does the first refresh.
        /// </summary>
        bool mStarted = false;

        void OnEnable()
        {
            if (mStarted)
            {
                OnLocalize();
            }
        }

        void Start()
        {
            mStarted = true;
            OnLocalize();
        }

        public void OnLocalize()
        {
            // The key is captured only once, so later calls keep the original text as the key even
            // after the Text shows a translation.
            if (string.IsNullOrEmpty(key))
            {
                Text _text = GetComponent<Text>();
                if (_text != null)
                {
                    key = _text.text;
                }
            }

            if (!string.IsNullOrEmpty(key))
            {
                value = Localization.Get(key);
            }
        }
    }
}
