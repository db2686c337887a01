#region

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Description;
using GalraNo.Contract.Vault;
using GalraNo.Core;
using GalraNo.Core.Logging;
using GalraNo.Data;
using GalraNo.iFX.Core;
using GalraNo.iFX.Server.Core;

#endregion

namespace GalraNo.DataAccess.FileVault
{
	/// <summary>
	///     This is the service for file vault
	///     <remarks>This service works in-proc. It will run in the appdomain(process) where it is instantiated.</remarks>
	/// </summary>
	[InProcServiceBehavior]
	public class DBVault : InProcServiceBase, IVault
	{
		/// <summary>
		///     Stores the specified context.
		/// </summary>
		/// <param name="request">The context.</param>
		[OperationBehavior(TransactionScopeRequired = false)]
		public void Store(NGFileInfo request)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		///     Retrieves the specified conext.
		/// </summary>
		/// <param name="request">conext.</param>
		/// <returns></returns>
		[OperationBehavior(TransactionScopeRequired = false)]
		public NGFileInfo Retrieve(FileRequest request)
		{
			string file = String.Empty;
			string idColumn = String.Empty;

			// Check the document repository being requested and build the columns to select from based on the repository enum parameter
			// It's standard practice to store the BLOB in the column "binarydata". The ID column is binaryid.
			NGFileInfo dbFileInfo = null;
			switch (request.repository)
			{
				case DocumentRepository.DocumentManagement:
					file = "binarydatadoc";
					idColumn = "binaryid";
					dbFileInfo = EHRDBRetrieve(file, idColumn, request.entityId.ToString(), request.dsn, request.uid, request.pwd);
					dbFileInfo.FileName = request.fileName;
					break;

				case DocumentRepository.DocumentImaging:
					file = "binarydataimg";
					idColumn = "binaryid";
					dbFileInfo = EHRDBRetrieve(file, idColumn, request.entityId.ToString(), request.dsn, request.uid, request.pwd);
					dbFileInfo.FileName = request.fileName;
					break;

				case DocumentRepository.DocumentVoice:
					file = "binarydataaudio";
					idColumn = "binaryid";
					dbFileInfo = EHRDBRetrieve(file, idColumn, request.entityId.ToString(), request.dsn, request.uid, request.pwd);
					dbFileInfo.FileName = request.fileName;
					break;

				case DocumentRepository.DocumentNote:
					file = "binarydatanote";
					idColumn = "binaryid";
					dbFileInfo = EHRDBRetrieve(file, idColumn, request.entityId.ToString(), request.dsn, request.uid, request.pwd);
					dbFileInfo.FileName = request.fileName;
					break;

				case DocumentRepository.DocumentEMail:
					file = "binarydataemail";
					idColumn = "binaryid";
					dbFileInfo = EHRDBRetrieve(file, idColumn, request.entityId.ToString(), request.dsn, request.uid, request.pwd);
					break;

				case DocumentRepository.DocumentEquipment:
					file = "binarydataequip";
					idColumn = "binaryid";
					dbFileInfo = EHRDBRetrieve(file, idColumn, request.entityId.ToString(), request.dsn, request.uid, request.pwd);
					dbFileInfo.FileName = request.fileName;
					break;
				case DocumentRepository.DocumentNone:
					break;
				case DocumentRepository.FileSystem:
					break;
			}

			// No document was retrieved for the requested repository
			if (dbFileInfo == null)
			{
				throw new ApplicationException("Unable to retrive document BLOB from DB");
			}
			return dbFileInfo;
		}

		private NGFileInfo EHRDBRetrieve(string tableName, string tableIdColumn, string fileID, string dsn, string uid, string pwd)
		{
			// We'll populate this file and return it to the caller
			NGFileInfo dbFileInfo = null;
			DatabaseClient client = null;

			// Build a new temporary file on the application server to stream into from the database
			string tempFile = "";
			string tempDirForFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TempFiles");

			// Make sure our temporary files folder exists
			try
			{
				if (!Directory.Exists(tempDirForFile))
				{
					Directory.CreateDirectory(tempDirForFile);
				}
			}
			catch (Exception ex)
			{
				throw new IOException(ex.Message, ex);
			}

			// Open a new connection to the database the request names, else using the default settings
			try
			{
				if (String.IsNullOrEmpty(dsn))
				{
					client = new DatabaseClient(InstanceMgr.ProcessInstance,
						Settings.MainDbDriver,
						Settings.MainDbConnectionString);
				}
				else
				{
					client = new DatabaseClient(InstanceMgr.ProcessInstance,
						Settings.MainDbDriver,
						dsn);
				}
			}
			catch (Exception ex)
			{
				throw new ApplicationException("Unable to open connection to Vault DB. System message: " + ex.Message, ex);
			}

			Int64 length = 0;
			try
			{
				using (DatabaseClient db = client)
				{
					// Build the query based on the arguments
					string queryText = String.Empty;
					queryText = String.Format("SELECT binarydata, binarydescription from {0} where {1} = @param_file_id", tableName,
											  tableIdColumn);
					SmartParam param = null;

					List<SmartParam> l_params = new List<SmartParam>();
					param = new SmartParam("param_file_id", fileID);
					l_params.Add(param);

					using (DBCommand cmd = client.CreateDBCommand(queryText, l_params.ToArray()))
					{
						// Optimize for large BLOB
						using (var reader = cmd.ExecuteReader(CommandBehavior.SequentialAccess))
						{
							// Only one record returned with data if at all
							if (reader.Read())
							{
								// Populate a temp file
								long startIndex = 0;
								int chunkSize = 4096;
								byte[] outByte = new Byte[chunkSize];
								tempFile = Path.Combine(tempDirForFile, Guid.NewGuid().ToString());
								var outStream = new FileStream(tempFile, FileMode.Create);
								long numBytesRead = chunkSize;
								while (numBytesRead == chunkSize)
								{
									numBytesRead = reader.GetBytes(0, startIndex, outByte, 0, chunkSize);
									length += numBytesRead;
									outStream.Write(outByte, 0, (int)numBytesRead);
									startIndex += chunkSize;
								}
								outStream.Close();

							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw new ApplicationException("Unable to read data from DB. System message: " + ex.Message);
			}

			if ((tempFile != "") && (length > 0))
			{
				dbFileInfo = new NGFileInfo
				{
					FileByteStream = new FileStream(tempFile, FileMode.Open, FileAccess.Read),
					Length = length
				};
			}
			else
			{
				throw new ApplicationException("File data for ID: " + fileID + " not present in database table: " + tableName);
			}

			// When the operation completes, let's call back and clean up the files and streams.
			OperationContext context = OperationContext.Current;
			context.OperationCompleted += (sender, args) =>
				{
					if (dbFileInfo != null)
					{
						if (dbFileInfo.FileByteStream != null)
						{
							dbFileInfo.FileByteStream.Close();
							dbFileInfo.FileByteStream.Dispose();
						}
					}
					// Remove the on-app server file
					if (File.Exists(tempFile))
					{
						try
						{
							File.Delete(tempFile);
						}
						catch (Exception)
						{
						}
					}
				};

			// Pass what we got back to the caller
			if (dbFileInfo != null)
			{
				return dbFileInfo;
			}
			throw new ApplicationException("Error retriving file ID: " + fileID + " from database table: " + tableName);
		}

	   

		public System.IO.Stream GetStream(string aa)
		{
			throw new NotImplementedException();
		}
	}
}
