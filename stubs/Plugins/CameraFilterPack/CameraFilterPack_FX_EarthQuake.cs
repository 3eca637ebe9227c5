// Stand-in for Camera Filter Pack: the earthquake filter keeps its settings and draws nothing.
using UnityEngine;

public class CameraFilterPack_FX_EarthQuake : MonoBehaviour
{
    public float Speed = 15f;
    public float X = 0.008f;
    public float Y = 0.008f;
}
