namespace GalraNo.Data
{
    /// <summary>
    /// The kinds of database a client can speak to. SqlClient names SQL Server by its ADO.NET
    /// provider, so it is the same kind as SqlServer.
    /// </summary>
    public enum DatabaseType
    {
        SqlServer,
        SqlClient = SqlServer
    }
}
