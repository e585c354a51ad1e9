/*
 * Static helpers move files to and from remote servers over SFTP (SSH.NET's SftpClient) and plain
 * FTP (FtpWebRequest). Each call opens its own connection, does one job and disposes the client,
 * so no state is kept between calls. The SFTP overloads that take separate host, login and
 * password arguments fill in port 22 when no port is given. SFTPInfo carries connection details to
 * the methods that take it; some of those authenticate only with a private key file.
 */
using Renci.SshNet;
using Renci.SshNet.Sftp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace TelneVia
{
	public static class FTPUtils
	{
		/// <summary>
		/// Connection details for the SFTP methods; which of KeyPath and Password is used depends
		/// on the method called.
		/// </summary>
		public struct SFTPInfo
		{
			public string Host;
			public int Port;
			public string Username;
			/// <summary>
			/// Path of a private key file; SFTP_DownloadFiles and SFTP_DeleteFiles always
			/// authenticate with it.
			/// </summary>
			public string KeyPath;
			public string Password;
		}

		/// <summary>
		/// Uses the private key when KeyPath holds any non-whitespace text and the password
		/// otherwise, so a blank KeyPath means password login. The stream is read from its current
		/// position and stays open for the caller to dispose.
		/// </summary>
		public static void SFTP_UploadFile(SFTPInfo p_sftpInfo, Stream p_fileStream, string p_destinationFullPath)
		{
			if (!string.IsNullOrWhiteSpace( p_sftpInfo.KeyPath ))
			{
				using (var sftpClient = new SftpClient(p_sftpInfo.Host, p_sftpInfo.Port, p_sftpInfo.Username, new PrivateKeyFile(p_sftpInfo.KeyPath)))
				{
					sftpClient.Connect();
					sftpClient.UploadFile(p_fileStream, p_destinationFullPath);
				}
			}
			else
			{
				using (var sftpClient = new SftpClient(p_sftpInfo.Host, p_sftpInfo.Port, p_sftpInfo.Username, p_sftpInfo.Password))
				{
					sftpClient.Connect();
					sftpClient.UploadFile(p_fileStream, p_destinationFullPath);
				}
			}
		}

		public static void SFTP_UploadFile(string p_url_ftp, string p_url_directory, string p_path_local, string p_login_ftp, string p_pwd_ftp, string p_file_name, int? p_port_ftp = null)
		{
			// KeyPath stays null, so the call below always takes the password branch.
			var sftdInfo = new SFTPInfo()
			{
				Host = p_url_ftp,
				Port = SFTP_GetPort(p_port_ftp),
				Username = p_login_ftp,
				Password = p_pwd_ftp,
			};

			using (FileStream fileStream = File.OpenRead(p_path_local))
			{
				// Roots the path at "/" and turns backslashes into slashes, so "in\sub" plus
				// "a.txt" becomes "/in/sub/a.txt".
				SFTP_UploadFile(sftdInfo, fileStream, Path.Combine("/", p_url_directory, p_file_name).Replace('\\', '/'));
			}
		}

		public static MemoryStream SFTP_DownloadFile(string p_url_ftp, string p_login_ftp, string p_pwd_ftp, string p_file_path, int? p_port_ftp = null)
		{
			MemoryStream outputStream = new MemoryStream();
			using (var sftpClient = new SftpClient(p_url_ftp, SFTP_GetPort(p_port_ftp), p_login_ftp, p_pwd_ftp))
			{
				sftpClient.Connect();
				sftpClient.DownloadFile(p_file_path, outputStream);
				sftpClient.Disconnect();
			}

			// Rewinds so the caller reads the downloaded bytes from the start.
			outputStream.Position = 0;
			return outputStream;
		}

		/// <summary>
		/// Downloads the regular file with the newest LastWriteTime; an empty folder gives an empty
		/// stream.
		/// </summary>
		public static MemoryStream SFTP_DownloadLastFileInFolder(string p_url_ftp, string p_login_ftp, string p_pwd_ftp, string p_folder_path, int? p_port_ftp = null)
		{
			MemoryStream outputStream = new MemoryStream();
			using (var sftpClient = new SftpClient(p_url_ftp, SFTP_GetPort(p_port_ftp), p_login_ftp, p_pwd_ftp))
			{
				sftpClient.Connect();
				var files = sftpClient.ListDirectory(p_folder_path).Where(file => file.IsRegularFile);

				// The listing is filtered again by each enumeration, so Count and the ordering
				// below each walk it.
				if (files.Count() > 0)
				{
					sftpClient.DownloadFile(files.OrderByDescending(p => p.LastWriteTime).First().FullName, outputStream);
				}
				sftpClient.Disconnect();
			}

			outputStream.Position = 0;
			return outputStream;
		}

		/// <summary>
		/// Returns the full local paths written, in download order. A p_limit of zero or less takes
		/// every file in listing order.
		/// </summary>
		public static List<string> SFTP_DownloadFiles(SFTPInfo p_sftpInfo, string p_destinationPath, string p_remoteDirectory, int p_limit)
		{
			List<string> fileNameList = new List<string>();

			using (var sftpClient = new SftpClient(p_sftpInfo.Host, p_sftpInfo.Port, p_sftpInfo.Username, new PrivateKeyFile(p_sftpInfo.KeyPath)))
			{
				sftpClient.Connect();
				// Names starting with "." are skipped, which also drops hidden files.
				var files = sftpClient.ListDirectory(p_remoteDirectory).Where(file => !file.Name.StartsWith(".") && file.IsRegularFile);
				if (p_limit > 0)
				{
					// With p_limit 2 and files "b", "a", "c", this keeps "a" and "b", in that
					// order.
					files = files.OrderBy( l_file => l_file.Name).Take( p_limit);
				}
				foreach (var file in files)
				{
					string fileName = Path.Combine(p_destinationPath, file.Name);
					// File.Create overwrites a local file of the same name.
					using (Stream outputStream = File.Create(fileName))
					{
						sftpClient.DownloadFile(Path.Combine(p_remoteDirectory, file.Name).Replace('\\', '/'), outputStream);
						fileNameList.Add(fileName);
					}
				}
			}
			return fileNameList;
		}

		/// <summary>
		/// Deletes each name in turn inside p_remoteDirectory, in the order given.
		/// </summary>
		public static void SFTP_DeleteFiles(SFTPInfo p_sftpInfo, string p_remoteDirectory, List<string> p_fileNames)
		{
			using (var sftpClient = new SftpClient(p_sftpInfo.Host, p_sftpInfo.Port, p_sftpInfo.Username, new PrivateKeyFile(p_sftpInfo.KeyPath)))
			{
				sftpClient.Connect();
				foreach (string fileName in p_fileNames)
				{
					sftpClient.DeleteFile(Path.Combine(p_remoteDirectory, fileName).Replace('\\', '/'));
				}
			}
		}

		public static List<string> SFTP_GetFolders(string p_url_ftp, string p_login_ftp, string p_pwd_ftp, int? p_port_ftp = null)
		{
			var letture = new List<string>();
			using (var sftpClient = new SftpClient(p_url_ftp, SFTP_GetPort(p_port_ftp), p_login_ftp, p_pwd_ftp))
			{
				sftpClient.Connect();
				// Lists the login's starting directory and keeps subdirectory names, leaving out
				// the "." and ".." entries.
				IEnumerable<ISftpFile> files = sftpClient.ListDirectory(".").Where(file => file.IsDirectory && file.Name != "." && file.Name != "..");
				foreach (var file in files)
				{
					letture.Add(file.Name);
				}
			}
			return letture;
		}

		private static int SFTP_GetPort(int? p_port_ftp)
		{
			// 22 is the standard SSH port.
			return p_port_ftp ?? 22;

		}

		public static void FTP_CreateFolder(string p_name_folder, string p_url_ftp, string p_login_ftp, string p_pwd_ftp)
		{
			var url = p_url_ftp + p_name_folder;
			FtpWebRequest serverRequest =
				(FtpWebRequest)WebRequest.Create(url);
			serverRequest.Method = "MKD";
			serverRequest.Credentials = new NetworkCredential(
				p_login_ftp, p_pwd_ftp);
			FtpWebResponse response = (FtpWebResponse)serverRequest.GetResponse();
			var response_descriptione = response.StatusDescription;
			var response_body = Convert.ToString(response.StatusCode);
			response.Close();
		}

		public static List<string> FTP_GetFolders(string p_url_ftp, string p_login_ftp, string p_pwd_ftp)
		{
			var letture = new List<string>();

			FtpWebRequest serverRequest =
				(FtpWebRequest)WebRequest.Create(p_url_ftp);
			serverRequest.Method = "NLST";
			serverRequest.Credentials = new NetworkCredential(
				p_login_ftp, p_pwd_ftp);
			FtpWebResponse response = (FtpWebResponse)serverRequest.GetResponse();
			StreamReader streamReader =
				new StreamReader(response.GetResponseStream());

			// Reading stops at the end of the stream or at the first empty line.
			string line = streamReader.ReadLine();
			while (!string.IsNullOrEmpty(line))
			{
				letture.Add(line.Replace("\r", string.Empty).Replace("\n", string.Empty));
				line = streamReader.ReadLine();
			}

			streamReader.Close();
			response.Close();

			return letture;
		}

		public static void FTP_UploadFile(string p_url_ftp, string p_path_local, string p_login_ftp, string p_pwd_ftp, string p_file_name)
		{
			FtpWebRequest serverRequest;
			// A "/" is inserted here, so p_url_ftp should not end with one.
			serverRequest = (FtpWebRequest)WebRequest.Create(p_url_ftp + "/" + p_file_name);
			serverRequest.Method = "STOR";
			serverRequest.Credentials = new NetworkCredential(p_login_ftp, p_pwd_ftp);

			// The local file is copied into the request stream, and the upload completes when that
			// stream is closed.
			using (Stream fileStream = File.OpenRead(p_path_local))
			using (Stream ftpStream = serverRequest.GetRequestStream())
				fileStream.CopyTo(ftpStream);
		}


		public static System.IO.Stream FTP_DownloadFile(string p_Path,
												 string p_Filename, string p_username, string p_password)
		{
			// The request URL is built from the folder path and the file name.
			var srv_Request_Downld = (FtpWebRequest)WebRequest.Create(EVTAFENUtilities.Combine(p_Path, p_Filename)); //: The complete file name which we want to to download from FTP Server  

			srv_Request_Downld.Method = WebRequestMethods.Ftp.DownloadFile;
			srv_Request_Downld.Credentials = new NetworkCredential(p_username, p_password);//: FTP Username and Password 

			// Passive, binary mode without keep-alive, so the bytes arrive unchanged on a fresh
			// connection.
			srv_Request_Downld.UsePassive = true;
			srv_Request_Downld.UseBinary = true;
			srv_Request_Downld.KeepAlive = false;
			// The response stream is handed to the caller, who must dispose it to release the
			// connection.
			return ((FtpWebResponse)srv_Request_Downld.GetResponse()).GetResponseStream();
		}



	}
}
