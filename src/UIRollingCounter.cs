/*
 * Animates a Text on the same object counting from start to end. After waitTime it adds equal
 * integer steps once per physics step, at most 50 of them, then writes end so the remainder
 * dropped by integer division still shows. Example: 0 to 7 gives 6 steps of 1, showing 1 to 6,
 * then 7.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIRollingCounter : MonoBehaviour
{
    private const int defaultJumpTimes = 50;

    private int result;
    private int jumpTimes;
    private Coroutine rolling;

    private Text text;
    public string textString
    {
        set { text.text = value; }
    }

    private void Awake()
    {
        text = GetComponent<Text>();
    }

    IEnumerator Roll(int start, int end, float waitTime)
    {
        if(start == 0 && end == 0) yield return null;
        result = start;
        text.text = result.ToString();
        yield return new WaitForSeconds(waitTime);
        jumpTimes = Mathf.Max(Mathf.Min(defaultJumpTimes, Mathf.Abs(end - start) - 1), 1);
        int delta = (end - start) / jumpTimes;
        for(int i = 0; i < jumpTimes; i++)
        {
            result += delta;
            text.text = result.ToString();
            yield return new WaitForFixedUpdate();
        }
        result = end;
        text.text = result.ToString();
        StopCoroutine(Roll(start, end, waitTime));
    }

    public void StartRolling(int start, int end, float waitTime)
    {
        if(text != null)
        {
            // Stopping the running coroutine first leaves only one count writing to the text.
            if(rolling != null) StopCoroutine(rolling);
            rolling = StartCoroutine(Roll(start, end, waitTime));
        }
    }
}
