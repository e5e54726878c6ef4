/// <summary>
/// Plain data holder for a user's identity, display details and sign-in state.
/// </summary>
public class SysUser
{
    public int UserId;
    public string UserName, DisplayName, HomepageAddress;
    public bool IsAuthenticated;
}
