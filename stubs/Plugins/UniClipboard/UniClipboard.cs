// Stand-in for the UniClipboard plug-in: a clipboard held in memory.
public class UniClipboard
{
    private static string text = string.Empty;

    public static void SetText(string str)
    {
        text = str;
    }
}
