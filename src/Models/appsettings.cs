/*
 * Json.NET model used to read the two connection-string locations in appsettings.json; all other
 * settings are ignored.
 */
namespace ReplaceSqlCustomAction.Models
{
public class appsettings
{
    public connectionString ConnectionStrings { get; set; }
    public DatabaseInformation DatabaseInformation { get; set; }
}

public class connectionString
{
    public string DefaultConnection { get; set; }
}

public class DatabaseInformation
{
    public string ConnectionString { get; set; }
}
}
