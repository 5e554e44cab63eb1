/*
 * Extends ScrollRect so that after a drag the content eases to a page, one GridLayoutGroup cell
 * each. OnEndDrag picks the page from the drag distance, SetTargetPos turns it into a content
 * position, and LateUpdate eases there, then reports the page through delegateIndex and the
 * toggles.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class TTScrollCenter : ScrollRect {
    public Action<int> delegateIndex;
    public Toggle[] toggle;
    /// <summary>
    /// Lerp fraction per second; 7 at 60 frames per second covers about 12% of the remaining gap
    /// each frame.
    /// </summary>
    public float speed = 7.0f;
    public float offset = 50f;

    /// <summary>
    /// While true, LateUpdate does no snapping; it is set by drags, on arrival and by Reset.
    /// </summary>
    bool isDrag;

    float gridSize;
    float spacing;
    float prevPos;
    float curPos;
    int prevIndex;
    int curIndex;
    int childCount;
    Vector2 targetPos;

    protected override void Start()
    {
        base.Start();
        // Without a GridLayoutGroup, gridSize and spacing stay 0.
        GridLayoutGroup grid = content.GetComponent<GridLayoutGroup>();
        if (grid == null)
        {
            Debug.LogError("this is no grid on content");
            return;
        }
        gridSize = vertical ? grid.cellSize.y : grid.cellSize.x;// x width y height
        spacing = vertical ? grid.spacing.y : grid.spacing.x;
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        isDrag = true;
        base.OnBeginDrag(eventData);
        prevPos = vertical ? content.anchoredPosition.y : content.anchoredPosition.x;
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        curPos = vertical ? content.anchoredPosition.y : content.anchoredPosition.x;
        var nodeSize = vertical ? content.sizeDelta.y : content.sizeDelta.x;
        // The + 1 absorbs rounding: 5 cells of 300 with spacing 20 give (1580 + 20 + 1) / 320 = 5.
        childCount = (int)((nodeSize + spacing + 1) / (gridSize + spacing));
        var len = vertical ? prevPos - curPos : curPos - prevPos;
        // E.g. prevPos -650 with a 320 step gives page 2.
        int startPage = Mathf.RoundToInt(Mathf.Abs(prevPos) / (gridSize + spacing));
        prevIndex = curIndex;
        // Positive len leads to the previous page, negative to the next, only past offset; a long
        // drag at the first or last page matches no branch and keeps the old curIndex and
        // targetPos.
        if (len > offset && startPage > 0)
        {
            curIndex = startPage - 1;
            SetTargetPos(startPage - 1, -1);
        }
        else if (len >= 0 && len <= offset)
        {
            curIndex = startPage;
            SetTargetPos(startPage, 0);
        }
        else if (len < (-1.0f) * offset && startPage < childCount - 1)
        {
            curIndex = startPage + 1;
            SetTargetPos(startPage + 1, 1);
        }
        else if (len >= (-1.0f) * offset && len < 0)
        {
            curIndex = startPage;
            SetTargetPos(startPage, 0);
        }

        isDrag = false;
    }

    private void SetTargetPos(int index, int dir = 0)
    {
        // E.g. index 2 with 300 cells and spacing 20 gives -640 on the scroll axis.
        targetPos =
            vertical ?
            new Vector2(content.anchoredPosition.x, (gridSize + spacing) * index * (-1.0f))
            : new Vector2((gridSize + spacing) * index * (-1.0f), content.anchoredPosition.y);
    }
    private void ChangeDot()
    {
        if (delegateIndex != null)
        {
            delegateIndex(curIndex);
        }
        if (toggle.Length > 0)
        {
            for (var i = 0; i < toggle.Length; i++)
            {
                toggle[i].isOn = false;
            }
            toggle[curIndex].isOn = true;
        }
    }
    public void SetSelect(int index)
    {
        SetTargetPos(index, 0);
        isDrag = false;
    }
    public void SetToggle(int len, int index, GameObject go)
    {
        // A positive len only allocates the array; later calls with len 0 or less fill one slot
        // each.
        if (len > 0)
        {
            toggle = new Toggle[len];
            return;
        }
        if (toggle == null || index < 0 || index >= toggle.Length)
        {
            Debug.LogError("toggle length is wrong");
            return;
        }
        var t = go.GetComponent<Toggle>();
        if (t == null)
        {
            Debug.LogError("cant find toggle on gameobject");
            return;
        }
        toggle[index] = t;
    }
    public void Reset()
    {
        prevPos = 0;
        curPos = 0;
        prevIndex = 0;
        curIndex = 0;
        targetPos = Vector2.zero;
        isDrag = true;
        if (vertical)
            SetContentAnchoredPosition(new Vector2(content.anchoredPosition.x, 0));
        else
            SetContentAnchoredPosition(new Vector2(0, content.anchoredPosition.y));
    }
    protected override void LateUpdate()
    {
        if (isDrag) return;
        // Each frame covers speed * deltaTime of the remaining distance, so motion slows near the
        // target.
        SetContentAnchoredPosition(Vector2.Lerp(content.anchoredPosition, targetPos, speed * Time.deltaTime));
        // Within 0.2 units the position snaps exactly, easing stops and indicators update once.
        if (Vector3.Distance(content.anchoredPosition, targetPos) <= 0.2f)
        {
            content.anchoredPosition = targetPos;
            isDrag = true;
            ChangeDot();
        }
    }
}
