/// <summary>
/// Handler with one int argument, registered by name in DelegateTest.
/// </summary>
public delegate void XXHandler(int param);
