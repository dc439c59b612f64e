// Plain stand-in for Unity's Standard Assets antialiasing image effect: a component that can be
// turned on or off; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Antialiasing : MonoBehaviour { }
}
