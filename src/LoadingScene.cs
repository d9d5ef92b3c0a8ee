/*
 * Drives a loading screen: each frame it shows the assigned asset manager's progress as a
 * percentage and rotates localized tips. The first tip key shows at start, then a random later tip
 * replaces it every randomTimer seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using SolneNo.Localization;

public class LoadingScene : MonoBehaviour
{
    public Text progressText;
    public Text tipText;
    public LanguageData tipData;
    public int randomTipIndex;
    public float randomTimer = 5;
    private int _maxTipIndex = 0;

    private float _currentTimer = 0f;

    public float progress
    {
        set
        {
            progressText.text = value + "%";
        }
    }

    private AssetManager _assetManager;
    public AssetManager assetManager
    {
        get { return _assetManager; }
        set
        {
            _assetManager = value;
            progress = 0;
        }
    }

    private void Start()
    {
        randomTipIndex = 0;
        _maxTipIndex = tipData.keysData.Count;
        tipText.text = SolneNo.Localization.Localization.Get(tipData.keysData[0].key);
        _currentTimer = randomTimer;
    }

    void Update()
    {
        if (assetManager != null)
        {
            // Scales the fraction to a whole percent, so 0.456 shows as 46%.
            progress = Mathf.RoundToInt(_assetManager.GetLoadingSceneProgress() * 100);
        }

        _currentTimer -= Time.deltaTime;

        if (_currentTimer <= 0f)
        {
            UpdateTipDisplay();
            _currentTimer = randomTimer;
        }
    }

    private void UpdateTipDisplay()
    {
        // With zero or one tip key there is no later tip to switch to.
        if (_maxTipIndex <= 1)
        {
            return;
        }
        // Integer Range excludes its upper bound, so with 4 keys this picks 1 to 3.
        int nextIndex = UnityEngine.Random.Range(1, _maxTipIndex);
        // With exactly two keys, index 1 is the only choice, so the repeat check is skipped to
        // avoid an endless loop.
        while(nextIndex == randomTipIndex && _maxTipIndex > 2)
        {
            nextIndex = UnityEngine.Random.Range(1, _maxTipIndex);
        }
        randomTipIndex = nextIndex;
        tipText.text = SolneNo.Localization.Localization.Get(tipData.keysData[randomTipIndex].key);
    }
}
