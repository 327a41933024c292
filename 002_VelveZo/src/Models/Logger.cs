/*
 * Holds one log entry: its type, its message text and the brush used to display it.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace VelveZo.Models
{
    public class Logger
    {
        public LogTypes Type { get; set; }
        public SolidColorBrush BrushColor { get; set; }
        public string message { get; set; }
    }

}
