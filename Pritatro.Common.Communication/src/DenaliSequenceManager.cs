/*
 * Extends the base sequence manager so that reading and writing an LMR device also moves its
 * codeplug as a zipped package over HTTP through m_HttpExecutor. ReadDevice first runs the base
 * read. It then asks the device to upload an LMRCodePlug package, downloads it, unpacks it into a
 * temporary folder and turns the codeplug inside into the returned PbaObject. WriteDevice, on the
 * first pass only, builds a validation file, a serialized codeplug and a manifest in a temporary
 * folder, zips them, posts the archive and then hands over to the base write. Failures during
 * these transfers are rethrown as a CommonException with a read or write error code and the inner
 * message.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Linq;
using System.IO.Compression;
using Pritatro.Common.Communication.CommonFile;
using Pritatro.Common.CustomException;
using Pritatro.Common.Communication.Pba;
using Pritatro.Common.Communication.CommonInterface;

namespace Pritatro.Common.Communication
{
    public class DenaliSequenceManager:PBBSequenceManager
    {
        /// <summary>
        /// The downloaded package must hold this file at its top level; ReadLMRCodePlug fails when
        /// it is absent.
        /// </summary>
        private const string MANIFEST = "UploadPackageContent.xml";
        /// <summary>
        /// Names and values looked up in that manifest: each filerequest element must carry
        /// file_type LMRCodePlug and status Success, and the codeplug's name comes from a filename
        /// attribute below it.
        /// </summary>
        private const string FILE_REQUEST = "filerequest";
        private const string FILE_TYPE = "file_type";
        private const string FILENAME = "filename";
        private const string STATUS = "status";
        private const string LMR_CODE_PLUG = "LMRCodePlug";
        private const string SUCCESS = "Success";

        public DenaliSequenceManager(IMessageExecutor executor)
            : base(executor)
        {
        }

        /// <summary>
        /// Read LMR Device
        /// </summary>
        public override PbaObject ReadDevice(PbaObject referencePba, ushort sessionID)
        {
            // The base read runs first. Its result either receives the raw .bbf buffer or lends
            // its read data and staged flag to a deserialized .cmp codeplug.
            PbaObject pba = base.ReadDevice(referencePba, sessionID);
            return ReadLMRCodePlug(pba);
        }

        /// <summary>
        /// Write LMR Device
        /// </summary>
        public override PbaObject WriteDevice(PbaObject pbaObject, ushort sessionID, string pcrNewPassword, bool hostedDepotOperation)
        {
            // A factory reset returns the object untouched, with neither the package upload nor
            // the base write.
            if (pbaObject.IsFactoryResetOp)
            {
                return pbaObject;
            }

            // The package is built and sent only when RebootCount is zero; on any other count the
            // method goes straight to the base write.
            if (pbaObject.RebootCount == 0)
            {
                //1.Build a manifest.xml,codeplug.cmp,validation.xml
                string tempPath = Path.Combine(Path.GetTempPath(), "tmpcp");
                // The folder is wiped and recreated so the archive holds only the files this call
                // writes.
                if (Directory.Exists(tempPath))
                {
                    Directory.Delete(tempPath, true);
                }
                Directory.CreateDirectory(tempPath);

                string manifestFileName = "Manifest.xml";
                string manifestName = Path.Combine(tempPath, manifestFileName);
                if (File.Exists(manifestName))
                {
                    File.Delete(manifestName);
                }
                // The codeplug file is named from the serial number, e.g. serial 123ABC gives
                // CP123ABC.cmp, and the manifest below refers to it by that same name.
                string codeplugName = String.Format("CP{0}.cmp", pbaObject.DenaliValidInfo.SerialNumber);
                string codeplugFileName = Path.Combine(tempPath, codeplugName);
                string validationFileName = Path.Combine(tempPath, "validation.xml");
                // The validation file starts with the model, serial, UUID and codeplug version
                // from DenaliValidInfo, followed by the per-field checks.
                using (FileStream fs = new FileStream(validationFileName, FileMode.Create))
                {
                    StreamWriter sw = new StreamWriter(fs);
                    sw.WriteLine("<?xml version=\"1.0\"?>");
                    sw.WriteLine("<validation>");
                    sw.WriteLine("<target_check>");
                    sw.WriteLine(string.Format("<ModelNumber>{0}</ModelNumber>", pbaObject.DenaliValidInfo.ModelNumber));
                    sw.WriteLine(string.Format("<SerialNumber>{0}</SerialNumber>", pbaObject.DenaliValidInfo.SerialNumber));
                    sw.WriteLine(string.Format("<Uuid>{0}</Uuid>", pbaObject.DenaliValidInfo.RadioUuid));
                    sw.WriteLine(string.Format("<CodeplugVersion>{0}</CodeplugVersion>", pbaObject.DenaliValidInfo.CodeplugVersion));
                    sw.WriteLine("</target_check>");
                    // Fields flagged BypassMissing are left out. Every other field adds one
                    // ish_check entry whose Value is the field content in Base64, e.g. bytes 01 02
                    // become AQI=.
                    foreach (ValidationField field in pbaObject.ValidationFields)
                    {
                        if (!field.BypassMissing)
                        {
                            sw.WriteLine("<ish_check>");
                            sw.WriteLine("<Partition>{0}</Partition>", field.PartitionID);
                            sw.WriteLine("<BlockType>{0}</BlockType>", field.BlockType);
                            sw.WriteLine("<BlockID>{0}</BlockID>", field.BlockID);
                            sw.WriteLine("<OffsetInBits>{0}</OffsetInBits>", field.OffsetInBits);
                            sw.WriteLine("<LengthInBits>{0}</LengthInBits>", field.LengthInBits);
                            sw.WriteLine("<Value>{0}</Value>", Convert.ToBase64String(field.Content));
                            sw.WriteLine("</ish_check>");
                        }
                    }
                    sw.WriteLine("</validation>");
                    sw.Flush();
                }
                // The archive sits directly in the temp root, outside tempPath, so it is not among
                // the files it packs.
                string outputZipPath = Path.Combine(Path.GetTempPath(), "codeplug.zip");

                CodeplugCommFileHeader header = new CodeplugCommFileHeader()
                {
                    HeaderVer = 16,
                    FullDelta = FullDeltaCodeplug.FULL_CODEPLUG,
                    Level = InfoLevel.ExtendedInfo,
                };
                // The serialized codeplug carries a full-codeplug header with extended info, built
                // from pbaObject.
                byte[] buf = new PartitionCommonFile(true).Serialize(header, pbaObject);

                using (FileStream fs = new FileStream(codeplugFileName, FileMode.Create))
                {
                    fs.Write(buf, 0, buf.Length);
                    fs.Flush();
                    fs.Close();
                }

                // The manifest lists the codeplug and the validation file as two components, both
                // bound for /data/system, and ends with a reboot action.
                using (FileStream fs = File.Create(manifestName))
                {
                    StreamWriter sw = new StreamWriter(fs);
                    sw.WriteLine("<?xml version=\"1.0\"?>");
                    sw.WriteLine("<PBBP schemaVersion=\"1.0.0\">");
                    sw.WriteLine("<manifestVersion>1.0.0</manifestVersion>");
                    sw.WriteLine("<packageVersion>1.1.1</packageVersion>");
                    sw.WriteLine("<packageDescription>LMRCodePlug</packageDescription>");
                    sw.WriteLine("<component>");
                    sw.WriteLine(string.Format(" <sourceFilename>{0}</sourceFilename> ", codeplugName));
                    sw.WriteLine("<fileType>Codeplug</fileType> ");
                    sw.WriteLine(string.Format("<fileName>{0}</fileName>", codeplugName));
                    sw.WriteLine("<targetDir>/data/system</targetDir>");
                    sw.WriteLine("</component>");
                    sw.WriteLine("<component>");
                    sw.WriteLine(" <sourceFilename>validation.xml</sourceFilename> ");
                    sw.WriteLine("<fileType>CodeplugValidation</fileType> ");
                    sw.WriteLine("<fileName>validation.xml</fileName>");
                    sw.WriteLine("<targetDir>/data/system</targetDir>");
                    sw.WriteLine("</component>");
                    sw.WriteLine("<action>reboot</action>");
                    sw.WriteLine("</PBBP>");
                    sw.Flush();
                }

                // Any error while zipping or sending, including a non-OK HTTP status, is rethrown
                // as WRITECODEPLUG_FAILED with the inner message.
                try
                {
                    if (File.Exists(outputZipPath))
                    {
                        File.Delete(outputZipPath);
                    }
                    ZipFile.CreateFromDirectory(tempPath, outputZipPath);
                    HttpPackageProvisioning provisioning = new HttpPackageProvisioning(outputZipPath);
                    m_HttpExecutor.SendAndReceiveMessage(provisioning);

                    if (provisioning.ResultCode != HttpStatusCode.OK)
                    {
                        throw new Exception("Codeplug update failed.");
                    }
                }
                catch (Exception e)
                {
                    throw new CommonException(CommonErrorCode.WRITECODEPLUG_FAILED, e.Message);
                }
                finally
                {
                    // Files are removed before the folder because the non-recursive
                    // Directory.Delete fails on a folder that still holds files.
                    if (File.Exists(manifestName))
                    {
                        File.Delete(manifestName);
                    }
                    if (File.Exists(codeplugFileName))
                    {
                        File.Delete(codeplugFileName);
                    }
                    if (File.Exists(outputZipPath))
                    {
                        File.Delete(outputZipPath);
                    }
                    if (File.Exists(validationFileName))
                    {
                        File.Delete(validationFileName);
                    }
                    if (Directory.Exists(tempPath))
                    {
                        Directory.Delete(tempPath);
                    }
                }
            }

            // The base write runs after a successful upload and on later reboot passes; the new
            // password is not forwarded and goes in as null.
            return base.WriteDevice(pbaObject, sessionID, null, hostedDepotOperation);

        }

        #region private methods
        /// <summary>
        /// Resolves relativePath against folder and rejects any result outside it. With folder
        /// C:\t\x, a.cmp gives C:\t\x\a.cmp, while ..\b.cmp gives C:\t\b.cmp, which lacks the
        /// C:\t\x\ prefix and throws.
        /// </summary>
        private static string GetPathInFolder(string folder, string relativePath)
        {
            // The trailing separator keeps a sibling such as C:\t\xy from passing the prefix test
            // for C:\t\x.
            string basePath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(basePath, relativePath));
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception("read Codeplug failed");
            }
            return fullPath;
        }

        private PbaObject ReadLMRCodePlug(PbaObject pba)
        {
            PbaObject pbaReturn = pba;
            try
            {
                // The request asks for an LMRCodePlug package; the response names the file to
                // download afterwards.
                string reqFilePath = Path.GetTempFileName();
                string filename = null;

                using (FileStream fs = File.Create(reqFilePath))
                {
                    StreamWriter sw = new StreamWriter(fs);
                    sw.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                    sw.WriteLine("<upload_requests>");
                    sw.WriteLine("<upload_request maximum_waiting_time=\"120\" is_package=\"true\" is_periodic=\"false\" client_id=\"RM\" retention_period=\"2\">");
                    sw.WriteLine("<filerequest file_type=\"LMRCodePlug\"/>");
                    sw.WriteLine("</upload_request>");
                    sw.WriteLine("</upload_requests>");
                    sw.Flush();
                }

                HttpUploadFileCollection httpFile;
                try
                {
                    httpFile = new HttpUploadFileCollection(reqFilePath);
                    m_HttpExecutor.SendAndReceiveMessage(httpFile);

                    if (httpFile.ResponseData != null)
                    {
                        // A null ResponseData leaves filename null, which skips the download
                        // below.
                        filename = httpFile.ResponseData.fileCollection.fileName;
                    }
                }
                finally
                {
                    // The request file is deleted whether or not the request got through; failing
                    // to delete it is ignored so it never hides the outcome of the request.
                    try
                    {
                        File.Delete(reqFilePath);
                    }
                    catch
                    {
                    }
                }

                // A status other than Created, or no file name, skips the download and returns the
                // base-read object unchanged.
                if (httpFile.ResultCode == HttpStatusCode.Created && !String.IsNullOrEmpty(filename))
                {
                    HttpDownloadFileCollection httpDownloadFile = new HttpDownloadFileCollection(filename);
                    m_HttpExecutor.SendAndReceiveMessage(httpDownloadFile);
                    // A non-OK download or a missing body counts as a read failure.
                    if (httpDownloadFile.ResultCode == HttpStatusCode.OK && httpDownloadFile.ResponseData != null)
                    {
                        string tempDataPath = Path.GetTempFileName();
                        // A fresh GUID folder keeps each extraction apart from earlier ones.
                        string extractLocation = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                        try
                        {
                            File.WriteAllBytes(tempDataPath, httpDownloadFile.ResponseData);
                            ZipFile.ExtractToDirectory(tempDataPath, extractLocation);
                            string[] manifestFiles = Directory.GetFiles(extractLocation, MANIFEST);

                            string codeplugPath = null;
                            if (manifestFiles.Count() > 0)
                            {
                                XmlDocument doc = new XmlDocument();
                                doc.Load(manifestFiles[0]);
                                var fileRequest = doc.GetElementsByTagName(FILE_REQUEST);

                                // Every filerequest must be an LMRCodePlug with status Success, or
                                // the read fails. For a matching one, the codeplug name is the
                                // filename attribute of the first element under each child; with
                                // several children, the last one's value stays.
                                foreach (XmlElement item in fileRequest)
                                {
                                    var fileType = item.GetAttribute(FILE_TYPE);
                                    var status = item.GetAttribute(STATUS);
                                    if (fileType == LMR_CODE_PLUG && status == SUCCESS)
                                    {
                                        foreach (XmlElement files in item.ChildNodes)
                                        {
                                            foreach (XmlElement file in files.ChildNodes)
                                            {
                                                codeplugPath = file.GetAttribute(FILENAME);
                                                break;
                                            }
                                        }

                                    }
                                    else
                                    {
                                        throw new Exception("read Codeplug failed");
                                    }
                                }
                            }
                            else
                            {
                                throw new Exception("read Codeplug failed");
                            }

                            // The extension decides the handling and is compared case-sensitively.
                            // A .bbf file is stored raw on the base-read object, a .cmp file is
                            // deserialized into a new object, and anything else fails.
                            if (codeplugPath.EndsWith(".bbf"))
                            {
                                pbaReturn.CodeplugBBFBuffer = File.ReadAllBytes(GetPathInFolder(extractLocation, codeplugPath));
                            }
                            else if (codeplugPath.EndsWith(".cmp"))
                            {
                                PartitionCommonFile pcf = new PartitionCommonFile(true);
                                pbaReturn = pcf.Deserialize(File.ReadAllBytes(GetPathInFolder(extractLocation, codeplugPath)));
                                // The deserialized object takes the version string from the base
                                // read with trailing NUL, space, CR and LF removed, e.g. "R01\0\0
                                // " becomes "R01". It also takes the read data and staged flag.
                                pbaReturn.CodeplugData.CPVersion = pba.PbbReadData.CodeplugVersion.TrimEnd(new char[] { '\0', ' ', '\r', '\n' });
                                pbaReturn.PbbReadData = pba.PbbReadData;
                                pbaReturn.IsStaged = pba.IsStaged;
                            }
                            else
                            {
                                throw new Exception("not supported codeplug format, only support .bbf,.cmp");
                            }
                        }
                        catch
                        {
                            throw;
                        }
                        finally
                        {
                            // Cleanup errors are swallowed so they never replace the outcome of
                            // the read.
                            try
                            {
                                File.Delete(tempDataPath);
                                Directory.Delete(extractLocation, true);
                            }
                            catch
                            {
                            }
                        }
                    }
                    else
                        throw new Exception("read Codeplug failed");
                }
            }
            catch (Exception e)
            {
                // Every failure in this method, including the explicit throws above, reaches the
                // caller as READCODEPLUG_FAILED with the inner message.
                throw new CommonException(CommonErrorCode.READCODEPLUG_FAILED, e.Message);
            }

            return pbaReturn;
        }
        #endregion
    }
}
