namespace Obrinix.Data.ObrinixDBWrapper
{
    /// <summary>
    /// The native prepared statement of the database wrapper, named by IEPGINFOReader.m_pStatement.
    /// The readers here work on System.Data.SQLite, so no native statement exists and the pointer
    /// stays null.
    /// </summary>
    public struct CStatement
    {
    }
}
