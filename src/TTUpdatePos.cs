/*
 * Keeps a UI RectTransform over a world Transform. Each frame it projects the target through the
 * map camera to the screen, then back through the UI camera, and adds a fixed offset. SetTarget
 * must be called first, with all three references non-null, or Update stays idle.
 */
using UnityEngine;
using UnityEngine.UI;

public class TTUpdatePos : MonoBehaviour
{
    private RectTransform self;
    private Transform target;
    private Camera uiCamera;
    private Camera mapCamera;

    private Vector3 offset;

    private bool isStart = false;

    //缓存上次计算的值,并自定义name
    private Vector3 vOld;
    private Vector3 vNew;
    private Vector3 vTemp;

    void Update()
    {
        if (!isStart || target == null) { return; }
        UpdatePos();
    }

    void UpdatePos()
    {
        //check old and new to fix precision
        vNew = mapCamera.WorldToScreenPoint(target.position);

        // Skips the work when the target's screen point is unchanged since the last frame.
        if (vOld == vNew) { return; }

        vOld = vNew;

        vTemp = uiCamera.ScreenToWorldPoint(vOld);
        // Zeroing z puts the element on the UI camera's plane before the offset is applied in
        // anchored space.
        vTemp.z = 0;

        self.position = vTemp;
        self.anchoredPosition3D += offset;
    }

    public void SetTarget(Camera ui, Camera map, Transform target, Vector3 offset)
    {
        self = this.GetComponent<RectTransform>();
        this.uiCamera = ui;
        this.mapCamera = map;
        this.target = target;

        if (!offset.Equals(null))
            this.offset = offset;

        // The references are stored even when null, but tracking starts only with all three
        // present.
        if (ui == null || map == null || target == null) { return; }

        UpdatePos();
        isStart = true;
    }
}
