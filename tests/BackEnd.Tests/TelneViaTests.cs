using System;
using System.IO;
using TelneVia;
using TelneVia.DbProviderModels;
using Xunit;

namespace BackEnd.Tests
{
    public class TelneViaTests
    {
        [Fact]
        public void MDBApplication_on_new_SQLite_file_writes_and_reads_back_through_DbProvider()
        {
            string dir = Path.Combine(Path.GetTempPath(), "telnevia-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "app.sqlite");
            try
            {
                using (var app = new MDBApplication("Data Source=" + file))
                {
                    Assert.Equal(EDbProvider.SQLite, app.TypeProvider);
                    app.DbProvider.ExecuteCommand("create table " + app.Vn("note") + " (" + app.Vn("id") + " integer primary key, " + app.Vn("testo") + " varchar(50))");
                    int id = app.DbProvider.ExecuteInsert_GetIdentity(new ExecuteInsert_GetIdentity_Par { TableName = "note", Values = new MDBMap("testo", "ciao 'mondo'") });

                    Assert.True(app.DbProvider.TableExist("note"));
                    Assert.Equal("ciao 'mondo'", app.DbProvider.ExecuteScalar("select " + app.Vn("testo") + " from " + app.Vn("note") + " where " + app.Vn("id") + " = " + app.Vv(id)));
                    Assert.Equal(1, app.DbProvider.GetTableData("select * from " + app.Vn("note")).Rows.Count);
                }
                Assert.True(new FileInfo(file).Length > 0);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
