// Stand-in for the outside store-transaction components (ZENVATRA_Components): the site only uses the result
// structure of a transfer and constructs the two classes.
namespace ZENVATRA_Components
{
    public class clsStoreAcc_Trn
    {
        public struct StructStrTransResult
        {
            public string strMobileSrNoResult;
            public string strStockCodesResult;
            public string strQtyResult;
            public string strTransferNo;
        }
    }

    public class clsStoreBulk_Trn
    {
    }
}
