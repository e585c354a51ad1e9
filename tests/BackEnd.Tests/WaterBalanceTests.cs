using System.Data.SqlClient;
using WaterBalance;
using Xunit;

namespace BackEnd.Tests
{
    public class WaterBalanceTests
    {
        // The configuration dialog reads its configurations from SQL Server first; with none answering
        // on this machine the start stops with the connection failure
        [Fact]
        public void Start_StopsWithConnectionFailure_WhenNoServerAnswers()
        {
            var ex = Assert.Throws<SqlException>(() => new WaterBalanceConfigDlg("Data Source=127.0.0.1;Initial Catalog=Net_ReteAcqua_PDA_DDA;Integrated Security=SSPI;Connect Timeout=2", 1));
            Assert.Contains("40", ex.Message);
        }
    }
}
