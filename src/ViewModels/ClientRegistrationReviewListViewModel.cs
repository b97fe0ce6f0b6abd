/*
 * Backs a paged, filterable list of client registrations with activate, modify, delete and export
 * actions. Query turns the filter properties into a JSON body and moves Offset forward by one page
 * of Limit rows. It then posts the body on a BackgroundWorker and appends the returned rows to the
 * bound collection. Refresh resets Offset, the list and TotalCount before calling Query, so
 * repeated Query calls after it page forward through the results. MenuClick acts on the first
 * checked row and sends most outcomes back through Refresh. Permition exposes a visibility flag
 * set once from the user's permissions in the constructor.
 */
using Common;
using Common.Export;
using Common.Utils;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Prism.Commands;
using Client.Base.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using Client.Base.Models;
using Newtonsoft.Json;
using System.ComponentModel;
using Client.Base.Data;

namespace Client.Base.ViewModels
{
    public class ClientRegistrationReviewListViewModel : NotificationObject
    {
        /// <summary>
        /// The string parameter chooses the action by exact match; any other value, null included,
        /// falls through to a full refresh.
        /// </summary>
        public DelegateCommand<String> MenuCommand { get; private set; }

        public DelegateCommand RefreshCommand { get; private set; }

        public DelegateCommand QueryCommand { get; private set; }

        public DelegateCommand ExportCommand { get; private set; }

        private ObservableCollection<ClientModel> _dataList;

        /// <summary>
        /// This row binding is not read by any of the menu actions, which find their target through
        /// the IsSelected flag on each row instead.
        /// </summary>
        private ClientModel _row;

        /// <summary>
        /// Set to true inside the worker's DoWork and back to false in the completed handler, so it
        /// covers the whole request.
        /// </summary>
        private Boolean? _isLoading = false;

        public Boolean? IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                this.RaisePropertyChanged("IsLoading");
            }
        }

        public ObservableCollection<ClientModel> ClientRegistrationReviewDataList
        {
            get { return _dataList; }
            set
            {
                _dataList = value;
                this.RaisePropertyChanged("ClientRegistrationReviewDataList");
            }
        }

        public ClientModel ClientRegistrationReviewDataListRow
        {
            get { return _row; }
            set
            {
                _row = value;
                this.RaisePropertyChanged("ClientRegistrationReviewDataListRow");
            }
        }

        private String _mobilePhone;

        public String MobilePhone
        {
            get { return _mobilePhone; }
            set
            {
                _mobilePhone = value;
                this.RaisePropertyChanged("MobilePhone");
            }
        }

        private String email;

        public String Email
        {
            get { return email; }
            set
            {
                email = value;
                this.RaisePropertyChanged("Email");
            }
        }

        private String manageName;

        public String ManageName
        {
            get { return manageName; }
            set
            {
                manageName = value;
                this.RaisePropertyChanged("ManageName");
            }
        }

        private String name;

        public String Name
        {
            get { return name; }
            set
            {
                name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Sdate and Edate go into the query body as CreateDate and ModifyDate; they are not sent
        /// under their own names.
        /// </summary>
        private DateTime? sdate;

        public DateTime? Sdate
        {
            get { return sdate; }
            set
            {
                sdate = value;
                this.RaisePropertyChanged("Sdate");
            }
        }

        private DateTime? edate;

        public DateTime? Edate
        {
            get { return edate; }
            set
            {
                edate = value;
                this.RaisePropertyChanged("Edate");
            }
        }

        private String _customerSource;

        public String CustomerSource
        {
            get { return _customerSource; }
            set
            {
                _customerSource = value;
                this.RaisePropertyChanged("CustomerSource");
            }
        }

        /// <summary>
        /// Holds the start of the page fetched last; every Query adds Limit before sending.
        /// Starting at -1000 with Limit 1000 makes the first query ask for rows from 0. Setting it
        /// raises no change notification.
        /// </summary>
        private int _offset = -1000;

        public int Offset
        {
            get { return _offset; }
            set { _offset = value; }
        }

        /// <summary>
        /// Page size for each request; changing it without calling Refresh makes the next offset
        /// move by the new size from wherever the old one stopped.
        /// </summary>
        private int _limit = 1000;

        public int Limit
        {
            get { return _limit; }
            set
            {
                _limit = value;
                this.RaisePropertyChanged("Limit");
            }
        }

        /// <summary>
        /// Counts the rows loaded into the list after each query; it is not a total reported by the
        /// server.
        /// </summary>
        private Int32? _totalCount = 0;

        public Int32? TotalCount
        {
            get { return _totalCount; }
            set
            {
                _totalCount = value;
                this.RaisePropertyChanged("TotalCount");
            }
        }

        private MenuPermition _permition = new MenuPermition();

        /// <summary>
        /// MenuPermissionsInit runs before the commands are created. It can write through Permition
        /// because the field initializer has already created _permition by then.
        /// </summary>
        public ClientRegistrationReviewListViewModel()
        {
            MenuPermissionsInit();
            MenuCommand = new DelegateCommand<string>(MenuClick);
            RefreshCommand = new DelegateCommand(Refresh);
            QueryCommand = new DelegateCommand(Query);
            ExportCommand = new DelegateCommand(Export);
        }

        /// <summary>
        /// Each action uses only the first row whose IsSelected is true; any other checked rows are
        /// ignored.
        /// </summary>
        private void MenuClick(string type)
        {
            if ("Activate".Equals(type))
            {
                // A null or empty list makes the action return silently, while a list with nothing
                // checked gets a toast instead.
                if (ClientRegistrationReviewDataList == null || ClientRegistrationReviewDataList.Count == 0) return;

                if (!ClientRegistrationReviewDataList.Any(i => i.IsSelected))
                {
                    Toast.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
                // Cannot be null here, because the Any check above has already found a checked
                // row.
                var selected = ClientRegistrationReviewDataList?.FirstOrDefault(i => i.IsSelected);
                if (string.IsNullOrEmpty(selected.Name))
                {
                    Toast.Show(Language.Get("Lang.Alert.Required", "Lang.Name"));
                    return;
                }
                else if (string.IsNullOrEmpty(selected.MobilePhone))
                {
                    Toast.Show(Language.Get("Lang.Alert.Required", "Lang.MobliePhone"));
                    return;
                }
                else if (string.IsNullOrEmpty(selected.Email))
                {
                    Toast.Show(Language.Get("Lang.Alert.Required", "Lang.Email"));
                    return;
                }

                // Posts only the row's Id and FollowupStatus 2 to the same update endpoint that
                // the input dialog uses for its save-and-check path.
                var data = new
                {
                    Id = selected.Id,
                    FollowupStatus = 2
                };
                string json = JsonConvert.SerializeObject(data);
                var r = DataAccess.DataRequestNew.Post<Int32?>("/ClientManagementService/update", json);
                if (r.Status == "success")
                {
                    Common.Utils.Toast.Show(Language.Get("Lang.UpdateSuccess"));

                    // Reloads from the first page so the row's new status is shown.
                    Refresh();
                }
                else
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.UpdateFailed") + ":" + r.Message);
                }
            }
            else if ("Modify".Equals(type))
            {
                if (ClientRegistrationReviewDataList == null || ClientRegistrationReviewDataList.Count == 0) return;

                if (!ClientRegistrationReviewDataList.Any(i => i.IsSelected))
                {
                    Toast.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
                var selected = ClientRegistrationReviewDataList?.FirstOrDefault(i => i.IsSelected);
                // The window's DataContext must be a ClientRegistrationInputViewModel; otherwise
                // the as casts give null and the assignments throw. Id and ClientData are both set
                // before the dialog is shown, because its save commands read them.
                ClientRegistrationInputWindow win = new ClientRegistrationInputWindow();
                (win.DataContext as ClientRegistrationInputViewModel).Id = Common.Utils.Converter.Convert<Int32?>(selected.Id);
                (win.DataContext as ClientRegistrationInputViewModel).ClientData = selected;

                // ShowDialog returns true only after the dialog has saved successfully; cancelling
                // or closing it leaves the list as it is.
                if (win.ShowDialog() == true)
                {
                    Refresh();
                }
            }
            else if ("Delete".Equals(type))
            {
                // Only the delete branch catches exceptions, and it shows the exception message
                // instead of letting it leave MenuClick.
                try
                {
                    if (ClientRegistrationReviewDataList == null || ClientRegistrationReviewDataList.Count == 0) return;

                    if (!ClientRegistrationReviewDataList.Any(i => i.IsSelected))
                    {
                        Toast.Show(Language.Get("Lang.PleaseCheckTheData"));
                        return;
                    }
                    var selected = ClientRegistrationReviewDataList?.FirstOrDefault(i => i.IsSelected);

                    // Nothing is sent unless the user answers OK; choosing Cancel leaves both the
                    // list and Offset unchanged.
                    if (System.Windows.MessageBox.Show(Language.Get("Lang.Alert.ConfirmDeleteSelected", "Lang.CustomerData"),
                    Language.Get("Lang.Title.Alert"), System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.OK)
                    {

                        Result<int?> r = DataAccess.DataRequestNew.Post<int?>(string.Format("/ClientManagementService/deleteById?id={0}", selected.Id));
                        if (r.Status == "success")
                        {
                            Common.Utils.Toast.Show(Language.Get("Lang.DeleteSuccess"));
                            // On success the row is removed locally instead of reloading, and
                            // Offset moves back one so the next page starts after the rows still
                            // shown. TotalCount is not updated here.
                            this.ClientRegistrationReviewDataList.Remove(selected);
                            this.Offset--;
                        }
                        else
                        {
                            // The failure text begins with the row id, followed by the localized
                            // failure text and the server message.
                            System.Windows.MessageBox.Show(string.Format($"id: {selected.Id}{Language.Get("Lang.DeleteFailed")} {r.Message}\r\n"));
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }

            else
            {
                // Any unmatched command reloads the list from the first page.
                Refresh();
            }
        }

        /// <summary>
        /// With Limit 1000, Offset becomes -1000 and Query immediately raises it to 0. Clear keeps
        /// the same collection instance, so the next completed query finds it empty and replaces it
        /// with the returned collection.
        /// </summary>
        private void Refresh()
        {
            this.Offset = -Limit;
            this.ClientRegistrationReviewDataList?.Clear();
            TotalCount = 0;
            Query();
        }

        public void Query()
        {
            // Offset moves forward before the request is sent. Pages start at 0, 1000, 2000 and so
            // on for Limit 1000, and the failure path in the worker takes one page back off.
            this.Offset = this.Offset + this.Limit;
            // Filters the user cannot set are sent as null, ClientCols as an empty list and
            // IsActivity as false. Only the name, email, phone, manager, date and source fields
            // come from the bound properties.
            var data = new
            {
                ClientCols = new List<string>(),
                Id = (object)null,
                Name = this.Name,
                Email = this.Email,
                MobilePhone = this.MobilePhone,
                PaymentAccount = (object)null,
                ManagerId = (object)null,
                ManagerName = this.ManageName,
                DeleteStatus = (object)null,
                CreateDate = Sdate,
                ModifyDate = Edate,
                FollowupStatus = (object)null,
                Status = (object)null,
                Referrer = (object)null,
                Source = CustomerSource,
                IsActivity = false,
                Offset = Offset,
                Limit = Limit,
            };
            // The body is serialized before the worker starts, so later edits to the filter
            // properties do not change this request.
            string json = JsonConvert.SerializeObject(data);

            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (sender, e) =>
            {
                IsLoading = true;
                Result<ObservableCollection<ClientModel>> r = DataAccess.DataRequestNew.Post<ObservableCollection<ClientModel>>("/ClientManagementService/query", json);
                // On failure e.Result stays null, so the completed handler also shows the
                // empty-result toast after the error box, and Offset goes back one page so the
                // next query asks for the same page again.
                if (r.Status == "success")
                    e.Result = r.Data;
                else
                {
                    this.Offset = this.Offset - this.Limit;
                    System.Windows.MessageBox.Show(r.Message + ",请重试", "提示");
                }
            };
            bw.RunWorkerCompleted += (sender, e) =>
            {
                // e.Result is null when the request failed, so that path also ends in the
                // empty-result toast.
                ObservableCollection<ClientModel> result = e.Result as ObservableCollection<ClientModel>;
                if (result != null && result.Count > 0)
                {
                    // An empty or null list is replaced by the returned collection, which raises a
                    // property change so the grid rebinds. Otherwise each row is added one by one
                    // to the existing collection.
                    if (ClientRegistrationReviewDataList == null || ClientRegistrationReviewDataList.Count == 0)
                    {
                        ClientRegistrationReviewDataList = result;
                    }
                    else
                    {
                        foreach (var i in result)
                        {
                            ClientRegistrationReviewDataList.Add(i);
                        }
                    }
                }
                else
                    Toast.Show(Language.Get("Lang.QueryEmpty"));

                // A successful empty page still leaves Offset advanced. For example, if the page
                // at 2000 returns no rows, the next Query asks for 3000. TotalCount becomes null
                // if no collection has been loaded yet.
                TotalCount = ClientRegistrationReviewDataList?.Count;
                IsLoading = false;
            };
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Exports only the rows already loaded into the list, not every row on the server; an
        /// empty list shows a message and opens nothing.
        /// </summary>
        public void Export()
        {
            if (ClientRegistrationReviewDataList == null || ClientRegistrationReviewDataList.Count == 0)
            {
                System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));

                return;
            }
            var columns = new List<ExcelGridTextColumn>();
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientName"), nameof(ClientModel.Name)));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.PayAccount"), nameof(ClientModel.PaymentAccount)));
            // The raw Source value goes through ResourceUtils.Enum with the "ClientSource" key
            // before it is written to the cell.
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.CustomerSource"), nameof(ClientModel.Source), value =>
            {
                return Utils.ResourceUtils.Enum("ClientSource", value);
            }));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.MobliePhone"), nameof(ClientModel.MobilePhone)));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Email"), nameof(ClientModel.Email)));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.HandlePerson"), nameof(ClientModel.ManagerName)));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Refereer"), nameof(ClientModel.Referrer)));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Time"), nameof(ClientModel.CreateDate)));
            // The rows are converted to a table at this moment, and the window opens modeless with
            // Show, so later changes to the list do not reach it.
            ExportWindow win = new ExportWindow();
            (win.DataContext as ExportViewModel).DataSouce = (win.DataContext as ExportViewModel).ToDataTable(ClientRegistrationReviewDataList);
            (win.DataContext as ExportViewModel).Columns = columns;
            (win.DataContext as ExportViewModel).Name = Language.Get("Lang.CustomerRegistrationReview");
            win.Show();
        }

        /// <summary>
        /// ClientAuditingAuth starts as Collapsed and raises a change notification when set, so the
        /// bound menu item can appear after startup.
        /// </summary>
        public class MenuPermition : NotificationObject
        {
            public Visibility ClientAuditingAuth
            {
                get { return _ClientAuditingAuthVisibility; }
                set
                {
                    _ClientAuditingAuthVisibility = value;
                    RaisePropertyChanged("ClientAuditingAuth");
                }
            }
            private Visibility _ClientAuditingAuthVisibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Only ever makes the item visible; nothing in this class sets it back to Collapsed.
        /// </summary>
        private void MenuPermissionsInit()
        {
            if (UserPermition.HasPermition("W_ClientAuditing")) Permition.ClientAuditingAuth = Visibility.Visible;
        }

        /// <summary>
        /// Replacing the whole object raises Permition, so bindings move to the new instance's
        /// flags.
        /// </summary>
        public MenuPermition Permition
        {
            get { return _permition; }
            set
            {
                _permition = value;
                RaisePropertyChanged("Permition");
            }
        }
    }
}
