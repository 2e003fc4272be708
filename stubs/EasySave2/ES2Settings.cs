// Stand-in for Easy Save 2: ES2Settings (encryption flag and password of one save/load call).
public class ES2Settings
{
    public bool encrypt;

    public string encryptionPassword = string.Empty;
}
