// Stand-in for Unity's UI package (not Unity's code): Graphic, Text, Image, VertexHelper, UIVertex, Canvas, CanvasGroup, RectTransformUtility. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// UIVertex here holds only a position; Unity's UIVertex also carries a normal, a tangent, a
    /// color and uv channels.
    /// </summary>
    public struct UIVertex
    {
        public Vector3 position;
    }

    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
    }

    public static class RectTransformUtility
    {
        // Screen and world points map one to one: the local point is the screen point less the rect's world position.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 p = rect.position;
            localPoint = new Vector2(screenPoint.x - p.x, screenPoint.y - p.y);
            // This always returns true; Unity's version returns false when the screen point's ray
            // does not meet the rect's plane.
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        public int currentVertCount { get { return m_Verts.Count; } }
        public void Clear() { m_Verts.Clear(); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Verts[i]; }
        public void AddVert(UIVertex v) { m_Verts.Add(v); }
    }

    // A dirty graphic rebuilds its mesh through OnPopulateMesh in its LateUpdate.
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static readonly VertexHelper s_VertexHelper = new VertexHelper();
        [SerializeField] Color m_Color = Color.white;
        bool m_VertsDirty;

        public virtual Color color { get { return m_Color; } set { if (m_Color != value) { m_Color = value; SetVerticesDirty(); } } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public virtual void SetVerticesDirty() { m_VertsDirty = true; }

        protected override void OnEnable() { base.OnEnable(); SetVerticesDirty(); }
        protected virtual void LateUpdate()
        {
            if (!m_VertsDirty) return;
            m_VertsDirty = false;
            s_VertexHelper.Clear();
            OnPopulateMesh(s_VertexHelper);
        }

        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
    }

    public class Text : Graphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] int m_FontSize = 14;

        public virtual string text
        {
            get { return m_Text; }
            set { value = value ?? ""; if (m_Text != value) { m_Text = value; SetVerticesDirty(); } }
        }

        // Each character is a quad of 4 vertices (top-left, top-right, bottom-right, bottom-left), fontSize wide,
        // on one line from the rect's top left.
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            toFill.Clear();
            Rect r = rectTransform.rect;
            for (int i = 0; i < m_Text.Length; i++)
            {
                float x0 = r.xMin + i * m_FontSize, x1 = x0 + m_FontSize, y0 = r.yMax - m_FontSize;
                foreach (var p in new[] { new Vector3(x0, r.yMax), new Vector3(x1, r.yMax), new Vector3(x1, y0), new Vector3(x0, y0) })
                    toFill.AddVert(new UIVertex { position = p });
            }
        }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get { return m_Sprite; } set { if (m_Sprite != value) { m_Sprite = value; SetVerticesDirty(); } } }
        /// <summary>
        /// Every set marks the mesh dirty, even with an unchanged value; Unity's Image does so only
        /// when the clamped value changes.
        /// </summary>
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
    }
}
