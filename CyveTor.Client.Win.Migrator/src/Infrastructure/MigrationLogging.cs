using System;

/// <summary>
/// A named timing scope of the migration steps.
/// </summary>
public static class DisposableFactory
{
    public static IDisposable Create(string name, object state)
    {
        return Finkit.ManicTime.Logging.Log.BeginOperation(name, state);
    }
}

/// <summary>
/// Hidden numbers: each stands for its own key.
/// </summary>
public static class StateCodes
{
    public static int Get(int key)
    {
        return key;
    }

    public static int GetScale(int key)
    {
        return key;
    }
}
