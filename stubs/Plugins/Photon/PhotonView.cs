// Stand-in for Photon PUN classic: PhotonView, whose RPCs run the local [PunRPC] methods.
using System.Reflection;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!PhotonNetwork.inRoom)
        {
            Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
            return;
        }
        switch (target)
        {
            case PhotonTargets.Others:
            case PhotonTargets.OthersBuffered:
                return;
            case PhotonTargets.AllViaServer:
            case PhotonTargets.AllBufferedViaServer:
                if (!PhotonNetwork.offlineMode)
                {
                    PhotonNetwork.Post(() => Execute(methodName, parameters));
                    return;
                }
                break;
        }
        Execute(methodName, parameters);
    }

    private void Execute(string methodName, object[] parameters)
    {
        if (this == null)
        {
            return;
        }
        parameters = parameters ?? new object[0];
        bool found = false;
        foreach (var behaviour in GetComponents<MonoBehaviour>())
        {
            foreach (var method in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (method.Name == methodName && method.IsDefined(typeof(PunRPC), true) && method.GetParameters().Length == parameters.Length)
                {
                    PhotonNetwork.Invoke(behaviour, method, parameters);
                    found = true;
                    break;
                }
            }
        }
        if (!found)
        {
            Debug.LogError("PhotonView on " + name + " has no method \"" + methodName + "\" marked with the [PunRPC] attribute that takes " + parameters.Length + " argument(s).");
        }
    }
}
