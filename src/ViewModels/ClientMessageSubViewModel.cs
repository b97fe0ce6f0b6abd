/*
 * Backs a paged list of client message subscriptions. Query posts the name filters with an offset
 * and limit to the subscribe/query service on a background worker, and appends each returned page
 * to ClientMessageSubscribDataList. Offset is state shared by all the methods: Query advances it
 * by Limit before each request, a failed request moves it back, Refresh resets it to -Limit so the
 * next Query asks for offset 0, and each successful delete lowers it by one. MenuClick opens the
 * add or update dialog, or deletes the checked rows, and calls Refresh after a dialog returns
 * true.
 */
using Common;
using Common.Utils;
using Common.Views;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Client.Base.Models;
using Client.Base.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;

namespace Client.Base.ViewModels
{
    public class ClientMessageSubViewModel : NotificationObject
    {
        private int? _clientId;
        private string _clientName;
        private string _managerName;
        private ObservableCollection<ClientSubscribeModel> _dataList;
        private ClientSubscribeModel _row;
        public DelegateCommand<string> MenuCommand { get; private set; }
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand RefreshCommand { get; private set; }
        public int? ClientId
        {
            get
            {
                return _clientId;
            }

            set
            {
                _clientId = value;
                RaisePropertyChanged("ClientId");
            }
        }
        public string ClientName
        {
            get
            {
                return _clientName;
            }

            set
            {
                _clientName = value;
                RaisePropertyChanged("ClientName");
            }
        }
        public string ManagerName
        {
            get
            {
                return _managerName;
            }

            set
            {
                _managerName = value;
                RaisePropertyChanged("ManagerName");
            }
        }

        public ObservableCollection<ClientSubscribeModel> ClientMessageSubscribDataList
        {
            get
            {
                return _dataList;
            }

            set
            {
                _dataList = value;
                RaisePropertyChanged("ClientMessageSubscribDataList");
            }
        }
        public ClientSubscribeModel ClientMessageSubscribDataListRow
        {
            get
            {
                return _row;
            }

            set
            {
                _row = value;
                RaisePropertyChanged("ClientMessageSubscribDataListRow");
            }
        }
        private bool? _isLoading = false;
        public bool? IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        private int? _totalCount = 0;
        public int? TotalCount
        {
            get { return _totalCount; }
            set
            {
                _totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }

        /// <summary>
        /// Starts at -Limit so that the first Query, which adds Limit before sending, asks for
        /// offset 0; e.g. -1000 + 1000 = 0, then 1000 and 2000 on later calls. Unlike the other
        /// properties, its setter raises no change notification.
        /// </summary>
        private int _offset = -1000;
        public int Offset
        {
            get { return _offset; }
            set
            {
                _offset = value;
            }
        }

        private int _limit = 1000;
        public int Limit
        {
            get { return _limit; }
            set
            {
                _limit = value;
                RaisePropertyChanged("Limit");
            }
        }

        public ClientMessageSubViewModel()
        {
            MenuCommand = new DelegateCommand<string>(MenuClick);
            QueryCommand = new DelegateCommand(Query);
            RefreshCommand = new DelegateCommand(Refresh);

        }

        /// <summary>
        /// Restarts paging from the top: with Limit 1000, Offset becomes -1000 and Query moves it
        /// to 0 before posting. The list is cleared rather than replaced, so Query's completion
        /// handler finds it empty and assigns the returned page as the new list.
        /// </summary>
        private void Refresh()
        {
            Offset = -Limit;
            ClientMessageSubscribDataList?.Clear();
            TotalCount = 0;
            Query();
        }

        /// <summary>
        /// Dispatches on the menu string. "Add" and "Update" open dialogs, and any other value
        /// falls to the delete branch, including null, since "Add".Equals(null) is false. Update
        /// and delete act on rows whose IsSelected is true, not on
        /// ClientMessageSubscribDataListRow.
        /// </summary>
        private void MenuClick(string type)
        {
            if ("Add".Equals(type))
            {
                ClientMessageSubscripEditWindow window = new ClientMessageSubscripEditWindow();

                // The edit view model sets DialogResult to true after a successful add, which
                // makes ShowDialog return true. Closing with Cancel does not, so no refresh
                // happens then.
                var result = window.ShowDialog();
                if (result == true)
                {
                    Refresh();
                }
            }
            else if ("Update".Equals(type))
            {
                if (ClientMessageSubscribDataList == null || ClientMessageSubscribDataList.Count == 0)
                    return;
                if (!ClientMessageSubscribDataList.Any(i => i.IsSelected))
                {
                    Toast.Show(Data.Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }

                // When several rows are checked, only the first one is edited. Id and ClientName
                // are set on the dialog's view model and its QueryCommand runs before ShowDialog,
                // so the phone, email and message-type fields are already loaded when the window
                // appears.
                var selected = ClientMessageSubscribDataList?.FirstOrDefault(i => i.IsSelected);
                ClientMessageSubscripUpdateWindow window = new ClientMessageSubscripUpdateWindow();
                (window.DataContext as ClientMessageSubscripUpdateViewModel).Id=Converter.Convert<int?>(selected.Id);
                (window.DataContext as ClientMessageSubscripUpdateViewModel).ClientName = Converter.Convert<string>(selected.ClientName);
                (window.DataContext as ClientMessageSubscripUpdateViewModel).QueryCommand.Execute();
                var result = window.ShowDialog();
                if (result == true)
                {
                    Refresh();
                }
            }
            else
            {
                if (ClientMessageSubscribDataList == null || ClientMessageSubscribDataList.Count == 0)
                    return;
                if (!ClientMessageSubscribDataList.Any(i => i.IsSelected))
                {
                    Toast.Show(Data.Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
                try
                {
                    // Collects the service messages of failed deletes. It stays empty when the
                    // user cancels, and in that case neither the error window nor the success
                    // toast appears.
                    string info = string.Empty;
                    // Copied to a list first, because the loop below removes items from the live
                    // collection it would otherwise be enumerating.
                    var selected = ClientMessageSubscribDataList.Where(i => i.IsSelected).ToList();
                    // Asks for confirmation before deleting; if the user cancels, nothing is
                    // deleted and no message is shown.
                    MessageBoxResult box = MessageBox.Show(Data.Language.Get("Lang.ConfirmDeleteSelected"), Data.Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (box == MessageBoxResult.OK)
                    {
                        // Rows are deleted one request at a time. A row is removed from the list
                        // only when its request succeeds, and Offset moves back one so the next
                        // page starts after the rows still shown. Failure messages are joined
                        // without any separator.
                        foreach (var item in selected)
                        {
                            var result = DataAccess.DataRequestNew.Post<string>(String.Format("/ClientManagementService/subscribe/delete?id={0}", item.Id), null, 300000);
                            if (result.Status == "success")
                            {
                                ClientMessageSubscribDataList.Remove(item);
                                Offset--;
                            }
                            else
                            {
                                info += result.Message;
                            }
                        }
                    }
                    // The success toast appears only when no delete failed. If some rows were
                    // deleted and others failed, only the error text is shown, although the
                    // deleted rows are already gone from the list.
                    if (!string.IsNullOrEmpty(info))
                    {
                        var tWin = new TextWindow();
                        tWin.WordWrap = true;
                        tWin.Title = "Error";
                        tWin.Text = info;
                        tWin.ShowDialog();
                    }
                    else if (box == MessageBoxResult.OK)
                    {
                        Toast.Show(Data.Language.Get("Lang.DeleteSuccess"));
                    }
                }
                catch (Exception ex)
                {
                    // An exception part way through the loop leaves the earlier rows removed from
                    // the list and Offset already lowered for them.
                    MessageBox.Show(ex.Message);
                }

            }
        }

        private void Query()
        {
            try
            {
                // Offset is advanced before the request, and the JSON is built here on the calling
                // thread, so the worker sends the values as they stand at this moment.
                Offset += Limit;
                var obj = new
                {
                    clientName = ClientName,
                    managerName = ManagerName,
                    offset = Offset,
                    limit = Limit
                };
                string json = JsonConvert.SerializeObject(obj);
                BackgroundWorker worker = new BackgroundWorker();
                // Runs on a thread-pool thread. On failure e.Result stays null, so the completion
                // handler also shows the empty-result toast after the error box.
                worker.DoWork += (sender, e) =>
                {
                    IsLoading = true;
                    Common.Result<ObservableCollection<ClientSubscribeModel>> result = DataAccess.DataRequestNew.Post<ObservableCollection<ClientSubscribeModel>>("/ClientManagementService/subscribe/query", json, 300000);
                    if (result.Status == "success")
                        e.Result = result.Data;
                    else
                    {
                        // The page was not loaded, so the next query asks for it again.
                        Offset -= Limit;
                        MessageBox.Show(result.Message + ",请重试", "提示");
                    }
                };
                // BackgroundWorker raises RunWorkerCompleted through the synchronization context
                // captured by RunWorkerAsync. When started from a WPF command, that is the UI
                // thread, so the bound collection is changed there.
                worker.RunWorkerCompleted += (sender, e) =>
                {
                    ObservableCollection<ClientSubscribeModel> clientSubscrips = (ObservableCollection<ClientSubscribeModel>)e.Result;
                    if (clientSubscrips != null && clientSubscrips.Count > 0)
                    {
                        // When the list is missing or empty, the returned collection itself
                        // becomes the list, replacing the instance. Otherwise each row is
                        // appended, so earlier pages stay shown.
                        if (ClientMessageSubscribDataList == null || ClientMessageSubscribDataList.Count == 0)
                        {
                            ClientMessageSubscribDataList = clientSubscrips;
                        }
                        else
                        {
                            foreach (var item in clientSubscrips)
                            {
                                ClientMessageSubscribDataList.Add(item);
                            }
                        }
                            
                    }
                    else
                        Toast.Show(Data.Language.Get("Lang.QueryEmpty"));
                    // TotalCount is the number of rows loaded so far, not a count reported by the
                    // service; e.g. after two full pages of 1000 it is 2000.
                    TotalCount = ClientMessageSubscribDataList?.Count;
                    IsLoading = false;
                };
                worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
