// Stand-in for Unity's UI and events (UnityEngine.UI.Text, Graphic, Shadow, Outline, Canvas,
// UnityEngine.Events.UnityEvent): they hold their state and draw nothing; a UnityEvent calls its
// listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;

        // One font size a line; nothing is laid out.
        public float preferredHeight { get { return text.Split('\n').Length * fontSize; } }
    }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow { }
}

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent
    {
        List<Action> listeners = new List<Action>();

        public void AddListener(Action call) { listeners.Add(call); }
        public void RemoveListener(Action call) { listeners.Remove(call); }

        public void Invoke()
        {
            foreach (Action call in listeners.ToArray()) call();
        }
    }
}
