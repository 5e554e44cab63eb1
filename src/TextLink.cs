/*
 * Turns a UI Text whose string carries <a href=...>...</a> tags into plain displayed text, and
 * routes pointer events on the link words to Lua callbacks. Setting text strips the tags and
 * records each link's character range as a range of vertex indices. OnPopulateMesh then turns
 * those ranges into hit rectangles, one per wrapped line. The pointer handlers and the per-frame
 * hover check in Update test the pointer against those rectangles. Sentence ranges, built from
 * sentenceList and richTextIndicesList, are boxed the same way, but a click on one only prints its
 * name.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using SLua;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TextLink : Text, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {
    private struct RichTextIndex {
        public int startIndex;
        public int endIndex;

        public RichTextIndex(int startIndex, int endIndex) {
            this.startIndex = startIndex;
            this.endIndex = endIndex;
        }
    }

    /// <summary>
    /// One link: the vertex range of its visible text, the href value as name, and the rectangles
    /// filled in by OnPopulateMesh.
    /// </summary>
    private class HrefInfo {
        public int startIndex;
        public int endIndex;
        public string name;
        public readonly List<Rect> boxes = new List<Rect>();
    }

    private class Sentence {
        public int startIndex;
        public int endIndex;
        public string name;
        public readonly List<Rect> boxes = new List<Rect>();
    }
    string m_OutputText;
    /// <summary>
    /// Shared by every instance, so GetOutputText clears it before each use.
    /// </summary>
    private static readonly StringBuilder s_TextBuilder = new StringBuilder();
    static readonly StringBuilder s_SentenceBuilder = new StringBuilder();

    private readonly List<HrefInfo> m_HrefInfos = new List<HrefInfo>();
    private readonly List<Sentence> m_Sentences = new List<Sentence>();

    /// <summary>
    /// Group 1 is the href value, which runs up to '&gt;' and holds no whitespace or newline. Group
    /// 2 is the shortest inner text. Singleline lets that text span newlines.
    /// </summary>
    private static readonly Regex s_HrefRegex = new Regex(@"<a href=([^>\n\s]+)>(.*?)(</a>)", RegexOptions.Singleline);

    /// <summary>
    /// Strings queued by TextSentenceAdd and searched for in GetSentenceText. Nothing here clears
    /// this list.
    /// </summary>
    List<string> sentenceList = new List<string>();
    /// <summary>
    /// Spans of rich-text markup, sorted by startIndex, used to shift sentence positions in
    /// GetSentenceText.
    /// </summary>
    List<RichTextIndex> richTextIndicesList = new List<RichTextIndex>();
    /// <summary>
    /// Found in Start and used only by wordPointed. The pointer handlers use the event's
    /// pressEventCamera instead.
    /// </summary>
    Camera uiCamera;
    protected override void OnPopulateMesh(VertexHelper toFill) {
        base.OnPopulateMesh(toFill);
        var verts = new UIVertex();
        foreach (var hrefInfo in m_HrefInfos) {
            hrefInfo.boxes.Clear();
            // Skips links whose first vertex lies beyond the built mesh, so they get no boxes.
            if (hrefInfo.startIndex >= toFill.currentVertCount) {
                continue;
            }
            toFill.PopulateUIVertex(ref verts, hrefInfo.startIndex);
            var pos = verts.position;
            var bounds = new UnityEngine.Bounds(pos, UnityEngine.Vector3.zero);
            for (var i = hrefInfo.startIndex; i < hrefInfo.endIndex; i++) {
                if (i >= toFill.currentVertCount) {
                    break;
                }
                toFill.PopulateUIVertex(ref verts, i);
                pos = verts.position;
                // A vertex left of the box's current left edge is taken as a wrap to a new line.
                // The box built so far is closed and a new one starts at this vertex, so a link
                // split over two lines gets two rectangles.
                if (pos.x < bounds.min.x) {
                    bounds.Expand(2.0f);
                    hrefInfo.boxes.Add(new Rect(bounds.min, bounds.size));
                    bounds = new Bounds(pos, UnityEngine.Vector3.zero);
                }
                else {
                    bounds.Encapsulate(pos);
                }
            }
            // Each link box grows by 2 units in x and y around its centre when it is stored.
            // Sentence boxes get no such padding.
            bounds.Expand(2.0f);
            hrefInfo.boxes.Add(new Rect(bounds.min, bounds.size));
        }

        var verts1 = new UIVertex();
        foreach (var sentence in m_Sentences) {
            sentence.boxes.Clear();
            // Same line-splitting pass as for links, but without the 2-unit padding.
            if (sentence.startIndex >= toFill.currentVertCount) {
                continue;
            }
            toFill.PopulateUIVertex(ref verts1, sentence.startIndex);
            var pos = verts1.position;
            var bounds = new UnityEngine.Bounds(pos, UnityEngine.Vector3.zero);
            for (var i = sentence.startIndex; i < sentence.endIndex; i++) {
                if (i >= toFill.currentVertCount) {
                    break;
                }
                toFill.PopulateUIVertex(ref verts1, i);
                pos = verts1.position;
                if (pos.x < bounds.min.x) {
                    sentence.boxes.Add(new Rect(bounds.min, bounds.size));
                    bounds = new Bounds(pos, UnityEngine.Vector3.zero);
                }
                else {
                    bounds.Encapsulate(pos);
                    var newSize = bounds.size;
                    bounds.size = new UnityEngine.Vector3(newSize.x, newSize.y, newSize.z);
                }
            }
            sentence.boxes.Add(new Rect(bounds.min, bounds.size));
        }
    }

    /// <summary>
    /// Strips each link tag down to its inner text and records where that text lands in the output,
    /// at four vertices per character. Example: "Hi &lt;a href=x&gt;go&lt;/a&gt;!" gives "Hi go!".
    /// The link "go" starts after 3 characters, so startIndex is 3*4=12 and endIndex is
    /// (3+2-1)*4+3=19.
    /// </summary>
    protected virtual string GetOutputText(string outputText) {
        s_TextBuilder.Length = 0;
        m_HrefInfos.Clear();
        var indexText = 0;
        //处理a标签
        foreach (Match match in s_HrefRegex.Matches(outputText)) {
            // Copies the plain text between the previous match and this one.
            s_TextBuilder.Append(outputText.Substring(indexText, match.Index - indexText));
            var hrefIndex = match.Groups[1];
            var hrefInfo = new HrefInfo {
                startIndex = s_TextBuilder.Length * 4,
                endIndex = (s_TextBuilder.Length + match.Groups[2].Length - 1) * 4 + 3,
                name = hrefIndex.Value
            };
            m_HrefInfos.Add(hrefInfo);

            s_TextBuilder.Append(match.Groups[2].Value);
            indexText = match.Index + match.Length;
        }

        // Appends whatever follows the last match, or the whole string when nothing matched.
        s_TextBuilder.Append(outputText.Substring(indexText, outputText.Length - indexText));
        return s_TextBuilder.ToString();
    }

    /// <summary>
    /// Finds the first occurrence of each queued sentence in outputText and stores its vertex range
    /// in m_Sentences. Entries are appended, not replaced. A sentence that is not found is logged
    /// and skipped.
    /// </summary>
    public void GetSentenceText(string outputText) {
        //处理sentence
        for (int i = 0; i < sentenceList.Count; i++) {
            string sentence = sentenceList[i];
            int sentenceStartIndex = outputText.IndexOf(sentence);
            int sentenceEndIndex = 0;
            if (sentenceStartIndex != -1) {
                //补偿富文本<b></b>偏移
                if (richTextIndicesList.Count > 0) {
                    int j = 0;
                    while (j < richTextIndicesList.Count) {
                        if (sentenceStartIndex >= richTextIndicesList[j].startIndex) {
                            sentenceStartIndex += richTextIndicesList[j].endIndex - richTextIndicesList[j].startIndex;
                        } else
                            break;
                        j++;
                    }

                    sentenceEndIndex = sentenceStartIndex + sentence.Length - 1;
                    // Continues from the span where the start scan stopped, since the list is
                    // sorted by startIndex.
                    while (j < richTextIndicesList.Count) {
                        if (sentenceEndIndex >= richTextIndicesList[j].startIndex)
                            sentenceEndIndex += richTextIndicesList[j].endIndex - richTextIndicesList[j].startIndex;
                        else
                            break;
                        j++;
                    }
                } else {
                    sentenceEndIndex = sentenceStartIndex + sentence.Length - 1;
                }
                var sentenceInfo = new Sentence {
                    startIndex = sentenceStartIndex * 4,
                    endIndex = sentenceEndIndex * 4 + 3,
                    name = sentence
                };
                m_Sentences.Add(sentenceInfo);
            } else {
                Debug.LogError("match failed:" + sentence);
            }
        }
    }

    /// <summary>
    /// The getter returns the stripped text. The setter compares value with that stripped text, so
    /// setting the same tagged string again still reprocesses it, because the tagged and stripped
    /// forms differ.
    /// </summary>
    public string text {
        get {
            return base.text;
        }

        set {
            if (base.text != value) {
                m_oriText = value;//注意：这里不能再使用base.text，会导致text.text的链接内容失去超链接属性。
                base.text = GetOutputText(m_oriText);//refresh the cached prepared VertexHelper for the text generation.
            }
        }
    }

    /// <summary>
    /// Raw text as given to the setter, tags included.
    /// </summary>
    public string m_oriText;

    /// <summary>
    /// Collects spans around each &lt;b&gt; and &lt;/b&gt; in outputText, sorts them by startIndex,
    /// then runs GetSentenceText on TTUtil.currentSentenceText.
    /// </summary>
    private void GetRichTextIndex(string outputText) {
        Regex regexBIndex = new Regex(@"<b>");
        foreach (Match matchB in regexBIndex.Matches(outputText)) {
            int index = matchB.Index;
            richTextIndicesList.Add(new RichTextIndex { startIndex = index, endIndex = index + 18 });
        }

        Regex regexEndBIndex = new Regex(@"</b>");
        foreach (Match matchEndB in regexEndBIndex.Matches(outputText)) {
            int index = matchEndB.Index;
            richTextIndicesList.Add(new RichTextIndex { startIndex = index - 8, endIndex = index + 4 });
        }

        //将富文本的startIndex进行排序
        if (richTextIndicesList.Count > 0) {
            richTextIndicesList.Sort((RichTextIndex p1, RichTextIndex p2) => {
                return p1.startIndex.CompareTo(p2.startIndex);
            });
        }

        GetSentenceText(TTUtil.currentSentenceText);
    }

    public void TextSentenceAdd() {
        sentenceList.Add(TTUtil.currentSentence);
    }

    public void OnPointerDown(PointerEventData eventData) {
        Vector2 lp;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out lp);

        // Links are tested before sentences, and the first rectangle that holds the point ends the
        // search.
        foreach (var hrefInfo in m_HrefInfos) {
            var boxes = hrefInfo.boxes;
            for (var i = 0; i < boxes.Count; ++i) {
                if (boxes[i].Contains(lp)) {
                    if (onPointerDown != null)
                        onPointerDown.call(hrefInfo.name, eventData);
                    return;
                }
            }
        }

        foreach (var sentenceInfo in m_Sentences) {
            var boxes = sentenceInfo.boxes;
            for (var i = 0; i < boxes.Count; ++i) {
                if (boxes[i].Contains(lp)) {
                    // A sentence hit only prints its name. No Lua callback is called.
                    print("click the sentence:" + sentenceInfo.name);
                    return;
                }
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData) {
        Vector2 lp;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out lp);

        // Only links are tested here. The Lua callback gets the link name and the event data.
        foreach (var hrefInfo in m_HrefInfos) {
            var boxes = hrefInfo.boxes;
            for (var i = 0; i < boxes.Count; ++i) {
                if (boxes[i].Contains(lp)) {
                    if (onPointerUp != null)
                        onPointerUp.call(hrefInfo.name, eventData);
                    return;
                }
            }
        }
    }

    public LuaFunction onPointerDown;
    public LuaFunction onPointerUp;
    public LuaFunction onBeginDrag;
    public LuaFunction onDrag;
    public LuaFunction onEndDrag;
    public LuaFunction onPointerExitWord;
    public LuaFunction onMouseUp;
    public void OnBeginDrag(PointerEventData eventData) {
        if (onBeginDrag != null)
            onBeginDrag.call(eventData);
    }
    public void OnDrag(PointerEventData eventData) {
        if (onDrag != null)
            onDrag.call(eventData);
    }
    public void OnEndDrag(PointerEventData eventData){
        if (onEndDrag != null)
            onEndDrag.call(eventData);
    }

    protected override void Start() {
        base.Start();
        uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
    }

    void Update() {
        // Fires on every left-button release, wherever the pointer is.
        if (Input.GetMouseButtonUp(0)) {
            if (onMouseUp != null)
                onMouseUp.call();
        }


        // onPointerExitWord fires once, on the first frame the mouse leaves all link boxes after
        // being over one.
        if (wordPointed()) {
            lastFrameWordPointed = true;

        } else {
            if (lastFrameWordPointed) {
                if (onPointerExitWord != null)
                    onPointerExitWord.call();
                lastFrameWordPointed = false;
            }
        }
    }
    /// <summary>
    /// Whether the mouse was over a link box on the previous frame.
    /// </summary>
    bool lastFrameWordPointed;

    /// <summary>
    /// Converts the mouse position with uiCamera and tests it only against link boxes, not sentence
    /// boxes.
    /// </summary>
    public bool wordPointed() {
        Vector2 lp;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, Input.mousePosition, uiCamera, out lp);

        foreach (var hrefInfo in m_HrefInfos) {
            var boxes = hrefInfo.boxes;
            for (var i = 0; i < boxes.Count; ++i) {
                if (boxes[i].Contains(lp)) {
                    return true;
                }
            }
        }
        return false;
    }
}
