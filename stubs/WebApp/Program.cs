// Stand-in for the web app's data service: serves the DataResponseV1 file at /api/v1/data on 127.0.0.1, re-read per request.
using System.Net;

if (args.Length < 2) { Console.Error.WriteLine("usage: WebApp <port> <data.json>"); return 2; }
var file = Path.GetFullPath(args[1]);
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{int.Parse(args[0])}/");
listener.Start();
Console.WriteLine($"Serving {file} at http://127.0.0.1:{args[0]}/api/v1/data");
while (true)
{
    var context = listener.GetContext();
    var response = context.Response;
    try
    {
        var found = context.Request.Url.AbsolutePath.TrimEnd('/') == "/api/v1/data";
        var body = found ? File.ReadAllBytes(file) : "{\"error\":\"not found\"}"u8.ToArray();
        response.StatusCode = found ? 200 : 404;
        response.ContentType = "application/json; charset=utf-8";
        response.OutputStream.Write(body);
    }
    catch (IOException e)
    {
        response.StatusCode = 500;
        response.OutputStream.Write(System.Text.Encoding.UTF8.GetBytes(e.Message));
    }
    response.Close();
}
