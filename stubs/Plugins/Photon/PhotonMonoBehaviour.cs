// Stand-in for Photon PUN classic: the Photon.MonoBehaviour base class.
namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
    }
}
