// Stand-in for Cinemachine's LensSettings (Cinemachine): the lens a virtual camera gives the Camera
// it drives; only the orthographic size the game sets.
using System;

namespace Cinemachine
{
    [Serializable]
    public struct LensSettings
    {
        public float OrthographicSize;
    }
}
