/*
 * Client side of a SOAP file transfer: the IFileService contract declares one upload and one
 * download operation. The message contracts decide which values travel as SOAP headers and which
 * form the body. FileServiceClient turns each channel call into a method that takes plain values
 * and hands the results back as a return value and out parameters.
 */
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace WPFapp.FileService
{
    [ServiceContract(ConfigurationName = "FileService.IFileService")]
    public interface IFileService
    {
        [OperationContract]
        UpFileResult UpLoadFile(UpFile request);

        [OperationContract]
        DownFileResult DownLoadFile(DownFileRequest request);
    }

    /// <summary>
    /// Unwrapped, with the name and size sent as headers, so the body holds nothing but the stream;
    /// WCF allows a Stream body member only when it is the sole body member.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class UpFile
    {
        [MessageHeader]
        public string FileName;

        [MessageHeader]
        public long FileSize;

        [MessageBodyMember]
        public Stream FileStream;
    }

    [MessageContract]
    public class UpFileResult
    {
        /// <summary>
        /// Order puts IsSuccess before Message in the wrapped body.
        /// </summary>
        [MessageBodyMember(Order = 1)]
        public bool IsSuccess;

        [MessageBodyMember(Order = 2)]
        public string Message;
    }

    [MessageContract]
    public class DownFileRequest
    {
        [MessageBodyMember]
        public string FileName;
    }

    /// <summary>
    /// Same layout as UpFile: every value except the stream is a header, which leaves the stream as
    /// the whole body.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class DownFileResult
    {
        [MessageHeader]
        public long FileSize;

        [MessageHeader]
        public bool IsSuccess;

        [MessageHeader]
        public string Message;

        [MessageBodyMember]
        public Stream FileStream;
    }

    public class FileServiceClient : ClientBase<IFileService>
    {
        public FileServiceClient()
        {
        }

        public FileServiceClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public bool UpLoadFile(string fileName, long fileSize, Stream fileStream, out string message)
        {
            UpFileResult result = Channel.UpLoadFile(new UpFile { FileName = fileName, FileSize = fileSize, FileStream = fileStream });
            // A failed upload is reported only through Message and IsSuccess; transport errors or
            // SOAP faults are thrown from the channel call instead.
            message = result.Message;
            return result.IsSuccess;
        }

        public long DownLoadFile(string fileName, out bool isSuccess, out string message, out Stream fileStream)
        {
            DownFileResult result = Channel.DownLoadFile(new DownFileRequest { FileName = fileName });
            isSuccess = result.IsSuccess;
            message = result.Message;
            fileStream = result.FileStream;
            // FileSize comes from a header, so the length is known before the caller reads the
            // content from fileStream.
            return result.FileSize;
        }
    }
}
