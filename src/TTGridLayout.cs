/*
 * Lets a few pooled item objects show a long data list inside a scroll view by reusing them.
 * GridInit sizes the content for the data count, GridAddItem places items one cell step apart in
 * ascending index order, and GridStart(true) fixes a world-space mark past the viewport edge and
 * turns recycling on. After that, each scroll change moves at most one item from one end of
 * allItem to the other and gives it the next or previous data index through TTGridItem.Refresh.
 * The other Grid methods resize, redraw or rebuild the pool after the data changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SLua;

/// 动态调整加载器，Grid，WrapContent类似功能
public class TTGridLayout : MonoBehaviour {
    public Vector2 cellSize;// 每个格子的大小
    public Vector2 spacing;// 格子之间的间隔
    public bool isVertical;// 排列方式 横竖
    private float delta;
    private float tempDelta;
    /// <summary>
    /// Axis position where GridAddItem puts the next item: 0 first, then one cell step (cellSize +
    /// spacing) further per item, downward (negative) when vertical.
    /// </summary>
    private float offset;
    /// <summary>
    /// Held in world space, so Refresh compares it with transform.position rather than local
    /// positions.
    /// </summary>
    private Vector2 mark;// 标尺元素
    private bool isBegin;
    private int dataCount;
    /// <summary>
    /// Kept ordered so element 0 holds the lowest data index and the last element the highest; both
    /// Refresh branches rely on this.
    /// </summary>
    private List<TTGridItem> allItem;

    private void Start()
    {
        // 滚动容器
        gameObject.transform.GetComponentInParent<ScrollRect>().onValueChanged.AddListener(OnValueChange);
    }
    /// 拖动滚动容器对象，内部元素会根据移动的数据，刷新，循环使用
    private void OnValueChange(Vector2 v)
    {
        // Before GridStart(true) changes are ignored and delta is not updated.
        if (!isBegin) return;
        // Vertical normalized position runs from 1 at the top to 0 at the bottom, horizontal from
        // 0 at the left; inverting x makes both values fall as the view moves toward later items.
        if (isVertical)
            tempDelta = v.y;
        else
            tempDelta = 1.0f - v.x;
        // A rising value moves the last item to the front; a falling one moves the first item to
        // the end; an unchanged value does nothing.
        if (tempDelta - delta > 0)
        {
            Refresh("last");
        }
        else if (tempDelta - delta < 0)
        {
            Refresh("first");
        }
        delta = tempDelta;
    }

    private void Refresh(string pPos)
    {
        if (pPos == "first")
        {
            // Both branches test the last item against mark: a positive posOffset means it is
            // above the mark (vertical) or left of it (horizontal).
            TTGridItem last = allItem[allItem.Count - 1];
            int lastIndex = last.dataIndex;
            float posOffset = 0;
            if (isVertical)
                posOffset = last.transform.position.y - mark.y;
            else
                posOffset = mark.x - last.transform.position.x;
            // Example: 20 entries, last item index 9 above the mark: the first item becomes index
            // 10 and is placed one cell step past the current last item.
            if (lastIndex < dataCount - 1 && posOffset > 0)
            {
                lastIndex++;
                TTGridItem first = allItem[0];
                allItem.RemoveAt(0);
                first.Refresh(lastIndex);
                if (isVertical)
                    first.transform.localPosition = new Vector3(first.transform.localPosition.x, allItem[allItem.Count - 1].transform.localPosition.y - cellSize.y - spacing.y,
                        first.transform.localPosition.z);
                else
                    first.transform.localPosition = new Vector3(allItem[allItem.Count - 1].transform.localPosition.x + cellSize.x + spacing.x, first.transform.localPosition.y,
                        first.transform.localPosition.z);
                allItem.Add(first);
            }
        }
        else if (pPos == "last")
        {
            TTGridItem last = allItem[allItem.Count - 1];
            int firstIndex = allItem[0].dataIndex;
            float posOffset = 0;
            if (isVertical)
                posOffset = last.transform.position.y - mark.y;
            else
                posOffset = mark.x - last.transform.position.x;
            // Runs when the last item has fallen past the mark and earlier data exists; the last
            // item takes index firstIndex - 1 and goes one cell step before the current first
            // item.
            if (firstIndex > 0 && posOffset < 0)
            {
                firstIndex--;
                allItem.RemoveAt(allItem.Count - 1);
                last.Refresh(firstIndex);
                if (isVertical)
                    last.transform.localPosition = new Vector3(last.transform.localPosition.x, allItem[0].transform.localPosition.y + cellSize.y + spacing.y, last.transform.localPosition.z);
                else
                    last.transform.localPosition = new Vector3(allItem[0].transform.localPosition.x - cellSize.x - spacing.x, last.transform.localPosition.y, last.transform.localPosition.z);
                allItem.Insert(0, last);
            }
        }
    }

    /// 初始化数据
    public void GridInit(int count)
    {
        isBegin = false;
        dataCount = count;
        RectTransform rect = transform as RectTransform;
        Vector2 pos = rect.anchoredPosition;
        if (isVertical)
        {
            // Top (or left) anchor and pivot make the items' offsets run from that edge; the
            // length is one cell step per entry, e.g. cell 100, spacing 10, 20 entries gives 2200.
            rect.anchorMin = new Vector2(rect.anchorMin.x, 1);
            rect.anchorMax = new Vector2(rect.anchorMax.x, 1);
            rect.pivot = new Vector2(rect.pivot.x, 1);
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, (cellSize.y + spacing.y) * dataCount);
            pos = new Vector2(pos.x, 0);
        }
        else
        {
            rect.anchorMin = new Vector2(0, rect.anchorMin.y);
            rect.anchorMax = new Vector2(0, rect.anchorMax.y);
            rect.pivot = new Vector2(0, rect.pivot.y);
            rect.sizeDelta = new Vector2((cellSize.x + spacing.x) * dataCount, rect.sizeDelta.y);
            pos = new Vector2(0, pos.y);
        }
        rect.anchoredPosition = pos;
        offset = 0;
        // Replaces the list, so callers keeping old items must hold the previous reference first,
        // as both reset methods do.
        allItem = new List<TTGridItem>();
    }

    /// 设置取景计数器对象
    private void GridSetMark()
    {
        mark = Vector2.zero;
        GameObject markGameObject = new GameObject("mark");
        markGameObject.AddComponent<RectTransform>();
        markGameObject.transform.SetParent(transform.parent);
        markGameObject.GetComponent<RectTransform>().anchoredPosition = transform.parent.GetComponent<RectTransform>().anchoredPosition;
        RectTransform parent = transform.parent.GetComponent<RectTransform>();
        Vector2 rect = new Vector2(parent.rect.width, parent.rect.height);
        // Measured from the parent's centre, where a new RectTransform is anchored: half the
        // parent's size plus about one cell step to the right and down, e.g. a 400x800 parent, 100
        // cells, 10 spacing gives (310, -505).
        markGameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(mark.x + rect.x * 0.5f + cellSize.x + spacing.x, mark.y - rect.y * 0.5f - cellSize.y - spacing.y * 0.5f);
        mark = markGameObject.transform.position;
        // Outside the editor only the computed position is kept.
        if (!Application.isEditor) Destroy(markGameObject);
    }

    /// 添加Grid元素对象
    public void GridAddItem(Transform tran, int index, LuaFunction luaAction)
    {
        // Each call places the item one cell step after the previous one, so callers add items in
        // ascending index order.
        if (isVertical)
        {
            (tran as RectTransform).anchoredPosition = new Vector2((tran as RectTransform).anchoredPosition.x, offset);
            offset -= cellSize.y + spacing.y;
        }
        else
        {
            (tran as RectTransform).anchoredPosition = new Vector2(offset, (tran as RectTransform).anchoredPosition.y);
            offset += cellSize.x + spacing.x;
        }
        TTGridItem item;
        // Reuses an existing TTGridItem, so re-adding the same objects does not stack components.
        if ((item = tran.GetComponent<TTGridItem>()) == null)
        {
            item = tran.gameObject.AddComponent<TTGridItem>();
        }
        item.dataIndex = index;
        item.callBack = luaAction;
        allItem.Add(item);
        item.Refresh(index);
    }

    /// 开始执行
    public void GridStart(bool b)
    {
        // The mark is computed before enabling, so the first scroll event already has a threshold;
        // false only stops recycling.
        if (b) GridSetMark();
        isBegin = b;
    }

    /// 改变数据
    public void GridChangeData(int count)
    {
        RectTransform rect = transform as RectTransform;
        Vector2 size = rect.sizeDelta;
        // count is a change, not a total: e.g. +5 with cell 100 and spacing 10 adds 550, and a
        // negative count shrinks the content; shown items are redrawn only by GridRefreshAll.
        rect.sizeDelta = isVertical ? new Vector2(size.x, size.y + (cellSize.y + spacing.y) * count) : new Vector2(size.x + (cellSize.x + spacing.x) * count, size.y);
        dataCount += count;
    }

    /// 刷新所有数据
    public void GridRefreshAll()
    {
        for (int i = 0; i < allItem.Count; i++)
        {
            int index = allItem[i].dataIndex;
            if (index <= dataCount - 1)
                allItem[i].Refresh(index);
            else
            {
                // An item whose index is now past the data end is moved in front of the first item
                // with the previous index; with no index before the first, it stays in its slot,
                // hidden, as GridResetFromFirst keeps surplus items.
                TTGridItem first = allItem[i];
                allItem.RemoveAt(i);
                // Example: items showing 12 to 19 when dataCount drops to 18: item 18 becomes 11
                // and item 19 becomes 10, both moved to the front.
                int lastIndex = allItem[0].dataIndex;
                if (lastIndex > 0)
                {
                    lastIndex--;
                    first.Refresh(lastIndex);
                    if (isVertical)
                        first.transform.localPosition = new Vector3(first.transform.localPosition.x, allItem[0].transform.localPosition.y + cellSize.y + spacing.y,
                            first.transform.localPosition.z);
                    else
                        first.transform.localPosition = new Vector3(allItem[0].transform.localPosition.x - cellSize.x - spacing.x, first.transform.localPosition.y,
                            first.transform.localPosition.z);
                    // Inserting at 0 shifts visited items up by one, so i + 1 is still the next
                    // unvisited item.
                    allItem.Insert(0, first);
                }
                else
                {
                    allItem.Insert(i, first);
                    first.gameObject.SetActive(false);
                }
            }
        }
    }
    /// 刷新数据保留老数据
    /// 可选择保留数据数量
    /// 从第一个开始自后保留
    public void GridResetFromFirst(int dataNum)
    {
        List<TTGridItem> list = allItem;
        GridStart(false);
        GridInit(dataNum);
        // The first dataNum items get indices from 0 at the top; surplus items are appended hidden
        // after them.
        for (int i = 0; i < list.Count; i++)
        {
            if (i < dataNum)
            {
                list[i].gameObject.SetActive(true);
                GridAddItem(list[i].transform, i, list[i].callBack);
            }
            else
            {
                allItem.Add(list[i]);
                list[i].gameObject.SetActive(false);
            }
        }
        // Recycling restarts only when data outnumbers the pool; otherwise every entry has its own
        // item.
        if (list.Count < dataNum)
            GridStart(true);
    }
    /// 刷新数据保留老数据
    /// 可选择保留数据数量
    /// 从最后一个开始自前保留
    public void GridResetFromLast(int dataNum)
    {
        List<TTGridItem> list = allItem;
        GridStart(false);
        GridInit(dataNum);
        allItem = list;
        // Starts one cell step past the last entry, so the loop's first step lands on index
        // dataCount - 1.
        offset = isVertical ? -1f * (cellSize.y + spacing.y) * dataCount : (cellSize.x + spacing.x) * dataCount;
        if (isVertical)
            transform.GetComponentInParent<ScrollRect>().normalizedPosition = Vector2.zero;
        else
            transform.GetComponentInParent<ScrollRect>().normalizedPosition = Vector2.one;
        // Hands out indices backwards, e.g. 8 items, 20 entries, vertical step 110: item 7 gets
        // index 19 at -2090, item 0 index 12 at -1320.
        for (var i = allItem.Count - 1; i > -1; i--)
        {
            TTGridItem temp = allItem[i];
            // With 8 items and 5 entries, items 5 to 7 are hidden and items 4 to 0 get indices 4
            // to 0.
            if (i < dataCount)
            {
                offset = isVertical ? offset + (cellSize.y + spacing.y) : offset - (cellSize.x + spacing.x);
                dataNum--;
                temp.gameObject.SetActive(true);
                temp.transform.localPosition = isVertical ? new Vector3(temp.transform.localPosition.x, offset, temp.transform.localPosition.z)
                                              : new Vector3(offset, temp.transform.localPosition.y, temp.transform.localPosition.z);
                temp.Refresh(dataNum);
            }
            else
            {
                temp.gameObject.SetActive(false);
            }
        }
        if (allItem.Count < dataCount)
            GridStart(true);
    }
}
