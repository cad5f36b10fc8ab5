// Stand-in for the MobileGlitchCameraShader camera image effect: it keeps its intensities (nothing is drawn).
using UnityEngine;

public class MobileGlitchCameraShader : MonoBehaviour
{
    public float WhiteNoiseIntensity;
    public float WaveNoiseIntensity;
    public float RGBShiftIntensity;
}
