// Stand-in for Unity's UI (UnityEngine.UI Text, Image, Slider, Button) and its event system
// (UnityEngine.EventSystems.EventSystem): values kept, nothing drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : UIBehaviour { }

    public class Slider : UIBehaviour
    {
        public float minValue;
        public float maxValue = 1f;
        float current;

        /// <summary>Kept within minValue and maxValue.</summary>
        public float value
        {
            get => current;
            set => current = Mathf.Clamp(value, minValue, maxValue);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        /// <summary>The scene's event system.</summary>
        public static EventSystem current => Object.FindObjectOfType<EventSystem>();

        /// <summary>The button selected by the current press, or null.</summary>
        public GameObject currentSelectedGameObject;
    }
}
