// A plain stand-in for the Unity engine, written for this project: the UI components that src/
// reads and writes. They keep their text and colour; the example prints the texts on screen.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = string.Empty;
        public Color color = Color.black;
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }

    public class InputField : Behaviour
    {
        public string text = string.Empty;
    }
}

namespace UnityEngine.Events
{
    // Nothing here calls it; it is the namespace's plainest type, so that a using of it resolves.
    public delegate void UnityAction();
}
