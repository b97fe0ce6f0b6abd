/*
 * Looks up a client id by exact name through the shared DataRequest, passing the name as a query
 * parameter.
 */
using System.Linq;
using Common;
using Common.Utils;

namespace Client.Base
{
    public class DataProvider
    {
        /// <summary>
        /// 根据客户名称查询客户ID
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static int? QueryClientIdByName(string name)
        {
            try
            {

                return DataAccess.DataRequest.QueryOne<int>("select id from t_client where name = ?", name);

            }
            catch
            {
                // Any exception, including one raised because DataRequest has not been assigned
                // yet, yields null.
                return null;
            }
        }
    }
}
