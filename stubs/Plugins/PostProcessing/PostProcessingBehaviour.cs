// Stand-in for Unity's Post Processing Stack v1: the behaviour draws no effect.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
    }
}
