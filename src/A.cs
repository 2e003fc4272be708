/// <summary>
/// DelegateTest sample: one instance and one static handler.
/// </summary>
public class A
{
    public void HandlerA(int param)
    {
    }

    public static void HandlerAStateic(int param)
    {
    }
}
