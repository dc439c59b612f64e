// Plain stand-in for Unity's UnityEngine.UI widgets that the game's scripts hold; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour { }

    public class RawImage : MonoBehaviour { }
}
