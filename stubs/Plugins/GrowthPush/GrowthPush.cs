// Stand-in for the Growth Push SDK: accepts the calls and does nothing.
public class GrowthPush
{
    public enum Environment
    {
        Unknown,
        Development,
        Production
    }

    private static readonly GrowthPush instance = new GrowthPush();

    public static GrowthPush GetInstance()
    {
        return instance;
    }

    public void Initialize(string applicationId, string credentialId, Environment environment)
    {
    }

    public void RequestDeviceToken(string senderId)
    {
    }

    public void SetTag(string name)
    {
    }

    public void SetTag(string name, string value)
    {
    }

    public void TrackEvent(string name)
    {
    }
}
