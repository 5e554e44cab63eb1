// Stand-in for Unity's UI package (not Unity's code): Graphic, Text, Image, VertexHelper, UIVertex, Canvas, CanvasGroup, RectTransformUtility. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector4 uv0;
        public static UIVertex simpleVert = new UIVertex { color = new Color32(255, 255, 255, 255) };
    }

    public sealed class Canvas : Behaviour
    {
        // Rebuilds every dirty graphic now instead of at its next LateUpdate.
        public static void ForceUpdateCanvases()
        {
            foreach (var g in Object.FindObjectsOfType<Graphic>())
                if (g.m_VertsDirty && g.isActiveAndEnabled) g.UpdateGeometry();
        }
    }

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
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();
        public int currentVertCount { get { return m_Verts.Count; } }
        public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Verts[i]; }
        public void AddVert(UIVertex v) { m_Verts.Add(v); }
        public void AddTriangle(int a, int b, int c) { m_Indices.Add(a); m_Indices.Add(b); m_Indices.Add(c); }
        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = m_Verts.Count;
            for (int i = 0; i < 4; i++) AddVert(verts[i]);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }
    }

    // A dirty graphic rebuilds its mesh through OnPopulateMesh in its LateUpdate, or at once by Canvas.ForceUpdateCanvases.
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static readonly VertexHelper s_VertexHelper = new VertexHelper();
        [SerializeField] Color m_Color = Color.white;
        internal bool m_VertsDirty;

        public virtual Color color { get { return m_Color; } set { if (m_Color != value) { m_Color = value; SetVerticesDirty(); } } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public virtual void SetVerticesDirty() { m_VertsDirty = true; }

        protected override void OnEnable() { base.OnEnable(); SetVerticesDirty(); }
        protected virtual void LateUpdate() { if (m_VertsDirty) UpdateGeometry(); }

        internal void UpdateGeometry()
        {
            m_VertsDirty = false;
            s_VertexHelper.Clear();
            OnPopulateMesh(s_VertexHelper);
        }

        // One quad over the rect in the graphic's colour.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = rectTransform.rect;
            AddQuad(vh, r.xMin, r.yMin, r.xMax, r.yMax);
        }

        protected void AddQuad(VertexHelper vh, float x0, float y0, float x1, float y1)
        {
            var v = new UIVertex[4];
            Color32 c = color;
            v[0].position = new Vector3(x0, y1); v[1].position = new Vector3(x1, y1);
            v[2].position = new Vector3(x1, y0); v[3].position = new Vector3(x0, y0);
            for (int i = 0; i < 4; i++) v[i].color = c;
            vh.AddUIVertexQuad(v);
        }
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
        public int fontSize { get { return m_FontSize; } set { if (m_FontSize != value) { m_FontSize = value; SetVerticesDirty(); } } }

        // Each character is a quad of 4 vertices (top-left, top-right, bottom-right, bottom-left), fontSize wide,
        // on one line from the rect's top left.
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            toFill.Clear();
            Rect r = rectTransform.rect;
            for (int i = 0; i < m_Text.Length; i++)
                AddQuad(toFill, r.xMin + i * m_FontSize, r.yMax - m_FontSize, r.xMin + (i + 1) * m_FontSize, r.yMax);
        }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get { return m_Sprite; } set { if (m_Sprite != value) { m_Sprite = value; SetVerticesDirty(); } } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
    }
}
