/*
 * Backs the dialog that edits an existing client message subscription. The caller sets Id and
 * ClientName and runs QueryCommand before showing the window. Query fetches the subscription by Id
 * and fills MobliePhone and Email as newline-separated text, along with the three message-type
 * flags. Save runs the same Verify rules as the add dialog, rebuilds the phone, email and item
 * lists from the edited fields, and posts them with Id to the subscribe/update service, setting
 * DialogResult to true on success so the caller refreshes. Cancel closes the window without a
 * result.
 */
using Client.Base.Models;
using Common;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;

namespace Client.Base.ViewModels
{
    public class ClientMessageSubscripUpdateViewModel : NotificationObject
    {
        private int? _id;
        private int? _clientId;
        private string _clientName;
        /// <summary>
        /// Holds the subscription as returned by the getById query. Query reads its number and item
        /// lists; Save does not use it.
        /// </summary>
        private ClientSubscribeModel _clientSubscribe;
        private string _mobliePhone;
        private string _email;
        private bool _billPublish;
        private bool _fbaPackageAbnormal;
        private bool _SkuAbnormal;

        public DelegateCommand QueryCommand { get; private set; }

        public DelegateCommand<Window> SaveCommand { get; private set; }

        public DelegateCommand ClientCommand { get; private set; }

        public DelegateCommand<Window> CancelCommand { get; private set; }

        /// <summary>
        /// Must be set before Query runs, since it is formatted into the getById URL; a null Id
        /// formats as an empty string, giving "id=".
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

        public ClientSubscribeModel ClientSubscribe
        {
            get
            {
                return _clientSubscribe;
            }

            set
            {
                _clientSubscribe = value;
                RaisePropertyChanged("ClientSubscribe");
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
        /// Phone lines must be eleven digits: one of the listed three-digit prefixes and eight more
        /// digits. Email lines need a local part, @, a domain and a final dot with 2 to 8 letters.
        /// </summary>
        string telReg = @"^(13[0-9]|14[01456879]|15[0-35-9]|16[2567]|17[0-8]|18[0-9]|19[0-35-9])\d{8}$";
        string emailReg = @"^([A-Za-z0-9_\-\.一-龥])+\@([A-Za-z0-9_\-\.])+\.([A-Za-z]{2,8})$";

        public ClientMessageSubscripUpdateViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            SaveCommand = new DelegateCommand<Window>(Save);
            CancelCommand = new DelegateCommand<Window>(Cancel);
        }

        /// <summary>
        /// Runs synchronously on the caller's thread, so the fields are filled before ShowDialog is
        /// reached. Values are appended with += to MobliePhone and Email, which start out null;
        /// null plus a string gives just the string.
        /// </summary>
        private void Query()
        {
            try
            {
                Result<ClientSubscribeModel> result = DataAccess.DataRequestNew.Query<ClientSubscribeModel>(String.Format("/ClientManagementService/subscribe/getById?id={0}", Id), null, 300000);
                if (result.Status == "success")
                {
                    ClientSubscribe = result.Data;
                    if(ClientSubscribe.ClientSubscribeNumberList.Count > 0)
                    {
                        List<string> mobliePhone = new List<string>();
                        List<string> email = new List<string>();
                        // Entries with NumberType 1 go to the phone list and every other type goes
                        // to the email list. Null entries are skipped.
                        foreach (var item in ClientSubscribe.ClientSubscribeNumberList)
                        {
                            if (item != null) {
                                if (item.NumberType == 1)
                                    mobliePhone.Add(item.NumberValue);
                                else
                                    email.Add(item.NumberValue);
                            }
                          
                        }
                        if (mobliePhone.Count > 0)
                        {
                            foreach (var item in mobliePhone)
                            {
                                // Each stored value may hold several comma-separated entries; e.g.
                                // values "a,b" then "c" build "a\r\nb\r\nc\r\n", one entry per
                                // line with a trailing line break, which the blank-line skip in
                                // Verify and Save ignores.
                                MobliePhone += ParsingPhoneOrEmail(item);
                            }
                        }
                        if (email.Count > 0)
                        {
                            foreach (var item in email)
                            {
                                Email += ParsingPhoneOrEmail(item);
                            }
                        }

                    }
                    // When the item list is empty, the flags are left as they were, which is false
                    // on a new instance.
                    if(ClientSubscribe.ClientSubscribeItemList.Count > 0)
                    {
                        // The three flags are cleared first, so only the codes in the loaded
                        // subscription are set; an unknown code sets none.
                        FbaPackageAbnormal = false;
                        BillPublish = false;
                        SkuAbnormal = false;
                        // The checks are else-if, so one ItemValue sets at most one flag. They use
                        // Contains, so a value that merely includes a code, such as
                        // "X_SKU_ABNORMAL", also matches.
                        foreach (var item in ClientSubscribe.ClientSubscribeItemList)
                        {
                            if (item.ItemValue.Contains("BILL_PUBLISH"))
                                BillPublish = true;
                            else if (item.ItemValue.Contains("FBA_PACKAGE_ABNORMAL"))
                                FbaPackageAbnormal = true;
                            else if (item.ItemValue.Contains("SKU_ABNORMAL"))
                                SkuAbnormal = true;
                        }
                    }
                }
                else
                {
                    MessageBox.Show(Data.Language.Get("Lang.CustomerMessageSubscrip") + ":" + result.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Save(Window win)
        {
            try
            {
                // Verify requires ClientName, which here holds only what the caller passed in;
                // Query does not set it.
                if (!Verify())
                    return;

                // Same parsing as the add dialog: split on \r, \r\n or \n and keep trimmed
                // non-blank lines, so the trailing line breaks added by Query produce no entries.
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

                List<string> items = new List<string>();
                if (BillPublish)
                    items.Add("BILL_PUBLISH");
                if (FbaPackageAbnormal)
                    items.Add("FBA_PACKAGE_ABNORMAL");
                if (SkuAbnormal)
                    items.Add("SKU_ABNORMAL");
                // Unlike the add request, the payload carries id rather than clientId, so the
                // service identifies the subscription by Id and no client is sent.
                var obj = new
                {
                    id = Id,
                    item= items,
                    phone = mobliePhone,
                    email = email,
                };
                string json = JsonConvert.SerializeObject(obj);
                Result<string> result = DataAccess.DataRequestNew.Post<string>("/ClientManagementService/subscribe/update", json, 300000);

                if (result.Status == "success")
                {
                    Toast.Show(Data.Language.Get("Lang.SaveSuccess"));
                    // Setting DialogResult on the modal window closes it and makes ShowDialog
                    // return true in the list view model, which then refreshes.
                    win.DialogResult = true;
                }
                else
                {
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
            // Follows the same rules as the add dialog: each failure adds a space-separated label,
            // a field with several bad lines adds its label once per bad line, and one toast ends
            // with the verify tip. E.g. no phone, no email and no flags give the phone-and-email
            // label and the message-type label, followed by the tip.
            bool flag = true;
            StringBuilder result = new StringBuilder();
            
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

        /// <summary>
        /// Turns a comma-separated value into lines: "a,b" gives "a\r\nb\r\n". Null or empty input
        /// returns null, which adds nothing when concatenated. Pieces are not trimmed, so "a, b"
        /// puts " b" on the second line, which Verify and Save later trim.
        /// </summary>
        private string ParsingPhoneOrEmail(string s)
        {
            string Value = null;
            if (!string.IsNullOrEmpty(s))
            {
                foreach (var item in s.Split(','))
                {
                    Value += item + "\r\n";
                }
            }
            return Value;
        }
    }
}
