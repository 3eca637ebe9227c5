// Stand-in for Photon PUN classic: rooms, players, options and enums.
using System;
using ExitGames.Client.Photon;

public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    AllBuffered,
    OthersBuffered,
    AllViaServer,
    AllBufferedViaServer
}

public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication
}

public enum DisconnectCause
{
    DisconnectByServerUserLimit,
    ExceptionOnConnect,
    DisconnectByServerTimeout,
    DisconnectByServerLogic,
    Exception,
    InvalidAuthentication,
    MaxCcuReached,
    InvalidRegion,
    SecurityExceptionOnConnect,
    DisconnectByClientTimeout,
    InternalReceiveException,
    AuthenticationTicketExpired
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public class ServerSettings
{
    public string ServerAddress;
    public string AppID;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsOpen = true;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby = new string[0];
}

public class PhotonPlayer
{
    public string NickName { get; set; }
}

public class RoomInfo
{
    public string Name { get; private set; }
    public bool IsOpen { get; protected set; }
    public Hashtable CustomProperties { get; private set; }

    internal RoomInfo(string name, bool isOpen, Hashtable properties)
    {
        Name = name;
        IsOpen = isOpen;
        CustomProperties = properties;
    }
}

public class Room : RoomInfo
{
    internal readonly string[] propertiesForLobby;

    internal Room(string name, RoomOptions options)
        : base(name, options.IsOpen, new Hashtable())
    {
        propertiesForLobby = options.CustomRoomPropertiesForLobby ?? new string[0];
        if (options.CustomRoomProperties != null)
        {
            SetCustomProperties(options.CustomRoomProperties);
        }
    }

    public bool open
    {
        get { return IsOpen; }
        set { IsOpen = value; }
    }

    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        foreach (System.Collections.DictionaryEntry entry in propertiesToSet)
        {
            if (entry.Value == null)
            {
                CustomProperties.Remove(entry.Key);
            }
            else
            {
                CustomProperties[entry.Key] = entry.Value;
            }
        }
    }

    internal RoomInfo ForLobby()
    {
        var properties = new Hashtable();
        foreach (string key in propertiesForLobby)
        {
            if (CustomProperties.ContainsKey(key))
            {
                properties[key] = CustomProperties[key];
            }
        }
        return new RoomInfo(Name, IsOpen, properties);
    }
}
