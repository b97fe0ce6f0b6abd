/*
 * Backs the dialog that creates a client message subscription. SelectClient fills ClientId by
 * looking up the typed client name. Save runs Verify, turns the multi-line phone and email text
 * into lists of trimmed non-blank lines and the three checkboxes into item codes, then posts them
 * with ClientId to the subscribe/add service. On success it sets the window's DialogResult to
 * true, which closes the dialog and tells the caller to refresh; Cancel closes it without setting
 * a result.
 */
using Common;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Client.Base.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;

namespace Client.Base.ViewModels
{
    public class ClientMessageSubscripEditViewModel : NotificationObject
    {
        private int? _id;
        private int? _clientId;
        private string _clientName;
        private string _mobliePhone;
        private string _email;
        private bool _billPublish;
        private bool _fbaPackageAbnormal;
        private bool _SkuAbnormal;

        public DelegateCommand<Window> SaveCommand { get; private set; }

        public DelegateCommand ClientCommand { get; private set; }

        public DelegateCommand<Window> CancelCommand { get; private set; }

        /// <summary>
        /// Raises no change notification and is not read by Save, which sends ClientId instead.
        /// </summary>
        public int? Id
        {
            get { return _id; }
            set { _id = value; }
        }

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
            get { return _clientName; }
            set
            {
                _clientName = value;
                RaisePropertyChanged("ClientName");
            }
        }

        public string MobliePhone
        {
            get
            {
                return _mobliePhone;
            }

            set
            {
                _mobliePhone = value;
                RaisePropertyChanged("MobliePhone");
            }
        }

        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                RaisePropertyChanged("Email");
            }
        }

        public bool BillPublish
        {
            get
            {
                return _billPublish;
            }

            set
            {
                _billPublish = value;
                RaisePropertyChanged("BillPublish");
            }
        }

        public bool FbaPackageAbnormal
        {
            get
            {
                return _fbaPackageAbnormal;
            }

            set
            {
                _fbaPackageAbnormal = value;
                RaisePropertyChanged("FbaPackageAbnormal");
            }
        }

        public bool SkuAbnormal
        {
            get
            {
                return _SkuAbnormal;
            }

            set
            {
                _SkuAbnormal = value;
                RaisePropertyChanged("SkuAbnormal");
            }
        }

        /// <summary>
        /// A phone line must be eleven digits: a three-digit prefix from the listed alternatives
        /// followed by eight digits. E.g. "13812345678" matches (13[0-9] then 12345678), while
        /// "12012345678" does not, because no alternative starts with 12.
        /// </summary>
        string telReg = @"^(13[0-9]|14[01456879]|15[0-35-9]|16[2567]|17[0-8]|18[0-9]|19[0-35-9])\d{8}$";
        string emailReg = @"^([A-Za-z0-9_\-\.一-龥])+\@([A-Za-z0-9_\-\.])+\.([A-Za-z]{2,8})$";

        public ClientMessageSubscripEditViewModel()
        {
            SaveCommand = new DelegateCommand<Window>(Save);
            ClientCommand = new DelegateCommand(SelectClient);
            CancelCommand = new DelegateCommand<Window>(Cancel);
        }

        /// <summary>
        /// Bound to ClientCommand: looks up the id of the client named in ClientName.
        /// </summary>
        private void SelectClient()
        {
            // The result is whatever DataProvider.QueryClientIdByName returns for the current
            // ClientName. Save sends that value as clientId, while Verify checks only that
            // ClientName is not empty.
            ClientId = DataProvider.QueryClientIdByName(ClientName);
        }

        private void Save(Window win)
        {
            try
            {
                if (!Verify())
                    return;

                // Splitting on "\r|\r\n|\n" tries \r first, so "a\r\nb" yields "a", "" and "b".
                // The blank-line skip drops the empty piece, giving ["a", "b"].
                List<string> mobliePhone = new List<string>();
                if (!string.IsNullOrWhiteSpace(MobliePhone))
                {
                    string[] lines = Regex.Split(MobliePhone, "\r|\r\n|\n", RegexOptions.IgnoreCase);
                    foreach (var item in lines)
                    {
                        if (item.Trim().Equals(""))
                        {
                            continue;
                        }
                        mobliePhone.Add(item.Trim());
                    }
                }
                List<string> email = new List<string>();
                if (!string.IsNullOrWhiteSpace(Email))
                {
                    string[] lines = Regex.Split(Email, "\r|\r\n|\n", RegexOptions.IgnoreCase);
                    foreach (var item in lines)
                    {
                        if (item.Trim().Equals(""))
                        {
                            continue;
                        }
                        email.Add(item.Trim());
                    }
                }

                // The checkboxes map to fixed codes in a fixed order; e.g. BillPublish and
                // SkuAbnormal checked gives ["BILL_PUBLISH", "SKU_ABNORMAL"]. Verify has already
                // ensured that at least one is checked.
                List<string> items = new List<string>();
                if (BillPublish)
                    items.Add("BILL_PUBLISH");
                if (FbaPackageAbnormal)
                    items.Add("FBA_PACKAGE_ABNORMAL");
                if (SkuAbnormal)
                    items.Add("SKU_ABNORMAL");

                // Serialized with the anonymous type's member names, e.g.
                // {"clientId":5,"item":[...],"phone":[...],"email":[...]}. An empty phone or email
                // field is sent as an empty array, not as null.
                var obj = new
                {
                    clientId = ClientId,
                    item = items,
                    phone = mobliePhone,
                    email = email,
                };
                string json = JsonConvert.SerializeObject(obj);
                Result<string> result = DataAccess.DataRequestNew.Post<string>("/ClientManagementService/subscribe/add", json, 300000);

                if (result.Status == "success")
                {
                    Toast.Show(Data.Language.Get("Lang.SaveSuccess"));
                    // Setting DialogResult on a window shown with ShowDialog closes it and makes
                    // ShowDialog return true, which triggers the list refresh in the caller.
                    win.DialogResult = true;
                }
                else
                {
                    // On failure the dialog stays open with the entered values, so the user can
                    // correct them and save again.
                    MessageBox.Show(Data.Language.Get("Lang.SaveFail") + ":" + result.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Cancel(Window win)
        {
            if (win != null)
                win.Close();

        }

        /// <summary>
        /// 验证
        /// </summary>
        private bool Verify()
        {
            // Checks every rule rather than stopping at the first, and appends a space-separated
            // label for each failure, so two bad phone lines append the phone label twice. It then
            // shows one toast ending with the verify tip and returns false. When every rule
            // passes, it returns true with no toast.
            bool flag = true;
            StringBuilder result = new StringBuilder();

            // IsNullOrEmpty, unlike the phone and email checks, lets a name made only of spaces
            // pass.
            if (string.IsNullOrEmpty(ClientName))
            {
                result.Append(Data.Language.Get("Lang.ClientName"));
                result.Append(" ");
                flag = false;
            }
            if (!string.IsNullOrWhiteSpace(MobliePhone))
            {
                // Splits as Save does, on any line-break style, and skips blank lines, so each
                // non-empty line is checked against the pattern.
                string[] lines = Regex.Split(MobliePhone, "\r|\r\n|\n", RegexOptions.IgnoreCase);
                foreach (var item in lines)
                {
                    if (item.Trim() != "" && !Regex.IsMatch(item.Trim(), telReg))
                    {
                        result.Append(Data.Language.Get("Lang.ContactPhone"));
                        result.Append(" ");
                        flag = false;
                    }
                }
            }
            if (!string.IsNullOrWhiteSpace(Email))
            {
                string[] lines = Regex.Split(Email, "\r|\r\n|\n", RegexOptions.IgnoreCase);
                foreach (var item in lines)
                {
                    if (item.Trim() != "" && !Regex.IsMatch(item.Trim(), emailReg))
                    {
                        result.Append(Data.Language.Get("Lang.Email"));
                        result.Append(" ");
                        flag = false;
                    }
                }
            }
            // At least one contact is required. A field holding only spaces or blank lines counts
            // as empty here.
            if (string.IsNullOrWhiteSpace(MobliePhone) && string.IsNullOrWhiteSpace(Email))
            {
                result.Append(Data.Language.Get("Lang.PhoneAndEmail"));
                result.Append(" ");
                flag = false;
            }
            if (!BillPublish && !FbaPackageAbnormal && !SkuAbnormal)
            {
                result.Append(Data.Language.Get("Lang.MessageType"));
                result.Append(" ");
                flag = false;
            }
            if (!flag)
            {
                result.Append(Data.Language.Get("Lang.VerifyTips"));
                Toast.Show(result.ToString());
            }
            return flag;
        }
    }
}
