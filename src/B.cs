/// <summary>
/// DelegateTest sample: one instance handler.
/// </summary>
public class B
{
    public void HandlerB(int param)
    {
    }
}
