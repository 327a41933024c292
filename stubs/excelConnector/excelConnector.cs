// Replacement for the excelConnector helper, outside code that can't be had here: it hands back
// the Excel that is already running, through the running-object table.
using System.Runtime.InteropServices;

namespace excelConnector
{
    public static class excelConnectorMethods
    {
        /// <summary>
        /// The running Excel application object, or null when no Excel is running.
        /// </summary>
        public static object getActiveExcelAppObject()
        {
            try
            {
                return Marshal.GetActiveObject("Excel.Application");
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }
}
