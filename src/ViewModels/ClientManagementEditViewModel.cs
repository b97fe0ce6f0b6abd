/*
 * Backs the dialog that adds or edits one client. ClientInfo, and ClientId for an existing client,
 * must be set before the window's commands run. DataLoadedCommand turns three stored fields into
 * the AutoPay, QuickClaims and InvoicePrint values. SaveCommand reverses those mappings, copies
 * every other field into an anonymous object, serializes it to JSON and posts it. A null ClientId
 * sends it to /client/add through DataRequest; otherwise it goes to
 * /ClientManagementService/update through DataRequestNew. Permission codes checked through
 * UserPermition decide which sections are visible and whether the credit limit and settlement mode
 * can be edited.
 */
using Client.Base.Data;
using Client.Base.Models;
using Common;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Windows;

namespace Client.Base.ViewModels
{
    public class ClientManagementEditViewModel : NotificationObject
    {
        /// <summary>
        /// Each command receives the dialog Window as its parameter so that it can close the window
        /// or set its DialogResult.
        /// </summary>
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CancelCommand { get; private set; }
        public DelegateCommand<Window> DataLoadedCommand { get; private set; }
        private long? _clientId;
        /// <summary>
        /// The setter raises no change notification, so bindings do not see later assignments. A
        /// null value selects the add path in Save.
        /// </summary>
        public long? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
            }
        }
        private ClientModel _clientModel;
        public ClientModel ClientInfo
        {
            get { return _clientModel; }
            set
            {
                _clientModel = value;
                RaisePropertyChanged("ClientInfo");
            }
        }

        /// <summary>
        /// Save treats only true as set, so both null and false are saved as 0.
        /// </summary>
        private bool? _AutoPay;
        public bool? AutoPay
        {
            get { return _AutoPay; }
            set
            {
                _AutoPay = value;
                RaisePropertyChanged("AutoPay");
            }
        }

        /// <summary>
        /// True when ClientInfo.TaxpayerNum equals the Lang.QuickClaims text. Save writes that text
        /// into taxpayer_num when true and null otherwise, whatever the field held before.
        /// </summary>
        private bool? _QuickClaims;
        public bool? QuickClaims
        {
            get { return _QuickClaims; }
            set
            {
                _QuickClaims = value;
                RaisePropertyChanged("QuickClaims");
            }
        }

        private bool? _InvoicePrint;
        public bool? InvoicePrint
        {
            get { return _InvoicePrint; }
            set
            {
                _InvoicePrint = value;
                RaisePropertyChanged("InvoicePrint");
            }
        }

        private bool _CreditLimitReadOnly;

        /// <summary>
        /// The inverse of SettlementModeEnable; the constructor derives both from
        /// W_ClientDataSpecial.
        /// </summary>
        public bool CreditLimitReadOnly
        {
            get { return _CreditLimitReadOnly; }
            set { _CreditLimitReadOnly = value; RaisePropertyChanged("CreditLimitReadOnly"); }
        }

        private bool _SettlementModeEnable;

        public bool SettlementModeEnable
        {
            get { return _SettlementModeEnable; }
            set { _SettlementModeEnable = value; RaisePropertyChanged("SettlementModeEnable"); }
        }


        /// <summary>
        /// Permission-based values are computed once here, so permission changes after construction
        /// are not reflected.
        /// </summary>
        public ClientManagementEditViewModel()
        {
            // Permition already exists at this point because field initializers run before the
            // constructor body.
            MenuPermissionsInit();
            SaveCommand = new DelegateCommand<Window>(Save);
            CancelCommand = new DelegateCommand<Window>(Cancel);
            DataLoadedCommand = new DelegateCommand<Window>(DataLoading);

            CreditLimitReadOnly = !UserPermition.HasPermition("W_ClientDataSpecial");
            SettlementModeEnable = UserPermition.HasPermition("W_ClientDataSpecial");
        }

        private void DataLoading(Window win)
        {
            // Any nonzero AutoPays counts as on; for example, 2 shows as checked and Save writes
            // back 1.
            AutoPay = ClientInfo.AutoPays != 0;
            QuickClaims = Language.Get("Lang.QuickClaims") == Converter.Convert<string>(ClientInfo.TaxpayerNum);
            // Only exactly 1 counts as on.
            InvoicePrint = ClientInfo.InvoicePrint == 1;
        }

        private void Save(Window win)
        {
            // The anonymous type's property names become the JSON keys unchanged, including the
            // mixed casing of autoPay, so renaming a property changes what the server receives.
            var field = new
            {
                id = Converter.Convert<int?>(ClientId),
                name = Converter.Convert<string>(ClientInfo.Name),
                mobile_phone = Converter.Convert<string>(ClientInfo.MobilePhone),
                email = Converter.Convert<string>(ClientInfo.Email),
                manager_name = Converter.Convert<string>(ClientInfo.ManagerName),
                service_user_name = Converter.Convert<string>(ClientInfo.ServiceUserName),
                pickup_user_name = Converter.Convert<string>(ClientInfo.PickupUserName),
                source = Converter.Convert<string>(ClientInfo.Source),
                type = Converter.Convert<string>(ClientInfo.Type),
                settlement_mode = Converter.Convert<string>(ClientInfo.SettlementMode),
                settler_name = Converter.Convert<string>(ClientInfo.SettlerName),
                country = Converter.Convert<string>(ClientInfo.Country),
                province = Converter.Convert<string>(ClientInfo.Province),
                city = Converter.Convert<string>(ClientInfo.City),
                address = Converter.Convert<string>(ClientInfo.Address),
                postcode = Converter.Convert<string>(ClientInfo.Postcode),
                qq = Converter.Convert<string>(ClientInfo.Qq),
                wechat = Converter.Convert<string>(ClientInfo.Wechat),
                msn = Converter.Convert<string>(ClientInfo.Msn),
                skype = Converter.Convert<string>(ClientInfo.Skype),
                telephone = Converter.Convert<string>(ClientInfo.Telephone),
                fax = Converter.Convert<string>(ClientInfo.Fax),
                sender_name = Converter.Convert<string>(ClientInfo.SenderName),
                sender_country = Converter.Convert<string>(ClientInfo.SenderCountry),
                sender_province = Converter.Convert<string>(ClientInfo.SenderProvince),
                sender_city = Converter.Convert<string>(ClientInfo.SenderCity),
                sender_address = Converter.Convert<string>(ClientInfo.SenderAddress),
                sender_postcode = Converter.Convert<string>(ClientInfo.SenderPostcode),
                sender_sms = Converter.Convert<string>(ClientInfo.SenderSms),
                sender_phone = Converter.Convert<string>(ClientInfo.SenderPhone),
                feature = Converter.Convert<string>(ClientInfo.Feature),
                credit_status = Converter.Convert<int?>(ClientInfo.CreditStatus),
                credit_limit = Converter.Convert<decimal?>(ClientInfo.CreditLimit),
                payday = Converter.Convert<int?>(ClientInfo.Paydays),
                autoPay = (AutoPay == true) ? 1 : 0,
                invoice_print = (InvoicePrint == true) ? 1 : 0,
                invoice_type = Converter.Convert<int?>(ClientInfo.InvoiceType),
                invoice_title = Converter.Convert<string>(ClientInfo.InvoiceTitle),
                taxpayer_num = this.QuickClaims == true ? Language.Get("Lang.QuickClaims") : null,
                taxpayer_name = Converter.Convert<string>(ClientInfo.TaxpayerName),
                taxpayer_phone = Converter.Convert<string>(ClientInfo.TaxpayerPhone),
                business_license = Converter.Convert<string>(ClientInfo.BusinessLicense),
                legal_person = Converter.Convert<string>(ClientInfo.LegalPerson),
                legal_person_id = Converter.Convert<string>(ClientInfo.LegaoPersonId),
                ceo_name = Converter.Convert<string>(ClientInfo.CeoName),
                bank_name = Converter.Convert<string>(ClientInfo.BankName),
                bank_account = Converter.Convert<string>(ClientInfo.BankAccount),
                memo = Converter.Convert<string>(ClientInfo.Memo),
                status = Converter.Convert<int?>(ClientInfo.Status)
            };
            // Both branches check the name the same way. If it is blank, only a message appears
            // and the window stays open.
            if (ClientId == null)//新增
            {
                #region 检查是否通过
                if (string.IsNullOrWhiteSpace(field.name))
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.ClientName"));
                }
                else
                {
                    var fieldJson = JsonConvert.SerializeObject(field);

                    // Only the Status and Message of the result are read.
                    var result = DataAccess.DataRequest.Post<string>("/client/add", fieldJson, 300000);

                    if (result.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.AddSuccess"));
                        // Setting DialogResult on a window opened with ShowDialog closes it and
                        // returns true to the opener.
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + result.Message);
                    }
                }
                #endregion
            }
            else //修改
            {
                #region 检查是否通过
                if (string.IsNullOrWhiteSpace(field.name))
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.ClientName"));
                }
                else
                {
                    var fieldJson = JsonConvert.SerializeObject(field);

                    // 它在调用这个方法 Client.Base.DataAccess.DataRequestNew.Post 
                    var result = DataAccess.DataRequestNew.Post<int?>("/ClientManagementService/update", fieldJson, 300000);

                    if (result.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.UpdateSuccess"));
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateFailed") + ":" + result.Message);
                    }
                }
                #endregion
            }       
        }

        private void Cancel(Window win)
        {
            // A null parameter is ignored, so a binding with no window does nothing.
            if (win != null) win.Close();
        }

        #region 权限定义和初始化
        /// <summary>
        /// Holds visibility flags for XAML bindings; the notification name matches the property
        /// name, not the field name.
        /// </summary>
        public class MenuPermition : NotificationObject
        {
            /// <summary>
            /// Hidden by default, and MenuPermissionsInit only ever makes it visible.
            /// </summary>
            private Visibility _ClientManageAuthVisibility = Visibility.Collapsed;
            public Visibility ClientManageAuth
            {
                get { return _ClientManageAuthVisibility; }
                set { _ClientManageAuthVisibility = value; RaisePropertyChanged("ClientManageAuth"); }
            }
        }
        MenuPermition _permition = new MenuPermition();
        public MenuPermition Permition
        {
            get { return _permition; }
            set { _permition = value; RaisePropertyChanged("Permition"); }
        }
        private void MenuPermissionsInit()
        {
            // Only W_ClientManage grants this; R_ClientManage alone leaves the section collapsed.
            if (UserPermition.HasPermition("W_ClientManage")) Permition.ClientManageAuth = Visibility.Visible;

        }
        #endregion 权限定义和初始化
    }
}
