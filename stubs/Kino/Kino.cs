// Plain stand-in for the Kino image effects (Vignette, ColorSuite, AnalogGlitch): components that
// hold the fields the game's scripts set; nothing is drawn.
using UnityEngine;

namespace Kino
{
    public class Vignette : MonoBehaviour { }

    public class ColorSuite : MonoBehaviour { }

    public class AnalogGlitch : MonoBehaviour
    {
        public float scanLineJitter;
        public float colorDrift;
    }
}
