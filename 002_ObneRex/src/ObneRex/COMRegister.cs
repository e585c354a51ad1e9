using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;

namespace ObneRex
{
    public class COMRegister
    {
        //-----------------------------------------------------------------------------
        // CpCOMRegister 
        //
        // Classi di Registrazione dll .NET
        //
        // Returns: 0  registrazione/cancellazione dll avvenuta con successo
        //          <0 codice di errore
        private enum RegMethod
        {
            regsrv32 = 0,
            regasm,
            gacutil
        }
        public int CpCOMRegister(string dllFile,
                            string exeFile,
                            bool bRegister,
                            ref string errMsg)
        {
            int iRet = 0;
            RegMethod RegMet;

            errMsg = "No errors!";
            string filename = Path.GetFileName(exeFile);
            if (filename == "regsvr32.exe")
            {
                RegMet = RegMethod.regsrv32;
            }
            else if (filename == "regasm.exe")
            {
                RegMet = RegMethod.regasm;
            }
            else if (filename == "gacutil.exe")
            {
                RegMet = RegMethod.gacutil;
            }
            else
            {
                errMsg = string.Format("File '{0}' non supportato!", exeFile);
                return -1;
            }
            if (RegMet != RegMethod.regsrv32)
            {
                if (!File.Exists(exeFile))
                {
                    errMsg = "File '" + exeFile + "' non trovato!";
                    return -1;
                }
            }
            if (!File.Exists(dllFile))
            {
                errMsg = "File '" + dllFile + "' non trovato!";
                return -1;
            }
            string args = string.Empty;
            Process proc = new Process();
            switch (RegMet)
            {
                case RegMethod.regsrv32:
                    args = "\"" + dllFile + "\" /s";
                    if (!bRegister)
                    {
                        args += " /u";
                    }
                    break;
                case RegMethod.regasm:
                    if (bRegister)
                        args = "\"" + dllFile + "\" /codebase /silent";
                    else
                        args = "\"" + dllFile + "\" /unregister /silent";
                    break;
                case RegMethod.gacutil:
                    if (bRegister)
                        args = "\"" + dllFile + "\" /i /silent";
                    else
                        args = "\"" + dllFile + "\" /u /silent";
                    break;
                default:
                    break;
            }
            try
            {
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.UseShellExecute = false;     // if true, opens in a new window (and fails)
                proc.StartInfo.RedirectStandardOutput = false;
                proc.StartInfo.FileName = exeFile;
                proc.StartInfo.Arguments = args;
                proc.Start();
                const int TIMEOUT = 4000;   // 4 seconds
                proc.WaitForExit(TIMEOUT);
                int exitcode = proc.ExitCode; //ok only if proc.HasExited == true
                if (exitcode != 0)
                {
                    switch (RegMet)
                    {
                        case RegMethod.regsrv32:
                            errMsg = string.Format($"Regsvr32 - Exit code = {exitcode}");
                            iRet = -1;
                            break;
                        case RegMethod.regasm:
                            errMsg = string.Format($"Regasm - Exit code = {exitcode}");
                            iRet = -1;
                            break;
                        case RegMethod.gacutil:
                            errMsg = string.Format($"Gacutil - Exit code = {exitcode}");
                             iRet = -1;
                        break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                errMsg = $"*** Process.Start error! ({e.Message}) - {exeFile} {args}";
                iRet = -1;
            }
            proc.Close();
            return iRet;
        }
        /// <summary>
        /// Processo di registrazione di dll .NET in base al tipo di prodotto
        /// </summary>
        /// <param name="IsSti"></param>
        /// <param name="logText"></param>
        public void basicCADPakDLLRegistration(bool IsSti,
                                            ref string logText)
        {
            string errMsg = string.Empty; //error message dell'operazione

            // elenco dei file dll da registrare
            // dopo la registrazione del componente, viene restituito 0 se la
            // registrazione va a buon fine, -1 altrimenti
            Dictionary<string, string> dllCOMRegLst = new Dictionary<string, string>();

            dllCOMRegLst.Add("LocaleSupport.dll", "regsvr32.exe");
            if (IsSti)
            {
                dllCOMRegLst.Add("TelneVia.dll", "regsvr32.exe");
            }

            // get the caller path
            string appPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);

            int iStep = 0;  // to log the current step
            // register dll for the setup process
            foreach (var item in dllCOMRegLst)
            {
                iStep++;
                string dllFile = Path.Combine(appPath, item.Key);

                string exeFile = item.Value;
                if (item.Value != "regsvr32.exe")   // gacutil or regasm
                {
                    exeFile = Path.Combine(appPath, item.Value);
                }
                if (CpCOMRegister(dllFile, exeFile, true, ref errMsg) == -1)  // run the process
                {
                    logText += $"Registrazione dll: errore nella fase: {iStep}\n";
                }
                else
                {
                    logText += $"Registrazione dll: fase {iStep} avvenuta con successo\n";
                }
            }
        }
    }
}
