/*
 * Tests CustomActions: FindExistingConnectionString reads the connection string in
 * appsettings.json under APPDIR into installer properties, ReplaceSql writes new connection
 * details from CustomActionData back into it, and CopyFile copies one file of a folder to another
 * name.
 */
namespace ReplaceSqlCustomAction.Tests
{
    using System.Data.SqlClient;
    using System.IO;
    using Microsoft.Deployment.WindowsInstaller;
    using Xunit;

    public class CustomActionsTests : TempFolderTest
    {
        /// <summary>
        /// A bare JSON property without braces, spliced into the different appsettings.json bodies
        /// below.
        /// </summary>
        private const string DefaultConnection = @"""ConnectionStrings"": { ""DefaultConnection"": ""Server=db1;Database=Stock;User Id=sa;Password=pw;Encrypt=False"" }";

        [Fact]
        public void FindExistingConnectionString_ReadsDatabaseInformationElseDefaultConnection()
        {
            // Both connection strings are present here, with different values, so the expected
            // results show which one is read.
            Write("appsettings.json", "{" + DefaultConnection + @", ""DatabaseInformation"": { ""ConnectionString"": ""Server=db2;Database=Warehouse;User Id=u;Password=p"" } }");
            var session = WithProperty("APPDIR", Folder);
            Assert.Equal(ActionResult.Success, CustomActions.FindExistingConnectionString(session));
            // DatabaseInformation.ConnectionString wins over DefaultConnection, and its server,
            // database, user and password go to SERVER_PROP, DATABASE_PROP, USERNAME_PROP and
            // PASSWORD_PROP.
            Assert.Equal(new[] { "db2", "Warehouse", "u", "p" }, new[] { session["SERVER_PROP"], session["DATABASE_PROP"], session["USERNAME_PROP"], session["PASSWORD_PROP"] });

            // The same session is reused; once DatabaseInformation is gone the four properties are
            // overwritten from DefaultConnection.
            Write("appsettings.json", "{" + DefaultConnection + "}");
            CustomActions.FindExistingConnectionString(session);
            Assert.Equal(new[] { "db1", "Stock", "sa", "pw" }, new[] { session["SERVER_PROP"], session["DATABASE_PROP"], session["USERNAME_PROP"], session["PASSWORD_PROP"] });
        }

        [Fact]
        public void FindExistingConnectionString_WithoutAppSettings_SetsNothing()
        {
            var session = WithProperty("APPDIR", Folder);
            Assert.Equal(ActionResult.Success, CustomActions.FindExistingConnectionString(session));
            // The session indexer gives an empty string for an unset property, so an empty
            // concatenation shows that none of the four was set.
            Assert.Equal("", session["SERVER_PROP"] + session["DATABASE_PROP"] + session["USERNAME_PROP"] + session["PASSWORD_PROP"]);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ReplaceSql_RewritesBothConnectionStrings(bool trustedConnection)
        {
            // DatabaseInformation holds only Server and Encrypt here, so every other expected
            // value must come from ReplaceSql.
            Write("appsettings.json", "{" + DefaultConnection + @", ""DatabaseInformation"": { ""ConnectionString"": ""Server=db1;Encrypt=False"" } }");
            // TrustedConnection carries bool.ToString() text, "True" or "False".
            Assert.Equal(ActionResult.Success, CustomActions.ReplaceSql(WithData($"Fileloc={Folder};Server=db2;Database=Warehouse;Username=u;Password=p;TrustedConnection={trustedConnection}")));

            foreach (var token in new[] { "ConnectionStrings.DefaultConnection", "DatabaseInformation.ConnectionString" })
            {
                var builder = new SqlConnectionStringBuilder((string)ReadAppSettings().SelectToken(token));
                // Both strings must end with the new server, database, user and password, Encrypt
                // false, and integrated security following the flag.
                Assert.Equal(("db2", "Warehouse", "u", "p", false, trustedConnection), (builder.DataSource, builder.InitialCatalog, builder.UserID, builder.Password, builder.Encrypt, builder.IntegratedSecurity));
            }
        }

        [Fact]
        public void ReplaceSql_WithoutDatabaseInformation_WritesDefaultConnection()
        {
            Write("appsettings.json", "{" + DefaultConnection + "}");
            // No TrustedConnection is given, and with no DatabaseInformation section only
            // DefaultConnection is rewritten.
            CustomActions.ReplaceSql(WithData($"Fileloc={Folder};Server=db2;Database=Warehouse;Username=u;Password=p"));
            var builder = new SqlConnectionStringBuilder((string)ReadAppSettings().SelectToken("ConnectionStrings.DefaultConnection"));
            Assert.Equal(("db2", "Warehouse", "u", "p"), (builder.DataSource, builder.InitialCatalog, builder.UserID, builder.Password));
        }

        [Fact]
        public void CopyFile_CopiesContentToNewAndExistingFile()
        {
            Write("old.json", "new content");
            Write("existing.json", "stale");
            // The first call creates copy.json; the second must overwrite existing.json, whose
            // "stale" content would otherwise remain.
            Assert.Equal(ActionResult.Success, CustomActions.CopyFile(WithData($"Path={Folder};OldFileName=old.json;NewFileName=copy.json")));
            CustomActions.CopyFile(WithData($"Path={Folder};OldFileName=old.json;NewFileName=existing.json"));
            Assert.Equal("new content", File.ReadAllText(Path.Combine(Folder, "copy.json")));
            Assert.Equal("new content", File.ReadAllText(Path.Combine(Folder, "existing.json")));
        }
    }
}
