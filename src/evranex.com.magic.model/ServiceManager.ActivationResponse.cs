/*
 * Turns a dynamic licensing-service reply into text: on code 200, a product id or a comma-joined
 * list of ids; on any other code, that code as a negative number.
 */
using System;
using System.Text;

namespace evranex.com.magic.model {
    public partial class ServiceManager {
        
        /// <summary>
        /// Returns an empty string when licensingSrvRes is null, or when a 200 reply has no
        /// listProductId.
        /// </summary>
        private string ParseProductActivationResponse(dynamic dynObj){
            dynObj = dynObj.licensingSrvRes;
            string strProductId = string.Empty;

            if (dynObj != null)
            {
                int intCode;
                // A code that does not parse leaves intCode at 0, which takes the error branch and
                // yields "0".
                Int32.TryParse(dynObj.code.ToString(), out intCode);
                if (intCode == 200)
                {
                    if (dynObj.ToString().Contains("productsIds") && dynObj.ToString().Contains("listProductId"))
                    {
                        if (dynObj.productsIds.listProductId != null)
                        {
                            dynamic listProductId = dynObj.productsIds.listProductId;
                            // A single integer id is used as it is; anything else is enumerated as
                            // a list.
                            if (listProductId.Type.ToString() == "Integer")
                                strProductId = dynObj.productsIds.listProductId;
                            else
                            {
                                StringBuilder sb = new StringBuilder();
                                foreach (var id in dynObj.productsIds.listProductId)
                                {
                                    // A comma goes only between ids, so ids 3, 7 and 9 give
                                    // "3,7,9".
                                    if (sb.ToString() == string.Empty)
                                        sb.Append(id);
                                    else
                                    {
                                        sb.Append(",");
                                        sb.Append(id);
                                    }
                                }
                                strProductId = sb.ToString();
                            }
                        }
                    }
                }
                else
                {
                    // Positive codes are negated, so 404 becomes "-404".
                    if (intCode > 0)
                        intCode = intCode * -1;
                    strProductId = intCode.ToString();
                }
            }
            return strProductId;
        }
    }
}
