// Stand-in for the engine's UnityEngine.Debug: log messages go to standard error and to the log
// callback registered with Application.RegisterLogCallback.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Write(message == null ? "Null" : message.ToString(), System.Environment.StackTrace, LogType.Log);
        }

        public static void LogException(System.Exception exception)
        {
            Write(exception.GetType().FullName + ": " + exception.Message, exception.StackTrace, LogType.Exception);
        }

        private static void Write(string message, string stackTrace, LogType type)
        {
            System.Console.Error.WriteLine(message);
            Application.LogCallback callback = Application.logCallback;
            if (callback != null)
                callback(message, stackTrace, type);
        }
    }
}
