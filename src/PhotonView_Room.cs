/*
 * Holds the shared room record and a sortie flag behind static members that go through the
 * instance set in Awake. SyncData sends the changed room fields to the other clients, which create
 * or update their copy in Recv_RoomData, and Send_Sortie sets the flag on all clients.
 */
using UnityEngine;
using System.Collections.Generic;

public class PhotonView_Room : Photon.MonoBehaviour
{
    public static PhotonView_Room m_instance = null;

    PhotonView m_photonView;
    bool m_bSortie;
    SyncData_Room m_room;

    /// <summary>
    /// Created lazily on first read; null only when there is no instance.
    /// </summary>
    public static SyncData_Room RoomData
    {
        get {
            if (m_instance == null)
            {
                return null;
            }
            if (m_instance.m_room == null)
            {
                m_instance.m_room = new SyncData_Room();
            }
            return m_instance.m_room;
        }
    }

    public static bool IsSortie
    {
        get {
            if (m_instance == null)
            {
                return false;
            }
            return m_instance.m_bSortie;
        }
    }
    static PhotonView PhotonView
    {
        get
        {
            if (m_instance == null)
            {
                return null;
            }
            return m_instance.m_photonView;
        }
    }

    void Awake()
    {
        m_instance = this;
        m_photonView = this.gameObject.GetComponent<PhotonView>();
    }

    public static void Send_RoomData(Dictionary<string, object> obj)
    {
        PhotonView.RPC("Recv_RoomData", PhotonTargets.Others, obj);
    }

    [PunRPC]
    public void Recv_RoomData(Dictionary<string, object> obj)
    {
        if (m_room == null)
        {
            m_room = new SyncData_Room(obj);
        }
        else
        {
            m_room.UpdateFromDictionary(obj);
        }
    }

    public static void Send_Sortie()
    {
        // Sent to all clients via the server, so the sender's own flag is set by the same RPC.
        PhotonView.RPC("Recv_Sortie", PhotonTargets.AllViaServer);
    }

    [PunRPC]
    public void Recv_Sortie()
    {
        m_bSortie = true;
    }

    public static void SyncData()
    {
        if (RoomData.IsUpdateSyncData())
        {
            Send_RoomData(RoomData.ToDictionary(true));
        }
    }
}
