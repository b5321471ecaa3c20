// Stand-in for the outside outline effect, written for this project from the scripts' calls: a
// component that holds its width and colour; nothing is drawn.
using UnityEngine;

namespace NewOutline
{
    public class Outline : MonoBehaviour
    {
        public float OutlineWidth { get; set; } = 2f;
        public Color OutlineColor { get; set; } = Color.white;
    }
}
