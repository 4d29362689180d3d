// Stand-ins for the image-effect packages (Colorful, AlpacaSound's RetroPixel, 2DxFX's compression
// effect, Kvant's Tunnel): components that hold the values src sets and draw nothing.
using UnityEngine;

namespace Colorful
{
    public class Glitch : MonoBehaviour { }

    public class Negative : MonoBehaviour { }

    public class Grayscale : MonoBehaviour { public float Amount = 1f; }

    public class TVVignette : MonoBehaviour { public float Offset; }

    public class WhiteBalance : MonoBehaviour { public Color White = new Color(0.5f, 0.5f, 0.5f); }

    public class LoFiPalette : MonoBehaviour { public float Amount = 1f; }

    public class RadialBlur : MonoBehaviour { public Vector2 Center = new Vector2(0.5f, 0.5f); }

    public class ContrastVignette : MonoBehaviour { public Vector2 Center = new Vector2(0.5f, 0.5f); }
}

namespace AlpacaSound
{
    public class RetroPixel : MonoBehaviour { }
}

namespace Kvant
{
    public class Tunnel : MonoBehaviour
    {
        public float offset;
        public Vector2 noiseOffset;
    }
}

public class _2dxFX_CompressionFX : MonoBehaviour
{
    public float _Alpha = 1f;
    public float Parasite;
}
