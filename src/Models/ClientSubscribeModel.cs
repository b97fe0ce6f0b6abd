/*
 * Describes a client's subscription settings. The main record carries audit fields, SMS and email
 * values and a single item string, and it links to two lists of small entry objects, one for
 * numbers and one for items. Every accessor only gets or sets its field.
 */
using Common;
using System.Collections.Generic;

namespace Client.Base.Models
{
    public class ClientSubscribeModel : Selectable
    {
        private long? id;
        private string clientName;
        private string createUser;
        private System.DateTime? createDate;
        private string modifyUser;
        private System.DateTime? modifyDate;
        private string clientSubscribeSms;
        private string clientSubscribeEmail;
        private string clientSubscribeItem;

        /// <summary>
        /// Both lists start as null, not empty, because no initializer creates them. Callers must
        /// assign a list before adding to it, and code that reads them should expect null.
        /// </summary>
        private List<ClientSubscribeNumber> clientSubscribeNumberList;
        private List<ClientSubscribeItem> clientSubscribeItemList;

        public long? Id { get => id; set => id = value; }
        public string ClientName { get => clientName; set => clientName = value; }
        public string CreateUser { get => createUser; set => createUser = value; }
        public System.DateTime? CreateDate { get => createDate; set => createDate = value; }
        public string ModifyUser { get => modifyUser; set => modifyUser = value; }
        public System.DateTime? ModifyDate { get => modifyDate; set => modifyDate = value; }
        public string ClientSubscribeSms { get => clientSubscribeSms; set => clientSubscribeSms = value; }
        public string ClientSubscribeEmail { get => clientSubscribeEmail; set => clientSubscribeEmail = value; }
        /// <summary>
        /// The string form of the item sits beside ClientSubscribeItemList, and neither is filled
        /// from the other.
        /// </summary>
        public string ClientSubscribeItem { get => clientSubscribeItem; set => clientSubscribeItem = value; }
        public List<ClientSubscribeNumber> ClientSubscribeNumberList { get => clientSubscribeNumberList; set => clientSubscribeNumberList = value; }
        public List<ClientSubscribeItem> ClientSubscribeItemList { get => clientSubscribeItemList; set => clientSubscribeItemList = value; }
    }

    public class ClientSubscribeNumber
    {
        private string numberValue;
        /// <summary>
        /// Nullable, so an entry can carry a number without a type.
        /// </summary>
        private int? numberType;

        public string NumberValue { get => numberValue; set => numberValue = value; }
        public int? NumberType { get => numberType; set => numberType = value; }
    }

    public class ClientSubscribeItem
    {
        private string itemValue;
        public string ItemValue { get => itemValue; set => itemValue = value; }
    }
}
