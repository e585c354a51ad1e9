using System;
using System.Net;
using System.Text;
using LicenseCheckerClientNET;
using LicenseCheckerCommon;
using LicenseServerStandIn;
using Xunit;

namespace BackEnd.Tests
{
    public class LicenseCheckerTests
    {
        // JSON request, deserialized answer; a non-200 answer throws
        [Fact]
        public void RestClient_PostsJson_AndThrowsOnError()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:8766/");
            listener.Start();
            string received = null;
            listener.BeginGetContext(ar =>
            {
                var ctx = listener.EndGetContext(ar);
                received = new System.IO.StreamReader(ctx.Request.InputStream).ReadToEnd() + "|" + ctx.Request.HttpMethod + "|" + ctx.Request.Url.AbsolutePath;
                byte[] b = Encoding.UTF8.GetBytes("{\"Code\":0,\"Message\":\"ok\",\"id\":7}");
                ctx.Response.OutputStream.Write(b, 0, b.Length);
                ctx.Response.Close();
                listener.BeginGetContext(ar2 =>
                {
                    var ctx2 = listener.EndGetContext(ar2);
                    ctx2.Response.StatusCode = 500;
                    ctx2.Response.Close();
                }, null);
            }, null);
            try
            {
                var client = new RestClient("http://127.0.0.1:8766/svc/", HttpVerb.POST);
                client.MakeRequest(new { appname = "X" });
                var res = client.getDeserializedData<LicenseCheckerCommon.CommonClasses.Common_ResponseLC>();
                Assert.Equal(7, res.id);
                Assert.Equal("{\"appname\":\"X\"}|POST|/svc/", received);
                Assert.ThrowsAny<Exception>(() => new RestClient("http://127.0.0.1:8766/svc/").MakeRequest());
            }
            finally { listener.Close(); }
        }

        // The licence client against the refusing stand-in
        [Fact]
        public void LicenseClient_IsRefused()
        {
            using (new RefusingLicenseServer("http://127.0.0.1:8767/LC/"))
            {
                var common = new Common { WebServiceUrl = "http://127.0.0.1:8767/LC/" };
                var utils = new Utils(common);
                Assert.False(utils.DoLogin("MelviNix", "10", "test"));
                Assert.False(utils.IsLoginOk());
                Assert.False(utils.IsModuleEnabled("Admin"));
                Assert.Equal(string.Empty, utils.GetExtraData("DATABASES"));
                Assert.ThrowsAny<Exception>(() => common.GetExtraDataList(1));
            }
        }
    }
}
