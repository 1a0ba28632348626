// Stands in for the file service that src/App.config points the window at: it answers the service
// reference's SOAP 1.1 calls and keeps the uploaded files in UploadFile/ beside its binaries.
using System.Xml.Linq;

XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
XNamespace tempuri = "http://tempuri.org/";
string folder = Path.Combine(AppContext.BaseDirectory, "UploadFile");
Directory.CreateDirectory(folder);

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.WebHost.ConfigureKestrel(options => options.Limits.MaxRequestBodySize = null);
WebApplication app = builder.Build();
app.MapPost("/FileService.svc", async (HttpContext context) =>
{
    XDocument request = await XDocument.LoadAsync(context.Request.Body, LoadOptions.None, CancellationToken.None);
    string path = Path.Combine(folder, request.Descendants(tempuri + "FileName").First().Value);
    XElement header = new XElement(soap + "Header");
    XElement body = new XElement(soap + "Body");
    if (context.Request.Headers["SOAPAction"].ToString().EndsWith("/UpLoadFile\""))
    {
        bool isSuccess = true;
        string message = "";
        try
        {
            await File.WriteAllBytesAsync(path, Convert.FromBase64String(request.Descendants(tempuri + "FileStream").First().Value));
        }
        catch (Exception ex)
        {
            isSuccess = false;
            message = ex.Message;
        }
        body.Add(new XElement(tempuri + "UpFileResult", new XElement(tempuri + "IsSuccess", isSuccess), new XElement(tempuri + "Message", message)));
    }
    else
    {
        bool isSuccess = File.Exists(path);
        byte[] content = isSuccess ? await File.ReadAllBytesAsync(path) : new byte[0];
        header.Add(new XElement(tempuri + "FileSize", content.Length), new XElement(tempuri + "IsSuccess", isSuccess), new XElement(tempuri + "Message", isSuccess ? "" : "文件不存在！"));
        body.Add(new XElement(tempuri + "FileStream", Convert.ToBase64String(content)));
    }
    XElement envelope = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", soap), header, body);
    return Results.Text(envelope.ToString(SaveOptions.DisableFormatting), "text/xml; charset=utf-8");
});
app.Run("http://localhost:8000");
