/*
 * Holds the two static request clients the plugin shares: DataRequest is assigned from outside,
 * and DataRequestNew is built on first use.
 */
using Common;
using System.Windows;

namespace Client.Base
{
    public class DataAccess
    {
        public static DataRequest DataRequest { get; set; }

        private static DataRequestNew _dataRequestNew;
        public static DataRequestNew DataRequestNew
        {
            get
            {
                // It is created once, with the URL from the ServiceControl.Url resource, and later
                // reads reuse that instance.
                if (_dataRequestNew == null)
                {
                    _dataRequestNew = new DataRequestNew(Application.Current.FindResource("ServiceControl.Url") as string);
                }

                return _dataRequestNew;
            }
        }
    }
}
