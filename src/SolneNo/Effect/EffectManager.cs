/*
 * Singleton that spawns touch effects on the UI and builds render-texture views of particle effect
 * prefabs loaded from Resources. Outside a match, Update turns a new touch or a left mouse press
 * into a self-destroying gear effect placed on the root canvas. loadEffectRenderTexture
 * instantiates an effect, spaces it along x, and attaches its own camera that renders into its own
 * RenderTexture. It caches the result by name in _listEffect and records the requesting holders in
 * _listRenderTexHolder. clear, also called by init, hides those holders, destroys the cached
 * effects and empties both lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolneNo.Effect
{
    public class EffectManager : Singleton<EffectManager>
    {
        /// <summary>
        /// Folders relative to Resources: effect prefabs sit under Effect/Prefab/, and the camera
        /// and RenderTexture assets sit directly under Effect/.
        /// </summary>
        private static string effectsPath = "Effect/Prefab/";
        private static string effectResourcesPath = "Effect/";

        /// <summary>
        /// Set only through changeInMatchStatus. While it is true, Update spawns no touch effects.
        /// </summary>
        private bool _isInMatch;
        /// <summary>
        /// Cache that isExistEffect searches by full name. Its count also sets the x offset of the
        /// next effect added.
        /// </summary>
        public List<EffectRenderTexture> _listEffect = new List<EffectRenderTexture>();
        /// <summary>
        /// Holders that requested a texture. clear only deactivates them; it does not destroy them.
        /// </summary>
        public List<GameObject> _listRenderTexHolder = new List<GameObject>();
        private Canvas _canvas;

        #region GET SET		----------------------------------
        /// <summary>
        /// Finds and caches a canvas, preferring the first root canvas found and falling back to
        /// the first canvas. With no canvas in the scene it stays null and the search repeats on
        /// the next access, as it does after the cached canvas is destroyed.
        /// </summary>
        private Canvas canvas
        {
            get
            {
                if (_canvas == null)
                {
                    Canvas[] cs = FindObjectsOfType<Canvas>();

                    if (cs != null && cs.Length > 0)
                    {
                        for (int i = 0; i < cs.Length; i++)
                        {
                            if (cs[i].isRootCanvas)
                            {
                                _canvas = cs[i];
                                break;
                            }
                        }
                        if (_canvas == null)
                        {
                            _canvas = cs[0];
                        }
                    }
                }

                return _canvas;
            }
        }

        private void Update()
        {
            if (canvas != null && !_isInMatch)
            {
                // A touch takes priority. Whenever any touch exists, the method returns after
                // checking it, so the mouse is not checked in that frame.
                if (Input.touchCount > 0)
                {
                    Touch tch = Input.GetTouch(0);
                    if (tch.phase == TouchPhase.Began)
                    {
                        touchEffect(canvas.transform, tch.position);
                    }
                    return;
                }
                if (Input.GetMouseButtonDown(0))
                {
                    touchEffect(canvas.transform, Input.mousePosition);
                }
            }
        }

        #endregion

        /// <summary>
        /// The screen point is converted using the canvas's worldCamera. If the point cannot be
        /// mapped into the canvas rectangle, no effect is spawned.
        /// </summary>
        private void touchEffect(Transform parent, Vector2 inputPos)
        {
            Vector2 localPoint;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, inputPos, canvas.worldCamera, out localPoint))
            {
                // This prefab sits directly in Effect/Prefab/, not in a per-effect subfolder the
                // way loadEffect expects.
                GameObject goEffect = loadEffectByPath(effectsPath + "touchEffect_Gear");
                if (goEffect != null)
                {
                    // Assigning transform.parent keeps the world position, so the local position,
                    // rotation and scale are reset right after.
                    goEffect.transform.parent = parent;
                    goEffect.transform.localPosition = localPoint;
                    goEffect.transform.localRotation = Quaternion.identity;
                    goEffect.transform.localScale = Vector3.one;
                    goEffect.AddComponent<AutoDestroyParticleEffect>();
                }
            }
        }

        #region Method 		----------------------------------
        public void changeInMatchStatus(bool isInMatch)
        {
            _isInMatch = isInMatch;
        }

        public void init()
        {
            clear();
        }

        /// <summary>
        /// Order: holders are hidden first, then each cached effect is destroyed, then both lists
        /// are emptied. Afterwards the x offsets for new effects start again at 500.
        /// </summary>
        public void clear()
        {
            foreach (GameObject go in _listRenderTexHolder)
            {
                if (go != null)
                {
                    go.SetActive(false);
                }
            }

            foreach (EffectRenderTexture effect in _listEffect)
            {
                effect.DestroyEffect();
            }

            _listRenderTexHolder.Clear();
            _listEffect.Clear();
        }

        /// <summary>
        /// Load Effect
        /// </summary>
        public GameObject loadEffect(string effectName, bool isBackEffect = false)
        {
            // Builds folder/name/fullName. For example, "Boom" with isBackEffect gives
            // "Effect/Prefab/Boom/BoomB". Every call returns a new instance; nothing is cached.
            string _name = effectName;
            string _fullName = isBackEffect ? effectName + "B" : effectName;

            return loadEffectByPath(effectsPath + _name + "/" + _fullName);
        }

        /// <summary>
        /// Load RenderTexture
        /// 不建議使用這種方式,建議分開取得Texture與Mesh自己調整
        /// </summary>
        public RenderTexture loadEffectRenderTexture(string effectName, GameObject renderTexHolder, bool isBackEffect = false)
        {
            string _name = effectName;
            string _fullName = isBackEffect ? effectName + "B" : effectName;

            EffectRenderTexture _effectRenderTexture;
            // The cache key is the full name, so "Boom" and "BoomB" are separate entries. A repeat
            // request returns the cached texture without instantiating anything.
            if (!isExistEffect(_fullName, out _effectRenderTexture))
            {
                GameObject _prefab = loadEffectByPath(effectsPath + _name + "/" + _fullName);
                if (_prefab == null)
                {
                    return null;
                }

                // Each cached effect gets its own camera instance and its own copy of the
                // RenderTexture asset.
                GameObject _cameraGO = Object.Instantiate(Resources.Load(effectResourcesPath + "EffectCamera")) as GameObject;
                Camera _effectCamera = _cameraGO.GetComponent<Camera>();
                RenderTexture _effectRenderTex = Object.Instantiate(Resources.Load(effectResourcesPath + "EffectRenderTexture")) as RenderTexture;

                int _effectCount = _listEffect.Count + 1;

                // The n-th cached effect is placed at x = 500·n. For example, with two effects
                // already cached, the third goes to x = 1500, so effects stay 500 units apart.
                _prefab.transform.localPosition = new Vector3(500 * _effectCount, 0, 0);
                _prefab.transform.localRotation = Quaternion.identity;
                _prefab.transform.localScale = Vector3.one;
                EffectProperty propertyScript = _prefab.GetComponent<EffectProperty>();
                // A prefab without EffectProperty gets one, which brings the default camera offset
                // of (0, 0, -5).
                if (propertyScript == null)
                {
                    propertyScript = _prefab.AddComponent<EffectProperty>();
                }

                // Parenting the camera to the effect makes it follow the effect. It is also
                // destroyed together with effectGO in DestroyEffect.
                _effectCamera.transform.parent = _prefab.transform;
                _effectCamera.transform.localPosition = propertyScript.renderTextureCameraPosition;
                _effectCamera.transform.localRotation = Quaternion.identity;
                _effectCamera.transform.localScale = Vector3.one;
                _effectCamera.targetTexture = _effectRenderTex;

                _effectRenderTexture = new EffectRenderTexture(_fullName, _effectRenderTex, _prefab);
                _listEffect.Add(_effectRenderTexture);
            }

            // The holder is recorded even when the effect was already cached. A holder that is
            // already recorded is not added again.
            if (!_listRenderTexHolder.Contains(renderTexHolder))
            {
                _listRenderTexHolder.Add(renderTexHolder);
            }

            return _effectRenderTexture.renderTex;
        }

        /// <summary>
        /// Load From Resource.Effect/Prefab
        /// </summary>
        private GameObject loadEffectByPath(string path)
        {
            // Resources.Load gives null for a missing path, and in that case this returns null
            // instead of instantiating.
            Object _prefab = Resources.Load(path);
			if (_prefab != null)
            {
                return Object.Instantiate(_prefab) as GameObject;
            }

            return null;
        }

        /// <summary>
        /// Linear search that returns the first cached entry with an exactly equal name.
        /// </summary>
        private bool isExistEffect(string fullEffectName, out EffectRenderTexture effectRenderTexture)
        {
            foreach (EffectRenderTexture effect in _listEffect)
            {
                if (effect.name == fullEffectName)
                {
                    effectRenderTexture = effect;
                    return true;
                }
            }

            effectRenderTexture = null;
            return false;
        }
        #endregion
    }
}
