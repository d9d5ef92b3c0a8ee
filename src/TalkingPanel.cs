/*
 * Types a dialogue message into a UI Text one visible character at a time while keeping Unity
 * rich-text markup balanced. InputText stores the message and starts typing. Update then calls
 * UpdateText on a fixed unscaled-time tick. UpdateText advances the visible length, lets
 * CheckForRichText jump over any tags at the new position while tracking which tags are open, and
 * appends closing tags for those still open. When the length reaches the end,
 * updateTextEndCallback fires and the next-step prompt appears; SkipText shows the full message at
 * once.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TalkingPanel : MonoBehaviour
{
    private float _timePassed;
    private Text _textMessage;
    private Text _textNextStep;
    /// <summary>
    /// Index into _stringMessage up to which characters are shown; after each advance, recognised
    /// tags starting there are skipped as a whole.
    /// </summary>
    private int lenght; //目前打字長度
    private string _stringMessage; //目前打字的內容
    public System.Action updateTextEndCallback;
    /// <summary>
    /// True from InputText until the tick that reaches the end of the message; UpdateText does
    /// nothing while it is false, so Update is harmless before the first InputText.
    /// </summary>
    private bool _isUpdateText;
    public bool isUpdateText {
        get { return _isUpdateText;}
    }
    /// <summary>
    /// Tick length in unscaled seconds, about 1/30, so typing ignores Time.timeScale; because
    /// _timePassed is reset to zero rather than reduced, at most one character is added per frame
    /// and the real rate depends on frame rate.
    /// </summary>
    private float duration = 0.033333335f;
    /// <summary>
    /// Works as a stack of open tags in the order they were opened; a closing tag removes the most
    /// recent matching entry, and UpdateText closes the entries from last to first.
    /// </summary>
    public List<RichTextType> richTextElementList = new List<RichTextType>(); //打字空格打到現在影響中的RichText
    public enum RichTextType
    {
        TextBold = 0,
        TextItalic = 1,
        TextSize = 2,
        TextColor = 3
    }
    private void Awake() {
        // Both children must exist under exactly these names, since GetComponent is called on the
        // Find results without a check.
        _textMessage = transform.Find("TextMessage").GetComponent<Text>();
        _textNextStep = transform.Find("TextNextStep").GetComponent<Text>();
    }
    private void Start() {
        // From() makes the prompt start at local y -75 and move to its placed y over 0.5 s;
        // SetUpdate(true) runs it on unscaled time like the typing, and SetLoops(-1) repeats it
        // forever.
        _textNextStep.transform.DOLocalMoveY(-75f, 0.5f).From().SetUpdate(true).SetLoops(-1);
    }
    private void Update() {
        if (_timePassed < duration) {
            _timePassed += Time.unscaledDeltaTime;
        }
        else{
            _timePassed = 0f;
            UpdateText();
        }
    }
    private void UpdateText() {
        if (_isUpdateText) {
            // Worked example: for "a<b>c</b>", InputText leaves lenght 0; tick one moves to 1,
            // finds "<b>", pushes Bold and jumps to 4, showing "a<b></b>"; tick two moves to 5,
            // finds "</b>", pops Bold and jumps to 9, the full length, so typing finishes.
            lenght ++;
            CheckForRichText();
            if (lenght >= _stringMessage.Length) {
                if (updateTextEndCallback != null) {
                    updateTextEndCallback();
                }
                // The clamp keeps Substring in range when lenght has gone past the end, e.g. after
                // SkipText set it to the length and the increment above added one more.
                lenght = _stringMessage.Length;
                _isUpdateText = false;
                // The full message already holds its own closing tags, so the open-tag list is
                // emptied before the loop below appends anything.
                richTextElementList.Clear();
                _textNextStep.gameObject.SetActive(true);
            }
            _textMessage.text = _stringMessage.Substring(0, lenght);//打字內容
            // Walks backwards so nested tags close innermost first, e.g. open [Bold, Color]
            // produces "</color></b>".
            for (int i = richTextElementList.Count - 1; i >= 0 ; i--)
            {
                switch (richTextElementList[i])
                {
                    case RichTextType.TextBold:
                    _textMessage.text += "</b>";
                    break;
                    case RichTextType.TextItalic:
                    _textMessage.text += "</i>";
                    break;
                    case RichTextType.TextSize:
                    _textMessage.text += "</size>";
                    break;
                    case RichTextType.TextColor:
                    _textMessage.text += "</color>";
                    break;
                }
            }
        }
    }
    public void InputText(string textMessage , string textNextStep) {
        _stringMessage = textMessage;
        lenght = 0;
        _isUpdateText = true;
        // A fresh list, so tags left open by an unfinished previous message do not carry over.
        richTextElementList = new List<RichTextType>();
        // Skips tags at the very start so the first tick already shows a visible character.
        CheckForRichText();
        _textNextStep.text = textNextStep;
        _textNextStep.gameObject.SetActive(false);
    }
    /// <summary>
    /// InputText must have run first, since _stringMessage is read directly; if typing was still
    /// running, the next tick passes the end, fires updateTextEndCallback, stops typing and shows
    /// the next-step prompt.
    /// </summary>
    public void SkipText() {
        richTextElementList.Clear();
        _textMessage.text = _stringMessage;
        lenght = _stringMessage.Length;
    }
    /// <summary>
    /// Consumes a run of consecutive tags at lenght. Each pass tests the remaining text for one
    /// known opening or closing tag, updates richTextElementList and advances past it. The loop
    /// ends when no known tag starts there, including at the end of the message where the remaining
    /// text is empty. A closing tag with no matching open entry is still skipped.
    /// </summary>
    private void CheckForRichText() {
        if (lenght < _stringMessage.Length) {
            bool isFind = true;
            while (isFind) {
                isFind = false;
                string subjectString = _stringMessage.Substring(lenght);
                if (subjectString.StartsWith("<b>")) {
                    richTextElementList.Add(RichTextType.TextBold);
                    lenght += 3;
                    isFind = true;
                    continue;
                }
                if (subjectString.StartsWith("</b>")) {
                    for (int i = richTextElementList.Count - 1; i >= 0 ; i--)
                    {
                        if (richTextElementList[i] == RichTextType.TextBold) {
                            richTextElementList.RemoveAt(i);
                            break;
                        }
                    }
                    lenght += 4;
                    isFind = true;
                    continue;
                }
                if (subjectString.StartsWith("<i>")) {
                    richTextElementList.Add(RichTextType.TextItalic);
                    lenght += 3;
                    isFind = true;
                    continue;
                }
                if (subjectString.StartsWith("</i>")) {
                    for (int i = richTextElementList.Count - 1; i >= 0 ; i--)
                    {
                        if (richTextElementList[i] == RichTextType.TextItalic) {
                            richTextElementList.RemoveAt(i);
                            break;
                        }
                    }
                    lenght += 4;
                    isFind = true;
                    continue;
                }
                // Tag length runs to the first '>': for "<size=20>" the '>' is at index 8, so
                // lenght moves 9; without any '>' count stays 5 and only six characters are
                // skipped.
                if (subjectString.StartsWith("<size=")) {
                    int count = 5;
                    for(int i = count ; i < subjectString.Length ; i++) {
                        if (subjectString[i] == '>') {
                            count = i;
                            break;
                        }
                    }
                    richTextElementList.Add(RichTextType.TextSize);
                    lenght += count + 1;
                    isFind = true;
                    continue;
                }
                if (subjectString.StartsWith("</size>")) {
                    for (int i = richTextElementList.Count - 1; i >= 0 ; i--)
                    {
                        if (richTextElementList[i] == RichTextType.TextSize) {
                            richTextElementList.RemoveAt(i);
                            break;
                        }
                    }
                    lenght += 7;
                    isFind = true;
                    continue;
                }
                // Same scan as for size: "<color=red>" finds '>' at index 10 and advances 11.
                if (subjectString.StartsWith("<color=")) {
                    int count = 5;
                    for(int i = count ; i < subjectString.Length ; i++) {
                        if (subjectString[i] == '>') {
                            count = i;
                            break;
                        }
                    }
                    richTextElementList.Add(RichTextType.TextColor);
                    lenght += count + 1;
                    isFind = true;
                    continue;
                }
                if (subjectString.StartsWith("</color>")) {
                    for (int i = richTextElementList.Count - 1; i >= 0 ; i--)
                    {
                        if (richTextElementList[i] == RichTextType.TextColor) {
                            richTextElementList.RemoveAt(i);
                            break;
                        }
                    }
                    lenght += 8;
                    isFind = true;
                    continue;
                }
            }
        }
    }}
