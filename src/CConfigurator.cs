namespace Wrench_Utilities
{
    /// <summary>
    /// The settings that the caller gives the library: the database to use and the key of the stored passwords.
    /// </summary>
    public class CConfigurator
    {
        /// <summary>
        /// The SQLite connection string, for example "Data Source=/path/wrench.db".
        /// </summary>
        public static string ConnectionString = string.Empty;

        /// <summary>
        /// The key that the stored server passwords are encrypted with.
        /// </summary>
        public static string CryptographyKey = string.Empty;
    }
}
