// Plain stand-in for Unity's UI (UnityEngine.UI), a host these machines lack: only the members that src/ and the
// start call. It draws nothing and keeps what it is given.
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Selectable : Behaviour
    {
        public Image image { get; } = new();
    }

    public class Button : Selectable { }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }
}
