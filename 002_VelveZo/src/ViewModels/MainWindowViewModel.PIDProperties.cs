/*
 * Copies one project's database record into the properties of a folder. After script credentials
 * are found, the code runs under those credentials to read the PROJECTWISE_PROJECT_PROPERTIES rows
 * for the PID. It maps each known column to a property name and turns each value into a string.
 * The resulting sorted list goes to PWWrappers.SetRichProjectProperties for the folder. The method
 * returns true only if the credentials were found and the wrapper reports success. Any exception
 * that escapes is shown through updateProgressBar as an error, and the method then returns false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Windows;
using VelveZo.Globals;
using VelveZo.Models;
using SimpleImpersonation;
using ODOTPWWrappers;

namespace VelveZo.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// PIDFolderID is the folder that receives the properties, and PID selects the database
        /// rows. A null PID is sent as DBNull rather than causing a throw.
        /// </summary>
        internal bool setPIDProperties( int PIDFolderID,string PID )
        {
            // The lambda below captures this list and returns it, so propertySet is this same
            // object. SortedList keeps keys ordered and throws on any duplicate Add; the catches
            // below rely on that.
            SortedList<string, string> propertyChange = new SortedList<string, string>();

            try
            {
                // If no credentials are found, the method returns false before any database read
                // or folder update.
                if ( GlobalMethods.getIxletecScriptCredentials( out string username, out string password, out Logger log ) )
                {
                    UserCredentials impersonate = new UserCredentials("agency.example", username, password);
                    // NewCredentials keeps the local identity and uses the supplied credentials
                    // only for outgoing network access, such as a Windows-authenticated SQL login.
                    // The lambda's return value becomes propertySet.
                    SortedList<string, string> propertySet = Impersonation.RunAsUser(impersonate, LogonType.NewCredentials, () =>
                    {
                        // Each key is a column name in the table and each value is the folder
                        // property it fills. If a column is absent from the result, GetOrdinal
                        // throws, the per-mapping catch swallows it, and that property is left
                        // out.
                        Dictionary<string, string> metaDataMapping = new Dictionary<string, string>()
                        {
                            { "PROJECT_NME", "PROJECT_Project_Name" },
                            { "LPA_STATUS_SHORT_NME", "PROJECT_LPA" },
                            { "STATE_PROJECT_NUMBER", "PROJECT_Construction_Project_Number" },
                            { "PROJECT_ENGINEER_NME", "PROJECT_Project_Engineer" },
                            { "CONTRACT_TYPE_SHORT_NME", "PROJECT_Contract_Type" },
                            { "SALE_DATE", "PROJECT_Sale_Date" },
                            { "LETTING_LONG_NME", "PROJECT_Letting_Type" },
                            { "PID_NBR", "PROJECT_PID" },
                            { "PRIMARY_WORK_CATEGORY", "PROJECT_Work_Category" },
                            { "LOCALE_LONG_NME", "PROJECT_County" },
                            { "PROJECT_DESC1_TXT", "PROJECT_Project_Description" },
                            { "SCHEDULE_TYPE_SHORT_NME", "PROJECT_Schedule_Type" },
                            { "INHOUSE_DESIGN_FULL_NME", "PROJECT_Primary_In_House_Designers" },
                            { "PROJ_STATUS_LONG_NME", "PROJECT_Project_Status" },
                            { "ESTIMATED_END_CONSTRUCTION", "PROJECT_Estimated_End_Construction" },
                            { "AWARD_DATE", "PROJECT_Award_Date" },
                            { "ESTIMATED_BEGIN_CONSTRUCTION" , "PROJECT_Estimated_Begin_Construction"},
                            { "RIGHT_OF_WAY_ENGINEER_NME", "PROJECT_Right_of_Way_Project_Manager" },
                            { "FILE_DATE", "PROJECT_File_Date" },
                            { "ENV_PROJ_MGR_NME" , "PROJECT_Environmental_Project_Manager"},
                            { "AREA_ENGINEER_NME", "PROJECT_Area_Engineer" },
                            { "DISTRICT_NBR", "PROJECT_District" },
                            { "PROJECT_MGR_NME", "PROJECT_Project_Manager" }
                        };

                        using ( SqlConnection conn = new SqlConnection( GlobalVars.connectionString ) )
                        {
                            conn.Open();
                            using ( SqlCommand cmd = conn.CreateCommand() )
                            {
                                // The query is SELECT * with a parameter for the PID, so this
                                // mapping alone decides which columns are used.
                                cmd.CommandText = @"SELECT * FROM PROJECTWISE_PROJECT_PROPERTIES WHERE PID_NBR = @PID;";
                                cmd.Parameters.AddWithValue( "@PID", (object)PID ?? DBNull.Value );

                                using ( SqlDataReader rdr = cmd.ExecuteReader() )
                                {
                                    // If no row matches, propertyChange stays empty and the empty
                                    // list is still passed to SetRichProjectProperties.
                                    if ( rdr.HasRows )
                                    {
                                        // If several rows match, every Add for an existing key
                                        // throws and is swallowed, so the first row's values win
                                        // for every property.
                                        while (rdr.Read())  
                                        {
                                            foreach ( KeyValuePair<string,string> metaData in metaDataMapping )
                                            {
                                                // i and s are reset for each mapping, so a failed
                                                // lookup cannot carry over the previous column's
                                                // index.
                                                int i = -1;
                                                string s = "";
                                                try
                                                {
                                                    i = rdr.GetOrdinal( metaData.Key );
                                                    s = metaData.Value;

                                                    if ( !rdr.IsDBNull( i ) )
                                                    {
                                                        // GetDataTypeName returns the SQL Server type name,
                                                        // such as "datetime2", "int" or "varchar", and the
                                                        // upper-cased comparisons below match it.
                                                        string type = rdr.GetDataTypeName( i );

                                                        if ( type.ToUpper() == "datetime2".ToUpper() )
                                                        {
                                                            try
                                                            {
                                                                // The time part is dropped and the date is written
                                                                // in the current culture's short date pattern ("d").
                                                                propertyChange.Add( s,rdr.GetDateTime( i ).Date.ToString( "d" ) ); //Set Project Property
                                                            }
                                                            catch { }
                                                        }
                                                        else if ( type.ToUpper() == "int".ToUpper() )
                                                        {
                                                            // The int, varchar and other-type branches all store
                                                            // GetValue().ToString(), so only datetime2 columns
                                                            // are formatted differently.
                                                            try
                                                            {
                                                                propertyChange.Add( s,rdr.GetValue( i ).ToString() ); //Set Project Property
                                                            }
                                                            catch { }
                                                        }
                                                        else if ( type.ToUpper() == "varchar".ToUpper() )
                                                        {
                                                            try
                                                            {
                                                                propertyChange.Add( s,rdr.GetValue( i ).ToString() ); //Set Project Property
                                                            }
                                                            catch { }
                                                        }
                                                        else
                                                        {
                                                            try
                                                            {
                                                                propertyChange.Add( s,rdr.GetValue( i ).ToString() ); //Set Project Property
                                                            }
                                                            catch { }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A NULL column yields an empty string, which sends
                                                        // the property with no value instead of leaving it
                                                        // out of the list.
                                                        propertyChange.Add( s,"" ); //Set Project Property
                                                        
                                                    }
                                                }
                                                catch ( Exception )
                                                {
                                                    /* Didn't Match Property */
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        return propertyChange; ;
                    });

                    // The wrapper's boolean result becomes the method's result.
                    if ( PWWrappers.SetRichProjectProperties( PIDFolderID, propertySet ) )
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch ( Exception ex )
            {
                Exception exception = ex;
                string message = "Unforseen error happened while Setting Project Property Values!\n" + ex.Message.ToString();
                // The progress value is reset to 0, and the message, which includes the exception
                // text, is logged as an error in red.
                updateProgressBar(0, "", LogTypes.Error, message, System.Windows.Media.Colors.Red);
                return false;
            }
        }
    }
}
