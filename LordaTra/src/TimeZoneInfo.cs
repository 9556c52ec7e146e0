/*
 * Loads a comma-separated time-zone rules file from beside the running assembly and reshapes each
 * row into a typed table of GMT offsets and daylight-saving transition fields.
 * GetDstTimeZoneInformation builds this table on its first call, caches it in a static field and
 * returns the cached copy afterwards. Rows are sorted by GMT offset before caching. Any failure
 * shows its message in a message box and leaves the cache null.
 */
#region Namespaces

using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows;

#endregion

namespace LordaTra
{
    internal class TimeZoneInfo
    {
        private static DataTable _dstRulesTable = null;
        private static DataTable _dstTimeZoneInformationTable = null;
        private static IFormatProvider _culture = new System.Globalization.CultureInfo("en-US", true);
        private static string _dateFormat = "yyyy-MM-dd HH\\:mm";

        public static DataTable GetDstTimeZoneInformation()
        {
            // A null cache means the table was either never built or its last build failed, so
            // both cases rebuild from the file.
            if (_dstTimeZoneInformationTable == null)
            {
                buildDstTimeZoneInformationTable();
            }

            return _dstTimeZoneInformationTable;
        }

        private static void buildDstTimeZoneInformationTable()
        {
            try
            {
                MustangDevice.ReportMethodEntry();

                DataTable dstRulesTable;
                {
                    dstRulesTable = new DataTable();
                    // Reads the whole file from the folder of the running assembly. A missing file
                    // throws and lands in the catch, leaving the cache null.
                    string[] dstRulesFileData = File.ReadAllLines(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\DSTRules.csv");
                    // Appends a time-stamped line such as 14:03:07.042 to the log text.
                    MustangDevice.communicationLog.Text = MustangDevice.communicationLog.Text + DateTime.Now.ToString("HH:mm:ss") + "." + DateTime.Now.Millisecond.ToString("000") + " DSTRules.csv file loaded.\n";

                    //Process header rows and create column headers.
                    string[] dstRulesHeaderRow = dstRulesFileData[0].Split(',');
                    foreach (string column in dstRulesHeaderRow)
                    {
                        dstRulesTable.Columns.Add(column);
                    }

                    //Populate column values.
                    for (int i = 1; i < dstRulesFileData.Length; i++)
                    {
                        // Fields are split on every comma with no quote handling, so a field
                        // containing a comma shifts the fields after it. A row with more fields
                        // than header columns throws.
                        dstRulesTable.Rows.Add(dstRulesFileData[i].Split(','));
                    }
                }

                // The output table has typed columns, so each string copied from the rules table
                // is converted on assignment. Text that can't be converted throws and is caught
                // below, which discards the whole table.
                _dstTimeZoneInformationTable = new DataTable();
                _dstTimeZoneInformationTable.Columns.Add("TimeZoneIndex", typeof(int));
                _dstTimeZoneInformationTable.Columns.Add("Name", typeof(string));
                _dstTimeZoneInformationTable.Columns.Add("GMTOffsetSeconds", typeof(int));
                _dstTimeZoneInformationTable.Columns.Add("UsesDst", typeof(bool));
                _dstTimeZoneInformationTable.Columns.Add("DstStartMonth", typeof(byte));
                _dstTimeZoneInformationTable.Columns.Add("DstStartWeek", typeof(byte));
                _dstTimeZoneInformationTable.Columns.Add("DstStartDay", typeof(string));
                _dstTimeZoneInformationTable.Columns.Add("DstStartHour", typeof(byte));
                _dstTimeZoneInformationTable.Columns.Add("DstStartChangeAmountSeconds", typeof(int));
                _dstTimeZoneInformationTable.Columns.Add("DstEndMonth", typeof(byte));
                _dstTimeZoneInformationTable.Columns.Add("DstEndWeek", typeof(byte));
                _dstTimeZoneInformationTable.Columns.Add("DstEndDay", typeof(string));
                _dstTimeZoneInformationTable.Columns.Add("DstEndHour", typeof(byte));
                _dstTimeZoneInformationTable.Columns.Add("DstEndChangeAmountSeconds", typeof(int));

                for (int i = 0; i < dstRulesTable.Rows.Count; i++)
                {
                    DataRow workingLocationRow = _dstTimeZoneInformationTable.NewRow();

                    workingLocationRow["TimeZoneIndex"] = dstRulesTable.Rows[i]["timezone_index"];

                    // The offset is parsed here for the display name. TimeSpan's hh and mm formats
                    // drop the sign, so the sign is prefixed by hand. For -18000 seconds, Name
                    // becomes (GMT-05:00) followed by the file's name, and zero gives (GMT+00:00).
                    TimeSpan GmtOffset = TimeSpan.FromSeconds(Convert.ToInt32(dstRulesTable.Rows[i]["gmt_offset_seconds"]));
                    workingLocationRow["Name"] = "(GMT" + (GmtOffset < TimeSpan.Zero ? "-" : "+") + GmtOffset.ToString(@"hh\:mm") + ") " + dstRulesTable.Rows[i]["name"].ToString();

                    workingLocationRow["GMTOffsetSeconds"] = dstRulesTable.Rows[i]["gmt_offset_seconds"];
                    // Only the exact lowercase text f means no DST. Any other value, including an
                    // empty field, counts as true.
                    workingLocationRow["UsesDst"] = dstRulesTable.Rows[i]["uses_dst"].ToString().Equals("f") ? false : true;

                    if (workingLocationRow["UsesDst"].Equals(true))
                    {
                        workingLocationRow["DstStartMonth"] = dstRulesTable.Rows[i]["dst_start_month"];
                        workingLocationRow["dstStartWeek"] = dstRulesTable.Rows[i]["dst_start_month_week"];
                        workingLocationRow["DstStartDay"] = dstRulesTable.Rows[i]["dst_start_week_day"];
                        workingLocationRow["DstStartHour"] = dstRulesTable.Rows[i]["dst_start_hour"];
                        workingLocationRow["DstStartChangeAmountSeconds"] = dstRulesTable.Rows[i]["dst_start_change_amount_seconds"];

                        workingLocationRow["DstEndMonth"] = dstRulesTable.Rows[i]["dst_end_month"];
                        workingLocationRow["DstEndWeek"] = dstRulesTable.Rows[i]["dst_end_month_week"];
                        workingLocationRow["DstEndDay"] = dstRulesTable.Rows[i]["dst_end_week_day"];
                        workingLocationRow["DstEndHour"] = dstRulesTable.Rows[i]["dst_end_hour"];
                        workingLocationRow["DstEndChangeAmountSeconds"] = dstRulesTable.Rows[i]["dst_end_change_amount_seconds"];
                    }
                    else
                    {
                        // Zones without DST get zeros in every transition field, and the string
                        // day columns store the text 0.
                        workingLocationRow["DstStartMonth"] = 0;
                        workingLocationRow["dstStartWeek"] = 0;
                        workingLocationRow["DstStartDay"] = 0;
                        workingLocationRow["DstStartHour"] = 0;
                        workingLocationRow["DstStartChangeAmountSeconds"] = 0;

                        workingLocationRow["DstEndMonth"] = 0;
                        workingLocationRow["DstEndWeek"] = 0;
                        workingLocationRow["DstEndDay"] = 0;
                        workingLocationRow["DstEndHour"] = 0;
                        workingLocationRow["DstEndChangeAmountSeconds"] = 0;
                    }

                    _dstTimeZoneInformationTable.Rows.Add(workingLocationRow);
                }

                // Sorting through the default view and copying with ToTable replaces the cached
                // table with a new one in ascending offset order. The order is numeric because the
                // column is int.
                DataView view = _dstTimeZoneInformationTable.DefaultView;
                view.Sort = "GMTOffsetSeconds";
                _dstTimeZoneInformationTable = view.ToTable();

            }
            catch (Exception err)
            {
                // On failure the message is shown and the cache is reset to null. The caller then
                // gets null, and the next call rebuilds from the file.
                MessageBox.Show(err.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                _dstTimeZoneInformationTable = null;
                return;
            }
        }
    }
}
