/*
 * Backs a batch client-update grid whose rows live in one DataTable with fixed columns.
 * MenuCommand adds, deletes, imports from Excel or clears rows. DownLoadTemplateCommand exports an
 * empty workbook whose headers the import can read back. SaveCommand looks up each row's client by
 * name, posts that row's settler, customer service, feature and memo to the update service one row
 * at a time, and writes the outcome into the row's RunResult columns.
 */
using Client.Base.Data;
using Client.Base.Models;
using Common;
using Common.Ext;
using Common.Ext.Models;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace Client.Base.ViewModels
{
    public class ClientUpdateBatchViewModel : NotificationObject
    {
        #region 属性

        /// <summary>
        /// A public backing field: assigning it directly skips the change notification that the
        /// property raises, so a bound grid would keep showing the old table.
        /// </summary>
        public DataTable _data;

        #endregion

        #region 原香绑定属性
        public DelegateCommand<DataGrid> SaveCommand { get; set; }
        public DelegateCommand<DataGrid> DownLoadTemplateCommand { get; set; }


        /// <summary>
        /// Replacing the whole table is how the view gets refreshed; after adding or deleting rows,
        /// MenuClick reassigns a copy so that this setter raises the change.
        /// </summary>
        public DataTable ClientBatchUpdateDataList
        {
            get { return _data; }
            set
            {
                _data = value;
                base.RaisePropertyChanged("ClientBatchUpdateDataList");
            }
        }

        /// <summary>
        /// The string parameter selects AddLine, DeleteLine, Import or Clear; any other string does
        /// nothing.
        /// </summary>
        public DelegateCommand<string> MenuCommand { get; set; }
        #endregion

        public ClientUpdateBatchViewModel()
        {
            MenuCommand = new DelegateCommand<string>(MenuClick);
            SaveCommand = new DelegateCommand<DataGrid>(Save);
            DownLoadTemplateCommand = new DelegateCommand<DataGrid>(DownLoadTemplate);

            var dt = new DataTable();
            // Import and Save reach these columns by name, so a renamed column must be renamed in
            // both places. RunResult and RunResultMsg stay empty until Save writes to them.
            dt.Columns.Add("IsSelected", typeof(bool));
            dt.Columns.Add("ClientName", typeof(string));
            dt.Columns.Add("HandlePerson", typeof(string));
            dt.Columns.Add("CustomerService1", typeof(string));
            dt.Columns.Add("SettlementPerson", typeof(string));
            dt.Columns.Add("Feature", typeof(string));
            dt.Columns.Add("ClientMemo", typeof(string));
            dt.Columns.Add("RunResult", typeof(string));
            dt.Columns.Add("RunResultMsg", typeof(string));
            ClientBatchUpdateDataList = dt;
        }

        private void MenuClick(string type)
        {
            if ("AddLine".Equals(type))
            {
                var newRow = ClientBatchUpdateDataList.NewRow();
                // Gives the new row a real bool, so IsSelected is never DBNull for rows added
                // here.
                newRow["IsSelected"] = false;
                ClientBatchUpdateDataList.Rows.Add(newRow);
                // DefaultView.ToTable returns a new DataTable with the same rows, and assigning it
                // raises the change notification so the grid rebinds.
                ClientBatchUpdateDataList = ClientBatchUpdateDataList.DefaultView.ToTable();
            }
            else if ("DeleteLine".Equals(type))
            {
                // Rows are gathered first because removing from Rows while a foreach walks it
                // would throw InvalidOperationException.
                var delList = new List<DataRow>();
                foreach (DataRow dr in ClientBatchUpdateDataList.Rows)
                {
                    // A true cell prints as True and its row is removed; false prints as False and
                    // DBNull prints as an empty string, so both of those rows stay.
                    if (dr["IsSelected"].ToString().Equals("True"))
                    {
                        delList.Add(dr);
                    }
                }
                foreach (DataRow dr in delList)
                {
                    ClientBatchUpdateDataList.Rows.Remove(dr);
                }
                ClientBatchUpdateDataList = ClientBatchUpdateDataList.DefaultView.ToTable();
            }
            else if ("Import".Equals(type))
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "Excel文件|*.xls;*.xlsx";
                if (openFileDialog.ShowDialog() == true)
                {
                    // Maps each localized header text in the sheet to a column name. The memo
                    // header maps to Memo, which is later copied into the grid's ClientMemo
                    // column.
                    var header = new Dictionary<string, string>();
                    header.Add(Language.Get("Lang.ClientName"), "ClientName");
                    header.Add(Language.Get("Lang.Settler"), "SettlementPerson");
                    header.Add(Language.Get("Lang.CustomerService1"), "CustomerService1");
                    header.Add(Language.Get("Lang.CustomerFeature"), "Feature");
                    header.Add(Language.Get("Lang.ClientMemo"), "Memo");
                    DataTable dt = Common.Utils.ExcelHelper.ExcelToTable(openFileDialog.FileName, header, "");
                    try
                    {
                        // Existing rows are cleared first, so an import replaces the grid contents
                        // instead of appending to them.
                        ClientBatchUpdateDataList?.Clear();
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            var newRow = ClientBatchUpdateDataList.NewRow();
                            newRow["IsSelected"] = false;
                            // A DBNull cell also ends up as an empty string, because DBNull's
                            // ToString returns one.
                            newRow["ClientName"] = dt.Rows[i]["ClientName"] == null ? "" : dt.Rows[i]["ClientName"].ToString();
                            newRow["SettlementPerson"] = dt.Rows[i]["SettlementPerson"] == null ? "" : dt.Rows[i]["SettlementPerson"].ToString();
                            newRow["CustomerService1"] = dt.Rows[i]["CustomerService1"] == null ? "" : dt.Rows[i]["CustomerService1"].ToString();
                            newRow["Feature"] = dt.Rows[i]["Feature"] == null ? "" : dt.Rows[i]["Feature"].ToString();
                            newRow["ClientMemo"] = dt.Rows[i]["Memo"] == null ? "" : dt.Rows[i]["Memo"].ToString();
                            ClientBatchUpdateDataList.Rows.Add(newRow);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Rows copied before the failure stay in the grid.
                        MessageBox.Show(Language.Get("Lang.ExcelError") + ex.Message);
                    }
                }
            }
            else if ("Clear".Equals(type))
            {
                // Removes every row but keeps the columns.
                ClientBatchUpdateDataList?.Clear();
            }
        }

        private void Save(DataGrid dg)
        {
            try
            {
                var dgId = (string)dg.GetValue(ColumnManager.IdProperty);
                var columnSetting = SerializeUtils.Deserialize<ColumnSettingModel>();
                var columns = new List<Common.Ext.Models.Column>();

                if (columnSetting != null && (dgId != null) && columnSetting.Setting.ContainsKey(dgId))
                {
                    columns = columnSetting.Setting[dgId];
                }
                var newExcelGridColumns = new List<Common.Export.ExcelGridTextColumn>();
                foreach (var item in columns)
                {
                    newExcelGridColumns.Add(new Common.Export.ExcelGridTextColumn(item.Header, item.Path));
                }
                var dic = new Dictionary<string, string>();
                foreach (var item in newExcelGridColumns)
                {
                    if (item.ColumnName == Language.Get("Lang.Settler")) { dic.Add("settlerName", "SettlementPerson"); }
                    if (item.ColumnName == Language.Get("Lang.CustomerService1")) { dic.Add("serviceUserName", "CustomerService1"); }
                    if (item.ColumnName == Language.Get("Lang.CustomerFeature")) { dic.Add("feature", "Feature"); }
                    if (item.ColumnName == Language.Get("Lang.ClientMemo")) { dic.Add("memo", "ClientMemo"); }
                }
                // Each row is handled on its own: a missing client or a failed update marks that
                // row, and the loop moves on to the next.
                foreach (DataRow dr in ClientBatchUpdateDataList.Rows)
                {
                    string clientName = Converter.Convert<string>(dr["ClientName"]);
                    // A null id means no client matched the name; the row is marked 2 with a
                    // not-exist message, and no request is sent for it.
                    int? id = DataProvider.QueryClientIdByName(clientName);
                    if (!id.HasValue)
                    {
                        dr["RunResult"] = "2";
                        dr["RunResultMsg"] = Language.Get("Lang.Alert.NotExist", "Lang.Client");
                        continue;
                    }

                    // All four fields are sent for every row, whether or not the cell was filled.
                    // Newtonsoft writes the dictionary keys as JSON property names, for example
                    // {"id":7,"settlerName":…,"memo":…}.
                    var clientParam = new Dictionary<string, object>
                                {
                                    {"id",id},
                                    {"settlerName",Converter.Convert<string>(dr["SettlementPerson"])},
                                    { "serviceUserName",Converter.Convert<string>(dr["CustomerService1"])},
                                    { "feature" ,Converter.Convert<string>(dr["Feature"])},
                                    {"memo",Converter.Convert<string>(dr["ClientMemo"])},
                                };
                    var clientJson = JsonConvert.SerializeObject(clientParam);
                    // The call returns its result directly, so rows are posted one after another
                    // and the command finishes only after the last reply.
                    Common.Result<string> result = DataAccess.DataRequestNew.Post<string>("/ClientManagementService/update", clientJson, 300000);
                    // Only the exact string success counts; any other status marks the row 2 and
                    // shows the server's message.
                    if (result.Status == "success")
                    {
                        dr["RunResult"] = "1";
                        dr["RunResultMsg"] = Language.Get("Lang.RunSuccess");
                        continue;
                    }
                    else
                    {
                        dr["RunResult"] = "2";
                        dr["RunResultMsg"] = result.Message;
                        continue;
                    }

                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop: rows already processed keep their results, and
                // later rows are left untouched.
                MessageBox.Show(ex.ToString());
            }
        }

        private void DownLoadTemplate(DataGrid dg)
        {
            // Uses the same lookup as Save: the saved column list is used only when settings
            // exist, the grid has an id, and that id has an entry.
            var dgId = (string)dg.GetValue(ColumnManager.IdProperty);
            var columnSetting = SerializeUtils.Deserialize<ColumnSettingModel>();
            var columns = new List<Common.Ext.Models.Column>();
            if (columnSetting != null && (dgId != null) && columnSetting.Setting.ContainsKey(dgId))
            {
                columns = columnSetting.Setting[dgId];
            }
            var newExcelGridColumns = new List<Common.Export.ExcelGridTextColumn>();
            foreach (var item in columns)
            {
                newExcelGridColumns.Add(new Common.Export.ExcelGridTextColumn(item.Header, item.Path));
            }
            // With no saved layout, the five default headers are the same localized texts that
            // Import's header map expects, so this template can be filled in and imported back.
            if (newExcelGridColumns.Count.Equals(0))
            {
                newExcelGridColumns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ClientName"), "ClientName"));
                newExcelGridColumns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Settler"), "SettlementPerson"));
                newExcelGridColumns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.CustomerService1"), "CustomerService1"));
                newExcelGridColumns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.CustomerFeature"), "Feature"));
                newExcelGridColumns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ClientMemo"), "Memo"));
            }
            ExportUtils.DownloadTemplate(newExcelGridColumns, Language.Get("Lang.CustomerMixedChangeTemplate"));
        }
    }
}
