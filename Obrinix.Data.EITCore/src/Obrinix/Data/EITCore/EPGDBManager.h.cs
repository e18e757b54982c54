/*
 * Defines the contract for walking query results: Read steps through rows, while column count,
 * names, types and field values are fetched by column index.
 */
using Obrinix.Data.ObrinixDBWrapper;
using Obrinix.Common;
using System;

namespace Obrinix.Data.EITCore
{
	public interface IEPGINFOReader
	{
		ERRORCODE Read();
		ERRORCODE GetPropertyValue(DBProperty en_pro, out Object proInfo);
		void Destroy();
		ERRORCODE GetColumnCount(ref ValueType nCount);
		ERRORCODE GetFieldByIndex(int iIndex, ref String strValue);
		ERRORCODE GetFieldByIndex(int iIndex, ref ValueType intValue);
		ERRORCODE GetColumnNameByIndex(int iIndex, ref String wchColName);
		ERRORCODE GetColumnTypeByIndex(int iIndex, ref Enum dt);

		/// <summary>
		/// Native statement pointer behind the reader.
		/// </summary>
		unsafe CStatement* m_pStatement { get; set; }
	};
}
