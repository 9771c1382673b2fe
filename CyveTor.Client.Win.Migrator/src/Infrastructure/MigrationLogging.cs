using System;
using Shared.Logging;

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
/// Writes the migration's messages and progress through the log writer.
/// </summary>
public static class ErrorLogger
{
    public static void Log(string message)
    {
        global::Shared.Logging.Log.WriteLine(LogLevels.Info, message);
    }
}

public static class MessageFactory
{
    public static string Create(string message)
    {
        return message;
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
