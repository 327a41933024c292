namespace RenvaBex
{
    /// <summary>
    /// Values shared by the window and the About box.
    /// </summary>
    public static class MyGlobals
    {
        public static string AppName = "gINT Summary Converter";
        // Set at start as AppName + "." + the assembly version.
        public static string AppVersion = "";
        // The ProgID that starts Excel when none is running.
        public static string ExcelprogID = "Excel.Application";
        // The "no value" argument of Workbooks.Add.
        public static object misValue = System.Reflection.Missing.Value;
    }
}
