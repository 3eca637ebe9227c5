// Stand-in for the Photon client library: its Hashtable (a missing key reads as null).
namespace ExitGames.Client.Photon
{
    public class Hashtable : System.Collections.Hashtable
    {
    }
}
