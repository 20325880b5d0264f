// Stand-in for the Unity engine (not Unity itself): uGUI, its events and a plain fixed-advance text layout.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector2 uv1;
    }

    public struct TextGenerationSettings
    {
        public Vector2 generationExtents;
        public Vector2 pivot;
        public int fontSize;
    }

    /// <summary>Every character is fontSize wide and lines are 1.2 fontSize apart, wrapped at the extents' width.</summary>
    public class TextGenerator
    {
        public readonly List<UIVertex> verts = new List<UIVertex>();

        public static float LineHeight(int fontSize)
        {
            return fontSize * 1.2f;
        }

        /// <summary>One quad per character (top-left, top-right, bottom-right, bottom-left), then one trailing quad.</summary>
        public bool Populate(string str, TextGenerationSettings settings)
        {
            verts.Clear();
            Vector2 origin = new Vector2(-settings.pivot.x * settings.generationExtents.x, (1 - settings.pivot.y) * settings.generationExtents.y);
            Lay(str, settings.fontSize, settings.generationExtents.x, origin, verts);
            return true;
        }

        /// <summary>Returns the number of lines; adds the quads when verts is given.</summary>
        internal static int Lay(string str, int fontSize, float width, Vector2 origin, List<UIVertex> verts)
        {
            int col = 0, line = 0;
            for (int i = 0; i <= str.Length; i++)
            {
                bool end = i == str.Length;
                if (!end && str[i] != '\n' && col > 0 && (col + 1) * fontSize > width)
                {
                    col = 0;
                    line++;
                }
                if (verts != null)
                {
                    float size = end ? 0 : fontSize;
                    Vector2 topLeft = origin + new Vector2(col * fontSize, -line * LineHeight(fontSize));
                    verts.Add(new UIVertex { position = topLeft });
                    verts.Add(new UIVertex { position = topLeft + new Vector2(size, 0) });
                    verts.Add(new UIVertex { position = topLeft + new Vector2(size, -size) });
                    verts.Add(new UIVertex { position = topLeft + new Vector2(0, -size) });
                }
                if (!end && str[i] == '\n')
                {
                    col = 0;
                    line++;
                }
                else
                {
                    col++;
                }
            }
            return line + 1;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
                call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public Vector2 position;
        public Camera pressEventCamera;
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDestroy() { }
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<UIVertex> verts = new List<UIVertex>();

        public int currentVertCount { get { return verts.Count; } }

        public void Clear() { verts.Clear(); }

        public void AddUIVertexQuad(UIVertex[] quad) { verts.AddRange(quad); }

        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = verts[i]; }
    }

    public abstract class Graphic : UIBehaviour
    {
        static readonly Material defaultMaterial = new Material(Shader.Find("UI/Default"));
        public Color color = Color.white;

        /// <summary>
        /// Always the shared UI/Default material, with no setter, in this stub; Unity's
        /// Graphic.material returns an assigned material when one is set and can be assigned.
        /// </summary>
        public Material material { get { return defaultMaterial; } }

        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        /// <summary>Stand-in only: the mesh of the last rebuild.</summary>
        public VertexHelper lastMesh { get; private set; }

        public virtual void SetVerticesDirty()
        {
            if (!Engine.dirty.Contains(this))
                Engine.dirty.Add(this);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetVerticesDirty();
        }

        protected virtual void OnPopulateMesh(VertexHelper toFill)
        {
            toFill.Clear();
        }

        internal void Rebuild()
        {
            var mesh = new VertexHelper();
            OnPopulateMesh(mesh);
            lastMesh = mesh;
        }
    }

    public class Text : Graphic
    {
        [SerializeField]
        string m_Text = "";
        TextGenerator generator;
        protected bool m_DisableFontTextureRebuiltCallback;
        public Font font;
        public int fontSize = 14;
        public TextAnchor alignment;
        public bool supportRichText = true;

        public string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == (value ?? ""))
                    return;
                m_Text = value ?? "";
                SetVerticesDirty();
            }
        }

        public TextGenerator cachedTextGenerator { get { return generator ?? (generator = new TextGenerator()); } }

        /// <summary>
        /// Fixed at 1 here, whereas Unity's Text computes it from the canvas scale factor and the
        /// font.
        /// </summary>
        public float pixelsPerUnit { get { return 1; } }

        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in m_Text.Split('\n'))
                    longest = Math.Max(longest, line.Length);
                return longest * fontSize;
            }
        }

        public float preferredHeight
        {
            get { return TextGenerator.Lay(m_Text, fontSize, rectTransform.rect.width, Vector2.zero, null) * TextGenerator.LineHeight(fontSize); }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings { generationExtents = extents, pivot = rectTransform.pivot, fontSize = fontSize };
        }

        public static Vector2 GetTextAnchorPivot(TextAnchor anchor)
        {
            return new Vector2((int)anchor % 3 * 0.5f, 1 - (int)anchor / 3 * 0.5f);
        }

        /// <summary>No canvas here: the point itself.</summary>
        public Vector2 PixelAdjustPoint(Vector2 point)
        {
            return point;
        }
    }

    public class Image : Graphic
    {
        public Sprite overrideSprite;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            // eventData is ignored, so a click with any pointer button fires onClick; Unity's
            // Button reacts only to the left button.
            if (isActiveAndEnabled && interactable)
                onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public bool isOn;

        public void OnPointerClick(PointerEventData eventData)
        {
            // This only flips isOn; unlike Unity's Toggle, it raises no onValueChanged event and
            // honours no toggle group.
            if (isActiveAndEnabled && interactable)
                isOn = !isOn;
        }
    }

    public class Scrollbar : Selectable
    {
        float m_Value;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value
        {
            get { return m_Value; }
            set
            {
                // The value is stored unclamped here, whereas Unity's Scrollbar clamps it to 0..1
                // before comparing and notifying.
                if (m_Value == value)
                    return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        /// <summary>
        /// A plain field here, so setting text fires no event and applies no character limit or
        /// validation, unlike Unity's InputField property.
        /// </summary>
        public string text = "";
    }
}
