/*
 * Caches the PhotonView on the same GameObject during Awake so subclasses read it through
 * PhotonView.
 */
using UnityEngine;

public class PhotonViewBase : Photon.MonoBehaviour
{
    private PhotonView m_photonView;
    protected PhotonView PhotonView
    {
        get { return m_photonView; }
    }

    protected void Awake()
    {
        m_photonView = gameObject.GetComponent<PhotonView>();
    }
}
