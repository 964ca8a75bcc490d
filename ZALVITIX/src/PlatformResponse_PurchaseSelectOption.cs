/// <summary>
/// Holds a private code and message, with no other members.
/// </summary>
public class PlatformResponse_PurchaseSelectOption
{
    private int code;
    private string msg;
}
