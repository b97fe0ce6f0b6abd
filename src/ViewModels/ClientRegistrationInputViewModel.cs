/*
 * Backs a dialog that edits one client record and sends it to the update endpoint. The caller sets
 * Id and ClientData before the dialog is shown, and each save command reads from them. Update
 * sends every field with FollowupStatus 1 and no checks. UpdateAndSave first requires four fields
 * and then sends the same fields with FollowupStatus 2. On success either command sets the
 * window's DialogResult to true, which closes the dialog and tells the caller to reload. On
 * failure a message box is shown and the dialog stays open, so the user can correct the data and
 * try again.
 */
using Client.Base.Data;
using Client.Base.Models;
using Client.Base.Views;
using Common;
using Common.Export;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Text;

namespace Client.Base.ViewModels
{
    public class ClientRegistrationInputViewModel : NotificationObject
    {

        public DelegateCommand QueryCommand { get; private set; }

        /// <summary>
        /// The command parameter is the dialog window itself, so the handler can set its
        /// DialogResult or close it.
        /// </summary>
        public DelegateCommand<System.Windows.Window> UpdateCommand { get; private set; }

        public DelegateCommand<System.Windows.Window> UpdateAndSaveCommand { get; private set; }

        public DelegateCommand<System.Windows.Window> CloseCommand { get; private set; }

        private Int32? _id;

        public Int32? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        /// Both save methods read fields from this object with no null check, so it must be set
        /// before either command runs; the review list assigns its checked row here.
        /// </summary>
        private ClientModel clientData;

        public ClientModel ClientData
        {
            get { return clientData; }
            set
            {
                clientData = value;
                this.RaisePropertyChanged("ClientData");
            }
        }

        /// <summary>
        /// None of the commands is given a can-execute check, so all four stay enabled whatever the
        /// state of Id or ClientData.
        /// </summary>
        public ClientRegistrationInputViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            UpdateCommand = new DelegateCommand<System.Windows.Window>(Update);
            UpdateAndSaveCommand = new DelegateCommand<System.Windows.Window>(UpdateAndSave);
            CloseCommand = new DelegateCommand<System.Windows.Window>(Close);
        }

        public void Query()
        {
        }

        /// <summary>
        /// Sends the record without checking any field, so empty required fields still reach the
        /// server, with FollowupStatus 1.
        /// </summary>
        public void Update(System.Windows.Window win)
        {
            // Newtonsoft includes null members by default, so fields left empty in ClientData are
            // sent as explicit nulls rather than being left out.
            var data = new
            {
                Id = Common.Utils.Converter.Convert<Int32?>(Id),
                Name = clientData.Name,
                Telephone = ClientData.Telephone,
                MobilePhone = ClientData.MobilePhone,
                Email = ClientData.Email,
                ManagerName = ClientData.ManagerName,
                Country = ClientData.Country,
                Province = ClientData.Province,
                City = ClientData.City,
                Address = ClientData.Address,
                Qq = ClientData.Qq,
                Wechat = ClientData.Wechat,
                Msn = ClientData.Msn,
                Skype = ClientData.Skype,
                Fax = ClientData.Fax,
                BusinessLicense = ClientData.BusinessLicense,
                FollowupStatus = 1
            };

            string json = JsonConvert.SerializeObject(data);
            // The result's Status string is compared with "success"; any other value is treated as
            // a failure, and its Message is shown to the user.
            var r = DataAccess.DataRequestNew.Post<Int32?>("/ClientManagementService/update", json);
            if (r.Status == "success")
            {
                Common.Utils.Toast.Show(Data.Language.Get("Lang.UpdateSuccess"));
                // For a window opened with ShowDialog, setting DialogResult closes it and makes
                // ShowDialog return true, which is what makes the review list reload.
                win.DialogResult = true;
            }
            else
            {
                System.Windows.MessageBox.Show(Data.Language.Get("Lang.UpdateFailed") + ":" + r.Message);
            }
        }

        /// <summary>
        /// Checks name, mobile phone, email and business license in that order, and stops at the
        /// first empty one. For example, with a name set but an empty mobile phone, only the mobile
        /// phone message appears and nothing is posted.
        /// </summary>
        public void UpdateAndSave(System.Windows.Window win)
        {

            if (string.IsNullOrEmpty(ClientData.Name))
            {
                System.Windows.MessageBox.Show(Data.Language.Get("Lang.Alert.Required", "Lang.Name"));
                return;
            }
            else if (string.IsNullOrEmpty(ClientData.MobilePhone))
            {
                System.Windows.MessageBox.Show(Data.Language.Get("Lang.Alert.Required", "Lang.MobliePhone"));
                return;
            }
            else if (string.IsNullOrEmpty(ClientData.Email))
            {
                System.Windows.MessageBox.Show(Data.Language.Get("Lang.Alert.Required", "Lang.Email"));
                return;
            }
            else if (string.IsNullOrEmpty(ClientData.BusinessLicense))
            {
                // The business license field is reported to the user under the credit code label.
                System.Windows.MessageBox.Show(Data.Language.Get("Lang.Alert.Required", "Lang.CreditCode"));
                return;
            }

            // The payload is identical to the one in Update except for FollowupStatus. Keep the
            // two field lists in step.
            var data = new
            {
                Id = Common.Utils.Converter.Convert<Int32?>(Id),
                Name = clientData.Name,
                Telephone = ClientData.Telephone,
                MobilePhone = ClientData.MobilePhone,
                Email = ClientData.Email,
                ManagerName = ClientData.ManagerName,
                Country = ClientData.Country,
                Province = ClientData.Province,
                City = ClientData.City,
                Address = ClientData.Address,
                Qq = ClientData.Qq,
                Wechat = ClientData.Wechat,
                Msn = ClientData.Msn,
                Skype = ClientData.Skype,
                Fax = ClientData.Fax,
                BusinessLicense = ClientData.BusinessLicense,
                FollowupStatus = 2
            };
            string json = JsonConvert.SerializeObject(data);
            var r = DataAccess.DataRequestNew.Post<Int32?>("/ClientManagementService/update", json);
            if (r.Status == "success")
            {
                Common.Utils.Toast.Show(Data.Language.Get("Lang.UpdateSuccess"));
                win.DialogResult = true;
            }
            else
            {
                System.Windows.MessageBox.Show(Data.Language.Get("Lang.UpdateFailed") + ":" + r.Message);
            }
        }



        /// <summary>
        /// Closes the window without setting DialogResult, so ShowDialog returns false and the
        /// caller does not reload the list.
        /// </summary>
        public void Close(System.Windows.Window win)
        {
            win.Close();
        }
    }
}
