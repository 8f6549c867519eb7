// Plain stand-in for TextMeshPro (TMPro), a host these machines lack: only the members that src/ and the start call.
namespace TMPro
{
    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        public string text { get; set; } = "";
    }

    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text { get; set; } = "";
    }
}
