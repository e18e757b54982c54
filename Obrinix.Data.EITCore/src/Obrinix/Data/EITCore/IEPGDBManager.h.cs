/*
 * Declares the EPG database manager contract: open, close, recover and modify databases, load EPG
 * data, run queries that hand back an IEPGINFOReader, and map between database ids and paths.
 * Several operations come in pairs, one taking an id obtained from Open and one without.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Obrinix.Common;
namespace Obrinix.Data.EITCore
{
    public interface IEPGDBManager
    {
        DBERRORCODE Open(string dbPath, ref ValueType id);
        DBERRORCODE Open();
        DBERRORCODE Close(int id);
        DBERRORCODE Close();
        DBERRORCODE Recover(int id);
        DBERRORCODE Recover(string strPath);
        DBERRORCODE Recover();
        DBERRORCODE Modify(int id, string strSql);
        DBERRORCODE Modify(string strSql);
        /// <summary>
        /// isForBDR may be omitted, so callers can pass only the id and the stream.
        /// </summary>
        DBERRORCODE SetEPGData(int id, System.IO.MemoryStream inStream, [Optional] Nullable<bool> isForBDR);
        DBERRORCODE SetEPGData(IntPtr ptrInt, long iLength);
        DBERRORCODE ExecuteQuery(int id, string strSql, out IEPGINFOReader epgInfo);
        DBERRORCODE ExecuteQuery(string strSql, out IEPGINFOReader epgInfo);
        DBERRORCODE SetSTBEPGDummyData(int id, System.IO.MemoryStream inStream);
        DBERRORCODE SetSTBEPGData(int id, STBEPG stbEPG);
        DBERRORCODE QueryDBCount(ref ValueType iCount);
        DBERRORCODE IdToPath(int id, ref string szPath);
        DBERRORCODE PathToId(string szPath, ref ValueType id);
    }

}
