using MySqlConnector;

namespace BackEnd.Tests
{
    /// <summary>
    /// The test MariaDB that .ci/test starts: its connection string from BACKEND_MYSQL, with the
    /// database it creates as default, and a statement run on it.
    /// </summary>
    internal static class MariaDb
    {
        public static readonly string ConnectionString = Environment.GetEnvironmentVariable("BACKEND_MYSQL")
            ?? "Server=127.0.0.1;Port=3306;Database=backend_test;User ID=backend;Password=backend";

        public static void Run(string sql)
        {
            using var connection = new MySqlConnection(ConnectionString);
            connection.Open();
            using var command = new MySqlCommand(sql, connection);
            command.ExecuteNonQuery();
        }
    }
}
