/*
 * Holds one parsed platform reply; data is set only on success.
 */
using ZALVITIX.Core.Json.Linq;

public class PlatformResponse
{
    public static readonly int CODE_SUCCESS;
    public int code;
    public string msg;
    public JObject data;

    public string requestUrl;
}
