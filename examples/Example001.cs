using System;
using LicenseCheckerClientNET;
using LicenseCheckerCommon;

// 001: login on the licence server named by LICENSECHECKER_URL (the stand-in refuses), then ask a module and extra data
static class Example001
{
    public static void Run(string[] args)
    {
        var utils = new Utils(new Common());
        Console.WriteLine("Login: " + utils.DoLogin("MelviNix", "10", "example") + " " + utils.LastError);
        Console.WriteLine("Admin enabled: " + utils.IsModuleEnabled("Admin"));
        Console.WriteLine("DATABASES: '" + utils.GetExtraData("DATABASES") + "'");
        try { Console.WriteLine(new Common().GetExtraDataList(1).Count + " extra data"); }
        catch (Exception ex) { Console.WriteLine("GetExtraDataList: " + ex.Message); }
    }
}
