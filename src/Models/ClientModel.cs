/*
 * Holds one client's data as a plain record. Each private field is read and written only through
 * its matching property, whose accessors just get or set the field, with no checks, conversions or
 * change events in this class. Numbers, dates and flags are nullable, so a value that was never
 * set reads as null rather than zero or DateTime.MinValue. Several codes are stored raw, as ints
 * or strings, and can be turned into text through resource keys.
 */
using Common;

using System;

namespace Client.Base.Models
{
    /// <summary>
    /// Derives from Selectable; every member added here is data, and the class adds no methods.
    /// </summary>
    public class ClientModel:Selectable
    {
        /// <summary>
        /// Null means no identifier has been set, which is not the same as 0.
        /// </summary>
        private long? id;

        private string authId;

        private string name;

        /// <summary>
        /// Kept separate from name; each has its own property, and neither is derived from the
        /// other.
        /// </summary>
        private string clientName;

        private string mobilePhone;

        private string email;

        private string managerName;

        private string serviceUserName;

        private string pickupUserName;

        /// <summary>
        /// Stored as an int code; ResourceUtils.Enum("ClientSource", 2) builds the key
        /// Lang.Enum.ClientSource.2, the same key the ClientSource list uses for code 2.
        /// </summary>
        private int? source;

        /// <summary>
        /// Holds a string code, the kind of value ClientType offers as INDIVIDUAL or COMPANY.
        /// </summary>
        private string type;

        private string settlementMode;

        private string settlerName;

        private string address;

        private string postcode;

        private string qq;

        private string wechat;

        private string msn;

        private string skype;

        private string telephone;

        private string fax;

        private string feature;

        /// <summary>
        /// A nullable int code; no range is checked here, so any int or null is accepted.
        /// </summary>
        private int? creditStatus;

        /// <summary>
        /// CreditLimit is decimal but usedLimit is double. C# has no implicit conversion between
        /// the two, so comparing them needs an explicit cast, and the double side can carry binary
        /// rounding, since 0.1 is not exact in a double.
        /// </summary>
        private decimal? creditLimit;

        /// <summary>
        /// Nullable, so an unset value and 0 stay distinguishable.
        /// </summary>
        private int? paydays;

        private string createUser;

        /// <summary>
        /// The audit dates are nullable and are set by callers; nothing here fills them in when a
        /// record is created or changed.
        /// </summary>
        private DateTime? createDate;

        private string modifyUser;

        private DateTime? modifyDate;

        /// <summary>
        /// ResourceUtils.Status("Client", status) turns this code into text; for example, 3 becomes
        /// the key Lang.Status.Client.3.
        /// </summary>
        private int? status;

        private string memo;

        /// <summary>
        /// 客户来源
        /// </summary>
        private string referrer;

        private string country;

        private string province;

        private string city;

        private string senderName;

        private string senderCountry;

        private string senderProvince;

        private string senderCity;

        private string senderAddress;

        private string senderPostcode;

        private string senderSms;

        private string senderPhone;

        private int? invoicePrint;

        /// <summary>
        /// An int, like the Values 1 to 3 that InvoiceType offers.
        /// </summary>
        private int? invoiceType;

        private string invoiceTitle;

        private string taxpayerNum;

        private string taxpayerName;

        private string taxpayerPhone;

        private string businessLicense;

        private string legalPerson;

        private string legaoPersonId;

        private string ceoName;

        private string bankName;

        private string bankAccount;

        private int? printPick;

        /// <summary>
        /// AutoPay is a string and autoPays a nullable int; they are independent fields, so setting
        /// one never updates the other.
        /// </summary>
        private string autoPay;

        private int? autoPays;

        private int? autoInsurance;

        private string account;

        private string password;

        private string key;

        /// <summary>
        /// An int? rather than a bool, so it can hold any integer or null; nothing limits it to 0
        /// or 1.
        /// </summary>
        private int? isCooperation;

        /// <summary>
        /// Null when no date is set; nothing here compares it with the current time or blocks
        /// changes.
        /// </summary>
        private DateTime? freezeDate;

        private double? usedLimit;

        private string payAccount;

        private string paymentAccount;
        
        /// <summary>
        /// The money amounts here are decimal, so sums and differences between them stay exact in
        /// base ten.
        /// </summary>
        private decimal? totalArrears;

        private decimal? customerBalance;
        private decimal? billAmount;

        private decimal? generateBillAmount;

        /// <summary>
        /// Each property maps one-to-one to the field of the same name, and none raises a
        /// notification itself.
        /// </summary>
        public long? Id { get => id; set => id = value; }
        public string AuthId { get => authId; set => authId = value; }
        public string Name { get => name; set => name = value; }       
        public string MobilePhone { get => mobilePhone; set => mobilePhone = value; }
        public string Email { get => email; set => email = value; }
        public string ManagerName { get => managerName; set => managerName = value; }
        public string ServiceUserName { get => serviceUserName; set => serviceUserName = value; }
        public string PickupUserName { get => pickupUserName; set => pickupUserName = value; }
        public int? Source { get => source; set => source = value; }
        public string Type { get => type; set => type = value; }
        public string SettlementMode { get => settlementMode; set => settlementMode = value; }
        public string SettlerName { get => settlerName; set => settlerName = value; }
        public string Address { get => address; set => address = value; }
        public string Postcode { get => postcode; set => postcode = value; }
        public string Qq { get => qq; set => qq = value; }
        public string Wechat { get => wechat; set => wechat = value; }
        public string Msn { get => msn; set => msn = value; }
        public string Skype { get => skype; set => skype = value; }
        public string Telephone { get => telephone; set => telephone = value; }
        public string Fax { get => fax; set => fax = value; }
        public string Feature { get => feature; set => feature = value; }
        public int? CreditStatus { get => creditStatus; set => creditStatus = value; }
        public decimal? CreditLimit { get => creditLimit; set => creditLimit = value; }
        public int? Paydays { get => paydays; set => paydays = value; }
        public string CreateUser { get => createUser; set => createUser = value; }
        public DateTime? CreateDate { get => createDate; set => createDate = value; }
        public string ModifyUser { get => modifyUser; set => modifyUser = value; }
        public DateTime? ModifyDate { get => modifyDate; set => modifyDate = value; }
        public int? Status { get => status; set => status = value; }
        public string Memo { get => memo; set => memo = value; }
        public string Referrer { get => referrer; set => referrer = value; }
        public string Country { get => country; set => country = value; }
        public string Province { get => province; set => province = value; }
        public string City { get => city; set => city = value; }
        public string SenderName { get => senderName; set => senderName = value; }
        public string SenderCountry { get => senderCountry; set => senderCountry = value; }
        public string SenderProvince { get => senderProvince; set => senderProvince = value; }
        public string SenderCity { get => senderCity; set => senderCity = value; }
        public string SenderAddress { get => senderAddress; set => senderAddress = value; }
        public string SenderPostcode { get => senderPostcode; set => senderPostcode = value; }
        public string SenderSms { get => senderSms; set => senderSms = value; }
        public string SenderPhone { get => senderPhone; set => senderPhone = value; }
        public int? InvoicePrint { get => invoicePrint; set => invoicePrint = value; }
        public int? InvoiceType { get => invoiceType; set => invoiceType = value; }
        public string InvoiceTitle { get => invoiceTitle; set => invoiceTitle = value; }
        public string TaxpayerNum { get => taxpayerNum; set => taxpayerNum = value; }
        public string TaxpayerName { get => taxpayerName; set => taxpayerName = value; }
        public string TaxpayerPhone { get => taxpayerPhone; set => taxpayerPhone = value; }
        public string BusinessLicense { get => businessLicense; set => businessLicense = value; }
        public string LegalPerson { get => legalPerson; set => legalPerson = value; }
        public string LegaoPersonId { get => legaoPersonId; set => legaoPersonId = value; }
        public string CeoName { get => ceoName; set => ceoName = value; }
        public string BankName { get => bankName; set => bankName = value; }
        public string BankAccount { get => bankAccount; set => bankAccount = value; }
        public int? PrintPick { get => printPick; set => printPick = value; }
        public string AutoPay { get => autoPay; set => autoPay = value; }
        public int? AutoInsurance { get => autoInsurance; set => autoInsurance = value; }
        public string Account { get => account; set => account = value; }
        public string Password { get => password; set => password = value; }
        public string Key { get => key; set => key = value; }
        public int? IsCooperation { get => isCooperation; set => isCooperation = value; }
        public DateTime? FreezeDate { get => freezeDate; set => freezeDate = value; }
        public double? UsedLimit { get => usedLimit; set => usedLimit = value; }
        public string PayAccount { get => payAccount; set => payAccount = value; }
        public string PaymentAccount { get => paymentAccount; set => paymentAccount = value; }
        public decimal? TotalArrears { get => totalArrears; set => totalArrears = value; }
        public decimal? CustomerBalance { get => customerBalance; set => customerBalance = value; }
        public decimal? BillAmount { get => billAmount; set => billAmount = value; }
        public decimal? GenerateBillAmount { get => generateBillAmount; set => generateBillAmount = value; }
        /// <summary>
        /// ClientName and AutoPays are declared here at the end rather than next to Name and
        /// AutoPay; their position does not change how they behave.
        /// </summary>
        public string ClientName { get => clientName; set => clientName = value; }
        public int? AutoPays { get => autoPays; set => autoPays = value; }
    }
}
