/*
 * Backs a client list screen: it holds the filter values bound to the UI, loads clients from the
 * server one page at a time, and handles the toolbar actions (add, update, delete, refresh,
 * export, batch update, unfreeze) along with local keep or remove of checked rows. Query advances
 * Offset by Limit before each request, posts the filters on a BackgroundWorker, and on completion
 * either installs the page as ClientDataList or appends it. Refresh sets Offset to -Limit and
 * empties the list so the next Query starts again at offset 0. Delete moves Offset back one after
 * removing a row locally. TotalCount mirrors how many rows are held locally, not a server total.
 */
using Client.Base.Data;
using Client.Base.Models;
using Client.Base.Utils;
using Client.Base.Views;
using Common;
using Common.Utils;
using Common.Export;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using static Client.Base.Utils.ResourceUtils;
using System.Data;


namespace Client.Base.ViewModels
{
    public class ClientManagementListViewModel : NotificationObject
    {
        /// <summary>
        /// 主菜单
        /// </summary>
        public DelegateCommand<string> MenuCommand { get; private set; }
        /// <summary>
        /// DateTypeChangeCommand runs DateTypeChange, whose body is empty, so invoking it changes
        /// nothing.
        /// </summary>
        public DelegateCommand DateTypeChangeCommand { get; private set; }
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }
        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        public DelegateCommand RefreshCommand { get; private set; }
        public DelegateCommand QueryCommand { get; private set; }


        /// <summary>
        /// 表格正在加载中
        /// </summary>
        private bool? _isLoading = false;
        /// <summary>
        /// Query sets this to true when the worker starts and false in its completion handler; the
        /// code never assigns null.
        /// </summary>
        public bool? IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        private ObservableCollection<ClientModel> _dataList;
        /// <summary>
        /// The collection is sometimes replaced (first page, KeepSelectedItem) and sometimes
        /// changed in place (later pages, delete, remove); only replacement raises the property
        /// change.
        /// </summary>
        public ObservableCollection<ClientModel> ClientDataList
        {
            get { return _dataList; }
            set
            {
                _dataList = value;
                RaisePropertyChanged("ClientDataList");
            }
        }


        string _ClientId;
        /// <summary>
        /// Holds one client id per line; Query splits it on line breaks and sends the trimmed
        /// pieces as ClientIds.
        /// </summary>
        public string ClientId
        {
            get { return _ClientId; }
            set
            {
                _ClientId = value;
                RaisePropertyChanged("ClientId");
            }
        }

        string _MobliePhone;
        public string MobliePhone
        {
            get { return _MobliePhone; }
            set
            {
                _MobliePhone = value;
                RaisePropertyChanged("MobliePhone");
            }
        }

        string _Email;
        public string Email
        {
            get { return _Email; }
            set
            {
                _Email = value;
                RaisePropertyChanged("Email");
            }
        }

        string _CustomerService;
        public string CustomerService
        {
            get { return _CustomerService; }
            set
            {
                _CustomerService = value;
                RaisePropertyChanged("CustomerService");
            }
        }

        string _ManagerName;
        public string ManagerName
        {
            get { return _ManagerName; }
            set
            {
                _ManagerName = value;
                RaisePropertyChanged("ManagerName");
            }
        }

        string _SettlerName;
        public string SettlerName
        {
            get { return _SettlerName; }
            set
            {
                _SettlerName = value;
                RaisePropertyChanged("SettlerName");
            }
        }
        string _ClientName;
        public string ClientName
        {
            get { return _ClientName; }
            set
            {
                _ClientName = value;
                RaisePropertyChanged("ClientName");
            }
        }

        Nullable<DateTime> _startTime;
        /// <summary>
        /// Sent unchanged as StartDate, with EndTime as EndDate; a null value goes into the JSON as
        /// null.
        /// </summary>
        public Nullable<DateTime> StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                RaisePropertyChanged("StartTime");
            }
        }
        Nullable<DateTime> _endTime;
        public Nullable<DateTime> EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                RaisePropertyChanged("EndTime");
            }
        }
        private Nullable<int> _totalCount = 0;
        /// <summary>
        /// Recomputed from the local list after each query, keep or remove; stays at its old value
        /// after a delete.
        /// </summary>
        public Nullable<int> TotalCount
        {
            get { return _totalCount; }
            set
            {
                _totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }

        public string _dateType = "注册日期";
        /// <summary>
        /// DateType is not part of the query parameters, and its change command does nothing.
        /// </summary>
        public string DateType
        {
            get { return _dateType; }
            set
            {
                _dateType = value;
                RaisePropertyChanged("DateType");
            }
        }
        string _BusinessRecord;
        public string BusinessRecord
        {
            get { return _BusinessRecord; }
            set
            {
                _BusinessRecord = value;
                RaisePropertyChanged("BusinessRecord");
            }
        }

        int? _ClientStatus;
        public int? ClientStatus
        {
            get { return _ClientStatus; }
            set
            {
                _ClientStatus = value;
                RaisePropertyChanged("ClientStatus");
            }
        }

        int? _AutoPay;
        public int? AutoPay
        {
            get { return _AutoPay; }
            set
            {
                _AutoPay = value;
                RaisePropertyChanged("AutoPay");
            }
        }

        int? _CustomerSource;
        public int? CustomerSource
        {
            get { return _CustomerSource; }
            set
            {
                _CustomerSource = value;
                RaisePropertyChanged("CustomerSource");
            }
        }
        /// <summary>
        /// Starts at minus one page so the first Query's "Offset += Limit" gives 0: -1000 + 1000 =
        /// 0, the first page.
        /// </summary>
        int _offset = -1000;
        /// <summary>
        /// Unlike the other properties, the setter raises no change notification, so a UI binding
        /// to Offset is not told about paging moves.
        /// </summary>
        public int Offset
        {
            get { return _offset; }
            set { _offset = value; }
        }
        /// <summary>
        /// Page size sent with each query and the step by which Offset advances; Refresh also uses
        /// it to reset Offset.
        /// </summary>
        int _limit = 1000;
        public int Limit
        {
            get { return _limit; }
            set
            {
                _limit = value;
                RaisePropertyChanged("Limit");
            }
        }
         


        /// <summary>
        /// Each command is bound to a private handler; none has a can-execute check, so each is
        /// always enabled.
        /// </summary>
        public ClientManagementListViewModel()
        {
            MenuCommand = new DelegateCommand<string>(MenuClick);
            DateTypeChangeCommand = new DelegateCommand(DateTypeChange);
            QueryCommand = new DelegateCommand(Query);
            RefreshCommand = new DelegateCommand(Refresh);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem); 
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem); 
        }

        #region method
        /// <summary>
        /// Chooses the action by the exact, case-sensitive command parameter string; any other
        /// string falls into the empty else and does nothing.
        /// </summary>
        void MenuClick(string type)
        {
            if ("Add".Equals(type))
            {
                // No ClientId, so the edit window adds a new client.
                ClientManagementEditWindow win = new ClientManagementEditWindow();
                (win.DataContext as ClientManagementEditViewModel).ClientInfo = new ClientModel();
                // The list is reloaded from offset 0 only when the dialog returns true; cancelling
                // leaves the list as it is.
                if (win.ShowDialog() == true)
                {
                    Refresh();
                }
            }
            else if ("Update".Equals(type))
            {
                if (ClientDataList == null || ClientDataList.Count == 0)
                    return;
                if (ClientDataList.Any(i => i.IsSelected) == false)
                {
                    Common.Utils.Toast.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }

                // Only the first checked row is edited, even when several are checked.
                ClientModel client = ClientDataList?.FirstOrDefault(i => i.IsSelected);
                ClientManagementEditWindow win = new ClientManagementEditWindow();
                (win.DataContext as ClientManagementEditViewModel).ClientInfo = client;
                (win.DataContext as ClientManagementEditViewModel).ClientId = client.Id;
                (win.DataContext as ClientManagementEditViewModel).DataLoadedCommand.Execute(win);
                // The edit window works on the same ClientModel instance that is in the list, and
                // a confirmed edit still triggers a full reload.
                if (win.ShowDialog() == true)
                {
                    Refresh();
                }

            }
            else if ("Delete".Equals(type))
            {
                try
                {
                    if (ClientDataList == null || ClientDataList.Count == 0)
                        return;
                    if (ClientDataList.Any(i => i.IsSelected) == false)
                    {
                        Common.Utils.Toast.Show(Language.Get("Lang.PleaseCheckTheData"));
                        return;
                    }
                    // Only the first checked row is deleted; any other checked rows stay
                    // untouched.
                    ClientModel client = ClientDataList?.FirstOrDefault(i => i.IsSelected);
                    MessageBoxResult box = MessageBox.Show(Language.Get("Lang.Alert.ConfirmDeleteSelected", "Lang.CustomerData"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (box == MessageBoxResult.OK)
                    {
                        // The id travels in the query string with a null body; only a Status equal
                        // to "success" counts as deleted.
                        var result = DataAccess.DataRequestNew.Post<int?>($"/ClientManagementService/deleteById?id={client.Id}", null);
                        if (result.Status == "success")
                        {

                            Common.Utils.Toast.Show(Language.Get("Lang.DeleteSuccess"));
                            // On success, the row is removed locally instead of requerying, so
                            // TotalCount is not updated here. Offset moves back one so the next
                            // page starts after the rows still shown.
                            ClientDataList.Remove(client);
                            this.Offset--;
                        }
                        else
                        {
                            // Shows the client id with the server message so the user can tell
                            // which row failed.
                            MessageBox.Show($"id: {client.Id}{Language.Get("Lang.DeleteFailed")} {result.Message}\r\n");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the request are reported in a message box rather than
                    // allowed to escape the command.
                    MessageBox.Show(ex.Message);
                }

            }
            else if ("Refresh".Equals(type))
            {
                Refresh();
            }
            else if ("Export".Equals(type))
            {
                try
                {
                    if (ClientDataList == null || ClientDataList.Count == 0)
                        return;
                    if (ClientDataList.Any(i => i.IsSelected) == false)
                    {
                        Common.Utils.Toast.Show(Language.Get("Lang.PleaseCheckTheData"));
                        return;
                    }
                    // Each column pairs a localized header with a ClientModel property name; the
                    // export reads the value by that name.
                    List<ExcelGridTextColumn> cols = new List<ExcelGridTextColumn>();
                    cols.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientId"), "Id"));
                    cols.Add(new ExcelGridTextColumn(Language.Get("Lang.AuthId"), "AuthId"));
                    cols.Add(new ExcelGridTextColumn(Language.Get("Lang.Name"), "Name"));
                    cols.Add(new ExcelGridTextColumn(Language.Get("Lang.PayAccount"), "PayAccount"));
                    cols.Add(new ExcelGridTextColumn(Language.Get("Lang.MobliePhone"), "MobilePhone"));
                    cols.Add(new ExcelGridTextColumn(Language.Get("Lang.CustomerSource"), "Source" ));
                    cols.Add(new ExcelGridTextColumn(Language.Get("Lang.Email"), "Email"));
                    cols.Add(new ExcelGridTextColumn(Language.Get("Lang.HandlePerson"), "ManagerName"));
                    cols.Add(new ExcelGridTextColumn(Language.Get("Lang.Settler"), "SettlerName"));
                    cols.Add(new ExcelGridTextColumn(Language.Get("Lang.PickupUserName"), "PickupUserName"));
                    cols.Add(new ExcelGridTextColumn(Language.Get("Lang.Refereer"), "Referrer"));
                    cols.Add(new ExcelGridTextColumn(Language.Get("Lang.CustomerService1"), "ServiceUserName")); 
                    // Raw status and billing-mode values are converted through ResourceUtils
                    // lookups; the other columns are exported as stored.
                    cols.Add(new ExcelGridTextColumn(Language.Get("Lang.State"), "Status", value=> { return ResourceUtils.Status("Client", value); })); 
                    cols.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo"),"Memo"));
                    cols.Add(new ExcelGridTextColumn(Language.Get("Lang.Created"), "CreateUser"));
                    cols.Add(new ExcelGridTextColumn(Language.Get("Lang.CreateDate"), "CreateDate"));
                    cols.Add(new ExcelGridTextColumn(Language.Get("Lang.LastModifiedPerson"), "ModifyUser"));
                    cols.Add(new ExcelGridTextColumn(Language.Get("Lang.LastModified"), "ModifyDate"));
                    cols.Add(new ExcelGridTextColumn(Language.Get("Lang.IsChargeback"), "AutoPay" )); 
                    cols.Add(new ExcelGridTextColumn(Language.Get("Lang.SettlementMode"), "SettlementMode", value => { return ResourceUtils.Enum("BillingMode", value); })); 
                    cols.Add(new ExcelGridTextColumn(Language.Get("Lang.PayDays"), "Paydays"));
                    cols.Add(new ExcelGridTextColumn(Language.Get("Lang.Credits"), "CreditLimit"));
                    cols.Add(new ExcelGridTextColumn(Language.Get("Lang.UsedLimit"), "UsedLimit"));
                    // The data table is built from the whole ClientDataList, so unchecked rows are
                    // exported too; the checked-row test only decides whether export may start.
                    ExportWindow win = new ExportWindow();
                    (win.DataContext as ExportViewModel).DataSouce = (win.DataContext as ExportViewModel).ToDataTable<ClientModel>(ClientDataList);
                    (win.DataContext as ExportViewModel).Columns = cols;
                    (win.DataContext as ExportViewModel).Name = Language.Get("Lang.Client");
                    // Opened non-modally, so the list stays usable while the export window is
                    // open.
                    win.Show();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }

            }
            else if ("BatchUpdate".Equals(type))
            {
                var win = new ClientUpdateBatchWindow();
                // No refresh follows, so rows changed by the batch window keep their old values
                // until the next reload.
                win.ShowDialog();
            }
            else if ("UnFreeze".Equals(type))
            {
                // Here the empty cases show a message box, where the other actions show a toast or
                // return silently.
                if (ClientDataList == null || ClientDataList.Count == 0)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
                var selected = this.ClientDataList?.Where(i => i.IsSelected).ToList();
                if (selected.Count == 0)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
                // Sends one update request per checked row; a failure is reported and the loop
                // goes on with the next row.
                foreach(var item in selected)
                {
                    // Only Id, Status and ModifyDate are sent, so the update touches just these
                    // fields; local rows are not changed or reloaded afterwards.
                    var data = new
                    {
                        Id = item.Id,
                        Status = 2,
                        ModifyDate = DateTime.Now
                    };
                    var json = JsonConvert.SerializeObject(data);
                    var result = DataAccess.DataRequestNew.Post<int?>("/ClientManagementService/update", json);
                    if (result.Status == "success")
                    { 
                        Common.Utils.Toast.Show(Language.Get("Lang.SaveSuccess"));
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(Language.Get("Lang.SaveFail") + " " + result.Message);
                    }
                }
                

            }
            else
            {

            }
        }
        private void DateTypeChange()
        {

        }
        /// <summary>
        /// Loads the next page: the shared Offset is moved forward before the request and moved
        /// back if the server reports failure, so repeated calls walk through the results page by
        /// page.
        /// </summary>
        private void Query()
        {
            try
            {
                List<string> list = new List<string>();
                if (!string.IsNullOrWhiteSpace(this.ClientId))
                {
                    // Splits on LF, CRLF or CR; at a CRLF the \r\n alternative matches, giving one
                    // break. For "A1\r\nB2 " the ids are "A1" and "B2", but a blank line between
                    // them yields an empty string in the list.
                    string[] lines = Regex.Split(this.ClientId, @"\n|\r\n|\r", RegexOptions.IgnoreCase);
                    foreach (string item in lines)
                    {
                        list.Add(item.Trim());
                    }
                }
                // With Offset 0 and Limit 1000 this request asks for rows 1000 onward, the second
                // page.
                this.Offset += Limit;
                // IsPageQuery, Offset and Limit ask the server for one slice; the filter
                // properties are captured now, so later edits do not affect this request.
                var param = new
                {
                    ClientIds = list,
                    Name = ClientName,
                    Email = Email,
                    MobliePhone = MobliePhone,
                    CustomerService = CustomerService,
                    ManagerName = ManagerName,
                    SettlerName = SettlerName,
                    StartDate = this.StartTime,
                    EndDate = this.EndTime,
                    BusinessRecord = BusinessRecord,
                    Status = ClientStatus,
                    AutoPay = AutoPay,
                    Source = CustomerSource,
                    IsPageQuery = true,
                    Offset = this.Offset,
                    Limit = this.Limit
                };
                var json = JsonConvert.SerializeObject(param);
                // The HTTP post runs off the UI thread; the list is updated only in
                // RunWorkerCompleted.
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (object sender, DoWorkEventArgs e) =>
                {
                    IsLoading = true;
                    // Status "success" puts the page into e.Result; on failure e.Result stays
                    // null.
                    var result = DataAccess.DataRequestNew.Post<ObservableCollection<ClientModel>>("/ClientManagementService/query", json);
                    if (result.Status == "success")
                        e.Result = result.Data;
                    else
                    {
                        // The page was not loaded, so the next query asks for it again.
                        this.Offset -= Limit;
                        System.Windows.MessageBox.Show(result.Message + ",请重试", "提示");
                    }
                };
                worker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
                {
                    // A failed request leaves e.Result null, so it also reaches the empty-result
                    // toast below.
                    ObservableCollection<ClientModel> page = (ObservableCollection<ClientModel>)e.Result;
                    // An empty page leaves the list and Offset as they are, so the next Query asks
                    // for the following offset anyway.
                    if (page != null && page.Count > 0)
                    {
                        // With no rows held, the server's collection becomes ClientDataList
                        // itself; otherwise its rows are appended one by one.
                        if (this.ClientDataList == null || this.ClientDataList.Count == 0)
                        {
                            foreach (var item in page)
                            {
                                if (!string.IsNullOrEmpty(item.ManagerName))
                                {
                                    // Contact fields (Qq, Wechat, MobilePhone, Telephone) are
                                    // cleared for rows whose manager is set and differs from the
                                    // app's "Name" property; rows with an empty ManagerName keep
                                    // them.
                                    if (Application.Current.Properties["Name"].ToString() != item.ManagerName)
                                    {
                                        item.Qq = null;
                                        item.Wechat = null;
                                        item.MobilePhone = null;
                                        item.Telephone = null;
                                    }
                                }
                            }
                            ClientDataList = page;
                        }
                        else
                        {
                            foreach (var item in page)
                            {
                                // Same masking rule as for the first page, applied before each row
                                // is appended.
                                if (!string.IsNullOrEmpty(item.ManagerName))
                                {
                                    if (Application.Current.Properties["Name"].ToString() != item.ManagerName)
                                    {
                                        item.Qq = null;
                                        item.Wechat = null;
                                        item.MobilePhone = null;
                                        item.Telephone = null;
                                    }
                                }
                                ClientDataList.Add(item);
                            }
                        }
                    }
                    else
                        Common.Utils.Toast.Show(Language.Get("Lang.QueryEmpty"));
                    // Counts the rows held locally; it is null when the list is still null after a
                    // failed first load.
                    TotalCount = this.ClientDataList?.Count();
                    IsLoading = false;
                };
                worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Restarts paging: resetting Offset to -Limit makes Query's increment give 0, and clearing
        /// the list lets Query install the first page as a new collection.
        /// </summary>
        void Refresh()
        {
            this.Offset = -this.Limit;
            // The list is cleared rather than set to null, so bindings keep the same collection
            // until Query replaces it.
            this.ClientDataList?.Clear();
            this.TotalCount = 0;
            this.Query();
        }
        /// <summary>
        /// Narrows the view to the checked rows without a server call; Offset is unchanged, so a
        /// later Query appends the next server page after them.
        /// </summary>
        void KeepSelectedItem()
        {
            try
            {
                if (ClientDataList == null || ClientDataList.Count == 0)
                    return;
                if (ClientDataList.Any(i => i.IsSelected) == false)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
                var selected = ClientDataList.Where(i => i.IsSelected).ToList();
                ObservableCollection<ClientModel> list = new ObservableCollection<ClientModel>();
                foreach (var item in selected)
                {
                    list.Add(item);
                }
                // A new collection replaces the old one, so bindings get the change through
                // ClientDataList's property notification.
                this.ClientDataList = list;
                TotalCount = ClientDataList.Count();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Removes checked rows from the view only; nothing is sent to the server and Offset is not
        /// adjusted.
        /// </summary>
        void RemoveSelectedItem()
        {
            try
            {
                if (ClientDataList == null || ClientDataList.Count == 0)
                    return;
                if (ClientDataList.Any(i => i.IsSelected) == false)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
                // The checked rows are copied to a list first, because removing items while
                // enumerating the collection itself would throw.
                var selected = ClientDataList.Where(i => i.IsSelected).ToList();
                foreach (var item in selected)
                {
                    ClientDataList.Remove(item);
                }
                TotalCount = ClientDataList.Count();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
    }
}
