// Stand-in for BestHTTP: Authentication.AuthenticationTypes (read by the project's own Credentials).
namespace BestHTTP.Authentication
{
    public enum AuthenticationTypes
    {
        Unknown,
        Basic,
        Digest
    }
}
