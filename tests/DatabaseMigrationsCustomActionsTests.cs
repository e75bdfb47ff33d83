namespace ReplaceSqlCustomAction.Tests
{
    using System;
    using System.Data.SqlClient;
    using Microsoft.Deployment.WindowsInstaller;
    using Xunit;

    public class DatabaseMigrationsCustomActionsTests : TempFolderTest
    {
        [Theory]
        [InlineData("Warehouse", true, ActionResult.Success)]
        [InlineData("", true, ActionResult.Failure)]
        [InlineData("Warehouse", false, ActionResult.Success)]
        public void RunDatabaseMigrationApplication_WritesSettingsThenRunsMigrations(string database, bool withStandIn, ActionResult expected)
        {
            Write("appsettings.json", @"{ ""ConnectionStrings"": { ""DefaultConnection"": ""Server=db1;Database=Stock"" } }");
            // The test's own folder holds the stand-in DatabaseMigrations.exe; the application folder does not.
            var setupDirectory = (withStandIn ? AppDomain.CurrentDomain.BaseDirectory : Folder) + "/";
            var session = WithData($"Fileloc={Folder};Server=db2;Database={database};Username=u;Password=p;BelmevelMobileWarehouse=true;SetupDirectory={setupDirectory}");

            Assert.Equal(expected, DatabaseMigrationsCustomActions.RunDatabaseMigrationApplication(session));
            var builder = new SqlConnectionStringBuilder((string)ReadAppSettings().SelectToken("ConnectionStrings.DefaultConnection"));
            // The settings are checked after every case, so they must be written before the
            // migration runs, even when it fails.
            Assert.Equal(("db2", database), (builder.DataSource, builder.InitialCatalog));
            Assert.Equal("true", (string)ReadAppSettings().SelectToken("BelmevelMobileWarehouse.Enabled"));
        }

        [Fact]
        public void RunDatabaseMigrationApplication_WithoutAppSettings_Fails()
        {
            var session = WithData($"Fileloc={Folder};Server=db2;Database=Warehouse;BelmevelMobileWarehouse=true;SetupDirectory={AppDomain.CurrentDomain.BaseDirectory}/");
            Assert.Equal(ActionResult.Failure, DatabaseMigrationsCustomActions.RunDatabaseMigrationApplication(session));
        }
    }
}
