// Stands in for DatabaseMigrations.exe, the product's own migration program: there is no SQL Server here,
// so it reads the database that the application folder's appsettings.json names and says what it would migrate.
namespace DatabaseMigrations
{
    using System;
    using System.Data.SqlClient;
    using System.IO;
    using Newtonsoft.Json.Linq;

    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("Usage: DatabaseMigrations.exe <application folder>");
                return 1;
            }

            var fileName = Path.Combine(args[0], "appsettings.json");
            if (!File.Exists(fileName))
            {
                Console.Error.WriteLine(fileName + " not found");
                return 1;
            }

            var connectionString = (string)JObject.Parse(File.ReadAllText(fileName)).SelectToken("ConnectionStrings.DefaultConnection");
            var builder = new SqlConnectionStringBuilder(connectionString ?? string.Empty);
            if (string.IsNullOrEmpty(builder.InitialCatalog))
            {
                Console.Error.WriteLine("No database in the DefaultConnection of " + fileName);
                return 1;
            }

            Console.WriteLine("Migrating database " + builder.InitialCatalog + " on " + builder.DataSource);
            return 0;
        }
    }
}
