/*
 * Converts a comma-separated report into a formatted Excel workbook saved beside it.
 * btnSearch_Click stores the chosen path in lbltxtFilePath, and btnConvert_Click reads that path,
 * takes the first line as a title and the next two lines as column labels, then groups the
 * remaining lines by their first field into a 19-column string grid. Each new ID opens a block
 * with the ID, station and offset, latitude and longitude down column A, and each of its lines
 * fills columns B to S of one row. The grid is written to a new workbook in a running Excel, or in
 * one started for this, then formatted, saved as .xlsx and closed. The other handlers build the
 * version string, open help links and show the About dialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.Threading;

namespace RenvaBex
{
    public partial class MainWindow
    {
        /// <summary>
        /// One report line after the title, held as its comma-separated fields.
        /// </summary>
        private class csvData
        {
            /// <summary>
            /// Fields are split at every comma and keep any surrounding quotes; btnConvert_Click
            /// strips those quotes from the sample columns.
            /// </summary>
            public List<string> line { get; set; }
        }
        public MainWindow()
        {
            InitializeComponent();
        }
        private void Window_Initialized(object sender, EventArgs e)
        {
            // Builds the version label as the application name, a dot, then the assembly version.
            AssemblyInfo an = new AssemblyInfo();
            MyGlobals.AppVersion = MyGlobals.AppName + "." + an.AssemblyVersion;
        }
        private void MenuItemPDF_Click(object sender, RoutedEventArgs e)
        {
            // Opens a fixed ftp address with the shell's default handler.
            Process.Start("ftp://ftp.roads-agency.example/pub/CADD/CADDSync/SOLRIMEX/Standards/Applications/Docs/ZipVerifier.pdf");
        }
        private void MenuItemVideo_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("ftp://ftp.roads-agency.example/pub/CADD/CADDSync/Links/ProjectIndexer.html");
        }
        private void MenuItemAbout_Click(object sender, RoutedEventArgs e)
        {
            // Shown modally, so the main window waits until the About box closes.
            About AboutBox = new About();
            AboutBox.ShowDialog();
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Lets the user pick one existing .csv file and puts its path in lbltxtFilePath, which
            // btnConvert_Click reads; cancelling leaves the earlier path in place.
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".csv";
            dlg.Filter = "Tetxt Files (*.csv)|*.csv";
            dlg.Title = "Select gINT CSV Report";
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            dlg.RestoreDirectory = true;
            dlg.Multiselect = false;

            // Display OpenFileDialog by calling ShowDialog method 
            bool? result = dlg.ShowDialog();

            // Get the selected file name and display in a TextBox 
            if (result == true)
            {
                // Open document 
                lbltxtFilePath.Text = dlg.FileName;
            }
        }

        private void btnConvert_Click(object sender, RoutedEventArgs e)
        {
            /*
             * Read in gINT csv report.
             * Create a new table with 5 rows per borehole
             * borehole ID, sta,west to east, latitude, longitude
             * Create a new worksheet in gINT csv report folder
             * Copy table imto new worksheet with labels near column letter of corresponding test
             */
            var path = lbltxtFilePath.Text;
            if (!File.Exists(path))
            {
                MessageBox.Show("Select an existing gINT CSV report first.", MyGlobals.AppName);
                return;
            }
            // The first line is the title, later written to cell A1.
            var lines = File.ReadAllLines(path);
            string headerString = lines[0];
            //Begin reading file and organizing lines
            var Data = new List<csvData>();
            // Starts at 1 so the title line is left out of Data; Data[0] and Data[1] are then the
            // two label lines.
            for(int x =1;x<lines.Length;x++)
            {
                var csvRow = new csvData();
                csvRow.line = lines[x].Split(new char[] { ',' }).ToList();
                Data.Add(csvRow);
            }
            //Data contains the lines of interest
            //Data[1] contains sample labels
            string number;
            // Holds the ID of the block being filled and is compared with each line's first field.
            string newNumber = "";
            // The 19 columns map to sheet columns A through S. Array row 0 is sheet row 1. A
            // borehole takes at most five rows for each of its samples (its ID and three label
            // rows, then a blank row), so five rows per line leave room for every layout.
            string[,] newData = new string[Data.Count*5,19];
            //Set sample labels for Data[1]
            for(int samCounter=0;samCounter<19;samCounter++)
            {
                // Array rows 1 and 2 become sheet rows 2 and 3: the first label line supplies
                // fields 5 to 23, the second fields 6 to 24.
                newData[1, samCounter] = Data[0].line[samCounter + 5];
                newData[2, samCounter] = Data[1].line[samCounter + 6];
            }
            
            // Column A of sheet row 3 takes the second label line's first field.
            newData[2, 0] = Data[1].line[0];

            // newDataCounter is the grid row for the next line, and newRowCounter the first row
            // after the last four-row location block.
            long newDataCounter = 2;
            long newRowCounter = 2;

            // Starts at 2 because Data[0] and Data[1] are the label lines.
            for (int dataCounter = 2; dataCounter < Data.Count; dataCounter++)
            {
                number = Data[dataCounter].line[0];
                //Check for dup HOLE ID
                if (number!= newNumber)
                {
                    // Trace: the first ID finds 2 > 2 false and starts at row 3, so its location
                    // block fills rows 3 to 6 and newRowCounter becomes 7. After one sample
                    // newDataCounter is 4, so the next ID starts at 8, leaving row 7 blank. After
                    // five samples it is 8 > 7, so the next ID starts at 9, again one blank row
                    // later.
                    if(newDataCounter>newRowCounter)
                    {
                        newDataCounter = newDataCounter + 1;
                    }
                    else
                    {
                        newDataCounter = newRowCounter + 1;
                    }
                    newNumber = number;
                    // Location comes from fields 1, 4, 5 and 6; fields 2 and 3 are not read.
                    var station = Data[dataCounter].line[1];
                    var offset = Data[dataCounter].line[4];
                    var latitude = Data[dataCounter].line[5];
                    var longitude = Data[dataCounter].line[6];
                    //Set location data
                    //HOLE ID, Sta. comma place, direction, delineation, file location, lat, lon
                    newData[newDataCounter, 0] = newNumber;
                    newData[newDataCounter+1,0] = "STA. " + station + ", " + offset;
                    newData[newDataCounter + 2, 0] = "LATITUDE = " + latitude;
                    newData[newDataCounter + 3, 0] = "LONGITUDE = " + longitude;
                    // Marks the row below LONGITUDE so the next block cannot start inside this
                    // one.
                    newRowCounter = newDataCounter + 4;
                    //Itterate through locations
                    for (int locCounter = 1;locCounter<19;locCounter++)
                    {
                        // Sample values come from fields 7 to 24 into grid columns 1 to 18; a
                        // value that starts with a quote loses its first and last characters, so
                        // "SPT" in quotes becomes SPT.
                        if(Data[dataCounter].line[locCounter+6].StartsWith("\""))
                        {
                            newData[newDataCounter, locCounter] = Data[dataCounter].line[locCounter + 6].Substring(1, Data[dataCounter].line[locCounter + 6].Length - 2);
                        }
                        else
                        {
                            newData[newDataCounter, locCounter] = Data[dataCounter].line[locCounter + 6];
                        }
                    } 
                }
                else
                {
                    // A repeated ID writes only sample columns, on the next row of the same block.
                    for (int locCounter = 1; locCounter < 19; locCounter++)
                    {
                        if (Data[dataCounter].line[locCounter + 6].StartsWith("\""))
                        {
                            newData[newDataCounter, locCounter] = Data[dataCounter].line[locCounter + 6].Substring(1, Data[dataCounter].line[locCounter + 6].Length - 2);
                        }
                        else
                        {
                            newData[newDataCounter, locCounter] = Data[dataCounter].line[locCounter + 6];
                        }
                    }
                }
                // Every line advances one row, whether it opened a block or not.
                newDataCounter++;
            }
            //Transfer data to XLSX
            Excel.Application excelApp = (Excel.Application)excelConnector.excelConnectorMethods.getActiveExcelAppObject();
            // Recorded before the fallback below replaces the null, so the end of the method knows
            // whether to quit Excel.
            bool startedExcel = excelApp == null;
            if (excelApp == null)
            {
                // Starts Excel from its ProgID and waits two seconds before using it.
                excelApp = (Excel.Application)Activator.CreateInstance(Type.GetTypeFromProgID(MyGlobals.ExcelprogID));
                Thread.Sleep(2000);
            }
            Excel.Workbook newWorkbook = excelApp.Workbooks.Add(MyGlobals.misValue);
            excelApp.Visible = true;

            // Relies on the new workbook's first sheet being named Sheet1.
            Excel.Worksheet newWorksheet = newWorkbook.Sheets["Sheet1"];
            // Array row r lands on sheet row r+1, so the range ends one past the larger counter;
            // with newRowCounter 7 and newDataCounter 4 it is A1:S8.
            newWorksheet.Range["A1:S" + (Math.Max(newDataCounter, newRowCounter) + 1)].Value = newData;
            newWorksheet.Columns["A:S"].AutoFit();
            newWorksheet.Columns["A"].HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
            newWorksheet.Columns["B:S"].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
            newWorksheet.Columns["A:S"].VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

            // Drops the title's first and last characters, its surrounding quotes; the grid left
            // A1 empty for it.
            string headString = headerString.Substring(1, headerString.Length - 2);
            newWorksheet.Range["A1"].Value = headString;
            // Font and row height reach column Z and 50 rows past the data.
            newWorksheet.Range["A1:Z" + (newDataCounter + 50)].Font.Name = "Arial";
            newWorksheet.Range["A1:Z" + (newDataCounter + 50)].Font.Size = 10;
            newWorksheet.Rows["1:" + (newDataCounter + 50)].RowHeight = 12.75;
            // After AutoFit, columns A, B and D to S are widened to at least 6 when their content
            // is narrower.
            if(newWorksheet.Columns["A"].ColumnWidth < 6){ newWorksheet.Columns["A"].ColumnWidth = 6; }
            if(newWorksheet.Columns["B"].ColumnWidth < 6){ newWorksheet.Columns["B"].ColumnWidth = 6; }
            if(newWorksheet.Columns["D"].ColumnWidth < 6){ newWorksheet.Columns["D"].ColumnWidth = 6; }
            if(newWorksheet.Columns["E"].ColumnWidth < 6){ newWorksheet.Columns["E"].ColumnWidth = 6; }
            if(newWorksheet.Columns["F"].ColumnWidth < 6){ newWorksheet.Columns["F"].ColumnWidth = 6; }
            if(newWorksheet.Columns["G"].ColumnWidth < 6){ newWorksheet.Columns["G"].ColumnWidth = 6; }
            if(newWorksheet.Columns["H"].ColumnWidth < 6){ newWorksheet.Columns["H"].ColumnWidth = 6; }
            if(newWorksheet.Columns["I"].ColumnWidth < 6){ newWorksheet.Columns["I"].ColumnWidth = 6; }
            if(newWorksheet.Columns["J"].ColumnWidth < 6){ newWorksheet.Columns["J"].ColumnWidth = 6; }
            if(newWorksheet.Columns["K"].ColumnWidth < 6){ newWorksheet.Columns["K"].ColumnWidth = 6; }
            if(newWorksheet.Columns["L"].ColumnWidth < 6){ newWorksheet.Columns["L"].ColumnWidth = 6; }
            if(newWorksheet.Columns["M"].ColumnWidth < 6){ newWorksheet.Columns["M"].ColumnWidth = 6; }
            if(newWorksheet.Columns["N"].ColumnWidth < 6){ newWorksheet.Columns["N"].ColumnWidth = 6; }
            if(newWorksheet.Columns["O"].ColumnWidth < 6){ newWorksheet.Columns["O"].ColumnWidth = 6; }
            if(newWorksheet.Columns["P"].ColumnWidth < 6){ newWorksheet.Columns["P"].ColumnWidth = 6; }
            if(newWorksheet.Columns["Q"].ColumnWidth < 6){ newWorksheet.Columns["Q"].ColumnWidth = 6; }
            if(newWorksheet.Columns["R"].ColumnWidth < 6){ newWorksheet.Columns["R"].ColumnWidth = 6; }
            if(newWorksheet.Columns["S"].ColumnWidth < 6){ newWorksheet.Columns["S"].ColumnWidth = 6; }
            // Parses column B's text again with double quotes as qualifier, so numeric text can
            // take the 0.00 format set next.
            newWorksheet.Range["B:B"].TextToColumns(Type.Missing,Excel.XlTextParsingType.xlDelimited,Excel.XlTextQualifier.xlTextQualifierDoubleQuote);
            newWorksheet.Columns["B"].NumberFormat = "0.00";
            newWorksheet.Columns["D"].NumberFormat = "0.00";
            newWorksheet.Columns["H"].NumberFormat = "0.00";
            //Save file
            Marshal.ReleaseComObject(newWorksheet);
            // Upper-cases the whole path and then replaces each ".CSV", so C:\data\rep.csv becomes
            // C:\DATA\REP.xlsx.
            string saveLoc = lbltxtFilePath.Text;
            saveLoc = saveLoc.ToUpper().Replace(".CSV", ".xlsx");
            newWorkbook.SaveAs(saveLoc);
            newWorkbook.Close();
            // Reopened with AddToMru so the saved file is added to Excel's recent files, then
            // closed again.
            newWorkbook = excelApp.Workbooks.Open(saveLoc, ReadOnly: false, AddToMru: true);
            newWorkbook.Close();
            // Excel quits only when it was started here; a running Excel keeps the user's work open.
            if (startedExcel) { excelApp.Quit(); }
        } // btnConvert
    }
}
