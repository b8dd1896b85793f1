/*
 * Runs the upload exchange in the order Program calls it. InitUploadSigned posts the signed
 * request XML and returns an InitUploadObject, PutBlob sends each encrypted part to the URL and
 * headers listed there, FinishUpload reports the blob names, and Status fetches the result. Only
 * the init and finish calls attach a client certificate, the first one whose subject contains the
 * Certyfikat setting. Non-success replies are recorded through Status and Log and end in
 * ConnectionException, except at init, which throws CannotReadInitUploadObjectException.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Xml;

namespace BeltaVo
{
    class ConnectionToRestService
    {
        public InitUploadObject InitUploadSigned(XmlDocument xml)
        {
            // Searches the current user's AddressBook store; if no subject matches, the empty
            // certificate created below is attached unchanged.
            var store = new X509Store("AddressBook", StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            X509Certificate2Collection fcollection = store.Certificates;
            X509Certificate2 clientCertificate = new X509Certificate2();
            foreach (var item in fcollection)
            {
                if (item.Subject.Contains(Properties.Settings.Default.Certyfikat))
                {
                    clientCertificate = item;
                    break;
                }
            }

            RestClient client = new RestClient(BeltaVo.Properties.Settings.Default.InitUploadAddress);
            client.ClientCertificates = new X509CertificateCollection();
            client.ClientCertificates.Add(clientCertificate);

            var request = new RestRequest(Method.POST);
            request.AddParameter("text/xml", xml.OuterXml, ParameterType.RequestBody);
            var response = client.Execute(request);
            var rootContent = response.Content;

            // Only 200 counts as success; the JSON body becomes the object that drives PutBlob and
            // FinishUpload.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return JsonConvert.DeserializeObject<InitUploadObject>(rootContent);
            }
            else
            {
                // A non-null ErrorMessage marks a transport failure with no usable reply, so only
                // the text is kept and Status stays 0; otherwise the code and body are kept, for
                // example a 400 with the server's error text.
                if (response.ErrorMessage != null)
                {
                    throw new CannotReadInitUploadObjectException(response.ErrorMessage);
                } else

                throw new CannotReadInitUploadObjectException(response.StatusCode, rootContent);
            }    
        }

        /// <summary>
        /// Each listed upload is matched to the AES256 with the same fileName. First throws
        /// InvalidOperationException when none matches, and a failed part stops the loop, so later
        /// parts are not sent.
        /// </summary>
        public void PutBlob(InitUploadObject request, List<AES256> zip)
        {
            string FileName;
            foreach (var element in request.RequestToUploadFileList)
            {
                
                FileName = element.FileName;
                var currentFiles = zip.Where(z => z.fileName == element.FileName).Select(z => z.fileAES256);
                var client = new RestClient(element.Url);

                var requestAzure = new RestRequest(Method.PUT);
                foreach (var item in element.HeaderList)
                {
                    requestAzure.AddHeader(item.Key, item.Value);
                }
                requestAzure.AddParameter("application/octet-stream", currentFiles.First() , ParameterType.RequestBody);
                var response = client.Execute(requestAzure);
                // Any reply other than 201 Created is recorded under this part's name and the
                // reference number before ConnectionException is thrown.
                if (response.StatusCode != HttpStatusCode.Created)
                {

                    Status status = new Status();
                    status.ZapiszStatusDoXml(FileName, response.StatusCode, request.ReferenceNumber, response.Content);
                    Log logs = new Log();
                    logs.UtworzLog(FileName, request.ReferenceNumber);
                    throw new ConnectionException();
                }
            }


        }

        /// <summary>
        /// Sends the reference number and the blob names, in list order, as JSON; filePath only
        /// supplies the name used when a failure is recorded.
        /// </summary>
        public void FinishUpload(InitUploadObject request, string filePath)
        {
            var finishObject = new FinishUploadObject();
            finishObject.ReferenceNumber = request.ReferenceNumber;
            foreach (var item in request.RequestToUploadFileList)
            {
                finishObject.AzureBlobNameList.Add(item.BlobName);
            }

            var json = JsonConvert.SerializeObject(finishObject);

            // Here the certificate comes from the personal (My) store via XadesNetLib, with the
            // same subject match and empty-certificate fallback as InitUploadSigned.
            var fcollection = XadesNetLib.Utils.Certificates.CertificatesHelper.GetCertificatesFrom(XadesNetLib.Utils.Certificates.CertificateStore.My);
            X509Certificate2 clientCertificate = new X509Certificate2();
            foreach (var item in fcollection)
            {
                if (item.Subject.Contains(Properties.Settings.Default.Certyfikat))
                {
                    clientCertificate = item;
                    break;
                }
            }

            var clientRest = new RestClient(BeltaVo.Properties.Settings.Default.FinishUploadAddress);
            clientRest.ClientCertificates = new X509CertificateCollection();
            clientRest.ClientCertificates.Add(clientCertificate);

            var requestRest = new RestRequest(Method.POST);
            requestRest.AddParameter("application/json", json, ParameterType.RequestBody);

            var responseRest = clientRest.Execute(requestRest);

            if (responseRest.StatusCode != HttpStatusCode.OK)
            {
                string fileName = System.IO.Path.GetFileName(filePath);
                Status status = new Status();
                status.ZapiszStatusDoXml(fileName, responseRest.StatusCode, request.ReferenceNumber, responseRest.Content);
                Log logs = new Log();
                logs.UtworzLog(fileName, request.ReferenceNumber);
                throw new ConnectionException();
            }
        }

        /// <summary>
        /// referenceNumber is appended straight to the Status setting, so that setting must already
        /// end with whatever separator precedes it. On 200 the JSON is read as StatusRequest,
        /// stored through the other ZapiszStatusDoXml overload, then logged.
        /// </summary>
        public void Status(string referenceNumber, string fileName)
        {
            RestClient client = new RestClient(BeltaVo.Properties.Settings.Default.Status + referenceNumber);

            var request = new RestRequest(Method.GET);
            var response = client.Execute(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                Status status = new Status();
                status.ZapiszStatusDoXml(fileName, response.StatusCode, referenceNumber, response.Content);
                Log logs = new Log();
                logs.UtworzLog(fileName, referenceNumber);
                throw new ConnectionException();
            }
            var statusContent = JsonConvert.DeserializeObject<StatusRequest>(response.Content);
            Status statusObject = new Status();
            statusObject.ZapiszStatusDoXml(statusContent, fileName, referenceNumber);
            Log log = new Log();
            log.UtworzLog(fileName, referenceNumber);

        }
    }
}
