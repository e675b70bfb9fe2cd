// Stand-in for the IAppServer interface of Borland's MIDAS type library (midas.dll), which no registry serves.
// It declares only the seven AS_* members, as KRlArexpBD.KRlArexp implements them.
using System;
namespace Midas
{
    public interface IAppServer
    {
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData);

        Object AS_DataRequest(string ProviderName, System.Object Data);

        Object AS_GetProviderNames();

        Object AS_GetParams(string ProviderName, ref object OwnerData);

        Object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
    }
}
